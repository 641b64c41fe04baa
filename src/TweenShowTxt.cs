/*
 * Slides text to (final_x, final_y, 0) each time the object is enabled, then keeps it drifting.
 * OnEnable puts the object back at the position captured in Awake and schedules Show_txt 0.1 s
 * later. Show_txt waits show_delay, moves with an OutBack ease, and on completion starts two
 * endless relative yoyo loops on X and Y. m_parentLocalSpace picks local or world coordinates for
 * both the move and the drift. OnDisable kills all three sequences by id.
 */
using UnityEngine;
using DG.Tweening;

public class TweenShowTxt : TweenBase {

	public float final_x;
	public float final_y;
	public float show_delay;

	public bool m_parentLocalSpace;

	public float move_x = 0.1f;
	public float move_y = 0.07f;
	public float floating_speed = 2f;
	public float show_speed = 1f;
	public bool is_floating = true;

	Vector3 startLocalPosition;

	//плавание
	void floating()
	{
		if(is_floating) 
		{
			if(m_parentLocalSpace)
			{
				// The offsets are relative to the arrival point. The Y period is 1.1 times the X
				// period, so the two axes drift out of phase.
				DOTween.Sequence().SetId("__V71"+GetInstanceID()).Append(transform.DOLocalMoveX(move_x,floating_speed,false).SetRelative().SetLoops(-1, LoopType.Yoyo));
				DOTween.Sequence().SetId("__V72"+GetInstanceID()).Append(transform.DOLocalMoveY(move_y,floating_speed*1.1f,false).SetRelative().SetLoops(-1, LoopType.Yoyo));
			}
			else
			{
				DOTween.Sequence().SetId("__V71"+GetInstanceID()).Append(transform.DOMoveX(move_x,floating_speed,false).SetRelative().SetLoops(-1, LoopType.Yoyo));
				DOTween.Sequence().SetId("__V72"+GetInstanceID()).Append(transform.DOMoveY(move_y,floating_speed*1.1f,false).SetRelative().SetLoops(-1, LoopType.Yoyo));
			}
		}
	}

	//вывод
	public void Show_txt()
	{
		Sequence seq = DOTween.Sequence().OnComplete(floating);
		// The target z is always 0 in the chosen space.
		Vector3 targetPos = new Vector3(final_x,final_y,0);
		if(m_parentLocalSpace)
		{
			seq.Append(transform.DOLocalMove(targetPos,show_speed,false).SetEase(Ease.OutBack));
		}
		else
		{
			seq.Append(transform.DOMove(targetPos,show_speed,false).SetEase(Ease.OutBack));
		}
	
		seq.PrependInterval(show_delay);
		seq.SetId("__V73"+GetInstanceID());
	}

	public override void Awake ()
	{
		base.Awake ();
		// Captured once, so every enable starts from the authored position rather than from where
		// the last drift stopped.
		startLocalPosition = transform.localPosition;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		
		// The position reset below happens in this same call, before Show_txt runs. The move
		// therefore starts 0.1 s plus show_delay after enabling.
		Invoke("Show_txt",0.1f);
		transform.localPosition = startLocalPosition;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		DOTween.Kill("__V71"+GetInstanceID());
		DOTween.Kill("__V72"+GetInstanceID());
		DOTween.Kill("__V73"+GetInstanceID());
	}
}
