/*
 * Shows rewarded videos through the ad SDK and reports a finished show at most once, by sending
 * UnityAdClosedCallback with whether the reward was earned. SDK handlers only set volatile flags
 * and isRewarded, and Update performs at most one pending action per frame. ShowRewardAd resets
 * the per-show state. The close path, the reward path and a resume fallback all compete to notify,
 * and notified makes sure only the first one sends. Delays use a coroutine timed on unscaled time,
 * so they still run while the time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceRewardAd :MonoBehaviour, IRewardAd {
	/// <summary>
	/// True from ShowRewardAd until a close is processed; the resume fallback uses it to detect a
	/// show that ended without a close event.
	/// </summary>
	private bool adClosedNotInvoked;
	private bool isRewarded;
    private Coroutine performLoadAdCor;
    private volatile bool perform_onAdLoaded;
    private volatile bool perform_onAdFailedToLoad;
    private volatile bool perform_onAdOpening;
    private volatile bool perform_onAdStarted;
    private volatile bool perform_onAdFailedShow;
    private volatile bool perform_onAdClosed;
    private volatile bool perform_onAdRewarded;
    private volatile bool perform_onAdLeavingApplication;
    private int fetchFailedCounter;
    /// <summary>
    /// Guards UnityAdClosedCallback so it is sent at most once per show; ShowRewardAd clears it.
    /// </summary>
    private bool notified;
    private bool lastNoInternet=true;


    public bool IsReady {
		get {
			return IronSource.Agent.isRewardedVideoAvailable ();
		} 
	}

	public void InitializeAndRequest()
	{
		
	}

    void OnEnable(){
        IronSourceEvents.onRewardedVideoAdOpenedEvent+= OnRewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent+=OnRewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent+=VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent+=OnRewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent+=OnRewardedVideoShowFailEvent;
    }

    void OnDisable()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent-= OnRewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent-=OnRewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent-=VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent-=OnRewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent-=OnRewardedVideoShowFailEvent;
    }

    /// <summary>
    /// The else-if order handles one flag per frame. A failed show sets both close and failed-show,
    /// so the close runs first and the failed-show log comes on a later frame, after every other
    /// pending flag.
    /// </summary>
    void Update()
    {
        if (perform_onAdLoaded)
        {
            perform_onAdLoaded = false;
            PerformOnAdLoaded();
        }
        else if (perform_onAdFailedToLoad)
        {
            perform_onAdFailedToLoad = false;
            PerformOnAdFailedToLoad();
        }
        else if (perform_onAdOpening)
        {
            perform_onAdOpening = false;
            PerformOnAdOpening();
        }
        else if (perform_onAdStarted)
        {
            perform_onAdStarted = false;
            PerformOnAdStarted();
        }
        else if (perform_onAdClosed)
        {
            // Clearing this stops a pending resume fallback from running the close handling a
            // second time.
            adClosedNotInvoked = false;
            perform_onAdClosed = false;
            PerformOnAdClosed();
        }
        else if (perform_onAdRewarded)
        {
            perform_onAdRewarded = false;
            PerformOnAdRewarded();
        }
        else if (perform_onAdLeavingApplication)
        {
            perform_onAdLeavingApplication = false;
            PerformOnAdLeavingApplication();
        }
        else if (perform_onAdFailedShow)
        {
            perform_onAdFailedShow = false;
            PerformOnAdFailedToShow();
        }
    }

    private void NotifyResult()
    {
        if (!notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", isRewarded);
            notified = true;
        }
    }

    void InvokeCloseIfNeeded()
    {
        if (adClosedNotInvoked)
        {
            adClosedNotInvoked = false;
            PerformOnAdClosed();
        }
    }

    void VideoAvailabilityChangedEvent(bool canShowAd)
    {
        // Availability going false is counted as a load failure, so every loss of a ready video
        // feeds the failure counter and its log.
        if (canShowAd)
            perform_onAdLoaded = true;
        else
            perform_onAdFailedToLoad = true;
    }

    void OnRewardedVideoShowFailEvent(IronSourceError error)
    {
        perform_onAdClosed = true;
        perform_onAdFailedShow = true;
    }

    void OnRewardedVideoAdOpenedEvent()
    {
        perform_onAdOpening = true;
        isRewarded = false;
    }

    void OnRewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        perform_onAdRewarded = true;
        isRewarded = true;
    }

    void OnRewardedVideoAdClosedEvent()
    {
        perform_onAdClosed = true;
    }

	void LoadAd()
	{
        
	}
	public void ShowRewardAd()
	{
        // Does nothing when no video is available, so the per-show state does not change and no
        // callback is sent.
        if (IsReady) {
	    GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "ShowVideo", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet?1:0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "ShowVideo", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
            notified = false;
            adClosedNotInvoked = true;
			isRewarded = false;
			IronSource.Agent.showRewardedVideo ();
		}
	}

	void OnApplicationPause(bool paused)
	{
		// On resume, if no close has been processed since the show, this waits 1.5 real seconds
		// and then forces the close handling, unless a close arrived in the meantime.
		if (!paused  && adClosedNotInvoked) 
		{
			StartCoroutine (RealTimeInvoke (InvokeCloseIfNeeded, 1.5f));
		}
	}

	IEnumerator RealTimeInvoke(System.Action func,float duration)
	{
		float t = 0;
		// t grows each frame by the fraction of the duration that has elapsed. With a duration of
		// 2 and frames of 1/60 s, it passes 1 after about 120 frames, and then func runs once.
		while (t < 1) 
		{
			t += Time.unscaledDeltaTime / duration; 
			yield return 0;
		}
		func.Invoke ();
	}

    private void PerformOnAdFailedToShow()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "ShowFailed", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet?1:0);
        SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "ShowFailed", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
        Debug.Log("RewardSonic: AdFailedToShow");
    }

    private void PerformOnAdLoaded()
    {
	GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "Loaded", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet?1:0);
        SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "Loaded", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
        Debug.Log("RewardSonic: OnAdLoaded");
    }

    private void PerformOnAdFailedToLoad()
    {
        // Counts the same way as the interstitial: capped at 20 and restarted at 1 whenever
        // connectivity differs from the previous failure. For example, online failures log
        // FetchFailed1 and FetchFailed2, then an offline one logs FetchFailedNoInternet1.
        if (fetchFailedCounter < 20)
        {
            fetchFailedCounter++;
        }

        if (SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet) {
            if (lastNoInternet) {
                fetchFailedCounter = 1;
            }
            lastNoInternet = false;
            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Rewarded", "FetchFailed" + fetchFailedCounter, 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Rewarded", "FetchFailed" + fetchFailedCounter, 0);
        } else {
            if(!lastNoInternet){
                fetchFailedCounter=1;
            }
            lastNoInternet=true;
            GoogleAnalyticsV4.instance.LogEvent ("MediationTest", "IronSource_Rewarded", "FetchFailedNoInternet" + fetchFailedCounter, 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent ("MediationTest", "IronSource_Rewarded", "FetchFailedNoInternet" + fetchFailedCounter, 0);
        }

        // Schedules LoadAd after 60 real seconds on every failure, so several failures start
        // several coroutines.
        StartCoroutine(RealTimeInvoke(()=>LoadAd(),60f));

        Debug.Log("RewardSonic: OnAdFailedToLoad");
    }

    private void PerformOnAdOpening()
    {
        Debug.Log("RewardSonic: OnAdOpening");
    }

    private void PerformOnAdStarted()
    {
        Debug.Log("RewardSonic: OnAdStarted");
    }

    private void PerformOnAdClosed()
    {
        // A reward already seen is reported at once with true. Otherwise the result is sent 0.8
        // real seconds later through NotifyResult, which gives a late reward event time to set
        // isRewarded. NotifyResult sends nothing if the reward path has notified in the meantime.
        if (isRewarded && !notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true);
            notified = true;
        }
        else
        {
            StartCoroutine(RealTimeInvoke(NotifyResult, 0.8f));
        }
        Debug.Log("RewardSonic: OnAdClosed");
        // performLoadAdCor is assigned only here and never cleared, so this delayed LoadAd starts
        // only on the first close in the component's lifetime.
        if (performLoadAdCor == null)
        {
            performLoadAdCor = StartCoroutine(RealTimeInvoke(()=>LoadAd(),2));
        }
    }

    private void PerformOnAdRewarded()
    {
        // The reward event reports true immediately; a later close then schedules NotifyResult,
        // which finds notified set and sends nothing.
        if (!notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("MediationTest", "IronSource_Rewarded", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true);
            notified = true;
        }
        Debug.Log("RewardSonic: OnAdRewarded");
    }

    private void PerformOnAdLeavingApplication()
    {
        Debug.Log("RewardSonic: OnAdLeavingApplication");
    }
}
