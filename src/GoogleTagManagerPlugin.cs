using SimpleJSON;
using UnityEngine;

/// <summary>
/// Serves the remote-config values from the default container, a flat JSON object of strings
/// kept in Resources.
/// </summary>
public class GoogleTagManagerPlugin : SingletonPerScene<GoogleTagManagerPlugin>
{
    public string m_containerPath = "GTM/DefaultContainer";
    JSONNode m_container;

    protected override void Awakened()
    {
        m_container = JSON.Parse(Resources.Load<TextAsset>(m_containerPath).text);
    }

    public string GetString(string key)
    {
        // A missing key reads as an empty value.
        return m_container[key].Value;
    }
}
