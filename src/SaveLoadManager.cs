/*
 * Keeps local PlayerPrefs progress in sync with a cloud saved-game service reached through
 * RankingCloudAdapter. Start backdates the last-load stamp, then loads when authentication or save
 * initialisation reports a signed-in user. LoadAndSaveGameTime allows a cloud load at most once
 * per ten minutes; otherwise it applies a fetched state or saves. PrepareDataAndSave and LoadGame
 * move the same keys into and out of JSON that carries a marker value, and ConflictResolver merges
 * two snapshots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public class SaveLoadManager : MonoBehaviour
{
    //lets load the scores, times and some playerprefs on app startup
    bool saveOnRestart = false;
    /// <summary>
    /// This flag is cleared once a cloud load starts; until then, each auth or save-init event
    /// tries the load again.
    /// </summary>
    bool m_needLoadAferLogin = true;
	// Use this for initialization
	void Start ()
    {
        // That's how we procedure to prevent early smart loading on appstart

        // to prevent successful login loading on application start
        // we are going to save the execution time on past in advance

        PlayerPrefs.SetString("_loadGameTime1", System.DateTime.UtcNow.AddSeconds(-1200).ToString());
        

        // Once again smart load after successful auth:
        RankingCloudAdapter.OnAuthenticationChanged += (isAuthenticated) =>
        {
            // This check reads the adapter's own authenticated flag, not the event argument.
            if(SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance.p_IsAuthenticated && m_needLoadAferLogin)
            {
                LoadAndSaveGameTime(false);
            }
        };

        // after this event we can load the savegame..
        RankingCloudAdapter.OnSaveInitialized += (isAuthenticated) => {
            if(isAuthenticated && m_needLoadAferLogin)
            {
                LoadAndSaveGameTime(false);
            }
        };

        GameManager.OnGameShowAdBeforeRestart += () =>
        {
            // A save on restart happens only after SaveOnRestart armed it, and the flag is reset
            // so the next restart does not save again.
            if (saveOnRestart)
            {
                StartCoroutine(SaveLoadWithDelay(saveOnRestart));
                saveOnRestart = false;
            }
        };
    }

    public void SaveOnRestart()
    {
        saveOnRestart = true;
    }

    IEnumerator SaveLoadWithDelay(bool allowSave)
    {
        // WaitForSeconds uses scaled time, so the 2 s delay stretches while the game runs slowed.
        yield return new WaitForSeconds(2f);
        LoadAndSaveGameTime(allowSave);
    }

    public void LoadAndSaveGameTime(bool allowSaveing)
    {
        ISavedGames savedGamesAdapter = SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance;

        string gameTime = PlayerPrefs.GetString("_loadGameTime1", null);
        DateTime oldDate;

        // A missing or empty stamp falls back to 1970, which makes the elapsed time large enough
        // to allow a load.
        if (gameTime != null && gameTime.Length > 0)
        {
            oldDate = DateTime.Parse(gameTime);
        }
        else
        {
            oldDate = new DateTime(1970, 01, 01, 0, 0, 0, 0);
        }

        TimeSpan localTimeSpanForStartDate = new TimeSpan(oldDate.Ticks);
        // Both stamps become whole seconds counted from DateTime's zero tick, so they can be
        // subtracted.
        long from = Convert.ToInt64(localTimeSpanForStartDate.TotalSeconds);

        TimeSpan localTimeSpanForCurrentDate = new TimeSpan(System.DateTime.UtcNow.Ticks);
        long to = Convert.ToInt64(localTimeSpanForCurrentDate.TotalSeconds);

        long timeInSeconds = to - from;
        Debug.Log("qqqq " + timeInSeconds);
        
        // We can run it more than once, but better to make the delay a bit bigger
        if ( 600 < timeInSeconds && savedGamesAdapter.p_IsAuthenticated)
        {
            // When more than 600 s have passed, a cloud load starts and the stamp is set to now,
            // so the next load waits another 10 minutes. ConflictResolver merges diverging
            // snapshots.
            m_needLoadAferLogin = false;
            DateTime currentLoadTime = System.DateTime.UtcNow;
            PlayerPrefs.SetString("_loadGameTime1", currentLoadTime.ToString());
            savedGamesAdapter.StartLoadingSavedGames(ConflictResolver);
        }
        else if(savedGamesAdapter.p_IsAuthenticated && savedGamesAdapter.p_loadedGamestate != null) 
        {
            // A state the adapter already fetched is applied once and then cleared, so it is not
            // applied twice.
            LoadGame(savedGamesAdapter.p_loadedGamestate);
            savedGamesAdapter.p_loadedGamestate = null;
        }
        else if (savedGamesAdapter.p_IsAuthenticated && allowSaveing)
        {
            // A save runs only when no load was due and no fetched state was waiting, and only for
            // callers that pass true, such as the restart path.
            PrepareDataAndSave();
        }
    }

    void PrepareDataAndSave()
    {
        JSONClass savedJson = new JSONClass();
        // This marker value is what LoadGame and ConflictResolver require before they accept a
        // snapshot.
        savedJson.Add("__CORRECTNESS", new JSONData(123));
        savedJson.Add("__DailyReport", new JSONData(PlayerPrefs.GetString("__DailyReport")));
        savedJson.Add("_historyScores", new JSONData(PlayerPrefs.GetString("_historyScores")));
        savedJson.Add("_historyTimes", new JSONData(PlayerPrefs.GetString("_historyTimes")));

        // Per-tile keys are written only when PlayerPrefs holds them.
        foreach (E_TileId name in System.Enum.GetValues(typeof(E_TileId)))
        {
            if(PlayerPrefs.HasKey("__is_unlocked" + name))
            {
                savedJson.Add("__is_unlocked" + name, new JSONData(PlayerPrefs.GetInt("__is_unlocked" + name)));
            }
        }

        foreach (E_TileId name in System.Enum.GetValues(typeof(E_TileId)))
        {
            if (PlayerPrefs.HasKey("Hit" + name))
            {
                savedJson.Add("Hit" + name, new JSONData(PlayerPrefs.GetInt("Hit" + name)));
            }
        }

        foreach (E_TileId name in System.Enum.GetValues(typeof(E_TileId)))
        {
            if (PlayerPrefs.HasKey("Spawned" + name))
            {
                savedJson.Add("Spawned" + name, new JSONData(PlayerPrefs.GetInt("Spawned" + name)));
            }
        }

        SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance.SaveGame(savedJson.ToString());
    }

    void LoadGame(string data)
    {
        try 
        {
            var json = JSON.Parse(data);

            // Data without the marker is rejected and PlayerPrefs stays untouched.
            if (json["__CORRECTNESS"].AsInt != 123)
            {
                Debug.LogError("Cannot load data : " + data);
                return;
            }

            PlayerPrefs.SetString("__DailyReport", json["__DailyReport"]);
            PlayerPrefs.SetString("_historyScores", json["_historyScores"]);
            PlayerPrefs.SetString("_historyTimes", json["_historyTimes"]);

            foreach (E_TileId name in System.Enum.GetValues(typeof(E_TileId)))
            {
                string[] checkingNames = { "__is_unlocked"+ name, "Hit" + name, "Spawned" + name };

                foreach (var checkingName in checkingNames)
                {
                    // Only tile keys present in the snapshot overwrite local values.
                    if (json[checkingName] != null)
                    {
                        PlayerPrefs.SetInt(checkingName, json[checkingName].AsInt);
                    }
                }
            }

            Debug.Log("GAMESTATE LOADED AND PARSED " + data);
        }
        catch (Exception e)
        {
            // Parse failures are logged and end the load, and keys written before the failure stay
            // written.
            Debug.Log("GAMESTATE LOAD ERROR " + e.Message);
        }
    }

    public string ConflictResolver(string snapBaseData, string snapSecondData)
    {
        JSONNode originalBase = JSON.Parse(snapBaseData);
        JSONNode originalSecond = JSON.Parse(snapSecondData);

        // A snapshot that fails the marker check loses, and the other one is returned as it is,
        // even if it also fails.
        if (originalBase["__CORRECTNESS"].AsInt != 123)
        {
            Debug.LogError("Problem with resolving conflicts with FIRST data,,,, :::FIRST:::::" + snapBaseData + "  ::::SECOND::::  " + snapSecondData);
            return originalSecond.ToString();
        }

        if (originalSecond["__CORRECTNESS"].AsInt != 123)
        {
            Debug.LogError("Problem with resolving conflicts with SECOND data,,,,, ::FIRST:::" + snapBaseData + "  ::::SECOND::::  " + snapSecondData);
            return originalBase.ToString();
        }

        foreach (E_TileId name in System.Enum.GetValues(typeof(E_TileId)))
        {
            string[] checkingNames = { "__is_unlocked" + name, "Hit" + name, "Spawned" + name };

            foreach (var checkingName in checkingNames)
            {
                // Each tile counter takes the larger value, so Hit 7 against 12 gives 12. The
                // merge is written into the first snapshot as a string, and its report and history
                // fields are kept.
                if(originalBase[checkingName] != null || originalSecond[checkingName] != null)
                    originalBase[checkingName] = Mathf.Max(originalBase[checkingName].AsInt, originalSecond[checkingName].AsInt).ToString();
            }
        }

        Debug.Log("resolved Array " + originalBase.ToString());
        return originalBase.ToString();
    }
}
