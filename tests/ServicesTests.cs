/*
 * Checks the game's links to outside services from inside a launched game: the country check and
 * the promoted app's ad, Google Play Games sign-in, boards and cloud saves, the analytics event
 * packs and their upload, ads, the remove-ads product, and local reminders with the parser that
 * builds them. A local HTTP Server answers the country and analytics requests with status codes
 * chosen per test and records each request with the game time it arrived, so the order and spacing
 * of retries can be measured. Other tests drive the services through scripted taps, app pause and
 * resume, and relaunches on kept PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SimpleJSON;
using SoldaRio.Internal;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ServicesTests
{
	/// <summary>
	/// Answers "US" on a free port of this machine with the codes in turn (the last repeats) and
	/// keeps each request with its game time.
	/// </summary>
	sealed class Server : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly List<KeyValuePair<float, string>> m_requests = new List<KeyValuePair<float, string>>();
		/// <summary>
		/// HttpListener prefixes must end in a slash, hence the trailing "/".
		/// </summary>
		public readonly string Url = "http://localhost:" + Run.FreePort() + "/";

		public Server(params int[] codes)
		{
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			// The listen loop runs on a pool thread; once Dispose closes the listener,
			// GetContextAsync throws and the loop returns.
			Task.Run(async () =>
			{
				while (true)
				{
					HttpListenerContext c;
					try { c = await m_listener.GetContextAsync(); }
					catch (Exception) { return; }
					// Each request is kept as method, path and body, for example "PUT /events
					// {…}".
					string request = c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
					lock (m_requests)
					{
						// Codes are used in order of arrival and the last one repeats: with 500,
						// 500, 409, 400, 200, the fifth and any later request get 200. The count
						// and the add share one lock so two requests cannot take the same code.
						c.Response.StatusCode = codes[Math.Min(m_requests.Count, codes.Length - 1)];
						m_requests.Add(new KeyValuePair<float, string>(Time.time, request));
					}
					c.Response.OutputStream.Write(new byte[] { (byte)'U', (byte)'S' }, 0, 2);
					c.Response.Close();
				}
			});
		}

		/// <summary>
		/// Copied under the lock, so callers get a snapshot that the loop cannot change while they
		/// read it.
		/// </summary>
		public KeyValuePair<float, string>[] Requests { get { lock (m_requests) return m_requests.ToArray(); } }

		public void Dispose() { m_listener.Close(); }
	}

	/// <summary>
	/// PlayerPrefs key of the first stored analytics pack.
	/// </summary>
	const string Pack1 = "MICROANALYTICS_PACK_1";

	static List<AndroidNotificationBuilder> Scheduled { get { return SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.Scheduled; } }

	static TilesManager Tiles { get { return GameManager.Instance.m_tilesManager; } }

	static void LoseAndRestart()
	{
		Run.Lose();
		// Tap restart, then wait for the new round to reach BeforeGameplay.
		Run.Do("tap 0.5 0.3", "wait 2.5");
		Assert.Equal(E_GameState.BeforeGameplay, GameManager.Instance.GameState);
	}

	[Fact]
	public void AnAllowedCountryShowsThePromotedAppsAdOnceThenGameSceneAndTheOtherAdButtonShowsIt()
	{
		using (Server server = new Server(200))
			Run.Launch(acceptEula: false, country: server.Url);
		// Splitting on the phrase and skipping the first piece leaves one piece per occurrence, so
		// the ad was shown exactly once.
		Assert.Single(Run.Log.Split("the promoted app's ad is shown").Skip(1));
		Assert.True(LoadingStaticVariable.wasInteractiveAdWatched);
		Assert.Equal(E_GameState.Eula, GameManager.Instance.GameState);
		Assert.DoesNotContain("couldn't be loaded", Run.Log);

		Run.Do("tap 0.5 0.3", "tap 0.85 0.7", "wait 1.1");
		// Accepting the EULA and tapping the other ad button gives a second close line.
		Assert.Equal(2, Run.Log.Split("InteractiveAd: closed").Length - 1);
	}

	[Fact]
	public void SignInSyncsAndShowsTheBoardsGameOverReportsAndTheNextLaunchReconnects()
	{
		Run.Launch();
		GooglePlayGamesCloud gpg = RankingCloudAdapter.Instance.p_rankingInstance;
		Assert.False(gpg.p_IsAuthenticated);
		// Tapping top left signs in, which reports the total of 0 at once.
		Run.Do("tap 0.15 0.08");
		Assert.True(gpg.p_IsAuthenticated);
		Assert.Contains("GPG: score 0 reported to TOTAL", Run.Log);
		Run.Do("tap 0.85 0.08");
		Assert.Contains("GPG: leaderboard TOTAL: 0", Run.Log);

		Run.Lose();
		long score = StatsManager.Instance.Score;
		Assert.True(score > 0);
		// The lost game's score is reported to both boards.
		Assert.Equal(score, gpg.GetRankingData(RCLeaderboard.BEST).Value.m_score);
		Assert.Equal(score, gpg.GetRankingData(RCLeaderboard.TOTAL).Value.m_score);
		Run.Do("tap 0.25 0.15", "tap 0.75 0.15");
		Assert.Contains("GPG: leaderboard BEST: " + score, Run.Log);
		Assert.Contains("GPG: leaderboard TOTAL: " + score, Run.Log);

		Host.Quit();
		Run.Launch(fresh: false);
		// The sign-in is remembered, so the next launch reconnects on its own.
		Assert.True(RankingCloudAdapter.Instance.p_rankingInstance.p_IsAuthenticated);
	}

	[Fact]
	public void AFlaggedRestartSavesToTheCloudAndAfterSignInTheCloudSaveIsLoadedAndApplied()
	{
		Run.Launch();
		Run.Do("tap 0.15 0.08");
		LoseAndRestart();
		Assert.Contains("GPG: game saved", Run.Log);
		ISavedGames cloud = RankingCloudAdapter.Instance.p_saveGameInstance;
		cloud.StartLoadingSavedGames(null);
		// After loading, p_loadedGamestate holds the saved JSON.
		JSONNode save = JSON.Parse(cloud.p_loadedGamestate);
		// __CORRECTNESS 123 marks a save as the game's own; the merge test shows data without it
		// is rejected.
		Assert.Equal(123, save["__CORRECTNESS"].AsInt);
		Assert.Equal(PlayerPrefs.GetString("_historyScores"), save["_historyScores"].Value);
		// Another device has unlocked the last segment.
		save["__is_unlockedSegment15"] = "1";
		cloud.SaveGame(save.ToString());

		Host.Quit();
		Run.Launch(fresh: false);
		// Until the cloud save is applied a tile is still waiting to be unlocked; the load on
		// restart unlocks Segment15 and clears it.
		Assert.NotNull(Tiles.TileToUnlock);
		LoseAndRestart();
		Assert.Contains("GAMESTATE LOADED AND PARSED", Run.Log);
		Assert.Null(Tiles.TileToUnlock);
	}

	[Fact]
	public void ConflictingSavesMergeByTheHighestValuePerSegmentAndDataWithoutTheMarkerIsRejected()
	{
		SaveLoadManager saves = new GameObject().AddComponent<SaveLoadManager>();
		string first = "{\"__CORRECTNESS\":123,\"HitSegment1\":3,\"SpawnedSegment2\":9}";
		string second = "{\"__CORRECTNESS\":123,\"HitSegment1\":5,\"__is_unlockedSegment15\":1}";
		// The merge keeps the higher value for each key: HitSegment1 3 and 5 give 5. Keys present
		// on only one side, SpawnedSegment2 and the unlock flag, carry over, and keys on neither
		// side stay absent.
		JSONNode merged = JSON.Parse(saves.ConflictResolver(first, second));
		Assert.Equal(5, merged["HitSegment1"].AsInt);
		Assert.Equal(9, merged["SpawnedSegment2"].AsInt);
		Assert.Equal(1, merged["__is_unlockedSegment15"].AsInt);
		Assert.True(merged["HitSegment0"] == null);

		string unmarked = "{\"__CORRECTNESS\":12,\"HitSegment1\":7}";
		// A side with __CORRECTNESS 12 instead of 123 is dropped, and the other side is returned
		// as parsed, whichever position it holds.
		Assert.Equal(JSON.Parse(second).ToString(), saves.ConflictResolver(unmarked, second));
		Assert.Equal(JSON.Parse(first).ToString(), saves.ConflictResolver(first, unmarked));
	}

	[Fact]
	public void EventsAreKeptInPacksThatTheNextStartSendsByPutAndEachRetentionDayIsLoggedOnce()
	{
		Run.Launch();
		// The first launch logs day 0 retention and keeps the event in pack 1 unsent.
		Assert.Contains("GA: event DX / DX / DX / 0", Run.Log);
		Assert.Contains("\"DX\"", PlayerPrefs.GetString(Pack1));
		Host.Quit();
		// Backdating the install by 3.5 days makes the next launch count as day 3.
		PlayerPrefs.SetString("_installTime", DateTime.UtcNow.AddDays(-3.5).Ticks.ToString());
		PlayerPrefs.Save();
		using (Server server = new Server(200))
		{
			Run.Launch(fresh: false, analytics: server.Url);
			Run.Do("wait 3");
			Assert.Single(server.Requests);
			// The next start sends the kept pack with one PUT to /events and then deletes it.
			Assert.StartsWith("PUT /events {", server.Requests[0].Value);
			Assert.Contains("\"DX\"", server.Requests[0].Value);
		}
		Assert.False(PlayerPrefs.HasKey(Pack1));
		Assert.Contains("GA: event DX / DX / DX / 3", Run.Log);
		Assert.Contains("GA: event D3 / D3 / D3 / 0", Run.Log);
		LoseAndRestart();
		// "Logged day" occurs once in the log, so the restart logs no day already stored in _dxs.
		Assert.Single(Run.Log.Split("Logged day").Skip(1));
		Assert.Equal(new[] { 0, 3 }, PlayerPrefsX.GetIntArray("_dxs"));
	}

	[Fact]
	public void AServerErrorKeepsThePackAndRetriesAfter10Then20SecondsWhile409And400DropIt()
	{
		Run.Launch();
		Host.Quit();
		Run.Launch(fresh: false);
		Host.Quit();
		KeyValuePair<float, string>[] requests;
		using (Server server = new Server(500, 500, 409, 400, 200))
		{
			// Two launches without a server have left two packs behind for this one to send.
			Run.Launch(fresh: false, analytics: server.Url);
			Run.Do("wait 10");
			// After the first 500, pack 1 is still kept.
			Assert.True(PlayerPrefs.HasKey(Pack1));
			Run.Do("wait 27");
			requests = server.Requests;
		}
		// Four requests: two 500s with 10 and then 20 seconds between them, plus slack up to 13
		// and 23 s, then a 409 about a second later, then a 400. The 409 and 400 each drop their
		// pack, so nothing is left for a 200.
		Assert.Equal(4, requests.Length);
		Assert.InRange(requests[1].Key - requests[0].Key, 10.5f, 13f);
		Assert.InRange(requests[2].Key - requests[1].Key, 20.5f, 23f);
		Assert.InRange(requests[3].Key - requests[2].Key, 0.5f, 2f);
		Assert.False(PlayerPrefs.HasKey(Pack1));
		Assert.False(PlayerPrefs.HasKey("MICROANALYTICS_PACK_2"));
	}

	[Fact]
	public void PacksBeyondTheBacklogLimitAreDroppedUnsent()
	{
		Run.Launch();
		Host.Quit();
		// Setting the current pack id to 50 puts pack 1 past the backlog limit, so it is deleted
		// without any request.
		PlayerPrefs.SetInt("MICROANALYTICS_CURRENT_PACK_ID", 50);
		PlayerPrefs.Save();
		using (Server server = new Server(200))
		{
			Run.Launch(fresh: false, analytics: server.Url);
			Run.Do("wait 2");
			Assert.Empty(server.Requests);
		}
		Assert.False(PlayerPrefs.HasKey(Pack1));
	}

	[Fact]
	public void TheBannerComesWithGameOverAndTheRestartFollowsTheInterstitial()
	{
		Run.Launch();
		Run.Lose();
		Assert.Contains("IronSource: displayBanner", Run.Log);
		// With the banner up, the score is moved down to y -0.95.
		Assert.Equal(-0.95f, Object.FindObjectOfType<ScorePositioner>().transform.position.y);
		Run.Do("tap 0.5 0.3", "wait 0.2");
		int closed = Run.Log.IndexOf("SuperSonic:Close");
		// The interstitial closes before the banner is hidden; the range from 0 also fails if no
		// close line was logged.
		Assert.InRange(closed, 0, Run.Log.IndexOf("IronSource: hideBanner"));
	}

	[Fact]
	public void WithoutFillTheFetchFailuresAreCountedInAnalytics()
	{
		IronSource.NoFill = true;
		try
		{
			Run.Launch();
			// The failure event's name depends on whether the device is online.
			string failed = NetworkChecker.Instance.p_isConnectedToInternet ? "FetchFailed" : "FetchFailedNoInternet";
			// The counter in the event name starts at 1, and after a minute a retry logs 2.
			Assert.Contains("IronSource_Rewarded / " + failed + "1 /", Run.Log);
			Assert.Contains("IronSource_Interstitial / " + failed + "1 /", Run.Log);
			Assert.Contains(failed + "1", PlayerPrefs.GetString(Pack1));
			Run.Do("wait 60");
			Assert.Contains("IronSource_Interstitial / " + failed + "2 /", Run.Log);
		}
		finally
		{
			// Reset in finally so later launches get ads filled again.
			IronSource.NoFill = false;
		}
	}

	[Fact]
	public void RemoveAdsAsksTheStoreWhichTakesNoPaymentAndASavedValueIsNoPurchase()
	{
		Run.Launch();
		// A saved amount in PlayerPrefs is not taken as a purchase: after the relaunch the store
		// cancels, the amount stays 0 and the button stays.
		PlayerPrefs.SetInt("Product_Remove Ads", 1);
		Host.Quit();
		Run.Launch(fresh: false);
		Run.Do("tap 0.85 0.8");
		Assert.Contains("Purchase failed Cancelled", Run.Log);
		Assert.Equal(0, ProductManager.instance.GetProductInfo("Remove Ads").amount);
		Assert.NotNull(GameObject.FindWithTag("RemoveAdsButton"));
	}

	[Fact]
	public void AnOwnedRemoveAdsIsRestoredOnConnectingAndTakesAwayTheButtonAdsAndReminders()
	{
		GooglePurchaseTemplate purchase = new GooglePurchaseTemplate { SKU = "remove_ads", Token = "token", Signature = "signature" };
		AndroidInAppPurchaseManager.Client.Inventory.AddPurchase(purchase);
		try
		{
			Run.Launch();
		}
		finally
		{
			// Removed in finally so later tests see an empty inventory; the launch has already
			// restored the purchase by then.
			AndroidInAppPurchaseManager.Client.Inventory.Purchases.Remove(purchase);
		}
		Assert.True(ProductManager.instance.GetProductInfo("Remove Ads").amount > 0);
		Assert.Null(GameObject.FindWithTag("RemoveAdsButton"));
		// With remove-ads owned and its button gone, the other ad button takes its slot at
		// viewport y 0.8.
		Assert.Equal(0.8f, GameObject.FindWithTag("RacerAdButton").GetComponent<GUIAdjuster>().m_Yviewport);

		Run.Lose();
		Run.Do("wait 2.5", "pause-app");
		// Notification content is loaded, yet pausing schedules no reminders while remove-ads is
		// owned.
		Assert.NotNull(Object.FindObjectOfType<PlayFabManager>().notificationJSONString);
		Assert.Empty(Scheduled);
		Run.Do("resume-app", "tap 0.5 0.3");
		Assert.Equal(E_GameState.BeforeGameplay, GameManager.Instance.GameState);
		Assert.DoesNotContain("IronSource: displayBanner", Run.Log);
		Assert.DoesNotContain("IronSource: showInterstitial", Run.Log);
	}

	[Fact]
	public void AnyStoreMethodIsConnectedOnStartAndAskedToRestore()
	{
		Run.Launch();
		GameObject store = new GameObject();
		store.AddComponent<IAPDummyAdapter>();
		// The manager is pointed at a store holding the dummy adapter, which connects and is asked
		// to restore.
		ProductManager.instance.m_productStoreManager = store.AddComponent<ProductStoreManager>();
		ProductManager.instance.RequestRestore();
		Run.Do("wait 0.1");
		Assert.Contains("IAPDummyAdapter Dummy Restore purchase", Run.Log);
		Assert.Contains("IAPDummyAdapter Dummy Connect", Run.Log);
	}

	/// <summary>A French launch of the app from the given notification.</summary>
	static void LaunchFromNotification(int id)
	{
		AndroidNotificationManager.LaunchNotificationId = id;
		try
		{
			Run.Launch(fresh: false, language: SystemLanguage.French);
		}
		finally
		{
			// Reset in finally so later launches do not look like they came from a notification.
			AndroidNotificationManager.LaunchNotificationId = null;
		}
	}

	[Fact]
	public void LeavingTheAppSchedulesTheRemindersComingBackCancelsThemAndThePromotedOneOpensTheStore()
	{
		Run.Launch(language: SystemLanguage.French);
		Run.Lose();
		Run.Do("wait 2.5", "pause-app");
		Assert.Equal(new[] { "Reviens !", "So close!", "Still there?", "Something new" }, Scheduled.Select(n => n.Title));
		// Times are in seconds: 1, 3 and 7 days, and 60 s for the promoted one.
		Assert.Equal(new[] { 86400, 3 * 86400, 7 * 86400, 60 }, Scheduled.Select(n => n.Time));
		// The second message has the points still needed, target minus progress, filled in, and no
		// bracketed tag is left in any message.
		Assert.Contains("Only " + (Tiles.TileToUnlock.m_scoreToUnlock - Tiles.ProgressScore) + " points", Scheduled[1].Message);
		Assert.DoesNotContain("[", string.Concat(Scheduled.Select(n => n.Message)));
		Run.Do("resume-app");
		Assert.Empty(Scheduled);
		Run.Do("escape");
		// Escape schedules the four reminders again, as a pause does.
		Assert.Equal(4, Scheduled.Count);

		Host.Quit();
		LaunchFromNotification(3);
		// Opening from notification 3, the promoted one, opens the store page.
		Assert.Contains("OpenURL: market://details?id=com.company.other", Run.Log);
		// The promoted one has fired; a fourth regular reminder now takes its old id.
		Object.FindObjectOfType<PlayFabManager>().LoadContent();
		// The new config puts n1 again at 14 days in the fourth slot.
		Run.Tag("localNotificationConfig", "n1-1;n2-3;n3-7;n1-14");
		Run.Do("wait 0.1", "pause-app");
		Assert.Equal(4, Scheduled.Count);
		Assert.DoesNotContain("Something new", Scheduled.Select(n => n.Title));

		Host.Quit();
		LaunchFromNotification(3);
		// Id 3 now belongs to a regular reminder, so no store page opens.
		Assert.DoesNotContain("OpenURL", Run.Log);
	}

	/// <summary>The game side of the parser: conditions answer as set; [score] is 42.</summary>
	sealed class Game : ILocalNotificationPerGame
	{
		public bool m_allowed = true;
		public bool IsNotificationAllowed(JSONNode conditions) { return m_allowed; }
		public string GetRealMessage(string message) { return message.Replace("[score]", "42"); }
		public string GetCountryCode() { return null; }
		public string GetJsonStringFromPlayfab() { return null; }
		public string GetDataFromGTM() { return null; }
	}

	static string[] Parse(string list, string texts, bool allowed)
	{
		// Builds the list with an EN parser and turns each reminder into title|message|seconds for
		// comparison.
		ExternalDataParser parser = new ExternalDataParser("EN", texts, list, new Game { m_allowed = allowed });
		return parser.GetNotificationList().Select(n => n.title + "|" + n.message + "|" + n.time).ToArray();
	}

	[Fact]
	public void TheParserSkipsBadListEntriesMissingTextsAndUnparsableOffsetsAndUsesTheElseTexts()
	{
		string texts = "{\"n1\":{\"title\":\"A\",\"message\":\"a [score]\"},\"n2\":{\"title\":\"B\",\"message\":\"b\",\"message_else\":\"b else\"},"
			+ "\"n3\":{\"title\":\"C\",\"message\":\"c\",\"title_else\":\"C else\",\"message_else\":\"c [score]\"}}";
		// n1-1 is kept with [score] filled in. n2 has no day count, n9 has no texts and n3-x has
		// an unparsable offset, so all three are skipped, as is n3-1-2. n2-2 gives 2 days, 172800
		// s.
		Assert.Equal(new[] { "A|a 42|86400", "B|b|172800" }, Parse("n1-1;n2;n9-1;n3-x;n3-1-2;n2-2", texts, true));
		// With conditions refused, the _else texts are used where present: n1 has none and is
		// dropped, n2 swaps its message, and n3 swaps both.
		Assert.Equal(new[] { "B|b else|86400", "C else|c 42|259200" }, Parse("n1-1;n2-1;n3-3", texts, false));
		Assert.Empty(Parse("", texts, true));
		// A fraction of a day reads the same where the decimal separator is a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// Half a day is 43200 s even under de-DE.
			Assert.Equal(new[] { "A|a 42|43200" }, Parse("n1-0.5", texts, true));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ReminderConditionsHaveExclusiveScoreAndDistanceBoundsAndFollowTheUnlockState()
	{
		Run.Launch();
		LocalNotificationFTL2 game = Object.FindObjectOfType<LocalNotificationFTL2>();
		StatsManager.Instance.Score = 100;
		StatsManager.Instance.TotalDistance = 1000;
		Func<string, bool> allowed = json => game.IsNotificationAllowed(JSON.Parse(json));
		// Bounds are exclusive: with a score of 100, less 101 and more 99 pass while less 100 or
		// more 100 fail, and the same holds for a distance of 1000.
		Assert.True(allowed("{\"score_less\":101,\"score_more\":99}"));
		Assert.False(allowed("{\"score_less\":100}"));
		Assert.False(allowed("{\"score_more\":100}"));
		Assert.True(allowed("{\"total_distance_less\":1001,\"total_distance_more\":999}"));
		Assert.False(allowed("{\"total_distance_less\":1000}"));
		Assert.False(allowed("{\"total_distance_more\":1000}"));
		Assert.True(allowed("{\"all_unlocked\":false}"));
		// all_unlocked true fails while a tile is still left to unlock.
		Assert.False(allowed("{\"all_unlocked\":true}"));
	}
}
