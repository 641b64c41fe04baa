/*
 * Wraps the IronSource banner. While enabled it listens for load success and failure and keeps the
 * latest outcome in m_loaded, which IsBannerLoaded reports. The other methods pass straight to
 * IronSource.Agent to request, show or hide a bottom banner.
 */
using UnityEngine;

public class IronSourceBanner : MonoBehaviour
{
    private bool m_loaded;

    void OnEnable()
    {
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
    }

    /// <summary>
    /// Unsubscribing keeps the static events from calling a disabled component; loads that finish
    /// while it is disabled are not seen, so m_loaded can lag behind.
    /// </summary>
    void OnDisable()
    {
        IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
    }

    void BannerAdLoadedEvent()
    {
        m_loaded = true;
    }

    void BannerAdLoadFailedEvent(IronSourceError error)
    {
        m_loaded = false;
    }

    public bool IsBannerLoaded()
    {
        return m_loaded;
    }

    /// <summary>
    /// Displays the banner without checking m_loaded first.
    /// </summary>
    public void ShowBannerAd()
    {
        IronSource.Agent.displayBanner();
    }

    public void HideBannerAd()
    {
        IronSource.Agent.hideBanner();
    }

    public void RequestBanner()
    {
        IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
    }
}
