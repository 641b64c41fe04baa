// Plain stand-in for the IronSource ad SDK's event object (ad service, not rebuilt): raises the queued SDK answers on the main thread, one per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onInterstitialAdShowSucceededEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClickedEvent;
	public static event Action onInterstitialAdOpenedEvent;
	public static event Action onInterstitialAdClosedEvent;

	public static event Action onBannerAdLoadedEvent;
	public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

	private static readonly Queue<Action> s_queue = new Queue<Action>();
	private static IronSourceEvents s_active;

	void Awake()
	{
		// One event object serves the whole app; a later copy removes itself.
		if (s_active != null && s_active != this)
		{
			Destroy(gameObject);
			return;
		}
		s_active = this;
		gameObject.name = "IronSourceEvents";
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		if (s_active != this || s_queue.Count == 0)
			return;
		// Only one queued answer is raised per frame, so answers queued together reach handlers on
		// successive frames. The SDK raises each one as its native callback comes in.
		s_queue.Dequeue().Invoke();
	}

	internal static void ClearQueue() { s_queue.Clear(); }

	internal static void QueueRewardedVideoAdOpened() { s_queue.Enqueue(() => { if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent(); }); }
	/// <summary>
	/// Closing a rewarded video, like closing an interstitial below, also sets Input.s_fullScreenAd
	/// to false before handlers run. The SDK's own event object touches no input state.
	/// </summary>
	internal static void QueueRewardedVideoAdClosed() { s_queue.Enqueue(() => { Input.s_fullScreenAd = false; if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent(); }); }
	internal static void QueueRewardedVideoAvailabilityChanged(bool available) { s_queue.Enqueue(() => { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(available); }); }
	internal static void QueueRewardedVideoAdRewarded(IronSourcePlacement placement) { s_queue.Enqueue(() => { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement); }); }
	internal static void QueueRewardedVideoAdShowFailed(IronSourceError error) { s_queue.Enqueue(() => { if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error); }); }

	internal static void QueueInterstitialAdReady() { s_queue.Enqueue(() => { if (onInterstitialAdReadyEvent != null) onInterstitialAdReadyEvent(); }); }
	internal static void QueueInterstitialAdLoadFailed(IronSourceError error) { s_queue.Enqueue(() => { if (onInterstitialAdLoadFailedEvent != null) onInterstitialAdLoadFailedEvent(error); }); }
	internal static void QueueInterstitialAdShowSucceeded() { s_queue.Enqueue(() => { if (onInterstitialAdShowSucceededEvent != null) onInterstitialAdShowSucceededEvent(); }); }
	internal static void QueueInterstitialAdShowFailed(IronSourceError error) { s_queue.Enqueue(() => { if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(error); }); }
	internal static void QueueInterstitialAdOpened() { s_queue.Enqueue(() => { if (onInterstitialAdOpenedEvent != null) onInterstitialAdOpenedEvent(); }); }
	internal static void QueueInterstitialAdClosed() { s_queue.Enqueue(() => { Input.s_fullScreenAd = false; if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent(); }); }

	internal static void QueueBannerAdLoaded() { s_queue.Enqueue(() => { if (onBannerAdLoadedEvent != null) onBannerAdLoadedEvent(); }); }
	internal static void QueueBannerAdLoadFailed(IronSourceError error) { s_queue.Enqueue(() => { if (onBannerAdLoadFailedEvent != null) onBannerAdLoadFailedEvent(error); }); }
}
