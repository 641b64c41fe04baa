/*
 * Plays the screen effects for the three power-ups, driven by GameManager's start and end events.
 * Each start launches an effect coroutine and an end-watcher coroutine. The end-watcher polls
 * PowerUpManager.TimeToEnd and plays the exit animation near the end. The obstacle effect also
 * starts a looping colour coroutine. All three handles live in shared fields, so the end handler
 * can stop them and then reset time scale, music pitch, pattern scale, slow-motion background and
 * sprites.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class PowerUpEffect : MonoBehaviour
{
	public Background backgroundScript;
	public SpriteRenderer obstacleSpr;
	public SpriteRenderer flySpr;
	public SpriteRenderer maskBgSpr;
	public TeethLogic teethLogic;

	private Vector2 initialPatternScale;

	private const float mult = 1.3f;

	private void Start()
	{
		GameManager.OnPowerUpEnded += OnPowerUpEnded;
		GameManager.OnPowerUpStart += OnPowerUpStarted;

		// Baseline that the obstacle effect shrinks from and that both the obstacle fade-out and
		// the end handler return to.
		initialPatternScale = backgroundScript.PatternScale;

		obstacleSpr.gameObject.SetActive(false);
		flySpr.gameObject.SetActive(false);
		maskBgSpr.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		GameManager.OnPowerUpEnded -= OnPowerUpEnded;
		GameManager.OnPowerUpStart -= OnPowerUpStarted;
	}

	private void OnPowerUpStarted(PowerUpManager.PowerUp powerUp)
	{
		if (powerUp == PowerUpManager.PowerUp.Fly)
		{
			FlyEffect();
		}
		else if (powerUp == PowerUpManager.PowerUp.ObstacleDestroy)
		{
			ObstacleDestroyEffect();
		}
		else if (powerUp == PowerUpManager.PowerUp.SlowMotion)
		{
			SlowMotionEffect();
		}
	}

	private void OnPowerUpEnded(PowerUpManager.PowerUp powerUp, bool inGameplay)
	{
		// Stopping comes before the resets below; a coroutine left running would keep rewriting
		// time scale, pitch, alpha or vignette afterwards.
		StopCor(effectCor);
		StopCor(colorCor);
		StopCor(effectEndCor);

		obstacleSpr.gameObject.SetActive(false);
		flySpr.gameObject.SetActive(false);
		maskBgSpr.gameObject.SetActive(false);

		DOTween.Kill("_VVV222" + GetInstanceID());

		StatsManager.Instance.TimeScaleMultipler = 1f;
		SoundManager.Instance.SetBGMusicPitch(1f);
		backgroundScript.SwitchSlowMotion(false);
		backgroundScript.PatternScale = initialPatternScale;
		teethLogic.gameObject.SetActive(false);
		// Fly's exit flash is cut short here while the background is white, so it is switched back.
		if (powerUp == PowerUpManager.PowerUp.Fly && inGameplay) backgroundScript.SwitchToNormalBG();

		// Cleared so ObstacleDestroyCor's colorCor == null check can start the colour loop again
		// on the next use.
		effectCor = null;
		colorCor = null;
		effectEndCor = null;
	}


	private Coroutine effectCor;
	private Coroutine colorCor;
	private Coroutine effectEndCor;

	
	private void StopCor(Coroutine cor)
	{
		// A null handle means never started or already cleared, and is skipped.
		if (cor != null) StopCoroutine(cor);
	}

	private void SlowMotionEffect()
	{
		effectCor = StartCoroutine(SlowCor());
		effectEndCor = StartCoroutine(SlowEndCor());
	}

	private void ObstacleDestroyEffect()
	{
		effectCor = StartCoroutine(ObstacleDestroyCor());
		effectEndCor = StartCoroutine(ObstacleEndCor());
	}

	private void FlyEffect()
	{
		effectCor = StartCoroutine(FlyCor());
		effectEndCor = StartCoroutine(FlyEndCor());
	}

	private IEnumerator SlowCor()
	{
		float t = 0f;
		backgroundScript.SwitchSlowMotion(true);
		SoundManager.Instance.ForceChangeMusicState(true);

		// Waits one frame after the state switches before ramping.
		yield return 0;

		while (t < 1f)
		{
			// Ramps over about 1.5 s: t gains deltaTime/1.5 per frame, so at 0.75 s the multiplier
			// is Lerp(1, 0.6, 0.5) = 0.8, and the pitch follows slowMoPitchCurve.
			t += Time.deltaTime / 1.5f;
			StatsManager.Instance.TimeScaleMultipler = Mathf.Lerp(1f, 0.6f, t);
			SoundManager.Instance.SetBGMusicPitch(slowMoPitchCurve.Evaluate(t));
			yield return 0;
		}

		// If play left Gameplay during the ramp, the forced music state is switched back off.
		if (GameManager.Instance.GameState != E_GameState.Gameplay) 
		{
			SoundManager.Instance.ForceChangeMusicState(false);
		}
	}

	private IEnumerator SlowEndCor()
	{
		// Idles until one second remains; when the power-up is no longer active, TimeToEnd returns
		// -1, which also ends the wait.
		while (PowerUpManager.Instance.TimeToEnd(PowerUpManager.PowerUp.SlowMotion) > 1f)
		{
			yield return 0;
		}

		float t = 0f;

		while (t < 1f)
		{
			// t only advances in Gameplay, so the ramp pauses with the game.
			if (GameManager.Instance.GameState == E_GameState.Gameplay)
			{
				t += Time.deltaTime;
				// t*2-1 is negative for the first half second and Lerp clamps it to 0, so the
				// multiplier holds 0.6 and then climbs to 1: at t 0.75 it is Lerp(0.6, 1, 0.5) =
				// 0.8.
				StatsManager.Instance.TimeScaleMultipler = Mathf.Lerp(0.6f, 1f, t * 2f - 1f);
				// With the default linear curve, the pitch runs from 0.9 at t 0 to 0.3 at t 1
				// before the line below sets it to 1.
				SoundManager.Instance.SetBGMusicPitch(slowMoPitchCurve.Evaluate(0.6f - t * 0.6f) + 0.3f);
			}

			yield return 0;
		}

		SoundManager.Instance.SetBGMusicPitch(1f);
	}

	private IEnumerator FlyEndCor()
	{
		// The exit flash begins 0.5 s before the end, and the fixed 0.4 s steps after it outlast
		// the timer, so the end handler stops it first and switches the background back itself.
		while (PowerUpManager.Instance.TimeToEnd(PowerUpManager.PowerUp.Fly) > 0.5f)
		{
			yield return 0;
		}

		flySpr.transform.DOScale(new Vector3(12f, 12f, 1f), 0.4f).SetEase(Ease.InCubic);
		yield return new WaitForSeconds(0.4f);

		maskBgSpr.gameObject.SetActive(true);
		backgroundScript.SwitchToWhiteBG();
		flySpr.transform.DOScale(new Vector3(12f, 0.5f, 1f), 0.4f).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds(0.4f);

		flySpr.transform.DOScale(new Vector3(0f, 0f, 1f), 0.4f).SetEase(Ease.InCubic);
		yield return new WaitForSeconds(0.4f);

		yield return 0;

		backgroundScript.SwitchToNormalBG();
		maskBgSpr.gameObject.SetActive(false);
		flySpr.gameObject.SetActive(false);
	}

	private IEnumerator FlyCor()
	{
		flySpr.gameObject.SetActive(true);
		flySpr.transform.localScale = Vector3.zero;
		// Centres the flash on the character at z -9.
		Vector3 charPos = CharacterDot.Instance.transform.position;
		flySpr.color = Color.white;
		charPos.z = -9f;
		flySpr.transform.position = charPos;

		// Opens as a thin vertical bar (0.5 by 12) in 0.1 s, then widens to 12 by 12. After the
		// background turns white, it collapses to a horizontal bar and then to nothing. Each wait
		// matches its tween's length, 1.3 s in all.
		flySpr.transform.DOScale(new Vector3(0.5f, 12f, 1f), 0.1f).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(0.1f);

		flySpr.transform.DOScale(new Vector3(12f, 12f, 1f), 0.4f).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds(0.4f);

		maskBgSpr.gameObject.SetActive(true);
		backgroundScript.SwitchToWhiteBG();
		flySpr.transform.DOScale(new Vector3(12f, 0.5f, 1f), 0.4f).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds(0.4f);

		flySpr.transform.DOScale(new Vector3(0f, 0f, 1f), 0.4f).SetEase(Ease.InCubic);
		yield return new WaitForSeconds(0.4f);

		yield return 0;

		flySpr.gameObject.SetActive(false);
	}

	


	private IEnumerator ObstacleEndCor()
	{

		// Waits for the last second, or stops waiting at once when TimeToEnd returns -1 because
		// the power-up is gone.
		while (PowerUpManager.Instance.TimeToEnd(PowerUpManager.PowerUp.ObstacleDestroy) > 1f)
		{
			yield return 0;
		}

		// Renderer.material gives this renderer its own material instance, which BGColorManip also
		// edits.
		Material backgroundMaterial = backgroundScript.gameObject.GetComponent<Renderer>().material;
		float t = 0f;

		// The colour loop never ends by itself and would keep overwriting the vignette and alpha
		// this fade animates, so it is stopped first.
		StopCor(colorCor);
		colorCor = null;
		// Fades from whatever the loop left, over about one second, to a black vignette, a
		// transparent sprite and the initial pattern scale.
		Color startColor = backgroundMaterial.GetColor("_VignetteColor");
		float alphaSprStart = obstacleSpr.color.a;
		Vector2 startPatternScale = backgroundScript.PatternScale;
		bool hiddenTeeth = false;

		while (t < 1f)
		{
			t += Time.deltaTime;
			backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(startColor, Color.black, t));
			Color c = obstacleSpr.color;
			c.a = Mathf.Lerp(alphaSprStart, 0f, t);
			obstacleSpr.color = c;
			backgroundScript.PatternScale = Vector2.Lerp(startPatternScale, initialPatternScale, t);

			// Teeth are hidden once, when the fade is 40 percent through.
			if (!hiddenTeeth && t > 0.4f)
			{
				hiddenTeeth = true;
				teethLogic.HideTeethAndDeactivateObj();
			}
			
			yield return 0;
		}
		
		yield return 0;
	}

	private IEnumerator ObstacleDestroyCor()
	{
		// Captured so the zoom finishes back at the starting size.
		float orthographicSize = backgroundScript.m_bgCamera.orthographicSize;
		float t = 0f;
		float t2 = 0f;

		// Random shake offset within 0.55 of the background's resting point (100, 0).
		Vector2 randCircle = UnityEngine.Random.insideUnitCircle * (UnityEngine.Random.value > 0.5f ? 1 : -1) * 0.55f;

		obstacleSpr.gameObject.SetActive(true);
		teethLogic.gameObject.SetActive(true);
		teethLogic.ShowTeeth();

		while (t < 1f)
		{
			t += Time.deltaTime;

			// The first half zooms in by 2 at t*6, reaching the smaller size near t 0.17 and
			// holding it, since Lerp clamps. The second half zooms back out, shrinks the pattern
			// to 0.5555556 of its initial scale, and starts the colour loop once.
			if (t > 0.5f)
			{
				backgroundScript.m_bgCamera.orthographicSize = Mathf.Lerp(orthographicSize - 2f, orthographicSize, (t - 0.5f) * 2f);
				backgroundScript.PatternScale = Vector2.Lerp(initialPatternScale, initialPatternScale * 0.5555556f, (t - 0.5f) * 2f);
				if (colorCor == null) colorCor = StartCoroutine(BGColorManip());
			}
			else 
			{
				backgroundScript.m_bgCamera.orthographicSize = Mathf.Lerp(orthographicSize, orthographicSize - 2f, t * 6f);
			}
			
			// Between t 0.01 and 0.7 the background eases toward the random point. A new point is
			// picked whenever t2 passes 1, about every 0.2 s. The z tilt is taken at random from
			// -1, -0.5, 0 or 0.5 degrees.
			if (t > 0.01f && t < 0.7f)
			{
				t2 += Time.deltaTime * 5f;
				backgroundScript.transform.position = Vector3.Lerp (backgroundScript.transform.position, new Vector3(100f + randCircle.x, randCircle.y, 0f), t2);

				Vector3 rotV = backgroundScript.transform.rotation.eulerAngles;

				if (t2 > 1f)
				{
					t2 = 0f;
					randCircle = UnityEngine.Random.insideUnitCircle * (UnityEngine.Random.value > 0.5f ? 1 : -1) * 0.55f;
				}
				rotV.z = UnityEngine.Random.Range(-2,2) * 0.5f;

				// A Lerp factor of 1 simply sets the target rotation.
				backgroundScript.transform.rotation = Quaternion.Lerp(backgroundScript.transform.rotation, Quaternion.Euler(rotV), 1f);
			}
			else if (t > 0.7f)
			{
				// After the shake window, the background snaps to the resting point with no tilt.
				backgroundScript.transform.position = Vector3.right * 100f;
				backgroundScript.transform.rotation = Quaternion.identity;
			}

			yield return 0;
		}
	}

	private IEnumerator BGColorManip()
	{
		// First fades the sprite alpha in to 0.325 over about a third of a second. Then it halves
		// the alpha while the vignette goes from black to vignetteColor. Last, it loops until
		// stopped.
		float t = 0f;

		while (t < 1f)
		{
			t += Time.deltaTime * 3f;
			Color c = obstacleSpr.color;
			c.a = Mathf.Lerp(0f, 0.325f, t);

			obstacleSpr.color = c;
			yield return 0;
		}

		Material backgroundMaterial = backgroundScript.gameObject.GetComponent<Renderer>().material;

		t = 0f;

		while (t < 1f)
		{
			t += Time.deltaTime * 3f;
			Color c = obstacleSpr.color;
			c.a = Mathf.Lerp(0.325f, 0.1625f, t);

			backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(Color.black, vignetteColor, t));
			obstacleSpr.color = c;
			yield return 0;
		}

		while (true)
		{
			// t carries on from just past 1. Repeat wraps it, so the 0-1-0 curve pulses alpha
			// between 0.1625 and 0.39 and the vignette toward blue, once every 3 s.
			t += Time.deltaTime / 3f;
			Color c = obstacleSpr.color;
			c.a = Mathf.Lerp(0.1625f, 0.39000002f, obstacleDestrColorCurve.Evaluate(Mathf.Repeat(t, 1f)));

			obstacleSpr.color = c;

			backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(vignetteColor, Color.blue, obstacleDestrColorCurve.Evaluate(Mathf.Repeat(t, 1f))));
			yield return 0;
		}
	}

	/// <summary>
	/// Default curves: a 0-1-0 pulse for the colour loop and a straight 0-to-1 line for pitch. Both
	/// are public fields, so Inspector values may replace them.
	/// </summary>
	public AnimationCurve obstacleDestrColorCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f) });
	public AnimationCurve slowMoPitchCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) });

	private readonly Color vignetteColor = new Color(0.800f, 0.40156862f, 0.09411765f);
}
