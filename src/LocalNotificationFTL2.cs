/*
 * Supplies the game-specific side of local notifications: it checks notification conditions
 * against the current score, total distance and unlock state, fills message placeholders with live
 * values, picks a country code, and hands over the remote notification config strings.
 * ExternalDataParser calls IsNotificationAllowed and then GetRealMessage for each configured
 * notification. OnApplicationPause forwards pause events to the LocalNotificationAdapter on the
 * same GameObject, which drives the scheduling. Both game-state methods read the GameManager and
 * StatsManager scene singletons and fall back to permissive results when either is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.Linq;

public class LocalNotificationFTL2 : MonoBehaviour, ILocalNotificationPerGame {
	
	/// <summary>
	/// Each bound that is present is strict. With score_less 100 a score of 100 fails. With
	/// score_more 50 a score of 51 passes but 50 fails. Absent keys impose no constraint, and a
	/// null node allows the notification.
	/// </summary>
	public bool IsNotificationAllowed(JSONNode conditionsNode)
	{
		if(conditionsNode == null) return true;

		// A missing singleton or tile list is logged and the notification is allowed.
		if(null == SingletonPerScene<GameManager>.Instance || null == SingletonPerScene<GameManager>.Instance.m_tilesManager ||
		   SingletonPerScene<GameManager>.Instance.m_tilesManager.m_allTiles == null || null == SingletonPerScene<StatsManager>.Instance)
		{
			Debug.Log("LocalNotification implementation error - some Singleton null : " + SingletonPerScene<GameManager>.Instance + " : " + SingletonPerScene<StatsManager>.Instance);
			return true;
		}
		
		// Having no tile left to unlock counts as all levels unlocked; this is compared against
		// all_unlocked below.
		bool p_allUnlocked = SingletonPerScene<GameManager>.Instance.m_tilesManager.TileToUnlock == null;
		int currentScore = SingletonPerScene<StatsManager>.Instance.Score;
		int currentDistance = SingletonPerScene<StatsManager>.Instance.TotalDistance;

		if(conditionsNode["score_less"] != null || conditionsNode["score_more"] != null)
		{
			if(conditionsNode["score_less"] != null && conditionsNode["score_less"].AsInt <= currentScore) return false;
			if(conditionsNode["score_more"] != null && conditionsNode["score_more"].AsInt >= currentScore) return false;
		}
		
		if(conditionsNode["total_distance_less"] != null || conditionsNode["total_distance_more"] != null)
		{
			if(conditionsNode["total_distance_less"] != null && conditionsNode["total_distance_less"].AsInt <= currentDistance) return false;
			if(conditionsNode["total_distance_more"] != null && conditionsNode["total_distance_more"].AsInt >= currentDistance) return false;
		}
		
		if(conditionsNode["all_unlocked"] != null && conditionsNode["all_unlocked"].AsBool != p_allUnlocked) return false;

		return true;
	}
	
	public string GetRealMessage(string msg)
	{
		if(null == SingletonPerScene<GameManager>.Instance || null == SingletonPerScene<GameManager>.Instance.m_tilesManager ||
		   SingletonPerScene<GameManager>.Instance.m_tilesManager.m_allTiles == null || null == SingletonPerScene<StatsManager>.Instance)
		{
			Debug.Log("LocalNotification implementation error - some Singleton null : " + SingletonPerScene<GameManager>.Instance + " : " + SingletonPerScene<StatsManager>.Instance);
			return msg;
		}
		
		// Tiles whose m_scoreToUnlock is -1 are left out of the unlocked count, while every locked
		// tile counts toward [to_unlock].
		List<TileMap> allTileMapList = SingletonPerScene<GameManager>.Instance.m_tilesManager.m_allTiles.ToList();
		int numUnlockedLevels = allTileMapList.Count(v => v.IsUnlocked && v.m_scoreToUnlock != -1);
		int numRemaingLockedLevels = allTileMapList.Count(v => !v.IsUnlocked);

		// Points still needed for the next unlock: for example, 500 required minus 320 progress
		// gives 180. It stays 0 when nothing is left to unlock.
		int nextLevelLockedPoint = 0;
		if(SingletonPerScene<GameManager>.Instance.m_tilesManager.TileToUnlock != null)
		{
			nextLevelLockedPoint = SingletonPerScene<GameManager>.Instance.m_tilesManager.TileToUnlock.m_scoreToUnlock - SingletonPerScene<GameManager>.Instance.m_tilesManager.ProgressScore;
		}
		
		Dictionary<string, string> keyValList = new Dictionary<string, string>()
		{
			{ "[score]", SingletonPerScene<StatsManager>.Instance.Score.ToString() },
			{ "[total_distance]", SingletonPerScene<StatsManager>.Instance.TotalDistance.ToString() },
			{ "[points_to_unlock]", nextLevelLockedPoint.ToString()},
			{ "[unlocked_levels]", numUnlockedLevels.ToString()},
			{ "[to_unlock]", numRemaingLockedLevels.ToString()}
		};

		// Each placeholder is replaced everywhere it occurs, so "Score: [score]" with a score of
		// 120 becomes "Score: 120". Bracketed tokens not listed here are left as they are.
		foreach (KeyValuePair<string, string> kvp in keyValList)
		{
			msg = msg.Replace(kvp.Key, kvp.Value);
		}

		return msg;
	}

	public string GetCountryCode()
	{
		// A stored country code overrides the device language, and languages outside this list
		// fall back to EN.
		if(PlayerPrefs.HasKey("Language_CountryCode")) return PlayerPrefs.GetString("Language_CountryCode");

		switch(Application.systemLanguage)
		{
		case SystemLanguage.Chinese: return "CN";
		case SystemLanguage.English: return "EN";
		case SystemLanguage.French: return "FR";
		case SystemLanguage.German: return "DE";
		case SystemLanguage.Korean: return "KR";
		case SystemLanguage.Polish: return "PL";
		case SystemLanguage.Spanish: return "ES";
		default: return "EN";
		}
	}

	public string GetJsonStringFromPlayfab()
	{
		// Returns null when no PlayFabManager is in the scene; the parser then logs a warning and
		// produces no notifications.
		PlayFabManager playFabManager = FindObjectOfType<PlayFabManager>();
		return playFabManager == null ? null : playFabManager.notificationJSONString;
	}

	public string GetDataFromGTM()
	{

		ParameterCustomizer paramCust = new ParameterCustomizer();
		
		return paramCust.p_localNotificationConfig;
	}

	/// <summary>
	/// Needs a LocalNotificationAdapter on the same GameObject, which schedules notifications on
	/// pause and cancels them on resume.
	/// </summary>
	void OnApplicationPause(bool pausing) { GetComponent<SoldaRio.LocalNotificationAdapter>().Bridge_OnApplicationPause(pausing); }

}
