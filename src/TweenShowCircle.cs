/*
 * Animates a circle's scale with DOTween. After a delay it grows from m_startScale to a small
 * overshoot, settles at normal_size, then pulses forever. OnStart and OnResume replace that with a
 * scale to targetOverScale and can deactivate the object. OnPause and OnRestart reactivate it and
 * replay the show. Every sequence is tagged with a prefix plus GetInstanceID, and KillEffects
 * removes them all by those ids before a new one starts, so only one sequence drives the scale at
 * a time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TweenShowCircle : TweenBase, ITweenEvent {

    public float pulse_speed = 0.6f;    //скорость пульсации
    public float pulse_strength  = 2f;  //амплитуда
    public float show_speed  = 0.5f;
    public float show_size  = 1.4f;      //размер до которого "раздувается"
    public float normal_size  = 1f;      //нормальный размер
    public float show_delay = 2f;                //задержка перед стартом
    public bool pulse = true;           //есть ли пульсация
    public float m_startScale = 0.01f;

	public float targetOverScale = 1f;

	public bool deactivate = true;

	//----------------------------------------------------пульсация
	void pulsing()
	{
		// Pulses to the absolute scale pulse_strength, not relative to normal_size, with an
		// endless yoyo.
		if(pulse) DOTween.Sequence().SetId("Circle1"+GetInstanceID()).Append(transform.DOScale(new Vector3(pulse_strength,pulse_strength,pulse_strength),pulse_speed).SetLoops(-1, LoopType.Yoyo));
	}
	//------------------------------------------------------Показ круга
	void show_circle()
	{
		// The overshoot is the current scale plus half the gap to show_size, capped at show_size.
		// With defaults from 0.01 this gives min(1.4, 0.01+0.2) = 0.21, so a fresh show grows to
		// 0.21 before easing out to 1.
		float size = Mathf.Min(show_size, transform.localScale.x+(show_size-normal_size)/2f);
		DOTween.Sequence().SetId("Circle"+GetInstanceID())
			.OnComplete(pulsing)
			.Append(transform.DOScale(new Vector3(size, size, size), show_speed).SetEase(Ease.InOutQuad))
			.Append(transform.DOScale(new Vector3(normal_size, normal_size, normal_size), show_speed*1.6f).SetEase(Ease.OutBack));
	}

	void hide_circle(bool isStart)
	{
		Sequence seq = DOTween.Sequence().OnComplete(OverScaleAchieved);
		// Same idea with 0.7 of the gap: from scale 1 the overshoot is min(1+0.28, 1.4) = 1.28.
		// OnStart skips this step and goes straight to targetOverScale.
		float size = Mathf.Min(transform.localScale.x+(show_size-normal_size)*0.7f, show_size);
		if(!isStart)
			seq.Append(transform.DOScale(new Vector3(size, size, size), show_speed*.75f).SetEase(Ease.InOutQuad));
		
		// Takes show_speed*1.28, which is 0.64 s by default. OverScaleAchieved runs when this
		// finishes.
		seq.Append(transform.DOScale(new Vector3(targetOverScale, targetOverScale, targetOverScale), show_speed*1.6f*0.8f).SetEase(Ease.OutBack));

		seq.SetId("HideCircle" + GetInstanceID());
	}

    void Start () {
		PlayAnimFromBegin(show_delay);
	}

	/// <summary>
	/// Stops this object's sequences so they do not keep scaling it while it is inactive.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		KillEffects();
	}

	void PlayAnimFromBegin(float delay)
	{
        StartCoroutine(PlayAnimFromBeginCor(delay));
	}

    /// <summary>
    /// The scale is reset to m_startScale in both branches, and the renderer stays hidden while the
    /// delay runs when it was visible. Unity stops this coroutine when the object is deactivated.
    /// </summary>
    IEnumerator PlayAnimFromBeginCor(float delay)
    {
        Renderer r = GetComponentInChildren<Renderer>();
        if (r.enabled == true)
        {
            r.enabled = false;
            transform.localScale = Vector3.one * m_startScale;
            yield return new WaitForSeconds(delay);
            r.enabled = true;
        }
        else
        {
            transform.localScale = Vector3.one * m_startScale;
            yield return new WaitForSeconds(delay);
            // The call that hid it may have been stopped with the object, so it is shown here too.
            r.enabled = true;
        }

        show_circle();
    }

	void KillEffects()
	{
		DOTween.Kill("Circle"+GetInstanceID());
		DOTween.Kill("Circle1"+GetInstanceID());
		DOTween.Kill("OverScale" + GetInstanceID());
		DOTween.Kill("HideCircle"+GetInstanceID());
	}

	/// <summary>
	/// With deactivate false, the circle stays at targetOverScale.
	/// </summary>
	void OverScaleAchieved()
	{
		if(deactivate)
		{
			KillEffects();
			gameObject.SetActive(false);
		}
	}

	#region ITweenEvent implementation

	public void OnStart ()
	{
		KillEffects();
		hide_circle(true);
	}

	public void OnResume ()
	{
		KillEffects();
		hide_circle(false);
	}

	public void OnPause ()
	{
		// Activating first matters because Unity cannot start a coroutine on an inactive object.
		gameObject.SetActive(true);
		KillEffects();
		PlayAnimFromBegin(0f);
	}

	public void OnRestart ()
	{
		gameObject.SetActive(true);
		KillEffects();
		transform.localScale = Vector3.one*0.01f;
		PlayAnimFromBegin(show_delay);		
	}

	#endregion
}
