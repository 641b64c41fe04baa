/*
 * Holds the run's score and saved totals, drives game speed from the score, syncs leaderboards and
 * places markers for past scores. CameraMoved sets Score from the reference target's height; each
 * change fires OnScoreChanged and sets Time.timeScale from the score and TimeScaleMultipler. Awake
 * subscribes the leaderboard-sync, restart and game-over handlers and loads the score history, and
 * Start loads the saved values. UpdateHistoryScoresAndDistance records each finished run, and
 * PutMarker shows the most recent past score within a height range on a marker, reusing hidden or
 * off-screen ones.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class StatsManager : SingletonPerScene<StatsManager> {

	#region Public Properties
	public float m_scoreFactor = 1f;
	public Transform m_scoreReferenceTarget;
	/// <summary>
	/// Starts as an empty lambda so invoking never needs a subscriber; OnDestroy resets it the same
	/// way.
	/// </summary>
	public static Action<int> OnScoreChanged = (a) => {};
	public Transform m_markersPlaceholder;
	public Transform m_markerPrefab;
	public Transform m_markerHighscorePrefab;
	/// <summary>
	/// When set, score changes keep the time scale at 1.
	/// </summary>
	[HideInInspector] public bool DEBUG_sequenceObstacles = false;

	public int Score { 
		get{ return m_score.p_value; }
		set{
			// Only a real change fires OnScoreChanged and retimes the game; the value is stored
			// either way.
			if(m_score.p_value != value){

				if(OnScoreChanged!=null){
					OnScoreChanged(value);
					if(DEBUG_sequenceObstacles){
						Time.timeScale = 1f;	
					}else{
						// With multiplier 1, score 250 gives timeScale 1.5 and score 500 gives 2.
						Time.timeScale = (1f+(value/500f))*TimeScaleMultipler;
					}

				}
			}
			m_score.p_value = value; 
		}
	}
	public float TimeScaleMultipler { 
		get{ return m_timeScaleMultipler.p_value/1000000f; }
		set{ 
			// Stored as an integer in millionths: 1.5 is kept as 1500000, and the cast drops
			// digits past the sixth decimal.
			int valueToSave =  (int)(value*1000000f);
			if(valueToSave != m_timeScaleMultipler.p_value){
				m_timeScaleMultipler.p_value = valueToSave;
				// The same formula as in Score, with the new multiplier.
				Time.timeScale = (1f+(Score/500f))*value; 
			}
		}
	}
	public int TotalDistance { 
		get{ return m_totalDistance.p_value; }
		set{ m_totalDistance.p_value = value; }
	}
	public int HighScore { 
		get{ return m_highscore.p_value; } 
		set{ m_highscore.p_value = value; }
	}
	public int HighScoreTampered { 
		get{ return m_highscoreTampered.p_value; } 
	}
	#endregion

	#region Private Properties
	/// <summary>
	/// Cleared once a reconnect is scheduled; game-over reporting then proceeds even before
	/// authentication.
	/// </summary>
	private bool m_needReconnect = true;
	private AntiHackInt m_score = new AntiHackInt();
	private AntiHackInt m_totalDistance = new AntiHackInt("totaldistancePlay");
	private AntiHackInt m_highscore = new AntiHackInt("__HighscoresPlay");
	private AntiHackInt m_highscoreTampered = new AntiHackInt("__HighscoreTampered");
	private AntiHackInt m_timeScaleMultipler = new AntiHackInt("__TimeScaleMultipler");

	/// <summary>
	/// Parallel to m_historyTimes: index i there holds the UTC ticks, as a string, when this list's
	/// entry i was recorded.
	/// </summary>
	private List<int> m_historyScores;
	private List<string> m_historyTimes;
	/// <summary>
	/// One ChangeLanguage handler per marker text child, so a reused marker replaces its handler
	/// and OnDestroy can unsubscribe them all.
	/// </summary>
	private Dictionary<Transform, Action> m_markerLanguageHandlers = new Dictionary<Transform, Action>();
	#endregion

	#region Unity basics
	public void Awake() {
		base.Awake();

		//reset for editor	
		TimeScaleMultipler = 1;

		// Schedules one delayed login when the ranking service was logged in before but is not
		// authenticated now.
		if(SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.p_WasLoggedIn && !SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.p_IsAuthenticated && m_needReconnect){
			m_needReconnect = false;
			Invoke("ReconnectGameCenter",.2f);
		}
		// forceUpdate reports the high score, if below a random cap from 2500 to 2999, and the
		// total distance outright; otherwise each is reported only when it beats the leaderboard's
		// stored score.
		RankingCloudAdapter.OnScoreNeedSync += (forceUpdate) => {

			if(forceUpdate){

				if(SingletonPerScene<StatsManager>.Instance.HighScore < UnityEngine.Random.Range(2500,3000)){
					SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST,SingletonPerScene<StatsManager>.Instance.HighScore);
				}
				SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL,SingletonPerScene<StatsManager>.Instance.TotalDistance);
			
			}else{
			
				if(SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST)!=null){
					if(SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST).Value.m_score < SingletonPerScene<StatsManager>.Instance.HighScore && SingletonPerScene<StatsManager>.Instance.HighScore < UnityEngine.Random.Range(2500,3000)){
						SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST,SingletonPerScene<StatsManager>.Instance.HighScore);
					}
				}
				if(SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.TOTAL)!=null){
					if(SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.TOTAL).Value.m_score < SingletonPerScene<StatsManager>.Instance.TotalDistance){
						SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL,SingletonPerScene<StatsManager>.Instance.TotalDistance);
					}
				}
			}

		};

		GameManager.OnGameRestart += () => {
			Score = 0;
		};
		GameManager.OnGameOver += () => {
			Time.timeScale = 1f;
			// Reports only when no reconnect is pending: never logged in, authenticated, or
			// reconnect already scheduled.
			if(!SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.p_WasLoggedIn || SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.p_IsAuthenticated || !m_needReconnect){
				
				// Sends this run's Score when it beats the local high score or the leaderboard
				// lags behind the high score; each Random.Range call draws its own cap.
				if( Score > HighScore || ((SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST)!=null) && SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST).Value.m_score < HighScore )){
					if(Score < UnityEngine.Random.Range(2500,3000) && HighScore < UnityEngine.Random.Range(2500,3000)){
						SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST,Score);
					}
				}

				// TotalDistance 12345 is bucketed by integer division to 10000 and, with HighScore
				// 1000, logs a ratio of 8.
				if(TotalDistance > 2500){
					GoogleAnalyticsV4.instance.LogEvent("ScoresRatio", "" + (TotalDistance/5000*5000),(TotalDistance/5000*5000).ToString(),Convert.ToInt32(((float)HighScore/TotalDistance)*100f));
					SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("ScoresRatio", "" + (TotalDistance/5000*5000),(TotalDistance/5000*5000).ToString(), Convert.ToInt32(((float)HighScore/TotalDistance)*100f));
				}

				SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL, TotalDistance + Score);

			}
			// Hides every marker so the next run starts with none shown.
			foreach(Transform marker in m_markersPlaceholder){
				marker.gameObject.SetActive(false);
			}			
		};

		// Loaded here so PutMarker and UpdateHistoryScoresAndDistance always find both lists.
		m_historyScores = PlayerPrefsX.GetIntArray("_historyScores").ToList();
		m_historyTimes = PlayerPrefsX.GetStringArray("_historyTimes").ToList();
	}

	// Use this for initialization
	void Start () {
		m_highscore.LoadFromPrefs();
		m_totalDistance.LoadFromPrefs();
		m_highscoreTampered.LoadFromPrefs();
	}

	/// <summary>
	/// Resetting the static OnScoreChanged drops this scene's subscribers; every marker language
	/// handler is unsubscribed too.
	/// </summary>
	void OnDestroy(){
		OnScoreChanged = (a) => {};
		foreach(Action handler in m_markerLanguageHandlers.Values){
			LanguageManager.ChangeLanguage -= handler;
		}
	}
	#endregion

	#region Public Methods
	public void SaveTotalDistanceToPrefs() {
		m_totalDistance.SaveToPrefs();
	}

	public void SaveHighScoreToPrefs() {
		m_highscore.SaveToPrefs();
	}
	#endregion

	#region Private Methods
	void ReconnectGameCenter() {
		SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.Login();
	}
	#endregion

	public void PutMarker(float min, float max) {
		StartCoroutine(PutMarkerCor(min,max));
	}

	IEnumerator PutMarkerCor(float min, float max) {
		yield return new WaitForSeconds(0.1f);

		// minIndex stays -1 when no past score qualifies, and then nothing is shown.
		int minIndex = -1;
		long minTime = long.MaxValue;
		DateTime currentDate = DateTime.UtcNow;

		List<Transform> activedMarkers = new List<Transform>();
		foreach(Transform child in m_markersPlaceholder){
			if(child.gameObject.activeSelf){activedMarkers.Add(child);}
		} 
		// Among past scores strictly between min and max and more than 5 units from every shown
		// marker's Y, keeps the one with the fewest elapsed ticks; with history 40, 80, 90 and
		// range 50 to 100, the newer of 80 and 90 wins.
		for(int i = m_historyScores.Count - 1; i >= 0; i--){
			//if small && below to last score && not so close needed only this iteration, because we put small first until reach some value 
			if(m_historyScores[i] > (int)min && m_historyScores[i] < (int)max && (activedMarkers.All(v=>(Mathf.Abs(v.position.y-m_historyScores[i]))>5f))){
				long elapsedTicks = currentDate.Ticks - long.Parse(m_historyTimes[i]);
				if(elapsedTicks< minTime ){
					minTime = elapsedTicks;
					minIndex = i;
				}
			}
		}
		if(minIndex != -1){

			Transform markerToPutPositionTo = null;
			// World Y of the screen bottom at depth 10; markers below it count as free for reuse.
			float cameraBottom = Camera.main.ViewportToWorldPoint(new Vector3( 0, 0, 10 )).y;

			// A free marker is hidden or below the camera; the high-score marker is taken only
			// when the chosen score equals HighScore, and a plain one only when it differs.
			foreach(Transform child in m_markersPlaceholder){
				if(!child.gameObject.activeSelf || (cameraBottom > child.position.y)){
					if(child.CompareTag("HighScoreMarker") && HighScore == m_historyScores[minIndex]){
						markerToPutPositionTo = child;
						break;
					}
				}
				if(child.gameObject.activeSelf && !(cameraBottom > child.position.y)){
					continue;
				}
				if(!child.CompareTag("HighScoreMarker") && HighScore != m_historyScores[minIndex]){
					markerToPutPositionTo = child;
					break;
				}
			}

			if(markerToPutPositionTo == null){
				// No free marker of the right kind exists, so one is made from the matching
				// prefab.
				markerToPutPositionTo = Instantiate(HighScore == m_historyScores[minIndex] ? m_markerHighscorePrefab : m_markerPrefab,new Vector3(0,max,2f),Quaternion.identity);
			}

			markerToPutPositionTo.gameObject.SetActive(true);

			markerToPutPositionTo.parent = m_markersPlaceholder;
			markerToPutPositionTo.position = new Vector3(markerToPutPositionTo.position.x, max, 2f);
			// Text children are filled by tag, and each gets a handler that rewrites the same text
			// when the language changes.
			foreach(Transform child in markerToPutPositionTo){
				if(child.gameObject.CompareTag("DistanceText")){
					child.GetComponent<TextMesh>().text = m_historyScores[minIndex]+"";

					SetMarkerLanguageHandler(child, ()=>{
						child.GetComponent<TextMesh>().text = m_historyScores[minIndex]+"";
					});
				}else if(child.gameObject.CompareTag("TimeText")){
					// Shows the largest nonzero unit: 5400 seconds becomes 90 minutes, then 1
					// hour, so "1 hour"; 30 seconds stays "30 sec".
					TimeSpan ts = new TimeSpan(minTime);
					long i = Convert.ToInt64(ts.TotalSeconds);
					string identifier = string.Empty;
					long secOutput = -1;
					if(i < 60){  
						identifier = "sec";
						secOutput = i;
					}
					i/=60; //Minute
					if(i > 0 && i < 60){
						identifier = "min";
						secOutput = i;
					}
					i/=60; //Hours
					if(i > 0 && i < 24){
						identifier = "hour";
						secOutput = i;
					}
					i/=24;  //Days
					if(i > 0){
						identifier =  "day";
						secOutput = i;
					}
					child.GetComponent<LanguageDistanceMarker>().SetTextAndScore(identifier,secOutput + "");

					// A reused marker's handler replaces the one of its earlier run.
					SetMarkerLanguageHandler(child, ()=>{
						child.GetComponent<LanguageDistanceMarker>().SetTextAndScore(identifier,secOutput + "");
					});
				}
			}

			// Each GUIAdjuster and GUIMeshAdjuster child re-runs AdjustPosition after the move.
			markerToPutPositionTo.GetComponentsInChildren<GUIAdjuster>().ToList().ForEach(v=>{
				v.AdjustPosition();
			});
			markerToPutPositionTo.GetComponentsInChildren<GUIMeshAdjuster>().ToList().ForEach(v=>{
				v.AdjustPosition();
			});
		}
	}

	private void changeLanguageInDistanceMarker() {
		
	}

	/// <summary>
	/// Removes any earlier handler for the same text child first, so a marker reused many times
	/// keeps one subscription.
	/// </summary>
	void SetMarkerLanguageHandler(Transform marker, Action handler) {
		Action old;
		if(m_markerLanguageHandlers.TryGetValue(marker, out old)){
			LanguageManager.ChangeLanguage -= old;
		}
		m_markerLanguageHandlers[marker] = handler;
		LanguageManager.ChangeLanguage += handler;
	}

	/// <summary>
	/// Adds Score to the saved total; runs scoring over 5 enter the history, which keeps the newest
	/// 50 and is saved to prefs.
	/// </summary>
	public void UpdateHistoryScoresAndDistance() {
		TotalDistance += Score;
		SaveTotalDistanceToPrefs();
		if(Score>5){
			m_historyScores.Add(Score);
			m_historyTimes.Add(DateTime.UtcNow.Ticks.ToString());

			// Both lists drop their oldest entry together so their indexes stay paired.
			if(m_historyScores.Count > 50){
				m_historyScores.RemoveAt(0);
				m_historyTimes.RemoveAt(0);
			}
			PlayerPrefsX.SetIntArray("_historyScores",m_historyScores.ToArray());
			PlayerPrefsX.SetStringArray("_historyTimes",m_historyTimes.ToArray());
		}
	}

	/// <summary>
	/// Score follows the reference target's Y, rounded to the nearest integer, except during or
	/// just before game over.
	/// </summary>
	public void CameraMoved(float cameraBottom) {
		if(SingletonPerScene<GameManager>.Instance.GameState!= E_GameState.GameOver && SingletonPerScene<GameManager>.Instance.GameState!= E_GameState.BeforeGameOver){
			Score = Convert.ToInt32(m_scoreReferenceTarget.position.y);
		}
	}
}
