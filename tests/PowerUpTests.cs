/*
 * Exercises the three power-ups through their on-screen buttons. A short play and release brings
 * the owned buttons in, a tap at a button's viewport spot starts that power-up and spends one use,
 * and touching the dot resumes play. Tests follow that order, PlayThenPause, TapButton and then
 * Resume, and TapButton hands back the progress indicator its tap added, or null when it added
 * none. Indicators lists the active indicators for one power-up, and FramesWhile steps frames
 * until a use ends, so each use can be followed to its end.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using PowerUp = PowerUpManager.PowerUp;

public class PowerUpTests
{
	static PowerUpManager Manager { get { return PowerUpManager.Instance; } }

	/// <summary>Plays a moment and lets go; the owned buttons fly in from the dot and float.</summary>
	static void PlayThenPause()
	{
		// Half a second of play, then release; the 1.5 s wait gives the buttons time to land.
		Run.Do("touch 0.5 0.5", "wait 0.5", "release", "wait 1.5");
	}

	/// <summary>Touches the dot where it is now (the camera slides on a little after a pause).</summary>
	static void Resume()
	{
		Run.TouchDot();
		Run.Do("wait 0.1");
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);
	}

	/// <summary>Checks that the button has landed on its README spot, then taps there.</summary>
	static PowerUsedAnimator TapButton(PowerUp powerUp, float x, float y)
	{
		// Single fails the test unless exactly one button serves this power-up.
		PowerButtonAnimator button = Object.FindObjectsOfType<PowerButtonAnimator>().Single(b => b.GetButtonPowerUp() == powerUp);
		Vector3 spot = Camera.main.WorldToViewportPoint(button.transform.position);
		Assert.True(button.IsOnScreen());
		// The button may sit within 0.03 of the viewport of its spot on each axis.
		Assert.InRange(spot.x, x - 0.03f, x + 0.03f);
		Assert.InRange(spot.y, y - 0.03f, y + 0.03f);
		int amount = Manager.GetAvailableAmount(powerUp);
		// Indicators are taken before the tap so the one the tap adds can be told apart.
		PowerUsedAnimator[] shown = Indicators(powerUp);

		// InvariantCulture keeps a dot as the decimal point in the command whatever the machine's
		// culture.
		Run.Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", x, y));
		Assert.True(Manager.IsPowerUpActive(powerUp));
		Assert.Equal(amount - 1, Manager.GetAvailableAmount(powerUp));
		// SingleOrDefault gives null when the tap added no indicator and fails if it added more
		// than one.
		return Indicators(powerUp).Except(shown).SingleOrDefault();
	}

	static PowerUsedAnimator[] Indicators(PowerUp powerUp)
	{
		return Object.FindObjectsOfType<PowerUsedAnimator>().Where(u => u.IsPowerUpActived() && u.GetPowerUp() == powerUp).ToArray();
	}

	/// <summary>Runs frames while the condition holds, at most 10 s.</summary>
	static void FramesWhile(System.Func<bool> condition)
	{
		// 600 frames is the 10 s cap at 60 frames a second, so a condition that never clears
		// cannot hang the test.
		for (int i = 0; i < 600 && condition(); i++)
			Host.Frame();
	}

	static PowerUpEffect Effect { get { return Object.FindObjectOfType<PowerUpEffect>(); } }

	[Fact]
	public void FlyButtonLetsTheDotCrossEdgesUntilItEndsEachUseWithItsIndicator()
	{
		Run.Launch();
		Host.Quit();
		Run.Launch(fresh: false);  // two of each
		Renderer background = Effect.backgroundScript.GetComponent<Renderer>();
		Texture normalLook = background.material.mainTexture;
		PlayThenPause();
		PowerUsedAnimator used = TapButton(PowerUp.Fly, 0.15f, 0.6f);
		Assert.True(Effect.flySpr.gameObject.activeSelf);

		Resume();
		// Hitting an edge while flying does not end the game.
		Run.HitEdge();
		Run.Do("wait 1");
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);

		// Fly again while the first runs, then ObstacleDestroy: the three indicators are taken.
		Run.Do("move 0.5 0.5", "release", "wait 1.5");
		PowerUsedAnimator second = TapButton(PowerUp.Fly, 0.15f, 0.6f);
		// Both Fly indicators are active, the first ahead of the second, because OrderBy puts
		// false before true.
		Assert.Equal(new[] { used, second }, Indicators(PowerUp.Fly).OrderBy(u => u == second));
		TapButton(PowerUp.ObstacleDestroy, 0.15f, 0.5f);
		Resume();
		Run.Do("release", "wait 1.5");
		// A fourth use with three running starts without an indicator.
		Assert.Null(TapButton(PowerUp.SlowMotion, 0.15f, 0.4f));
		Assert.DoesNotContain("Exception", Run.Log);

		Resume();
		Run.Do("move 0.5 0.5");
		// Frames run until both Fly uses are over, after which their indicators and the fly sprite
		// are gone.
		FramesWhile(() => Manager.IsPowerUpActive(PowerUp.Fly));
		Assert.Empty(Indicators(PowerUp.Fly));
		Assert.False(Effect.flySpr.gameObject.activeSelf);
		// One more frame is needed before the texture check for the background to switch back.
		Host.Frame();
		Assert.Same(normalLook, background.material.mainTexture);  // the white of the flight is gone
		FramesWhile(() => Manager.IsAnyPowerUpActived());
		Assert.DoesNotContain(Object.FindObjectsOfType<PowerUsedAnimator>(), u => u.IsPowerUpActived());

		// None left: the Fly button stays away on the next pause, the others come.
		Run.Do("release", "wait 1.5");
		// With no Fly left its button stays off screen, so tapping its old spot starts nothing.
		Assert.False(Object.FindObjectsOfType<PowerButtonAnimator>().Single(b => b.GetButtonPowerUp() == PowerUp.Fly).IsOnScreen());
		Assert.True(Object.FindObjectsOfType<PowerButtonAnimator>().Single(b => b.GetButtonPowerUp() == PowerUp.SlowMotion).IsOnScreen());
		Run.Do("tap 0.15 0.6");
		Assert.False(Manager.IsAnyPowerUpActived());
	}

	[Fact]
	public void ObstacleDestroyButtonShowsTheTeethAndCountsDownOnlyInGameplay()
	{
		Run.Launch();
		PlayThenPause();
		PowerUsedAnimator used = TapButton(PowerUp.ObstacleDestroy, 0.15f, 0.5f);
		TeethLogic teeth = Effect.teethLogic;
		Assert.True(teeth.gameObject.activeSelf);
		Material bar = used.transform.Find("Progress").GetComponent<SpriteRenderer>().material;

		// The countdown does not run while paused: after a second it still reads 6 and the bar's
		// cutoff is still 0.
		Run.Do("wait 1");
		Assert.Equal(6f, Manager.TimeToEnd(PowerUp.ObstacleDestroy));
		Assert.Equal(0f, bar.GetFloat("_Cutoff"), 3);

		Resume();
		Run.HitEdge();
		Run.Do("wait 1");
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);
		// After the resume time passes, so the percent drops and the cutoff tracks 1 − percent.
		float percent = Manager.FixedPercentToEnd(PowerUp.ObstacleDestroy);
		Assert.InRange(percent, 0.2f, 0.9f);
		Assert.Equal(1f - percent, bar.GetFloat("_Cutoff"), 2);

		// Five more seconds end the use; the teeth hide and play goes on.
		Run.Do("move 0.5 0.5", "wait 5");
		Assert.False(Manager.IsPowerUpActive(PowerUp.ObstacleDestroy));
		Assert.False(used.IsPowerUpActived());
		Assert.False(teeth.gameObject.activeSelf);
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);
	}

	[Fact]
	public void SlowMotionButtonSlowsTimeAndMusicAndALossPutsThemBack()
	{
		Run.Launch();
		PlayThenPause();
		PowerUsedAnimator used = TapButton(PowerUp.SlowMotion, 0.15f, 0.4f);
		Resume();
		Run.Do("wait 2");
		AudioSource music = SoundManager.Instance.m_mainSource;
		// Slow motion cuts the time scale multiplier to about 0.6 and lowers the music pitch.
		Assert.InRange(StatsManager.Instance.TimeScaleMultipler, 0.59f, 0.65f);
		Assert.InRange(music.pitch, 0.3f, 0.9f);

		// A loss ends every power-up and puts both back to 1 at once, and a second later they are
		// still 1.
		Run.HitEdge();
		Assert.NotEqual(E_GameState.Gameplay, GameManager.Instance.GameState);
		Assert.False(Manager.IsAnyPowerUpActived());
		Assert.False(used.IsPowerUpActived());
		Assert.Equal(1f, StatsManager.Instance.TimeScaleMultipler);
		Assert.Equal(1f, music.pitch);
		Run.Do("wait 1");
		Assert.Equal(1f, StatsManager.Instance.TimeScaleMultipler);
		Assert.Equal(1f, music.pitch);
		Assert.Equal(151f, used.transform.localPosition.x);  // parked off screen
	}

	[Fact]
	public void FixedPercentToEndLeavesOutTheLastHalfSecondAndIsMinusOneWhenInactive()
	{
		Run.Launch();
		// -1 marks an inactive power-up.
		Assert.Equal(-1f, Manager.FixedPercentToEnd(PowerUp.Fly));
		Run.Do("touch 0.5 0.5");
		GameManager.Instance.PowerUpStart(PowerUp.Fly);  // 5 s in the scene
		// Started with 5 s, it reads 1 at once.
		Assert.Equal(1f, Manager.FixedPercentToEnd(PowerUp.Fly));
		Assert.Equal(-1f, Manager.FixedPercentToEnd(PowerUp.SlowMotion));

		// The percent leaves out the last half second: at 2.75 s left, (2.75 − 0.5) / (5 − 0.5) =
		// 0.5.
		FramesWhile(() => Manager.TimeToEnd(PowerUp.Fly) > 2.75f);
		Assert.InRange(Manager.FixedPercentToEnd(PowerUp.Fly), 0.49f, 0.5f);
		// At 0.5 s left the power-up is still active, yet its percent is already 0.
		FramesWhile(() => Manager.TimeToEnd(PowerUp.Fly) > 0.5f);
		Assert.True(Manager.IsPowerUpActive(PowerUp.Fly));
		Assert.InRange(Manager.FixedPercentToEnd(PowerUp.Fly), -0.01f, 0f);
		FramesWhile(() => Manager.IsPowerUpActive(PowerUp.Fly));
		Assert.Equal(-1f, Manager.FixedPercentToEnd(PowerUp.Fly));
	}

	[Fact]
	public void EachLoadGrantsOneOfEachUpToThree()
	{
		Run.Launch();
		Assert.Equal(1, Manager.GetAvailableAmount(PowerUp.Fly));
		GameManager.Instance.PowerUpStart(PowerUp.Fly);
		Assert.Equal(0, Manager.GetAvailableAmount(PowerUp.Fly));
		// With the one Fly spent, each relaunch gives one more, capped at three: 1, 2, 3, 3.
		// SlowMotion is never spent, so it runs one ahead to the same cap: 2, 3, 3, 3.
		foreach (int expected in new[] { 1, 2, 3, 3 })
		{
			Host.Quit();
			Run.Launch(fresh: false);
			Assert.Equal(expected, Manager.GetAvailableAmount(PowerUp.Fly));
			Assert.Equal(System.Math.Min(expected + 1, 3), Manager.GetAvailableAmount(PowerUp.SlowMotion));
		}
	}
}
