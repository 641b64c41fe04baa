/*
 * Animates a set of teeth. Each tooth slides in from 10 units along its up axis on show and back
 * out on hide, with staggered start times. Each tooth's clock t lives in a TeethTransform and is
 * mapped through teethCurve; LerpUnclamped lets the curve overshoot. Every physics step the whole
 * object also spins on z, and it tilts and grows while CharacterDot is moving.
 */
using UnityEngine;
using System.Collections;

public class TeethLogic : MonoBehaviour 
{
	private class TeethTransform
	{
		public Transform obj;
		public Vector3 orginalLocalPos;
		public Vector3 startPos;
		public Vector3 targetPos;
		/// <summary>
		/// The clock advances in unscaled seconds, and a negative value delays the tooth's
		/// movement.
		/// </summary>
		public float t;
	}

	public Transform[] teeths;
	private TeethTransform[] teethTranslationInfo;
	public float rotationSpeed = 350f;
	public float speed = 45f;

	public AnimationCurve teethCurve = new AnimationCurve(new Keyframe[] { new Keyframe (0f, 0f), new Keyframe (1f, 1f) });

	void Awake()
	{
		teethTranslationInfo = new TeethTransform[teeths.Length];
		int j = 0;
		foreach (Transform t in teeths) 
		{
			TeethTransform curTransform = new TeethTransform ();
			curTransform.obj = t;
			curTransform.orginalLocalPos = t.localPosition;
			curTransform.startPos = t.localPosition + t.up * 10f;
			curTransform.targetPos = t.localPosition;
			// Tooth 0 starts at -0.5 and tooth 3 at -0.29, so each higher-index tooth starts 0.07
			// s sooner.
			curTransform.t = -0.5f + j * 0.07f;
			teethTranslationInfo [j++] = curTransform;
		}
	}

	void FixedUpdate()
	{
		RotateTeeth ();
	}

	public void ShowTeeth()
	{
		int i = 0;
		foreach (TeethTransform curTransform in teethTranslationInfo) 
		{
			curTransform.t = -0.5f + i * 0.07f;
			curTransform.obj.localPosition = curTransform.startPos;
			i++;
		}

		StartCoroutine (MoveTeeth ());
	}

	//Hide
	public void HideTeethAndDeactivateObj()
	{
		int i = 0; 
		for (int j = teethTranslationInfo.Length - 1; j >= 0; j--) 
		{
			// The stagger is reversed for hiding: with 4 teeth the clocks are -0.35, -0.42, -0.49
			// and -0.56, so tooth 0 leaves first.
			teethTranslationInfo [i++].t = -0.56f + j * 0.07f;
		}

		StartCoroutine(HideTeethCor());
	}

	IEnumerator HideTeethCor()
	{
		// The loop ends when the last tooth, which has the lowest clock, reaches 1, and then the
		// object is deactivated.
		while ( teethTranslationInfo [teethTranslationInfo.Length - 1].t < 1f ) 
		{
			yield return 0;
			foreach (TeethTransform curTransform in teethTranslationInfo) 
			{
				curTransform.t += Time.unscaledDeltaTime;
				curTransform.obj.transform.localPosition = Vector3.LerpUnclamped(curTransform.targetPos, curTransform.startPos, teethCurve.Evaluate(curTransform.t));
			}
		}

		gameObject.SetActive (false);
	}

	IEnumerator MoveTeeth()
	{
		foreach (TeethTransform curTransform in teethTranslationInfo) 
		{
			//set invisible element layer
			curTransform.obj.gameObject.layer = 18;
			curTransform.obj.localPosition = curTransform.startPos;
		}

		//move teeth from bottom to the top
		while (teethTranslationInfo [0].t < 2F) 
		{
			foreach (TeethTransform curTransform in teethTranslationInfo) 
			{
				// The loop runs until tooth 0, the last to start, reaches t 2, past the curve's
				// end at 1.
				curTransform.obj.transform.localPosition = Vector3.LerpUnclamped(curTransform.startPos, curTransform.targetPos, teethCurve.Evaluate(curTransform.t));
				curTransform.t += Time.unscaledDeltaTime;
			}

			yield return 0;
		}

		foreach (TeethTransform curTransform in teethTranslationInfo) 
		{
			// set layer Default
			curTransform.obj.gameObject.layer = 0;
		}

		yield return 0;
	}
		
	private void RotateTeeth()
	{
		float rotY = 0f;
		float rotX = 0f;

		if(SingletonPerScene<CharacterDot>.Instance.Moving)
		{
			// The target grows with the explode vector's length capped at 1: 350 + 350*1*5 = 2100,
			// which is clamped to 800.
			float rotationSpeedTarget = Mathf.Min(rotationSpeed + rotationSpeed 
				* Mathf.Min(SingletonPerScene<CharacterDot>.Instance.p_explodeVector.magnitude,1f)*5,800f);
			
			//here we can change the rolling speed and angle of the teeth 
			speed = Mathf.Lerp (speed,rotationSpeedTarget,Time.unscaledDeltaTime*5f);
			transform.localScale = Vector3.Lerp (transform.localScale, Vector3.one*1.2f, Time.unscaledDeltaTime);
			// PingPong sweeps the tilt between -50 and 50 degrees on x and between -30 and 30 on
			// y, and LerpAngle handles the 360 wrap.
			rotX = Mathf.LerpAngle(transform.rotation.eulerAngles.x, Mathf.PingPong(Time.time*25,100f)-50f, Time.unscaledDeltaTime*2f);
			rotY = Mathf.LerpAngle(transform.rotation.eulerAngles.y, Mathf.PingPong(Time.time*60+25,60f)-30f, Time.unscaledDeltaTime);
		}
		else
		{
			// When not moving, the spin eases back to 45 degrees per second, with unit scale and
			// no tilt.
			speed = Mathf.Lerp (speed,45,Time.unscaledDeltaTime*2f);
			transform.localScale = Vector3.Lerp (transform.localScale, Vector3.one, Time.unscaledDeltaTime*3f);
			rotX = Mathf.LerpAngle(transform.rotation.eulerAngles.x, 0, Time.unscaledDeltaTime*3f);
			rotY = Mathf.LerpAngle(transform.rotation.eulerAngles.y, 0, Time.unscaledDeltaTime*3f);
		}

		//rotate it by z axis 
		transform.rotation = Quaternion.Euler(new Vector3(rotX, rotY, transform.eulerAngles.z - speed * Time.unscaledDeltaTime));
	}
}
