/*
 * Drives the ad SDK's interstitial and banner ads from a Unity component. The SDK event handlers
 * only raise volatile flags. Update later consumes them, at most one per frame in a fixed priority
 * (close, fetch failed, click, fetch success, show, show failed), and logs each to both analytics
 * loggers. A failed fetch schedules RequestInterstitial a minute later, and that call loads only
 * when no interstitial is ready. InitSdk must run before any banner method, since it creates the
 * banner component those methods forward to.
 */
using UnityEngine;

public class IronSourceObject : MonoBehaviour, IAdEvents
{

    private volatile bool performClose;
    private volatile bool performFetchFailed;
    private volatile bool performClick;
    private volatile bool performShow;
    private volatile bool performFetchSuccess;
    private volatile bool performShowFailed;
    /// <summary>
    /// Counts consecutive load failures within one connectivity state; it caps at 20 and restarts
    /// at 1 when connectivity flips.
    /// </summary>
    private int fetchFailedCounter;
    private IronSourceBanner bannerObject;
    /// <summary>
    /// Starts true, so the first online failure resets the counter to 1 as if connectivity had just
    /// returned.
    /// </summary>
    private bool lastNoInternet=true;

    public void InitSdk(string id)
    {
        new GameObject().AddComponent<IronSourceEvents>();
        IronSource.Agent.init (id, new string[]{IronSourceAdUnits.REWARDED_VIDEO,IronSourceAdUnits.INTERSTITIAL,IronSourceAdUnits.BANNER});
        // bannerObject stays null until this runs, so the banner methods below throw if they are
        // called first.
        bannerObject= gameObject.AddComponent<IronSourceBanner>();
        IronSource.Agent.validateIntegration ();
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled or destroyed component receives no
    /// further SDK events.
    /// </summary>
    void OnEnable()
    {
        IronSourceEvents.onInterstitialAdReadyEvent+= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent+=InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent+=InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent+=InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent+=InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent+=InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent+=InterstitialAdClosedEvent;
    }

    void OnDisable()
    {
        IronSourceEvents.onInterstitialAdReadyEvent-= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent-=InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent-=InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent-=InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent-=InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent-=InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent-=InterstitialAdClosedEvent;
    }

    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        performFetchFailed = true;
        Debug.Log("SuperSonic:LoadFailed");
    }

    private void InterstitialAdShowSucceededEvent()
    {
        performShow = true;
        Debug.Log("SuperSonic:Show");
    }
		
    /// <summary>
    /// Raises the close flag too, so the caller gets AdsClosedCallback on a failed show. Update
    /// handles the close first and logs the failed show on a later frame.
    /// </summary>
    private void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        performClose = true;
        performShowFailed = true;
        Debug.Log("SuperSonic:FailedShow");
    }

    private void InterstitialAdClickedEvent()
    {
        performClick = true;
        Debug.Log("SuperSonic:AdClicked");
    }

    private void InterstitialAdClosedEvent()
    {
        performClose = true;
        Debug.Log("SuperSonic:Close");
    }

    private void InterstitialAdReadyEvent()
    {
        performFetchSuccess = true;
        Debug.Log("SuperSonic:Fetched");
    }

    private void InterstitialAdOpenedEvent()
    {
        
    }

    void OnApplicationPause(bool isPaused)
    { 
        IronSource.Agent.onApplicationPause(isPaused);
    }

    void Update()
    {

        // The else-if chain handles only one flag per frame; lower flags stay set and run on the
        // following frames.
        if (performClose) 
        {
            performClose = false;

            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "Closed", 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "Closed");
            // SendMessage reaches AdsClosedCallback on every component of this GameObject.
            SendMessage ("AdsClosedCallback");
        }
        else if (performFetchFailed) {
            // Example, starting online with lastNoInternet true: the first failure increments to
            // 1, resets to 1 and logs FetchFailed1, and a second online failure logs FetchFailed2.
            // An offline failure then increments to 3, resets to 1 because connectivity changed,
            // and logs FetchFailedNoInternet1. At 20 the counter stops growing.
            if (fetchFailedCounter < 20) {
                fetchFailedCounter++;
            }

            if (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet) {
                if (lastNoInternet) {
                    fetchFailedCounter = 1;
                }
                lastNoInternet = false;
                GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchFailed" + fetchFailedCounter, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchFailed" + fetchFailedCounter);
            } else {
                if(!lastNoInternet){
                    fetchFailedCounter=1;
                }
                lastNoInternet=true;
                GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchFailedNoInternet" + fetchFailedCounter, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchFailedNoInternet" + fetchFailedCounter);
            }

            // Invoke counts scaled game time, so this retry depends on Time.timeScale; the retry
            // loads only if nothing is ready.
            Invoke ("RequestInterstitial", 60f);
            performFetchFailed = false;
        } else if (performClick) {
            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "Click", 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "Click");
            performClick = false;
        } else if (performFetchSuccess) {
            // The event label gains NoInternet when the connectivity check reports offline, for
            // example FetchSuccessNoInternet.
            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchSuccess" + (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet?string.Empty:"NoInternet"), 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "FetchSuccess" + (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? string.Empty : "NoInternet"));
            performFetchSuccess = false;
        } else if (performShow) {
            // A successful show only clears its flag; nothing is logged.
            performShow = false;
        } else if (performShowFailed) {

            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Interstitial", "ShowFailed" + (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet?string.Empty:"NoInternet"), 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Interstitial", "ShowFailed" + (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? string.Empty : "NoInternet"));
            performShowFailed = false;
        }
    }

    public void ApplicationQuitRequest()
    {
        Application.Quit();
    }

    public bool IsFullScreenAdLoaded()
    {
        return IronSource.Agent.isInterstitialReady();
    }

    public void ShowFullscreenAd()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Interstitial", "ShowAd", 0);
        SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Interstitial", "ShowAd");
        IronSource.Agent.showInterstitial();
    }

    public void RequestInterstitial()
    {
        // Skips the load request when an interstitial is already ready, so repeated calls do not
        // trigger extra loads.
        if(!IsFullScreenAdLoaded())
            IronSource.Agent.loadInterstitial();
    }

    public bool IsBannerLoaded()
    {
        return bannerObject.IsBannerLoaded();
    }

    public void ShowBannerAd()
    {
        bannerObject.ShowBannerAd();
    }

    public void HideBannerAd()
    {
        bannerObject.HideBannerAd();
    }

    public void RequestBanner()
    {
        bannerObject.RequestBanner();
    }
}
