// Plain stand-in for Google Play Games (sign-in, leaderboard and saved-games service, not rebuilt): sign-in, best scores and the one saved game are kept in PlayerPrefs.
using System;
using UnityEngine;

public class GooglePlayGamesCloud : ISavedGames
{
	private const string WAS_LOGGED_IN_KEY = "GPGStandIn_WasLoggedIn";
	private const string BEST_SCORE_KEY = "GPGStandIn_Best_";
	private const string SAVED_GAME_KEY = "GPGStandIn_SavedGame";

	private bool m_authenticated;

	public event Action<bool> OnAuthenticated;

	public bool p_WasLoggedIn { get { return PlayerPrefs.GetInt(WAS_LOGGED_IN_KEY, 0) == 1; } }

	public bool p_IsAuthenticated { get { return m_authenticated; } }

	public string p_loadedGamestate { get; set; }

	public void Login()
	{
		Debug.Log("GPG: signed in");
		// Sign-in here always succeeds with no prompt, and OnAuthenticated fires before Login
		// returns. Google Play Games sign-in answers later and can fail.
		m_authenticated = true;
		PlayerPrefs.SetInt(WAS_LOGGED_IN_KEY, 1);
		if (OnAuthenticated != null)
			OnAuthenticated(true);
	}

	public void ReportScore(RCLeaderboard board, long score)
	{
		if (!m_authenticated)
		{
			Debug.Log("GPG: score " + score + " for " + board + " dropped, not signed in");
			return;
		}
		RankingData? best = GetRankingData(board);
		if (best == null || best.Value.m_score < score)
			PlayerPrefs.SetString(BEST_SCORE_KEY + board, score.ToString());
		Debug.Log("GPG: score " + score + " reported to " + board + ", best " + GetRankingData(board).Value.m_score);
	}

	public RankingData? GetRankingData(RCLeaderboard board)
	{
		long score;
		if (!m_authenticated || !long.TryParse(PlayerPrefs.GetString(BEST_SCORE_KEY + board, string.Empty), out score))
			return null;
		return new RankingData { m_score = score };
	}

	public void ShowLeaderboards()
	{
		foreach (RCLeaderboard board in Enum.GetValues(typeof(RCLeaderboard)))
			ShowLeaderboards(board);
	}

	public void ShowLeaderboards(RCLeaderboard board)
	{
		if (!m_authenticated)
		{
			Debug.Log("GPG: leaderboard " + board + " not shown, not signed in");
			return;
		}
		RankingData? best = GetRankingData(board);
		Debug.Log("GPG: leaderboard " + board + ": " + (best == null ? "no score" : best.Value.m_score.ToString()));
	}

	public void SaveGame(string data)
	{
		if (!m_authenticated)
		{
			Debug.Log("GPG: game not saved, not signed in");
			return;
		}
		PlayerPrefs.SetString(SAVED_GAME_KEY, data);
		Debug.Log("GPG: game saved (" + data.Length + " chars)");
	}

	public void StartLoadingSavedGames(Func<string, string, string> resolver)
	{
		if (!m_authenticated)
		{
			Debug.Log("GPG: saved game not loaded, not signed in");
			return;
		}
		// The stand-in keeps a single copy, so there is never a conflict for the resolver.
		p_loadedGamestate = PlayerPrefs.HasKey(SAVED_GAME_KEY) ? PlayerPrefs.GetString(SAVED_GAME_KEY) : null;
		Debug.Log("GPG: saved game loaded" + (p_loadedGamestate == null ? ", none kept" : " (" + p_loadedGamestate.Length + " chars)"));
	}
}
