using System.Linq;
using UnityEngine;

/// <summary>
/// A power-up's button inside its PowerButtonAnimator. It flies in on pause while the power-up is
/// owned and hides when play goes on or is lost. A completed click on screen starts the power-up
/// and shows a free PowerUsedAnimator with its progress until the power-up ends.
/// </summary>
public class PowerUpButtons : SpriteState
{
	public PowerUpManager.PowerUp powerUp;

	private PowerButtonAnimator m_animator;
	private PowerUsedAnimator m_used;

	void OnEnable()
	{
		m_animator = GetComponentInParent<PowerButtonAnimator>();
		GameManager.OnGamePause += OnGamePause;
		GameManager.OnGameResume += Hide;
		GameManager.OnGameStart += Hide;
		GameManager.OnHasLost += Hide;
		GameManager.OnPowerUpEnded += OnPowerUpEnded;
	}

	void OnDisable()
	{
		GameManager.OnGamePause -= OnGamePause;
		GameManager.OnGameResume -= Hide;
		GameManager.OnGameStart -= Hide;
		GameManager.OnHasLost -= Hide;
		GameManager.OnPowerUpEnded -= OnPowerUpEnded;
	}

	void Update()
	{
		if (m_used != null)
			m_used.SetProgress(PowerUpManager.Instance.FixedPercentToEnd(powerUp));
	}

	public void SetButtonTypeAndSprite(PowerUpManager.PowerUp _powerUp, Sprite released, Sprite clicked)
	{
		powerUp = _powerUp;
		m_released = released;
		m_clicked = clicked;
	}

	public override void OnClickEnded()
	{
		base.OnClickEnded();

		if (!m_animator.IsOnScreen() || PowerUpManager.Instance.GetAvailableAmount(powerUp) <= 0)
			return;

		GameManager.Instance.PowerUpStart(powerUp);

		m_used = FindObjectsOfType<PowerUsedAnimator>().First(v => !v.IsPowerUpActived());
		m_used.ActivePowerUp(powerUp, m_released);
		m_used.ShowAnimation(transform.position);

		m_animator.KillAnimationAndHide(true);
	}

	void OnGamePause()
	{
		// Owned buttons fly in one after another.
		if (PowerUpManager.Instance.GetAvailableAmount(powerUp) > 0)
			m_animator.StartAnimation(0.1f * (int)powerUp);
	}

	void Hide()
	{
		m_animator.KillAnimationAndHide(true);
	}

	void OnPowerUpEnded(PowerUpManager.PowerUp endedPowerUp, bool inGameplay)
	{
		if (endedPowerUp != powerUp || m_used == null)
			return;

		m_used.KillAnimationAndHide();
		m_used = null;
	}
}
