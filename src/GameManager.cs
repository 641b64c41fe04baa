/*
 * Runs the game flow for one scene. It owns the current E_GameState, and each public method sets
 * that state and raises the matching static Action so other components can react. Awake sizes
 * every camera, migrates saved PlayerPrefs keys, and arms a single PlayFab content load for the
 * first game over. For a first run it also opens the EULA. Popup screens are loaded as additive
 * scenes by coroutines that block touch on the InputManager. The Setup methods later point that
 * InputManager at the camera of whichever screen is active. Retention and start events go to both
 * analytics back ends.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using PlayFab;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.SceneManagement;
using SelbeDor.MicroAnalytics;

public class GameManager : SingletonPerScene<GameManager>
{
    /// <summary>
    /// Static hooks raised by the methods below. They outlive this instance, so OnDestroy resets
    /// most of them to no-op delegates, which drops the subscribers added while this scene was
    /// loaded.
    /// </summary>
    public static Action OnGamePause;
    public static Action OnGameResume;
    public static Action OnGameRestart;
    public static Action OnGameShowAdBeforeRestart;
    public static Action OnGameOver;
    public static Action OnGameStart;
    public static Action OnAboutClicked;
    public static Action OnAboutClosed;
    public static Action OnRateMeClicked;
    public static Action OnRateMeClosed;
    public static Action OnHasLost;
    public static Action OnResurrect;
    public static Action OnContinueClosed;
    public static Action OnResurrectClicked;
    public static Action OnRemoveAds;
    public static Action OnRewardPressed;
    public static Action OnRewardRewarded;
    public static Action OnLikeMeClicked;
    public static Action OnLikeMeClosed;
    public static Action<PowerUpManager.PowerUp> OnPowerUpStart;
    public static Action<PowerUpManager.PowerUp, bool> OnPowerUpEnded;
    public static Action OnCharacterDotSpawned;
    public static Action OnLanguageButtonClicked;
    public static Action OnCloseFullScreen;
    public static Action OnOpenCustomAds;
    public static Action OnEulaClosed;
    public TilesManager m_tilesManager;
    private InputManager m_inputManager;
    /// <summary>
    /// Only this class writes the state. The popup coroutines hand the state to restore to the
    /// screen managers they load.
    /// </summary>
    public E_GameState GameState { get; private set; }

    /// <summary>
    /// Guards the one PlayFab load scheduled from the first OnGameOver after Awake.
    /// </summary>
    bool playFabIsInitialized = false;
    [SerializeField]
    PlayFabManager playFabManager;

    private void Awake()
    {
        base.Awake();

        Time.timeScale = 1;
        playFabIsInitialized = false;

        // DOTween is set up without recycling, with safe mode on, logging only errors, and with
        // capacity for 50 tweens and 20 sequences.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly).SetCapacity(50, 20);
        m_inputManager = GetComponent<InputManager>();

        Camera[] cams = FindObjectsOfType<Camera>();
        for (int i = 0; i < cams.Length; i++)
        {
            Camera cam = cams[i];

            // Orthographic size from the screen ratio. On 1080x1920, 744 * 1920 / 1080 * 0.5 / 100
            // gives about 6.61. Cameras tagged BGCamera keep the raw value; all others are clamped
            // to 5.5..10.
            float camSize = (744f * Screen.height / Screen.width * 0.5f / 100.0f);

            if (!cam.gameObject.CompareTag("BGCamera"))
            {
                camSize = Mathf.Clamp(camSize, 5.5f, 10f);
            }

            cam.orthographicSize = camSize;
        }

        GameState = E_GameState.BeforeGameplay;

        Application.targetFrameRate = 60;

        // Read before Versioning runs, because Versioning writes all five keys. A user with none
        // of them is treated as new and shown the EULA.
        bool existedPreviously =
                              PlayerPrefs.HasKey("__VERSION1_0_3") ||
                              PlayerPrefs.HasKey("__VERSION1_1_0") ||
                              PlayerPrefs.HasKey("__VERSION1_2") ||
                              PlayerPrefs.HasKey("__VERSION1_3") ||
                              PlayerPrefs.HasKey("__VERSION1_4");

        Versioning();

        //Load PlayFab content
        PlayFab();

        //Show EULA screen if new user
        if (!existedPreviously)
            OpenEula();
    }

    private void OnEnable()
    {
        // Each restart reports retention, so a session that stays open across days can still log
        // the new day.
        OnGameRestart += OnRestartingGame;
    }

    private void OnDisable()
    {
        OnGameRestart -= OnRestartingGame;
    }

    void OnRestartingGame()
    {
        RetentionAnalyticReport();
    }

    /// <summary>
    /// Same formula as the non-background cameras in Awake, clamped to 5.5..10.
    /// </summary>
    public static float CameraAspectRatio()
    {
        return Mathf.Clamp(744f * Screen.height / Screen.width * 0.5f / 100f, 5.5f, 10f);
    }

    private void Start()
    {
        // The experiment id is sent as custom dimension 1 of the screen hit. Hits are dispatched
        // before the session starts.
        string expId = SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetString("experimentId");

        Debug.Log("Experiment ID: " + expId);

        GoogleAnalyticsV4.instance.LogScreen(new AppViewHitBuilder().SetScreenName("GameScene").SetCustomDimension(1, expId));
        GoogleAnalyticsV4.instance.DispatchHits();

        GoogleAnalyticsV4.instance.StartSession();
        RetentionAnalyticReport();
    }

    private void OnApplicationQuit()
    {
        GoogleAnalyticsV4.instance.StopSession();
    }

    /// <summary>
    /// One-time migration that runs only while __VERSION1_2 is absent. Plain saved totals are
    /// copied into AntiHackInt keys, then the version keys are set so the migration is skipped on
    /// later launches.
    /// </summary>
    private void Versioning()
    {
        if (!PlayerPrefs.HasKey("__VERSION1_2"))
        {
            int totalDistance = PlayerPrefs.GetInt("totaldistance");
            int highscore = PlayerPrefs.GetInt("__Highscores");
            AntiHackInt highscoreAlternate = new AntiHackInt("__HighscoresPlay");
            AntiHackInt totalDistanceAlternative = new AntiHackInt("totaldistancePlay");
            AntiHackInt highscoreTampered = new AntiHackInt("__HighscoreTampered");
            int tilesUnlocked = m_tilesManager.m_allTiles.Count(v => v.m_scoreToUnlock > 0 && v.IsUnlocked);
            // Example: a total of 150000 with 40 score-unlocked tiles is replaced by 40 * 1500 =
            // 60000. Any total over 300000 is also replaced, and totals up to 130000 are copied
            // unchanged.
            if ((totalDistance > 130000 && tilesUnlocked < 86) || totalDistance > 300000)
            {
                totalDistanceAlternative.p_value = tilesUnlocked * 1500;
            }
            else
            {
                totalDistanceAlternative.p_value = totalDistance;
            }

            // A highscore above 1000 goes only to the tampered key, and the alternate highscore is
            // saved as constructed.
            if (highscore > 1000)
            {
                highscoreTampered.p_value = highscore;
            }
            else
            {
                highscoreAlternate.p_value = highscore;
            }

            highscoreAlternate.SaveToPrefs();
            totalDistanceAlternative.SaveToPrefs();
            highscoreTampered.SaveToPrefs();
        }

        PlayerPrefs.SetInt("__VERSION1_0_3", 1);
        PlayerPrefs.SetInt("__VERSION1_1_0", 1);
        PlayerPrefs.SetInt("__VERSION1_2", 1);
        PlayerPrefs.SetInt("__VERSION1_3", 1);
        PlayerPrefs.SetInt("__VERSION1_4", 1);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Logs the whole-day index since install, at most once per index. If _installTime is missing,
    /// the default is now, so the index is 0. An age of 3.7 days floors to 3.
    /// </summary>
    private void RetentionAnalyticReport()
    {
        long ticksWhenStarted = long.Parse(PlayerPrefs.GetString("_installTime", DateTime.UtcNow.Ticks.ToString()));
        TimeSpan timeSpan = new TimeSpan(DateTime.UtcNow.Ticks - ticksWhenStarted);

        int todayDay = Mathf.FloorToInt(System.Convert.ToSingle(timeSpan.TotalDays));

        int[] loggedDays = PlayerPrefsX.GetIntArray("_dxs");
        var listLoggedDays = new System.Collections.Generic.List<int>();
        if (loggedDays.Length > 0)
            listLoggedDays = loggedDays.ToList();

        // Only a day index not yet in the stored _dxs list is reported. It is then appended, so
        // later calls for the same day skip it.
        if (listLoggedDays.TrueForAll(v => v != todayDay))
        {
            Debug.Log("RetentionAnalytics: Logged day : " + todayDay);
            GoogleAnalyticsV4.instance.LogEvent("DX", "DX", "DX", todayDay);
            MicroAnalytics.LogEvent("DX", "DX", "DX", todayDay);

            var loggerDaysByName = new System.Collections.Generic.List<int>()
            {
                0, 1, 3, 7, 14
            };

            // Days 0, 1, 3, 7 and 14 get an extra D<n> event that carries the current total
            // distance.
            if (loggerDaysByName.Any(v => v == todayDay))
            {
                GoogleAnalyticsV4.instance.LogEvent("D" + todayDay, "D" + todayDay, "D" + todayDay, SingletonPerScene<StatsManager>.Instance.TotalDistance);
                MicroAnalytics.LogEvent("D" + todayDay, "D" + todayDay, "D" + todayDay, SingletonPerScene<StatsManager>.Instance.TotalDistance);
            }

            listLoggedDays.Add(todayDay);
            PlayerPrefsX.SetIntArray("_dxs", listLoggedDays.ToArray());

            PlayerPrefs.Save();
        }
    }

    private void OnDestroy()
    {
        // Replacing each hook with an empty delegate drops every subscriber, so handlers from this
        // scene are not called after it unloads. Later null checks still pass, but the calls do
        // nothing.
        OnGamePause = () => { };
        OnGameResume = () => { };
        OnGameRestart = () => { };
        OnGameShowAdBeforeRestart = () => { };
        OnGameOver = () => { };
        OnGameStart = () => { };
        OnAboutClicked = () => { };
        OnAboutClosed = () => { };
        OnRateMeClicked = () => { };
        OnRateMeClosed = () => { };
        OnHasLost = () => { };
        OnResurrect = () => { };
        OnContinueClosed = () => { };
        OnResurrectClicked = () => { };
        OnRemoveAds = () => { };
        OnRewardPressed = () => { };
        OnRewardRewarded = () => { };
        OnLikeMeClicked = () => { };
        OnLikeMeClosed = () => { };
        OnLanguageButtonClicked = () => { };
        OnCloseFullScreen = () => { };
    }

    public void StartGame()
    {
        GameState = E_GameState.Gameplay;

        // Takes the last unlocked tile in list order. First throws if no tile is unlocked.
        var lastTileUnlocked = m_tilesManager.m_allTiles.Reverse().First(v => v.IsUnlocked);

        //Evento que sae 1 vez ao dia ate apertar play e por tile inicial
        if (!PlayerPrefs.HasKey("__DailyReport"))
        {
            // The first call stores now + 24 h in seconds, so the unique events are first sent a
            // day later. After that they fire on the first start after the stored time, and the
            // deadline moves to 24 h from that start.
            PlayerPrefs.SetString("__DailyReport", new TimeSpan(DateTime.UtcNow.AddHours(24).Ticks).TotalSeconds.ToString());
        }
        double loggingTime = double.Parse(PlayerPrefs.GetString("__DailyReport"));
        if (loggingTime < new TimeSpan(DateTime.UtcNow.Ticks).TotalSeconds)
        {
            PlayerPrefs.SetString("__DailyReport", new TimeSpan(DateTime.UtcNow.AddHours(24).Ticks).TotalSeconds.ToString());

            GoogleAnalyticsV4.instance.LogEvent("GameStartedUnique", lastTileUnlocked.m_tile.m_id.ToString(), lastTileUnlocked.m_tile.m_id.ToString(), 1);
            MicroAnalytics.LogEvent("GameStartedUnique", lastTileUnlocked.m_tile.m_id.ToString(), lastTileUnlocked.m_tile.m_id.ToString(), 1);

            GoogleAnalyticsV4.instance.LogEvent("HighScoreUnique", SingletonPerScene<StatsManager>.Instance.HighScore.ToString(), SingletonPerScene<StatsManager>.Instance.HighScore.ToString(), 1);
            MicroAnalytics.LogEvent("HighScoreUnique", SingletonPerScene<StatsManager>.Instance.HighScore.ToString(), SingletonPerScene<StatsManager>.Instance.HighScore.ToString(), 1);
        }

        GoogleAnalyticsV4.instance.LogEvent("GameStarted", lastTileUnlocked.m_tile.m_id.ToString(), lastTileUnlocked.m_tile.m_id.ToString(), 1);
        MicroAnalytics.LogEvent("GameStarted", lastTileUnlocked.m_tile.m_id.ToString(), lastTileUnlocked.m_tile.m_id.ToString(), 1);

        if (OnGameStart != null)
            OnGameStart();
    }

    public void OpenCustomAds()
    {
        if (OnOpenCustomAds != null)
            OnOpenCustomAds();
    }

    public void CharacterDotSpawned()
    {
        if (OnCharacterDotSpawned != null)
            OnCharacterDotSpawned();
    }

    public void PowerUpStart(PowerUpManager.PowerUp powerUp)
    {
        if (OnPowerUpStart != null)
            OnPowerUpStart(powerUp);
    }

    public void PowerUpEnded(PowerUpManager.PowerUp powerUp, bool inGameplay)
    {
        if (OnPowerUpEnded != null)
            OnPowerUpEnded(powerUp, inGameplay);
    }

    public void PauseGame()
    {
        GameState = E_GameState.Pause;
        if (OnGamePause != null)
            OnGamePause();
    }

    public void ResumeGame()
    {
        GameState = E_GameState.Gameplay;
        if (OnGameResume != null)
            OnGameResume();
    }

    public void ShowAdBeforeRestart()
    {
        GameState = E_GameState.IntersistialTime;
        if (OnGameShowAdBeforeRestart != null)
            OnGameShowAdBeforeRestart();
    }

    public void RestartGame()
    {
        GameState = E_GameState.BeforeGameplay;

        if (OnGameRestart != null)
            OnGameRestart();
    }

    public void HasLost()
    {
        GameState = E_GameState.HasLost;

        if (OnHasLost != null)
            OnHasLost();
    }

    /// <summary>
    /// A watched ad during game over pays the reward, and a watched ad in any other state
    /// resurrects. An unwatched ad ends the game, which does nothing if game over already began.
    /// </summary>
    public void UnityAdClosed(bool adSucesfullyWatched)
    {
        if (adSucesfullyWatched && (GameState == E_GameState.GameOver || GameState == E_GameState.BeforeGameOver))
        {
            RewardRewarded();
        }
        else if (adSucesfullyWatched)
        {
            Resurrect();
        }
        else if (!adSucesfullyWatched)
        {
            GameOver();
        }
    }

    private void RewardRewarded()
    {
        if (OnRewardRewarded != null)
            OnRewardRewarded();
    }

    private void Resurrect()
    {
        if (OnResurrect != null)
            OnResurrect();
    }

    public void GameOver()
    {
        // Runs once per game over. The coroutine gets the state before it changes, and the state
        // becomes GameOver only when the coroutine finishes.
        if (GameState != E_GameState.BeforeGameOver && GameState != E_GameState.GameOver)
        {
            StartCoroutine(ShowGameOverScreen(GameState));

            if (OnGameOver != null)
                OnGameOver();

            GameState = E_GameState.BeforeGameOver;
        }
    }

    void OpenEula()
    {
        // The state is passed before switching to Eula, so the EULA screen manager caches the
        // state to return to.
        StartCoroutine("ShowEulaScreen", GameState);
        GameState = E_GameState.Eula;
    }

    public void EulaClosed()
    {
        GameState = E_GameState.Pause;

        if (OnEulaClosed != null)
            OnEulaClosed();
    }

    public void RewardPressed()
    {
        if (OnRewardPressed != null)
            OnRewardPressed();
    }

    public void AboutPressed()
    {
        StartCoroutine("ShowAboutScreen");

        if (OnAboutClicked != null)
            OnAboutClicked();

        GameState = E_GameState.About;
    }
    
    public void RemoveAdsPressed()
    {
        if (OnRemoveAds != null)
            OnRemoveAds();
    }

    public void AboutClosed()
    {
        GameState = E_GameState.Pause;
        m_inputManager.m_controllerCamera = Camera.main;

        if (OnAboutClosed != null)
            OnAboutClosed();
    }

    public void RateMeClicked()
    {
        // Passes the state from before RateMe so the popup coroutine can receive it.
        StartCoroutine("ShowRateMeScreen", GameState);

        if (OnRateMeClicked != null)
            OnRateMeClicked();

        GameState = E_GameState.RateMe;
    }

    public void RateMeClosed()
    {
        if (OnRateMeClosed != null)
            OnRateMeClosed();
    }

    public void LikeMeClicked()
    {
        StartCoroutine("ShowLikeMeScreen", GameState);

        if (OnLikeMeClicked != null)
            OnLikeMeClicked();

        GameState = E_GameState.LikeMe;
    }

    public void LikeMeClosed()
    {
        if (OnLikeMeClosed != null)
            OnLikeMeClosed();
    }

    public void ContinueResurrectAvailable()
    {
        // Resurrect is set first, and the coroutine hands the state current when loading completes
        // to the continue screen manager.
        GameState = E_GameState.Resurrect;
        StartCoroutine("ShowContinueScreen", GameState);
    }

    public void ContinueClosed()
    {
        if (OnContinueClosed != null)
            OnContinueClosed();

        // Leaving the state at BeforeGameOver makes a later GameOver call return without loading
        // the game over screen.
        GameState = E_GameState.BeforeGameOver;
    }

    public void ResurrectClicked()
    {
        if (OnResurrectClicked != null)
            OnResurrectClicked();
    }

    public void LanguageClicked()
    {
        if (OnLanguageButtonClicked != null)
            OnLanguageButtonClicked();
    }

    public void CloseFullScreen()
    {
        if (OnCloseFullScreen != null)
            OnCloseFullScreen();
    }

    public void SetupGameOverScreen()
    {
        // Input goes through the camera of the GameOverCamera-tagged object. If no such object is
        // loaded, this throws a NullReferenceException.
        m_inputManager.m_controllerCamera = GameObject.FindGameObjectWithTag("GameOverCamera").GetComponent<Camera>();
    }

    public void SetupGamePlayOnRestarting()
    {
        m_inputManager.m_controllerCamera = Camera.main;

        var parent = m_inputManager.m_controllerCamera.transform.parent;

        // Keeps the parent's z and zeroes its x and y, then resets the camera's local pose, so
        // gameplay restarts from the origin.
        parent.position = new Vector3(0, 0, parent.position.z);
        m_inputManager.m_controllerCamera.transform.localPosition = Vector3.zero;
        m_inputManager.m_controllerCamera.transform.localRotation = Quaternion.identity;
    }

    public void SetupAboutScreen(Camera cam)
    {
        m_inputManager.m_controllerCamera = cam;
        m_inputManager.IgnoreTouch = false;
    }

    public void SetupEula(Camera cam)
    {
        m_inputManager.m_controllerCamera = cam;
        m_inputManager.IgnoreTouch = false;
    }

    public void SetupPopup(Camera cam)
    {
        m_inputManager.m_controllerCamera = cam;
        m_inputManager.IgnoreTouch = false;
    }

    /// <summary>
    /// Used when a popup closes. It restores the input camera and the state the popup cached.
    /// </summary>
    public void SetupGamePlayOnPopupClose(Camera cam, E_GameState gameState)
    {
        m_inputManager.m_controllerCamera = cam;
        GameState = gameState;
    }

    IEnumerator ShowEulaScreen(E_GameState gamestateToCache)
    {
        m_inputManager.IgnoreTouch = true;

        SceneManager.LoadScene("Eula", LoadSceneMode.Additive);

        // LoadScene finishes on the next frame, so the manager lookup waits one frame.
        yield return 0;

        FindObjectOfType<EulaScreenManager>().CacheState(Camera.main, gamestateToCache);

        yield return 0;
    }

    IEnumerator ShowAboutScreen()
    {
        m_inputManager.IgnoreTouch = true;

        SceneManager.LoadScene("About", LoadSceneMode.Additive);

        yield return 0;
    }

    IEnumerator ShowLikeMeScreen(E_GameState gs)
    {
        yield return StartCoroutine(ShowPopup(gs, "LikeMe"));

        // Caches BeforeGameplay as the state to return to.
        GameObject.FindGameObjectWithTag("LikeMeManager").GetComponent<LikeMeManager>().CacheState(Camera.main, E_GameState.BeforeGameplay);
    }

    IEnumerator ShowRateMeScreen(E_GameState gs)
    {
        yield return StartCoroutine(ShowPopup(gs, "RateMe"));

        GameObject.FindGameObjectWithTag("RateMeScreenManager").GetComponent<RateMeScreenManager>().CacheState(Camera.main, E_GameState.BeforeGameplay);
    }

    IEnumerator ShowContinueScreen(E_GameState gs)
    {
        yield return new WaitForSeconds(0.2f);

        m_inputManager.IgnoreTouch = true;

        // Touch is blocked 0.2 s after the call, and the manager is looked up only after the async
        // load completes.
        AsyncOperation op = SceneManager.LoadSceneAsync("Continue", LoadSceneMode.Additive);
        op.allowSceneActivation = true;

        yield return op;

        GameObject.FindGameObjectWithTag("ContinueScreenManager").GetComponent<ContinueScreenManager>().CacheState(Camera.main, GameState);
    }

    IEnumerator ShowPopup(E_GameState gs, string levelName)
    {
        m_inputManager.IgnoreTouch = true;

        SceneManager.LoadScene(levelName, LoadSceneMode.Additive);

        yield return 0;
        yield return 0;
    }

    IEnumerator ShowGameOverScreen(E_GameState fromGameState)
    {
        // Loads GameOverRank in the background but holds activation: 0.2 s plus 1.0 s when coming
        // from Resurrect, otherwise 0.2 s plus 1.9 s.
        yield return new WaitForSeconds(0.2f);

        AsyncOperation asyncOp = SceneManager.LoadSceneAsync("GameOverRank", LoadSceneMode.Additive);

        asyncOp.allowSceneActivation = false;

        yield return new WaitForSeconds(fromGameState == E_GameState.Resurrect ? 1.0f : 1.9f);

        asyncOp.allowSceneActivation = true;

        // Set as soon as activation is allowed, without waiting for the scene to finish loading.
        GameState = E_GameState.GameOver;
    }

    /// <summary>
    /// Subscribes to OnGameOver. The first game over schedules LoadPlayFab by name 2 s later and
    /// sets the flag, so later game overs skip it.
    /// </summary>
    void PlayFab()
    {
        OnGameOver += delegate
        {
            if (!playFabIsInitialized)
            {
                Invoke("LoadPlayFab", 2f);
                playFabIsInitialized = true;
            }
        };
    }

    void LoadPlayFab()
    {
        playFabManager.LoadContent();
    }
}
