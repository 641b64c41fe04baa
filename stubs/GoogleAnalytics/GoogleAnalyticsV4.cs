// Plain stand-in for the Google Analytics v4 plugin (analytics service, not rebuilt): every hit is only logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LogScreen(AppViewHitBuilder builder)
	{
		Debug.Log("GA: screen " + builder.m_screenName + builder.DimensionsText());
	}

	public void LogEvent(string category, string action, string label, long value)
	{
		Debug.Log("GA: event " + category + " / " + action + " / " + label + " / " + value);
	}

	public void DispatchHits()
	{
		Debug.Log("GA: dispatch hits");
	}

	public void StartSession()
	{
		Debug.Log("GA: start session");
	}

	public void StopSession()
	{
		Debug.Log("GA: stop session");
	}
}
