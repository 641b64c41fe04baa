/*
 * Turns remote config strings from the scene's GoogleTagManagerPlugin into typed settings. Every
 * property asks the plugin again on each access, so values follow the latest config and nothing is
 * cached.
 */
using System;
using System.Globalization;

/// <summary>
/// Typed remote-config values read from the GoogleTagManagerPlugin; a missing or unparsable
/// number reads as 0.
/// </summary>
public class ParameterCustomizer
{
    /// <summary>
    /// Only the text true, in any letter case, enables it; 1 or yes read as false.
    /// </summary>
    public bool IsMicroAnalyticsEnabled { get { return string.Equals(Get("microAnalyticsEnabled"), "true", StringComparison.OrdinalIgnoreCase); } }
    public string MicroAnalyticsURL { get { return Get("microAnalyticsUrl"); } }
    /// <summary>
    /// Integer settings are truncated from the float parse: 2.9 gives 2.
    /// </summary>
    public int MicroAnalyticsPacksLimit { get { return (int)Number("microAnalyticsPacksLimit"); } }
    public float MicroAnalyticsSendTimeSpan { get { return Number("microAnalyticsSendTimeSpan"); } }

    public float p_unlockNowProbability { get { return Number("unlockNowProbability"); } }
    public float p_unlockNowDownLevel { get { return Number("unlockNowDownLevel"); } }
    public float p_unlockNowUpLevel { get { return Number("unlockNowUpLevel"); } }
    public float p_unlockNowDownLevelx2 { get { return Number("unlockNowDownLevelx2"); } }
    public float p_unlockNowUpLevelx2 { get { return Number("unlockNowUpLevelx2"); } }
    public int p_victoryRewardType { get { return (int)Number("victoryRewardType"); } }
    public float p_fastForwardProbability { get { return Number("fastForwardProbability"); } }
    public float p_fastForwardDownLevel { get { return Number("fastForwardDownLevel"); } }
    public float p_fastForwardUpLevel { get { return Number("fastForwardUpLevel"); } }
    public float p_fastForwardUnlockPercent { get { return Number("fastForwardUnlockPercent"); } }
    public float p_doubleMultiplerSecLength { get { return Number("doubleMultiplerSecLength"); } }

    public string p_localNotificationConfig { get { return Get("localNotificationConfig"); } }

    static string Get(string key)
    {
        return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetString(key);
    }

    /// <summary>
    /// Parses with the invariant culture, so 1.5 reads as 1.5 on any device while 1,5 fails.
    /// TryParse leaves 0 on failure, and its bool result is not used.
    /// </summary>
    static float Number(string key)
    {
        float value;
        float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        return value;
    }
}
