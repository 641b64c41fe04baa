using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asks m_url for the player's country code and answers whether it is one of m_allowedCountries;
/// any error answers false.
/// </summary>
public class UrlCountryChecker : MonoBehaviour
{
    public string m_url;
    public string[] m_allowedCountries;
    public Action<bool> OnCountryLoaded;

    public void DoRequest()
    {
        StartCoroutine(RequestCountry());
    }

    IEnumerator RequestCountry()
    {
        bool allowed = false;
        using (UnityWebRequest www = UnityWebRequest.Get(m_url))
        {
            yield return www.Send();

            if (!www.isError && www.responseCode == 200)
                allowed = Array.IndexOf(m_allowedCountries, www.downloadHandler.text.Trim().ToUpper()) >= 0;
        }

        if (OnCountryLoaded != null)
            OnCountryLoaded(allowed);
    }
}
