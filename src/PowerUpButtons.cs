using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A power-up's button inside its PowerButtonAnimator. It flies in on pause while the power-up is
/// owned and hides when play goes on or is lost. A completed click on screen starts the power-up
/// and shows a free PowerUsedAnimator, if one is left, with its progress; each use that ends hides
/// the oldest one still shown.
/// </summary>
public class PowerUpButtons : SpriteState
{
	public PowerUpManager.PowerUp powerUp;

	private PowerButtonAnimator m_animator;
	private List<PowerUsedAnimator> m_used = new List<PowerUsedAnimator>();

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
		foreach (PowerUsedAnimator used in m_used)
			used.SetProgress(PowerUpManager.Instance.FixedPercentToEnd(powerUp));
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

		PowerUsedAnimator used = FindObjectsOfType<PowerUsedAnimator>().FirstOrDefault(v => !v.IsPowerUpActived());
		if (used != null)
		{
			used.ActivePowerUp(powerUp, m_released);
			used.ShowAnimation(transform.position);
			m_used.Add(used);
		}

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
		if (endedPowerUp != powerUp || m_used.Count == 0)
			return;

		m_used[0].KillAnimationAndHide();
		m_used.RemoveAt(0);
	}
}
