/*
 * xUnit tests that drive the whole game through Run, which launches it, plays, loses and feeds
 * scripted input such as taps, moves and waits. They then check the game state, the objects in the
 * scene, PlayerPrefs keys and the lines in Run.Log. They cover losing, the continue offer and its
 * video, the game-over screen and restart, distance markers and their time texts, the reward
 * logic, the rate-me prompt and the about screen. Every test begins with Run.Launch and reads
 * shared singletons such as GameManager.Instance, so each test relies on the launch to reset that
 * state. Times stored in prefs are UTC ticks written as strings, which Ago produces.
 */
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameOverTests
{
	/// <summary>
	/// Gives the UTC tick count for the moment `seconds` ago; the tests store it as a string under
	/// keys such as _installTime and __x2, which the game reads as past times.
	/// </summary>
	static long Ago(double seconds) { return DateTime.UtcNow.AddSeconds(-seconds).Ticks; }

	static GameManager Game { get { return GameManager.Instance; } }

	/// <summary>
	/// The camera that InputManager currently sends touches through; the tests check which camera
	/// holds input after each screen opens or closes.
	/// </summary>
	static Camera InputCamera { get { return Game.GetComponent<InputManager>().m_controllerCamera; } }

	/// <summary>
	/// Reading .material gives the first renderer under the active tiles its own copy; the copy's
	/// alpha shows how far the tiles have faded.
	/// </summary>
	static Material TileMaterial() { return Game.m_tilesManager.m_activeTileHolder.GetComponentsInChildren<Renderer>().First().material; }

	[Fact]
	public void LosingOffersContinueThatResurrectsOrEndsTheRunAndNoVideoMeansStraightGameOver()
	{
		Run.Launch();
		Background background = Object.FindObjectOfType<Background>();
		// Captured before losing: the background's look must differ from this colour now and match
		// it once the run is lost.
		Color gameOverLook = background.m_gameOverMaterial.GetColor("_ColorUp");
		Assert.NotEqual(gameOverLook, background.GetComponent<Renderer>().material.GetColor("_ColorUp"));
		Run.Play(1f);
		// These steps must leave the slow-motion power-up running, so that losing can be shown to
		// end it.
		Run.Do("release", "wait 2.5", "tap 0.15 0.4");
		Run.TouchDot();
		Run.Do("wait 1");
		Assert.True(PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUp.SlowMotion));
		// Touching an edge loses: the game-over sound plays, the main camera's Animation starts,
		// the background takes the game-over colour and every power-up stops.
		Run.HitEdge();
		Assert.Contains("Audio: play game_over", Run.Log);
		Assert.True(Camera.main.GetComponent<Animation>().isPlaying);
		Assert.Equal(gameOverLook, background.GetComponent<Renderer>().material.GetColor("_ColorUp"));
		Assert.False(PowerUpManager.Instance.IsAnyPowerUpActived());
		// 0.3 s after the loss, the game offers a continue, in the Resurrect state with its screen
		// shown.
		Run.Do("wait 0.3");
		Assert.Equal(E_GameState.Resurrect, Game.GameState);
		Assert.NotNull(Object.FindObjectOfType<ContinueScreenManager>());

		// Accepting the continue plays a rewarded video, closes the screen, returns input to the
		// main camera and puts the camera at the dot's height to two decimals; touching the dot
		// then resumes play.
		Run.Do("tap 0.5 0.4", "wait 0.1");
		Assert.Contains("IronSource: showRewardedVideo", Run.Log);
		Assert.Null(Object.FindObjectOfType<ContinueScreenManager>());
		Assert.Same(Camera.main, InputCamera);
		Assert.Equal(Camera.main.transform.position.y, CharacterDot.Instance.transform.position.y, 2);
		Run.TouchDot();
		Run.Do("wait 1");
		Assert.Equal(E_GameState.Gameplay, Game.GameState);

		// The right edge where the Remove Ads button lies over it loses as well.
		Run.Do("move 0.85 0.8", "wait 0.05");
		Assert.Equal(E_GameState.Resurrect, Game.GameState);
		// Tapping at 0.5 0.2 declines the continue; the rank screen is still absent 0.9 s later
		// and present 0.4 s after that, in the GameOver state.
		Run.Do("wait 0.3", "tap 0.5 0.2");
		Assert.Equal(E_GameState.BeforeGameOver, Game.GameState);
		Run.Do("wait 0.9");
		Assert.Null(Object.FindObjectOfType<GameOverRankManager>());
		Run.Do("wait 0.4");
		Assert.Equal(E_GameState.GameOver, Game.GameState);
		Assert.NotNull(Object.FindObjectOfType<GameOverRankManager>());

		// With no video to show, losing skips the continue offer and reaches GameOver within a
		// further 2 s; NoFill is static, so the finally block restores it for the other tests.
		IronSource.NoFill = true;
		try
		{
			Run.Launch();
			Run.Play(1f);
			Run.HitEdge();
			Run.Do("wait 0.3");
			Assert.Equal(E_GameState.BeforeGameOver, Game.GameState);
			Assert.Null(Object.FindObjectOfType<ContinueScreenManager>());
			Run.Do("wait 2");
			Assert.Equal(E_GameState.GameOver, Game.GameState);
		}
		finally
		{
			IronSource.NoFill = false;
		}
	}

	[Fact]
	public void GameOverRecordsTheRunAndPlayAgainRestartsEverything()
	{
		Run.Launch();
		Run.Do("tap 0.15 0.08");
		// Stored progress of 145 plus this run's score must unlock Segment15, play level_unlocked
		// and reset ProgressScore to 0.
		PlayerPrefs.SetInt("ProgressScore", 145);
		Run.Play(3f);
		Run.HitEdge();
		// Declining the continue and waiting 0.6 s leaves the tiles partly faded and no rank
		// screen yet; 0.8 s more brings the rank screen, with input on the GameOverCamera.
		Run.Do("wait 0.3", "tap 0.5 0.2", "wait 0.6");
		Assert.Null(Object.FindObjectOfType<GameOverRankManager>());
		Assert.InRange(TileMaterial().color.a, 0.01f, 0.99f);
		Run.Do("wait 0.8");
		Assert.NotNull(Object.FindObjectOfType<GameOverRankManager>());
		Assert.Equal("GameOverCamera", InputCamera.tag);

		// With no earlier runs, the score is at once the high score, the total distance and the
		// only history entry.
		int score = StatsManager.Instance.Score;
		Assert.True(score > 5);
		Assert.Equal(score, StatsManager.Instance.HighScore);
		Assert.Equal(score, StatsManager.Instance.TotalDistance);
		Assert.Equal(new[] { score }, PlayerPrefsX.GetIntArray("_historyScores"));
		Assert.True(Game.m_tilesManager.m_allTiles.Single(t => t.m_tile.m_id == E_TileId.Segment15).IsUnlocked);
		Assert.Equal(0, PlayerPrefs.GetInt("ProgressScore"));
		Assert.Contains("Audio: play personal_best", Run.Log);
		Assert.Contains("Audio: play level_unlocked", Run.Log);
		// Every tile renderer and the dot's own must now use a shader whose name ends in " Alpha"
		// and be fully transparent; r.name labels a renderer that fails.
		Assert.All(Game.m_tilesManager.m_activeTileHolder.GetComponentsInChildren<Renderer>().Append(CharacterDot.Instance.GetComponent<Renderer>()),
			r => Assert.True(r.material.shader.name.EndsWith(" Alpha") && r.material.color.a == 0f, r.name));
		// The play button grows from near zero scale to over half size within 2.5 s.
		Transform play = GameObject.Find("PlayButton").transform;
		Assert.True(play.localScale.x < 0.05f);
		Run.Do("wait 2.5");
		Assert.True(play.localScale.x > 0.5f);

		// A second tap lands while the interstitial covers the screen: one restart.
		int openings = PlayerPrefs.GetInt("SpawnedSegment0");
		Run.Do("tap 0.5 0.3", "tap 0.5 0.3", "wait 1");
		Assert.Contains("IronSource: showInterstitial", Run.Log);
		// Split gives one piece more than there are separators, so Skip(1) leaves one item per
		// logged hideBanner; a log "p hideBanner q" yields "p " and " q", leaving one.
		Assert.Single(Run.Log.Split("IronSource: hideBanner").Skip(1));
		// SpawnedSegment0 rising by exactly one shows that only one new run started.
		Assert.Equal(openings + 1, PlayerPrefs.GetInt("SpawnedSegment0"));
		// After the restart, state, score, dot position, camera height and tile fade are all back
		// to their start, Segment15 is prespawned and four tiles are held.
		Assert.Equal(E_GameState.BeforeGameplay, Game.GameState);
		Assert.Null(Object.FindObjectOfType<GameOverRankManager>());
		Assert.Equal(0, StatsManager.Instance.Score);
		Assert.Equal(Vector2.zero, (Vector2)CharacterDot.Instance.transform.position);
		Assert.Equal(0f, Camera.main.transform.position.y);
		Assert.Equal(1f, TileMaterial().color.a);
		Assert.Contains("Tile prespawn Segment15", Run.Log);
		Assert.Equal(4, Game.m_tilesManager.m_activeTileHolder.childCount);
		Run.Do("wait 1.5");
		// p_loadedGamestate is read right after StartLoadingSavedGames, so the load must be
		// complete when that call returns; it must carry the same _historyScores string as
		// PlayerPrefs.
		ISavedGames cloud = RankingCloudAdapter.Instance.p_saveGameInstance;
		cloud.StartLoadingSavedGames(null);
		Assert.Equal(PlayerPrefs.GetString("_historyScores"), JSON.Parse(cloud.p_loadedGamestate)["_historyScores"].Value);

		// Quitting and launching again without a fresh start must bring the high score back.
		Host.Quit();
		Run.Launch(fresh: false);
		Assert.Equal(score, StatsManager.Instance.HighScore);
	}

	/// <summary>
	/// Picks the one active marker whose DistanceText shows score and returns its TimeText; Single
	/// throws if none or several match, and Cast&lt;Transform&gt; works because a Transform
	/// enumerates its children.
	/// </summary>
	static TextMesh MarkerTime(int score)
	{
		Transform marker = StatsManager.Instance.m_markersPlaceholder.Cast<Transform>()
			.Single(m => m.gameObject.activeSelf && m.GetComponentsInChildren<TextMesh>().Any(t => t.CompareTag("DistanceText") && t.text == score.ToString()));
		return marker.GetComponentsInChildren<TextMesh>().Single(t => t.CompareTag("TimeText"));
	}

	[Fact]
	public void NextRunShowsTheEarlierScoreAsADistanceMarker()
	{
		Run.Launch();
		Run.Lose();
		int score = StatsManager.Instance.Score;
		// Restarting after a loss must show a marker at the lost run's score, timed in seconds.
		Run.Do("tap 0.5 0.3", "wait 1");
		Assert.Matches(@"^\d+ s ago$", MarkerTime(score).text);
	}

	[Fact]
	public void MarkerTimeUsesSecondsMinutesHoursOrDays()
	{
		Run.Launch();
		// Four history entries written straight into prefs, 30.4 s, 5.5 min, 3 h 1 min and 25 h
		// old, then saved so that the relaunch finds them on file.
		PlayerPrefsX.SetIntArray("_historyScores", new[] { 2, 10, 18, 26 });
		PlayerPrefsX.SetStringArray("_historyTimes", new[] { Ago(30.4), Ago(5 * 60 + 30), Ago(3 * 3600 + 60), Ago(86400 + 3600) }.Select(t => t.ToString()).ToArray());
		PlayerPrefs.Save();
		Run.Launch(fresh: false);
		// The texts must match exactly: 30.4 s may have become anything from 30 to 39 s by the
		// check, 5.5 min reads "5 m", 3 h 1 min reads "3h" with no space, and 25 h reads "1 d".
		Assert.Matches(@"^3\d s ago$", MarkerTime(2).text);
		Assert.Equal("5 m ago", MarkerTime(10).text);
		Assert.Equal("3h ago", MarkerTime(18).text);
		Assert.Equal("1 d ago", MarkerTime(26).text);
	}

	[Theory]
	[InlineData(LanguageManager.Language.CN, "min", "5 分钟前")]
	[InlineData(LanguageManager.Language.FR, "hour", "Il y a 5 heures")]
	[InlineData(LanguageManager.Language.DE, "day", "vor 5 Tagen")]
	[InlineData(LanguageManager.Language.ES, "sec", "Hace 5 segundos")]
	[InlineData((LanguageManager.Language)9, "day", "")]
	public void MarkerTimeTextFollowsTheStoredLanguage(LanguageManager.Language language, string unit, string expected)
	{
		Run.Launch();
		// The language is stored as its int value under Language; the value 9 must give an empty
		// text.
		PlayerPrefs.SetInt("Language", (int)language);
		GameObject go = new GameObject("Time");
		go.AddComponent<TextMesh>();
		go.AddComponent<LanguageDistanceMarker>().SetTextAndScore(unit, "5");
		Assert.Equal(expected, go.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void RewardButtonPlaysAVideoAndAppliesTheChosenReward()
	{
		Run.Launch();
		// unlockNowProbability at 1, with progress stored, makes UnlockNow the reward on offer.
		Run.Tag("unlockNowProbability", "1");
		PlayerPrefs.SetInt("ProgressScore", 100);
		Run.Lose();
		RewardButtonsCtrl reward = Object.FindObjectOfType<RewardButtonsCtrl>();
		Assert.True(reward.m_rewardButton.activeSelf);
		Assert.Equal("UnlockNow", reward.m_rewardText.text);

		// Tapping the reward plays a video, unlocks Segment15, clears progress and hides the
		// button, while the game stays in GameOver.
		Run.Do("tap 0.5 0.5", "wait 0.1");
		Assert.Contains("IronSource: showRewardedVideo", Run.Log);
		Assert.True(PlayerPrefs.HasKey("__is_unlockedSegment15"));
		Assert.Equal(0, PlayerPrefs.GetInt("ProgressScore"));
		Assert.False(reward.m_rewardButton.activeSelf);
		Assert.Equal(E_GameState.GameOver, Game.GameState);
	}

	[Fact]
	public void RewardLogicChecksUnlockNowThenFastForwardThenDoubleMultipler()
	{
		Run.Launch();
		RewardLogic logic = new RewardLogic();
		Run.Tag("unlockNowProbability", "1");
		Run.Tag("fastForwardProbability", "0");
		// With unlockNowProbability at 1, 0.7 gives UnlockNow while 1 and 0.55 give Nothing, until
		// a running x2 timer makes 0.55 give UnlockNow too.
		Assert.Equal(RewardLogic.RewardType.UnlockNow, logic.DetermineRewardType(0.7f));
		Assert.Equal(RewardLogic.RewardType.Nothing, logic.DetermineRewardType(1f));
		Assert.Equal(RewardLogic.RewardType.Nothing, logic.DetermineRewardType(0.55f));
		logic.SetDoubleMultiplerTimer();
		Assert.Equal(RewardLogic.RewardType.UnlockNow, logic.DetermineRewardType(0.55f));
		// Clearing __x2 stops the x2 timer before the next checks.
		PlayerPrefs.DeleteKey("__x2");

		Run.Tag("unlockNowProbability", "0");
		Run.Tag("fastForwardProbability", "1");
		// With fastForwardProbability at 1, 0.5 gives FastForward and 0.95 gives Nothing;
		// victoryRewardType 1 turns 0.5 into DoubleMultipler, and a running x2 timer then turns it
		// into Nothing.
		Assert.Equal(RewardLogic.RewardType.FastForward, logic.DetermineRewardType(0.5f));
		Assert.Equal(RewardLogic.RewardType.Nothing, logic.DetermineRewardType(0.95f));
		Run.Tag("victoryRewardType", "1");
		Assert.Equal(RewardLogic.RewardType.DoubleMultipler, logic.DetermineRewardType(0.5f));
		logic.SetDoubleMultiplerTimer();
		Assert.Equal(RewardLogic.RewardType.Nothing, logic.DetermineRewardType(0.5f));
	}

	[Fact]
	public void DoubleMultiplerLastsItsLengthFromTheStoredStart()
	{
		Run.Launch();
		RewardLogic logic = new RewardLogic();
		Assert.False(logic.IsDoubleMultiplerOn());
		// __x2 holds the x2 start as ticks: started 100 s ago it has 499 to 500 s left, and
		// started 601 s ago it is off, so it lasts about 600 s.
		PlayerPrefs.SetString("__x2", Ago(100).ToString());
		Assert.InRange(logic.DoubleMultiplerTimeLeft(), 499, 500);
		Assert.True(logic.IsDoubleMultiplerOn());
		PlayerPrefs.SetString("__x2", Ago(601).ToString());
		Assert.False(logic.IsDoubleMultiplerOn());
	}

	[Fact]
	public void RateMeOpensAfterAQualifyingGameOverAndClosingGivesTheScreenBack()
	{
		Run.Launch();
		// An install two hours old, stored progress and victoryRewardType 1 make this loss end in
		// the RateMe state, counted once in _ratedShowTimes.
		PlayerPrefs.SetString("_installTime", Ago(7200).ToString());
		PlayerPrefs.SetInt("ProgressScore", 145);
		Run.Tag("victoryRewardType", "1");
		Run.Lose(E_GameState.RateMe);
		Assert.NotNull(Object.FindObjectOfType<RateMeScreenManager>());
		Assert.Equal(1, PlayerPrefs.GetInt("_ratedShowTimes"));

		// Closing the prompt gives input back to the GameOverCamera, in the GameOver state.
		Run.Do("tap 0.5 0.2", "wait 0.1");
		Assert.Null(Object.FindObjectOfType<RateMeScreenManager>());
		Assert.Equal("GameOverCamera", InputCamera.tag);
		Assert.Equal(E_GameState.GameOver, Game.GameState);
		// The reward's video then finds the game over: the x2 reward, not a resurrect.
		Run.Do("tap 0.5 0.5", "wait 0.1");
		Assert.True(new RewardLogic().IsDoubleMultiplerOn());
	}

	[Fact]
	public void RateMeTimeNeedsInstallAgeLastPromptScoreOrUnlockAndNoRecentAd()
	{
		Run.Launch();
		RateMeLikeMe rate = RateMeLikeMe.Instance;
		// Stores the time `seconds` ago as ticks under the given key.
		Action<string, double> at = (key, seconds) => PlayerPrefs.SetString(key, Ago(seconds).ToString());
		at("_installTime", 3700);
		at("_rateMeLastTime", 86500);
		at("_adsShownTime", 101);
		// Each limit is bracketed: install age between 3500 and 3700 s, last prompt between 86300
		// and 86500 s, last ad between 99 and 101 s, and score between 30 and 31, while a true
		// second argument lets a score of 5 pass.
		Assert.True(rate.IsRateMeTime(31, false));
		Assert.False(rate.IsRateMeTime(30, false));
		Assert.True(rate.IsRateMeTime(5, true));
		at("_adsShownTime", 99);
		Assert.False(rate.IsRateMeTime(31, false));
		at("_adsShownTime", 101);
		at("_rateMeLastTime", 86300);
		Assert.False(rate.IsRateMeTime(31, false));
		at("_rateMeLastTime", 86500);
		at("_installTime", 3500);
		Assert.False(rate.IsRateMeTime(31, false));
		at("_installTime", 3700);

		// With _ratedShowTimes at 3 the popup leads to the LikeMe state instead, and afterwards
		// IsRateMeTime stays false even with the last prompt set back to 86500 s ago.
		PlayerPrefs.SetInt("_ratedShowTimes", 3);
		rate.TryShowRateMePopup(31, false);
		Run.Do("wait 0.1");
		Assert.Equal(E_GameState.LikeMe, Game.GameState);
		Assert.NotNull(Object.FindObjectOfType<LikeMeManager>());
		at("_rateMeLastTime", 86500);
		Assert.False(rate.IsRateMeTime(31, false));
	}

	[Fact]
	public void AboutOpensAndClosesBackToPauseWithInputOnTheMainCamera()
	{
		Run.Launch();
		// Tapping at 0.5 0.92 opens About with input on the About screen's own camera; tapping at
		// 0.5 0.2 closes it into Pause, with input back on the main camera.
		Run.Do("tap 0.5 0.92", "wait 0.1");
		Assert.Equal(E_GameState.About, Game.GameState);
		AboutScreenManager about = Object.FindObjectOfType<AboutScreenManager>();
		Assert.Same(about.m_cam, InputCamera);
		Run.Do("tap 0.5 0.2", "wait 0.1");
		Assert.Equal(E_GameState.Pause, Game.GameState);
		Assert.Null(Object.FindObjectOfType<AboutScreenManager>());
		Assert.Same(Camera.main, InputCamera);
	}
}
