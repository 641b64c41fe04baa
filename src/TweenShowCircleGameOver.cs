/*
 * Pops a circle in once, show_delay seconds after Awake, then pulses it. The show overshoots to
 * show_size and settles at normal_size. Later re-enables restart only the pulse. OnDisable kills
 * both tagged sequences. Because Unity stops the coroutine on deactivation, disabling before the
 * delay ends means the show never plays.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TweenShowCircleGameOver : MonoBehaviour {

    public float pulse_speed = 0.6f;    //скорость пульсации
    public float pulse_strength = 2f;  //амплитуда
    public float show_speed = 0.5f;
    public float show_size = 1.4f;      //размер до которого "раздувается"
    public float normal_size = 1f;      //нормальный размер
    public float show_delay = 2f;                //задержка перед стартом
    public bool pulse = true;           //есть ли пульсация
    public float m_startScale = 0.01f;

	/// <summary>
	/// Skips the OnEnable that follows Awake, so the first pulse comes only after the show sequence
	/// completes.
	/// </summary>
	bool m_ignoreEnable = true;

	//----------------------------------------------------пульсация
	void pulsing()
	{
		if(pulse)
            DOTween.Sequence().SetId("Circle12" + GetInstanceID()).Append(transform.DOScale(new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed).SetLoops(-1, LoopType.Yoyo));
	}
	//------------------------------------------------------Показ круга
	void show_circle()
	{
		// Overshoots to the full show_size. The settle step takes 1.2 times show_speed, which is
		// 0.6 s by default.
		DOTween.Sequence().SetId("CircleV" + GetInstanceID()).OnComplete(pulsing)
			.Append(transform.DOScale(Vector3.one * show_size, show_speed).SetEase(Ease.InOutQuad))
			.Append(transform.DOScale(Vector3.one * normal_size, show_speed * 1.2f).SetEase(Ease.OutBack));
	}

	void OnEnable()
	{
		if(m_ignoreEnable)
		{
			m_ignoreEnable = false;
			return;
		}

		pulsing();
	}

	void OnDisable()
	{
        // After this, re-enabling starts the pulse from whatever scale the object was left at.
        DOTween.Kill("Circle12" + GetInstanceID());
        DOTween.Kill("CircleV" + GetInstanceID());
	}

	void Awake()
	{
		transform.localScale = Vector3.one * m_startScale;
		StartCoroutine(PlayAnimFromBegin(show_delay));
	}

	IEnumerator PlayAnimFromBegin(float delay)
	{
		yield return new WaitForSeconds(delay);
		show_circle ();
	}
}
