/// <summary>
/// Contract for an ad provider: SDK start, quit requests, and loading, showing and requesting
/// fullscreen and banner ads.
/// </summary>
public interface IAdEvents
{
    void InitSdk(string id);
    void ApplicationQuitRequest();
    bool IsFullScreenAdLoaded();
    void ShowFullscreenAd();
    void RequestInterstitial();
    bool IsBannerLoaded();
    void ShowBannerAd();
    void HideBannerAd();
    void RequestBanner();
}
