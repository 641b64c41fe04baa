/*
 * Shakes a button about its local Z axis without end, starting start_delay seconds after each
 * enable. OnEnable schedules TweenAnimationLoop with Invoke. OnDisable cancels that pending call
 * and kills the looping sequence by its id.
 */
using UnityEngine;
using DG.Tweening;

public class TweenSocialButtonShake : MonoBehaviour {

	public float start_delay;
	public float motion_speed;
	public float m_angle;

	private void TweenAnimationOnce()
	{
		Sequence seq = DOTween.Sequence().OnComplete(TweenAnimationLoop);
		seq.PrependInterval(start_delay);
	}

	private void TweenAnimationLoop()
	{
		// The 3 s interval is part of the sequence, so it repeats on every loop. Example with
		// m_angle 10 and motion_speed 0.2: wait 3 s, then 0→10 (0.2 s), relative −10 back to 0
		// (0.3 s), 0→10, 10→−10, −10→10 (0.2 s each), then 10→0 (0.1 s). One cycle lasts 4.3 s.
		DOTween.Sequence().SetId("Shake" + GetInstanceID()).SetLoops(-1)
			.Append(transform.DOLocalRotate(new Vector3(0, 0, m_angle), motion_speed).SetEase(Ease.Linear)
			        										.SetRelative(false))
			
			.Append(transform.DOLocalRotate(new Vector3(0, 0, -m_angle), motion_speed*1.5f).SetEase(Ease.Linear)
			        										.SetRelative(true))
			
			.Append(transform.DOLocalRotate(new Vector3(0, 0,  m_angle), motion_speed).SetEase(Ease.Linear)
													.SetRelative(false))
			
			.Append(transform.DOLocalRotate(new Vector3(0, 0, -m_angle), motion_speed).SetEase(Ease.Linear)
			        										.SetRelative(false))
			
			.Append(transform.DOLocalRotate(new Vector3(0, 0,  m_angle), motion_speed).SetEase(Ease.Linear)
			        										.SetRelative(false))
			
			.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), motion_speed/2).SetEase(Ease.Linear)
			        										.SetRelative(false))
			.PrependInterval(3);
	}	
	public void OnEnable()
	{
		Invoke("TweenAnimationLoop", start_delay);
	}

	public void OnDisable()
	{
		CancelInvoke("TweenAnimationLoop");
		DOTween.Kill("Shake" + GetInstanceID());
	}
}
