/*
 * Sets its TextMesh to a "time ago" label built from a unit id ("sec", "min", "hour" or "day") and
 * a score string. The label uses the language int stored in PlayerPrefs under "Language", which
 * defaults to EN. Each unit method switches on that int, and an unknown unit or language value
 * yields an empty string. Example: id "min", score "5" and FR give "Il y a 5 min".
 */
using UnityEngine;

public class LanguageDistanceMarker : MonoBehaviour {

	public void SetTextAndScore(string id, string score)
	{
		GetComponent<TextMesh>().text = TextForId(id, score);
	}
	
	private string TextForId(string id, string score)
	{
		switch(id)
		{
			case "sec": return GetSecText(score);
			case "min": return GetMinText(score);
			case "hour": return GetHourText(score);
			case "day": return GetDayText(score);
		}
		
		return string.Empty;
	}
	
	string GetSecText(string score)
	{
		// The language is read again on every call, so a change made by LanguageManager shows on
		// the next SetTextAndScore.
		switch(PlayerPrefs.GetInt("Language", (int)LanguageManager.Language.EN))
		{
			case (int)LanguageManager.Language.EN: return score + " s ago";
			case (int)LanguageManager.Language.CN: return score + " 秒前";
			case (int)LanguageManager.Language.FR: return "Il y a " + score + " s";
			case (int)LanguageManager.Language.DE: return "vor " + score + " Sek"; 
			case (int)LanguageManager.Language.KR: return score + " 초 전";
			case (int)LanguageManager.Language.PL: return score + " sek temu";
			case (int)LanguageManager.Language.ES: return "Hace " + score + " segundos";
		}
		return string.Empty;
	}
	
	string GetMinText(string score)
	{
		switch(PlayerPrefs.GetInt("Language", (int)LanguageManager.Language.EN))
		{
			case (int)LanguageManager.Language.EN: return score + " m ago";
			case (int)LanguageManager.Language.CN: return score + " 分钟前";
			case (int)LanguageManager.Language.FR: return "Il y a " + score + " min";
			case (int)LanguageManager.Language.DE: return "vor " + score + " Min";
			case (int)LanguageManager.Language.KR: return score + " 분 전";
			case (int)LanguageManager.Language.PL: return score + " min temu";
			case (int)LanguageManager.Language.ES: return "Hace " + score + " minutos";
		}
		return string.Empty;
	}
	
	string GetHourText(string score)
	{
		switch(PlayerPrefs.GetInt("Language", (int)LanguageManager.Language.EN))
		{
			// Unlike the other English units, no space comes before the unit: score "3" gives "3h
			// ago".
			case (int)LanguageManager.Language.EN: return score + "h ago";
			case (int)LanguageManager.Language.CN: return score + " 小时前";
			case (int)LanguageManager.Language.FR: return "Il y a " + score + " heures";
			case (int)LanguageManager.Language.DE: return "vor " + score + " Stunden"; 
			case (int)LanguageManager.Language.KR: return score + "시간 전"; 
			case (int)LanguageManager.Language.PL: return score + " godzin temu";
			case (int)LanguageManager.Language.ES: return "Hace " + score + " horas";
		}
		return string.Empty;
	}
	
	string GetDayText(string score)
	{
		switch(PlayerPrefs.GetInt("Language", (int)LanguageManager.Language.EN))
		{
			case (int)LanguageManager.Language.EN: return score + " d ago";
			case (int)LanguageManager.Language.CN: return score + " 天前";
			case (int)LanguageManager.Language.FR: return "Il y a " + score + " j";
			case (int)LanguageManager.Language.DE: return "vor " + score + " Tagen"; 
			case (int)LanguageManager.Language.KR: return score + " 일 전";
			case (int)LanguageManager.Language.PL: return score + " dni temu";
			case (int)LanguageManager.Language.ES: return "Hace " + score + " días";
		}
		return string.Empty;
	}
}
