/*
 * Animates a power-up button in and out of view with DOTween. While parked, the button sits at
 * local x 151 with no rotation. On StartAnimation, after a delay, it jumps to the character's
 * position, then spins, grows and follows a curved path to its local origin, where it bobs
 * forever. Every tween carries a constant id joined to this object's instance id, so KillAnimation
 * stops only this button's tweens. StartAnimation and KillAnimationAndHide both kill tweens and
 * any pending delayed start before acting.
 */
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class PowerButtonAnimator : MonoBehaviour
{
	/// <summary>
	/// Child component that holds the type and sprites; GetButtonPowerUp and SetButtonTypeAndSprite
	/// only forward to it, so they rely on Awake having filled this field.
	/// </summary>
	private PowerUpButtons button;

	private void Awake()
	{
		button = GetComponentInChildren<PowerUpButtons>();
	}

	private void Start()
	{
		// Same parked pose that Hide sets; 151 is past the 100 limit in IsOnScreen, so a parked
		// button counts as off screen.
		transform.localPosition = Vector3.right * 151f;
		Hide();
	}

	public PowerUpManager.PowerUp GetButtonPowerUp()
	{
		return button.powerUp;
	}

	public void SetButtonTypeAndSprite(PowerUpManager.PowerUp _powerUp, Sprite released, Sprite clicked)
	{
		button.SetButtonTypeAndSprite(_powerUp, released, clicked);
	}

	public void StartAnimation(float delay)
	{
		// Kills running tweens, a pending start and any hidden pose first, so restarting mid-flight
		// always begins from the parked pose.
		KillAnimation();
		if (IsInvoking("DoAnimation")) CancelInvoke("DoAnimation");
		Hide();
		Invoke("DoAnimation", delay);
	}

	public void KillAnimationAndHide(bool withAnimation)
	{
		KillAnimation();
		if (IsInvoking("DoAnimation")) CancelInvoke("DoAnimation");
		if (withAnimation)
		{
			// Shrinks to zero over 0.5 s before Hide parks it; the scale stays zero until
			// DoAnimation next sets it to 0.2.
			Tweener anima = transform.DOScale(Vector3.zero, 0.5f);
			anima.SetEase(Ease.InCubic);
			anima.SetId(Anima6_Id + GetInstanceID());
			anima.OnComplete(Hide);
		}
		else Hide();
	}

	public bool IsOnScreen()
	{
		// Visible means within 100 of the parent's origin horizontally: the parked x of 151 fails
		// and the path's end at x 0 passes.
		return Mathf.Abs(transform.localPosition.x) < 100f;
	}


	private const string Anima1_Id = "__VAnim1";
	private const string Anima2_Id = "__VAnim2";
	private const string Anima3_Id = "__VAnim3";
	private const string Anima4_Id = "__VAnim4";
	private const string Anima5_Id = "__VAnim5";
	private const string Anima6_Id = "__VAnim6";

	private void KillAnimation()
	{
		DOTween.Kill(Anima1_Id + GetInstanceID());
		DOTween.Kill(Anima2_Id + GetInstanceID());
		DOTween.Kill(Anima3_Id + GetInstanceID());
		DOTween.Kill(Anima4_Id + GetInstanceID());
		DOTween.Kill(Anima5_Id + GetInstanceID());
		DOTween.Kill(Anima6_Id + GetInstanceID());
	}

	private void Hide()
	{
		transform.localPosition = Vector3.right * 151f;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	private void DoAnimation()
	{
		// Starts the flight from the character's world position while keeping this button's own z.
		var charPos = CharacterDot.Instance.transform.position;
		charPos.z = transform.position.z;
		transform.position = charPos;

		Vector3 initPos = transform.localPosition;
		// Picks which way the path bends: positive turns when the character is right of world x 0,
		// negative otherwise.
		int sign = CharacterDot.Instance.transform.position.x > Mathf.Epsilon ? 1 : -1;
		Vector3 turned45 = Quaternion.AngleAxis(sign * 45, Vector3.forward) * (Vector3.zero - transform.localPosition);
		Vector3 turned135 = Quaternion.AngleAxis(sign * 135, Vector3.forward) * (Vector3.zero - transform.localPosition);

		// Catmull-Rom points are the start, two points off the midpoint (a quarter of the vector
		// back to the origin, turned 135 and 45 degrees), then the origin. For example, from local
		// (2,0) with sign 1 the vector (-2,0) turned 135 degrees is about (1.41,-1.41), giving the
		// second point (1.35,-0.35).
		Vector3[] pathCube = { new Vector3(initPos.x, initPos.y, 0f), transform.localPosition / 2 + turned135 * 0.25f, transform.localPosition / 2 + turned45 * 0.25f, Vector3.zero };

		transform.localScale = Vector3.one * 0.2f;
		transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.InCubic).SetId(Anima5_Id + GetInstanceID());
		transform.DOLocalRotate(new Vector3(0f, 0f, -720f), 1.2f, RotateMode.WorldAxisAdd).SetEase(Ease.InCubic).SetId(Anima4_Id + GetInstanceID());

		Sequence anima = DOTween.Sequence();

		// Bobbing begins only when the 1.2 s path ends; the scale tween (0.8 s) and the spin (1.2
		// s) finish no later.
		anima.OnComplete(Floating);
		anima.Append(transform.DOLocalPath(pathCube, 1.2f, PathType.CatmullRom, PathMode.Full3D, 5).SetEase(Ease.InCubic));
		anima.SetId(Anima1_Id + GetInstanceID());
	}

	private void Floating()
	{
		// Endless yoyo loops between the reached position and x -0.1 / y 0.1, with random periods,
		// so each button drifts on its own timing.
		transform.DOLocalMoveX(-20f * 0.005f, UnityEngine.Random.Range(2f, 3f)).SetLoops(-1, LoopType.Yoyo).SetId(Anima2_Id + GetInstanceID());
		transform.DOLocalMoveY(20f * 0.005f, UnityEngine.Random.Range(1f, 1.5f)).SetLoops(-1, LoopType.Yoyo).SetId(Anima3_Id + GetInstanceID());
	}
}
