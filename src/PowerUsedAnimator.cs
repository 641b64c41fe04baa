/*
 * Shows the icon of an active power-up. It flies in with a spin from a parked offset, drifts in
 * endless yoyo loops, and later shrinks and is parked again. Every tween id is a fixed prefix plus
 * GetInstanceID(), so KillAnimation stops only this object's tweens. ActivePowerUp sets the flag
 * that callers read, and KillAnimationAndHide clears it.
 */
using UnityEngine;

using DG.Tweening;

public class PowerUsedAnimator : MonoBehaviour 
{
    private PowerUpButtons button;
    private bool isPowerUpActived = false;

	[SerializeField]
	private SpriteRenderer icon;
	[SerializeField]
	private SpriteRenderer progressBar;

	private PowerUpManager.PowerUp powerUp;

	void Awake()
	{
		button = GetComponentInChildren<PowerUpButtons>();
	}

	void Start()
	{
		// The object is parked 151 units right of its parent until ShowAnimation moves it.
		transform.localPosition = Vector3.right * 151;
		Hide();
	}

	public void ShowAnimation(Vector3 globalPosition)
	{
		// Running tweens are stopped first, or a pending shrink could still call Hide and park the
		// icon mid-flight.
		KillAnimation();

		transform.position = globalPosition;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;

		transform.DOLocalRotate(new Vector3(0,0,-360), 1).SetRelative(true).SetEase(Ease.OutBack).SetId("__VAnimUsed2" + GetInstanceID());
		// Floating starts only after the fly-in ends at the local origin.
		transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.OutBack).SetId("__VAnimUsed3" + GetInstanceID()).OnComplete(Floating);
	}

	public void KillAnimationAndHide()
	{
		KillAnimation();
		// Hide runs after the 0.5 s shrink, but the flag is cleared right away.
		transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.Linear).SetId("__VAnimUsed1" + GetInstanceID()).OnComplete(Hide);
		isPowerUpActived = false;
	}

	public PowerUpManager.PowerUp GetPowerUp()
	{
		return powerUp;
	}
		
	//powerup
	public void ActivePowerUp(PowerUpManager.PowerUp powerUp, Sprite sprite)
	{
		isPowerUpActived = true;
		icon.sprite = sprite;
		this.powerUp = powerUp;
	}
		
	public bool IsPowerUpActived()
	{
		return isPowerUpActived;
	}

	public void SetProgress(float progress)
	{
		// Progress 0..1 maps to cutoff 1..0, so 0.25 gives 0.75.
		progressBar.material.SetFloat("_Cutoff", 1f - progress);
	}

	private void Floating()
	{
        transform.DOLocalMoveX(-0.2F, Random.Range(2.0F, 3.0F), false).SetLoops(-1, LoopType.Yoyo).SetId("__VAnimUsed4" + GetInstanceID());
        transform.DOLocalMoveY(0.2F, Random.Range(1.0F, 1.5F), false).SetLoops(-1, LoopType.Yoyo).SetId("__VAnimUsed5" + GetInstanceID());
    }

	private void KillAnimation()
	{
		DOTween.Kill("__VAnimUsed1" + GetInstanceID());
		DOTween.Kill("__VAnimUsed2" + GetInstanceID());
		DOTween.Kill("__VAnimUsed3" + GetInstanceID());
		DOTween.Kill("__VAnimUsed4" + GetInstanceID());
		DOTween.Kill("__VAnimUsed5" + GetInstanceID());
	}

	private void Hide()
	{
		transform.localPosition = Vector3.right * 151;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
}
