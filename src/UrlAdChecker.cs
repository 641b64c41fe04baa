/*
 * Fetches an ad-allowed flag from m_url in a coroutine and keeps it in p_AdAllowed, which holds
 * its last value while a new request runs. Callers go through DoRequestRespectingTime, which
 * throttles requests. Instance points at the checker that ran Awake most recently.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asks m_url whether ads are allowed ("1" or "true"), at most once per m_interval seconds; any
/// error answers false.
/// </summary>
public class UrlAdChecker : MonoBehaviour
{
    public static UrlAdChecker Instance;
    public string m_url;
    public float m_interval;
    public bool p_loading { get; private set; }
    public bool p_AdAllowed { get; private set; }
    /// <summary>
    /// Negative infinity makes the first call always pass the interval test.
    /// </summary>
    float m_lastRequestTime = float.NegativeInfinity;

    void Awake()
    {
        Instance = this;
    }

    public void DoRequestRespectingTime()
    {
        // With m_interval 30: a call at 10 s starts a request, one at 25 s is ignored, one at 41 s
        // starts. The interval counts in unscaled time from the start of the last request, and a
        // running request blocks new ones.
        if (p_loading || Time.unscaledTime - m_lastRequestTime < m_interval)
            return;

        m_lastRequestTime = Time.unscaledTime;
        StartCoroutine(RequestAdAllowed());
    }

    IEnumerator RequestAdAllowed()
    {
        p_loading = true;
        using (UnityWebRequest www = UnityWebRequest.Get(m_url))
        {
            yield return www.Send();

            // Needs no network error, status 200, and a trimmed body of 1 or true, with case
            // ignored for true: a body of " TRUE" with a trailing newline counts, 2 does not.
            p_AdAllowed = !www.isError && www.responseCode == 200
                && (www.downloadHandler.text.Trim() == "1" || string.Equals(www.downloadHandler.text.Trim(), "true", StringComparison.OrdinalIgnoreCase));
        }
        p_loading = false;
    }
}
