/*
 * Drives the game through whole launches and scripted input to check how saved values load and
 * migrate, how touch, release and resume move the game between states, how segments are spawned
 * and unlocked, and how sound, language and visual effects respond. Run.Launch starts a test, and
 * Host.Quit followed by Run.Launch(fresh: false) relaunches on the same PlayerPrefs, so that pair
 * is how every test checks what survives a session. Input goes through Run.Do command strings in
 * viewport coordinates. The asserts search Run.Log for the game's log lines and read state through
 * the game's singletons.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests
{
	/// <summary>Launches on the given saved values only (no version markers unless given).</summary>
	static void LaunchWith(Action prefs)
	{
		Run.Launch();
		// Clearing after the first launch drops everything that launch wrote, version markers
		// included, so the relaunch reads only what the prefs callback sets.
		PlayerPrefs.DeleteAll();
		prefs();
		// Saving before the relaunch makes the values written by the callback the ones that the
		// fresh: false load reads.
		PlayerPrefs.Save();
		Run.Launch(fresh: false);
	}

	static string Shown()
	{
		// FindObjectsOfType returns only active objects, so this names the one hint variant now on
		// screen; Single fails the test if none or several are active.
		return Object.FindObjectsOfType<Language>().Single().name;
	}

	static Tile[] Active(TilesManager tiles)
	{
		// Sorted bottom to top by world y, so index 0 is the lowest tile and neighbours in the
		// array are neighbours on screen.
		return tiles.m_activeTileHolder.GetComponentsInChildren<Tile>().OrderBy(t => t.transform.position.y).ToArray();
	}

	[Fact]
	public void OldVersionScoresAreMigratedOnceWithoutEula()
	{
		LaunchWith(() =>
		{
			// The version marker makes this an install whose plain-int totals and high score are
			// carried over, and which skips the EULA.
			PlayerPrefs.SetInt("__VERSION1_1_0", 1);
			PlayerPrefs.SetInt("totaldistance", 4321);
			PlayerPrefs.SetInt("__Highscores", 321);
		});
		Assert.Equal(E_GameState.BeforeGameplay, GameManager.Instance.GameState);
		Assert.Null(Object.FindObjectOfType<EulaScreenManager>());
		Assert.Equal(4321, StatsManager.Instance.TotalDistance);
		Assert.Equal(321, StatsManager.Instance.HighScore);

		// Changing the old key after the migration has no effect on the next load, which shows the
		// migration runs only once.
		PlayerPrefs.SetInt("__Highscores", 999);
		Host.Quit();
		Run.Launch(fresh: false);
		Assert.Equal(321, StatsManager.Instance.HighScore);
	}

	[Theory]
	[InlineData(130001, 1001, false, 0, 0, 1001)]
	[InlineData(200000, 5, true, 1500, 5, 0)]
	public void VersioningReplacesLargeTotalsAndSetsAsideLargeHighScores(int total, int high, bool unlocked15, int expectedTotal, int expectedHigh, int expectedTampered)
	{
		LaunchWith(() =>
		{
			PlayerPrefs.SetInt("totaldistance", total);
			PlayerPrefs.SetInt("__Highscores", high);
			if (unlocked15)
				PlayerPrefs.SetInt("__is_unlockedSegment15", 1);
		});
		StatsManager stats = StatsManager.Instance;
		Assert.Equal(new[] { expectedTotal, expectedHigh, expectedTampered }, new[] { stats.TotalDistance, stats.HighScore, stats.HighScoreTampered });
	}

	[Fact]
	public void TouchStartsHoldingScrollsAndScoresReleasePausesTouchResumes()
	{
		Run.Launch();
		PlayerPrefs.SetString("__DailyReport", "0");
		Transform pressMe = Object.FindObjectOfType<TweenShowDot>().transform;
		Transform circle = Object.FindObjectOfType<TweenShowCircle>().transform;
		// Touch at the centre, move 0.03 of the width to the left and hold for two seconds, so
		// that the dot follows the finger sideways while the camera climbs.
		Run.Do("touch 0.5 0.5", "move 0.47 0.5", "wait 2");
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);
		Assert.Contains("GA: event GameStarted /", Run.Log);
		Assert.Contains("GA: event GameStartedUnique /", Run.Log);
		Assert.Contains("GA: event HighScoreUnique /", Run.Log);
		Vector3 dot = CharacterDot.Instance.transform.position;
		// The viewport is 7.44 world units across, so -0.03 of it puts the dot about 0.22 units
		// left of centre.
		Assert.Equal(-0.03f * 7.44f, dot.x, 2);
		Assert.True(Camera.main.transform.position.y > 3f);
		// Score is the dot's height rounded to a whole number.
		Assert.Equal(Convert.ToInt32(dot.y), StatsManager.Instance.Score);
		// Time scale rises with score as 1 + Score/500; for example, a score of 250 gives 1.5.
		Assert.Equal(1f + StatsManager.Instance.Score / 500f, Time.timeScale, 4);

		Run.Do("release", "wait 1");
		Assert.Equal(E_GameState.Pause, GameManager.Instance.GameState);
		Assert.Contains("Audio: pause music", Run.Log);
		// After release, the press-me dot and circle tween in above half scale as the resume
		// prompt.
		Assert.True(pressMe.localScale.x > 0.5f && circle.localScale.x > 0.5f);

		Run.TouchDot();
		Run.Do("wait 1.5");
		Assert.Equal(E_GameState.Gameplay, GameManager.Instance.GameState);
		// After the resume they have shrunk back to near zero.
		Assert.True(Math.Abs(pressMe.localScale.x) < 0.05f && Math.Abs(circle.localScale.x) < 0.05f);

		Host.Quit();
		Run.Launch(fresh: false);
		Run.Do("touch 0.5 0.5");
		Assert.Contains("GA: event GameStarted /", Run.Log);
		// After a relaunch the Unique events are not logged again, so their once-only record
		// outlives the session.
		Assert.DoesNotContain("Unique", Run.Log);
	}

	[Fact]
	public void ScoreSetsTimeScaleOnlyWhenItChanges()
	{
		Run.Launch();
		StatsManager stats = StatsManager.Instance;
		// 250 gives 1.5. Setting the same 250 again leaves a hand-set 1 alone, so the setter
		// writes only when the score changes. With a multiplier of 2, a score of 500 gives (1 +
		// 500/500) × 2 = 4.
		stats.Score = 250;
		Assert.Equal(1.5f, Time.timeScale, 4);
		Time.timeScale = 1f;
		stats.Score = 250;
		Assert.Equal(1f, Time.timeScale, 4);
		stats.TimeScaleMultipler = 2f;
		stats.Score = 500;
		Assert.Equal(4f, Time.timeScale, 4);
	}

	[Fact]
	public void OpeningPatchThenUnlockedSegmentsNeverTwiceInARowAndRecycled()
	{
		Run.Launch();
		TilesManager tiles = Object.FindObjectOfType<TilesManager>();
		Tile[] active = Active(tiles);
		// The opening patch is four tiles: Segment0 at the bottom, and above it a startup segment
		// that is never a mirrored one.
		Assert.Equal(4, active.Length);
		Assert.Equal(E_TileId.Segment0, active[0].m_id);
		Assert.NotNull(active[1].GetComponent<SegmentStartup>());
		Assert.DoesNotContain("_mirror", active[1].name);
		Assert.Equal(11, tiles.m_nonActiveTileHolder.childCount + active.Length); // Segment0, two of each of Segment1, 2, 2_mirror, 3, 3_mirror
		// Each spawn is counted in PlayerPrefs under "Spawned" plus the id.
		Assert.Equal(1, PlayerPrefs.GetInt("SpawnedSegment0"));

		// Six seconds of play carry the opening tiles off screen, so they are recycled.
		Run.Play(6f);
		active = Active(tiles);
		Assert.DoesNotContain(active, t => t.m_id == E_TileId.Segment0);
		// Mirror variants are folded into their base name, so the no-repeat rule is checked on
		// base segments and not on exact variants.
		string[] bases = active.Select(t => t.m_id.ToString().Replace("_mirror", "")).ToArray();
		Assert.All(bases, b => Assert.Contains(b, new[] { "Segment1", "Segment2", "Segment3" }));
		for (int i = 1; i < bases.Length; i++)
			Assert.NotEqual(bases[i - 1], bases[i]);
		// More than three spawns across the three bases shows that new tiles kept arriving.
		Assert.True(new[] { "Segment1", "Segment2", "Segment3" }.Sum(b => PlayerPrefs.GetInt("Spawned" + b)) > 3);
		// Segment0 is kept inactive in the non-active holder for reuse instead of being destroyed;
		// passing true includes inactive children so the lookup can find it.
		Assert.Contains(tiles.m_nonActiveTileHolder.GetComponentsInChildren<Tile>(true), t => t.m_id == E_TileId.Segment0 && !t.gameObject.activeSelf);
	}

	[Fact]
	public void TheWeightsGoToTheLatestUnlockedSegmentsThatDifferFromTheTopOne()
	{
		Run.Launch();
		TilesManager tiles = Object.FindObjectOfType<TilesManager>();
		tiles.m_lastestTilesProb = new[] { 1f }; // the latest segment other than the top one, always
		// Counts are taken before play, so only spawns from this run are compared.
		int[] before = new[] { "Segment1", "Segment2", "Segment3" }.Select(b => PlayerPrefs.GetInt("Spawned" + b)).ToArray();
		Run.Play(8f);
		int[] after = new[] { "Segment1", "Segment2", "Segment3" }.Select(b => PlayerPrefs.GetInt("Spawned" + b)).ToArray();
		// With all weight on the latest segment that differs from the top one, Segment1 is never
		// picked while Segment2 and Segment3 both grow.
		Assert.Equal(before[0], after[0]);
		Assert.True(after[1] > before[1] && after[2] > before[2]);

		// Weights for every eligible segment: a roll past their sum still lands on one of them.
		tiles.m_lastestTilesProb = new[] { 0.1f, 0.1f };
		Run.Play(8f);
		// Two weights of 0.1 leave most rolls past their sum, yet more than two spawns follow and
		// nothing throws.
		Assert.True(new[] { "Segment1", "Segment2", "Segment3" }.Sum(b => PlayerPrefs.GetInt("Spawned" + b)) > after.Sum() + 2);
		Assert.DoesNotContain("Exception", Run.Log);
	}

	[Fact]
	public void UnlockProgressUnlocksSegment15ForTheNextLoad()
	{
		Run.Launch();
		TilesManager tiles = Object.FindObjectOfType<TilesManager>();
		// 100 points of progress fall short of the target, and progress keeps its 100. Another 60
		// makes 160, which is enough, so the unlock resets progress to 0 and leaves no next tile
		// to unlock.
		StatsManager.Instance.Score = 100;
		tiles.UpdateProgressScore();
		Assert.False(tiles.UnlockNextTileAndResetProgress());
		Assert.Equal(100, tiles.ProgressScore);
		StatsManager.Instance.Score = 60;
		tiles.UpdateProgressScore();
		Assert.True(tiles.UnlockNextTileAndResetProgress());
		Assert.Equal(0, tiles.ProgressScore);
		Assert.Null(tiles.TileToUnlock);

		// The unlock is saved, so after a relaunch Segment15 is among the gameplay ids and a tile
		// of it exists, even while inactive.
		Host.Quit();
		Run.Launch(fresh: false);
		tiles = Object.FindObjectOfType<TilesManager>();
		Assert.Contains(E_TileId.Segment15, tiles.m_gameplayTilesId);
		Assert.Contains(tiles.GetComponentsInChildren<Tile>(true), t => t.m_id == E_TileId.Segment15);
	}

	[Fact]
	public void SoundButtonTogglesRemembersAndMusicFollowsThePlay()
	{
		Run.Launch();
		// Tapping the sound button at 0.85, 0.92 before play turns sound off, so the short play
		// that follows starts no music.
		Run.Do("tap 0.85 0.92", "touch 0.5 0.5", "wait 0.5", "release");
		Assert.False(SoundManager.Instance.IsSound);
		// The default of 1 in the read means a missing key would count as on; the stored 0 is what
		// turns sound off.
		Assert.Equal(0, PlayerPrefs.GetInt("__sounds", 1));
		Assert.DoesNotContain("Audio: play music", Run.Log);

		Host.Quit();
		Run.Launch(fresh: false);
		SoundButton button = Object.FindObjectOfType<SoundButton>();
		// After the relaunch the button shows its off state from the stored value.
		Assert.True(button.m_soundOff.activeSelf && !button.m_soundOn.activeSelf);
		Run.Do("tap 0.85 0.92", "touch 0.5 0.5", "wait 1.5", "release", "wait 1");
		Assert.True(SoundManager.Instance.IsSound);
		Assert.True(button.m_soundOn.activeSelf && !button.m_soundOff.activeSelf);
		Run.TouchDot();
		Run.HitEdge();
		// Only the music lines are kept, with their log prefix stripped, to check their order:
		// play on touch, pause on release, play on resume, stop on the loss.
		string audio = string.Join(",", Run.Log.Split('\n').Where(l => l.Contains("music")).Select(l => l.Trim().Replace("[Log] Audio: ", "")));
		Assert.Equal("play music,pause music,play music,stop music", audio);
		Assert.Contains("Audio: play game_over", Run.Log);
	}

	[Fact]
	public void FirstRunTakesSystemLanguageAndTheButtonCyclesIt()
	{
		try
		{
			// A first run with French as the system language selects FR, and the texts, the title
			// texture and the hint all follow it.
			Run.Launch(language: SystemLanguage.French);
			LanguageManager manager = Object.FindObjectOfType<LanguageManager>();
			Assert.Equal("FR", manager.language.text);
			Assert.Equal("reste sur", GameObject.Find("game_stay_on").GetComponent<TextMesh>().text);
			Assert.Same(Resources.Load<Texture>("Lang/fr/title"), GameObject.Find("Title").GetComponent<Renderer>().sharedMaterial.mainTexture);
			Assert.Equal("HintFR", Shown());

			// The button steps FR to DE; German has no hint of its own, so the English one is
			// shown.
			Run.Do("tap 0.15 0.92");
			Assert.Equal("DE", manager.language.text);
			Assert.Equal("HintEN", Shown());

			Host.Quit();
			Run.Launch(fresh: false);
			manager = Object.FindObjectOfType<LanguageManager>();
			Assert.Equal("DE", manager.language.text);
			// Three taps from DE land on ES, and one more wraps round to EN.
			Run.Do("tap 0.15 0.92", "tap 0.15 0.92", "tap 0.15 0.92");
			Assert.Equal("ES", manager.language.text);
			Assert.Equal("HintES", Shown());
			Run.Do("tap 0.15 0.92");
			Assert.Equal("EN", manager.language.text);
			Assert.Equal("stay on", GameObject.Find("game_stay_on").GetComponent<TextMesh>().text);
		}
		finally
		{
			// Restored in finally so that later launches see English whatever happens here.
			Application.systemLanguage = SystemLanguage.English;
		}
	}

	[Fact]
	public void StoredValuesSurviveAndTamperedOnesReadZeroWithCheater()
	{
		Run.Launch();
		StatsManager.Instance.HighScore = 42;
		StatsManager.Instance.SaveHighScoreToPrefs();
		// The stored high score is encrypted, so the plain number does not appear in the stored
		// string.
		Assert.DoesNotContain("42", PlayerPrefs.GetString("__HighscoresPlay"));
		// Kept with AES under the (placeholder) 32-byte key; a value kept with RC2 by an older version still reads.
		Aes aes = Aes.Create();
		aes.Key = new byte[32];
		// The plain text holds the value twice around a separator, and loading compares the two
		// halves.
		Assert.Equal("42|::AAA::|42", Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(PlayerPrefs.GetString("__HighscoresPlay")), new byte[16])));
		RC2 rc2 = RC2.Create();
		rc2.Key = new byte[5];
		// A value in the older form, the CRIMSON prefix followed by Base64 RC2 text, is still read
		// on the next launch and gives 7.
		PlayerPrefs.SetString("totaldistancePlay", "CRIMSON" + Convert.ToBase64String(rc2.EncryptEcb(Encoding.UTF8.GetBytes("7|::AAA::|7"), PaddingMode.PKCS7)));
		Host.Quit();
		Run.Launch(fresh: false);
		Assert.Equal(42, StatsManager.Instance.HighScore);
		Assert.Equal(7, StatsManager.Instance.TotalDistance);

		// Halves that disagree, 42 and 43, load as 0 and log CHEATER with both halves.
		PlayerPrefs.SetString("__HighscoresPlay", new SimpleAES().Encrypt("42|::AAA::|43"));
		// Text after the prefix that is not valid data also loads as 0, and the CHEATER line has
		// nothing after it.
		PlayerPrefs.SetString("totaldistancePlay", "CRIMSONnot-a-value");
		Host.Quit();
		Run.Launch(fresh: false);
		Assert.Equal(0, StatsManager.Instance.HighScore);
		Assert.Equal(0, StatsManager.Instance.TotalDistance);
		Assert.Contains("[Error] CHEATER 42::43", Run.Log);
		Assert.Contains("[Error] CHEATER " + Environment.NewLine, Run.Log);
	}

	[Fact]
	public void PlayAndPauseEffectsChangeWhatTheySet()
	{
		Run.Launch();
		Material shelter = Object.FindObjectOfType<InitialPinkShelterAnim>().GetComponent<Renderer>().material;
		// Before play the shelter's clip height is below 5 and its line is hidden, while the
		// startup segment's line uses the fading clip shader with a large fill.
		Assert.True(shelter.GetFloat("_MaxY") < 5f && shelter.GetFloat("_ShowLine") == 0f);
		SegmentStartup startup = Object.FindObjectOfType<SegmentStartup>();
		Material line = startup.GetComponentInChildren<MeshRenderer>().material;
		Assert.Equal("Custom/SolidFadeClip", line.shader.name);
		Assert.True(line.GetFloat("_Fill") > 5f);
		Background background = Object.FindObjectOfType<Background>();
		Color up = background.GetComponent<Renderer>().material.GetColor("_ColorUp");
		Transform shake = Object.FindObjectOfType<TweenSocialButtonShake>().transform;
		GUIAdjuster slot = GameObject.FindWithTag("RemoveAdsButton").GetComponent<GUIAdjuster>();
		// Visible world height is 7.44 × 1920 / 1080, about 13.23 units; it turns viewport offsets
		// into world distances.
		float height = 7.44f * 1920f / 1080f, angle = 0f;

		Run.Play(2f);
		Run.Do("release");
		// Over 90 frames this keeps the largest swing of the social button's z angle, folded into
		// -180..180 by DeltaAngle; it should peak between 9 and about 10 degrees.
		for (int i = 0; i < 90; i++, Host.Frame())
			angle = Math.Max(angle, Math.Abs(Mathf.DeltaAngle(0f, shake.localEulerAngles.z)));
		Assert.InRange(angle, 9f, 10.01f);
		Assert.True(shelter.GetFloat("_MaxY") == 5f && shelter.GetFloat("_ShowLine") == 1f);
		// Unity's overloaded == treats a destroyed component as null, so this checks that the
		// startup segment was destroyed.
		Assert.True(startup == null);
		Assert.Equal("Custom/Solid Color", line.shader.name);
		Assert.Equal(0f, line.GetFloat("_Fill"));
		Assert.True(Object.FindObjectOfType<TweenShowTxt>().transform.localPosition.y < 1f); // built at 2.8
		Material bg = background.GetComponent<Renderer>().material;
		// During play the background texture has scrolled and its top colour has changed.
		Assert.NotEqual(0f, bg.mainTextureOffset.y);
		Assert.NotEqual(up, bg.GetColor("_ColorUp"));
		// The slot's offset from the camera centre is (viewport y − 0.5) × height: 0.3 of the
		// height at first, and 0.2 after m_Yviewport is set to 0.7.
		Assert.Equal(0.3f * height, slot.transform.position.y - Camera.main.transform.position.y, 3);
		slot.m_Yviewport = 0.7f;
		Run.Do("tap 0.15 0.5", "wait 1.6");
		Assert.Equal(0.2f * height, slot.transform.position.y - Camera.main.transform.position.y, 3);

		TeethLogic teeth = Object.FindObjectOfType<TeethLogic>();
		// The teeth sit raised at 0.8, and the teeth object is turned.
		Assert.Equal(0.8f, teeth.teeths[0].localPosition.y, 2);
		Assert.NotEqual(0f, teeth.transform.eulerAngles.z);
	}

	[Fact]
	public void MarkerLineAndSegment15RotatorAdjustInTheScene()
	{
		LaunchWith(() =>
		{
			// One past score of 7 from three minutes ago gives one marker.
			PlayerPrefsX.SetIntArray("_historyScores", new[] { 7 });
			PlayerPrefsX.SetStringArray("_historyTimes", new[] { DateTime.UtcNow.AddMinutes(-3).Ticks.ToString() });
			PlayerPrefs.SetInt("__is_unlockedSegment15", 1);
		});
		Transform marker = StatsManager.Instance.m_markersPlaceholder.GetChild(0);
		// Its line sits at 0.4 of the 7.44-unit width, about 2.976 units.
		Assert.Equal(0.4f * 7.44f, marker.Find("Line").position.x, 3);

		TilesManager tiles = Object.FindObjectOfType<TilesManager>();
		Tile segment15 = tiles.GetComponentsInChildren<Tile>(true).First(t => t.m_id == E_TileId.Segment15);
		// The tile is hidden until unlocked play, so it is enabled by hand to run its rotator.
		segment15.gameObject.SetActive(true);
		Transform rotator = segment15.GetComponentInChildren<Segment15TileRotator>().transform;
		float angle = rotator.localEulerAngles.z;
		Run.Do("wait 1");
		// One second turns the rotator by about one degree.
		Assert.Equal(1f, Math.Abs(Mathf.DeltaAngle(angle, rotator.localEulerAngles.z)), 1);
	}

	[Fact]
	public void DebugHelpersRunWhenAdded()
	{
		Run.Launch();
		Assert.NotNull(GameObject.Find("DEBUG").GetComponent<DebugMode>());
		// The [Error] piece count is taken before and after, so the test can check that the
		// helpers add no error lines.
		int errors = Run.Log.Split("[Error]").Length;
		GameObject probe = new GameObject("probe");
		probe.transform.position = new Vector3(1f, 2f, 0f);
		probe.AddComponent<MeshRenderer>();
		probe.AddComponent<test>();
		probe.AddComponent<Camera>();
		probe.AddComponent<TeshShaderCamera>().transparentShader = Shader.Find("Custom/Texture Alpha");
		Run.Do("wait 0.05");
		// The probe placed at (1, 2, 0) is expected to log (1.5, 2.5, 0.5), 0.5 off on each axis.
		Assert.Contains("[Log] (1.5, 2.5, 0.5)", Run.Log);
		Assert.Equal(errors, Run.Log.Split("[Error]").Length);
	}
}
