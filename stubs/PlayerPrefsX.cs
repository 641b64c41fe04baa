// Working replacement for the PlayerPrefsX array helper, written from its callers: each array is one PlayerPrefs string holding a JSON array.
using SimpleJSON;
using UnityEngine;

public static class PlayerPrefsX
{
	public static int[] GetIntArray(string key)
	{
		JSONArray arr = Load(key);
		int[] values = new int[arr.Count];
		for (int i = 0; i < values.Length; i++) values[i] = arr[i].AsInt;
		return values;
	}

	public static bool SetIntArray(string key, int[] values)
	{
		JSONArray arr = new JSONArray();
		if (values != null) foreach (int v in values) arr.Add(v);
		PlayerPrefs.SetString(key, arr.ToString());
		return true;
	}

	public static string[] GetStringArray(string key)
	{
		JSONArray arr = Load(key);
		string[] values = new string[arr.Count];
		for (int i = 0; i < values.Length; i++) values[i] = arr[i];
		return values;
	}

	public static bool SetStringArray(string key, string[] values)
	{
		JSONArray arr = new JSONArray();
		if (values != null) foreach (string v in values) arr.Add(v);
		PlayerPrefs.SetString(key, arr.ToString());
		return true;
	}

	// A missing, empty or unreadable value gives an empty array.
	private static JSONArray Load(string key)
	{
		JSONNode node = PlayerPrefs.HasKey(key) ? JSON.Parse(PlayerPrefs.GetString(key)) : null;
		return (node == null ? null : node.AsArray) ?? new JSONArray();
	}
}
