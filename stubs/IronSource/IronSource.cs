// Plain stand-in for the IronSource ad SDK (ad service, not rebuilt): ads are always filled unless NoFill is set; answers come through IronSourceEvents;
// from showing a video or an interstitial until its closed event, the app gets no touch, as under a full-screen ad.
using UnityEngine;

public class IronSource
{
	/// <summary>Host/test switch: while true every load fails (no fill). Default false.</summary>
	public static bool NoFill;

	private static readonly IronSource s_agent = new IronSource();
	public static IronSource Agent { get { return s_agent; } }

	private bool m_initialized;
	private bool m_interstitialReady;
	private bool m_bannerLoaded;

	public void init(string appKey, string[] adUnits)
	{
		Debug.Log("IronSource: init " + appKey + " [" + string.Join(", ", adUnits) + "]" + (NoFill ? " (no fill)" : string.Empty));
		// A new session starts from a clean SDK state.
		IronSourceEvents.ClearQueue();
		m_initialized = true;
		m_interstitialReady = false;
		m_bannerLoaded = false;
		IronSourceEvents.QueueRewardedVideoAvailabilityChanged(isRewardedVideoAvailable());
	}

	public void validateIntegration()
	{
		Debug.Log("IronSource: validateIntegration");
	}

	public void onApplicationPause(bool isPaused)
	{
		Debug.Log("IronSource: onApplicationPause " + isPaused);
	}

	public bool isRewardedVideoAvailable()
	{
		return m_initialized && !NoFill;
	}

	public void showRewardedVideo()
	{
		if (isRewardedVideoAvailable())
		{
			Debug.Log("IronSource: showRewardedVideo");
			Input.s_fullScreenAd = true;
			IronSourceEvents.QueueRewardedVideoAdOpened();
			IronSourceEvents.QueueRewardedVideoAdRewarded(new IronSourcePlacement("DefaultRewardedVideo", "Reward", 1));
			IronSourceEvents.QueueRewardedVideoAdClosed();
		}
		else
		{
			Debug.Log("IronSource: showRewardedVideo failed, no video available");
			IronSourceEvents.QueueRewardedVideoAdShowFailed(new IronSourceError(1, "No rewarded video available"));
		}
	}

	public bool isInterstitialReady()
	{
		return m_interstitialReady;
	}

	public void loadInterstitial()
	{
		if (NoFill)
		{
			Debug.Log("IronSource: loadInterstitial failed, no fill");
			IronSourceEvents.QueueInterstitialAdLoadFailed(new IronSourceError(2, "No fill"));
		}
		else
		{
			Debug.Log("IronSource: loadInterstitial");
			m_interstitialReady = true;
			IronSourceEvents.QueueInterstitialAdReady();
		}
	}

	public void showInterstitial()
	{
		if (m_interstitialReady)
		{
			Debug.Log("IronSource: showInterstitial");
			m_interstitialReady = false;
			Input.s_fullScreenAd = true;
			IronSourceEvents.QueueInterstitialAdOpened();
			IronSourceEvents.QueueInterstitialAdShowSucceeded();
			IronSourceEvents.QueueInterstitialAdClosed();
		}
		else
		{
			Debug.Log("IronSource: showInterstitial failed, none loaded");
			IronSourceEvents.QueueInterstitialAdShowFailed(new IronSourceError(3, "No interstitial loaded"));
		}
	}

	public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
	{
		if (NoFill)
		{
			Debug.Log("IronSource: loadBanner " + size + " " + position + " failed, no fill");
			IronSourceEvents.QueueBannerAdLoadFailed(new IronSourceError(2, "No fill"));
		}
		else
		{
			Debug.Log("IronSource: loadBanner " + size + " " + position);
			m_bannerLoaded = true;
			IronSourceEvents.QueueBannerAdLoaded();
		}
	}

	public void displayBanner()
	{
		Debug.Log("IronSource: displayBanner" + (m_bannerLoaded ? string.Empty : " ignored, no banner loaded"));
	}

	public void hideBanner()
	{
		Debug.Log("IronSource: hideBanner");
	}
}
