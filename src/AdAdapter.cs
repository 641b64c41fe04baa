using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Joins the ad SDK objects on this GameObject to the game: continue offer and rewarded videos,
/// the interstitial before a restart and the banner on the game-over screen. Once "Remove Ads"
/// is owned there is no interstitial or banner; rewarded videos stay.
/// </summary>
public class AdAdapter : MonoBehaviour
{
    public string m_appKey;
    public static Action<bool> OnBannerVisible;

    private IAdEvents m_ads;
    private IRewardAd m_rewardAd;

    void Start()
    {
        m_ads = GetComponent<IAdEvents>();
        m_rewardAd = GetComponent<IRewardAd>();
        m_ads.InitSdk(m_appKey);
        m_ads.RequestInterstitial();
        m_ads.RequestBanner();
        m_rewardAd.InitializeAndRequest();
    }

    void OnEnable()
    {
        GameManager.OnHasLost += OnHasLost;
        GameManager.OnResurrectClicked += ShowRewardAd;
        GameManager.OnRewardPressed += ShowRewardAd;
        GameManager.OnGameShowAdBeforeRestart += OnGameShowAdBeforeRestart;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnGameRestart += OnGameRestart;
    }

    void OnDisable()
    {
        GameManager.OnHasLost -= OnHasLost;
        GameManager.OnResurrectClicked -= ShowRewardAd;
        GameManager.OnRewardPressed -= ShowRewardAd;
        GameManager.OnGameShowAdBeforeRestart -= OnGameShowAdBeforeRestart;
        GameManager.OnGameOver -= OnGameOver;
        GameManager.OnGameRestart -= OnGameRestart;
    }

    void OnHasLost()
    {
        if (m_rewardAd.IsReady)
            GameManager.Instance.ContinueResurrectAvailable();
        else
            GameManager.Instance.GameOver();
    }

    void ShowRewardAd()
    {
        m_rewardAd.ShowRewardAd();
    }

    void OnGameShowAdBeforeRestart()
    {
        if (!AdsRemoved() && m_ads.IsFullScreenAdLoaded())
        {
            // RateMeLikeMe waits 100 s after this time before it prompts.
            PlayerPrefs.SetString("_adsShownTime", DateTime.UtcNow.Ticks.ToString());
            m_ads.ShowFullscreenAd();
        }
        else
        {
            GameManager.Instance.RestartGame();
        }
    }

    public void AdsClosedCallback()
    {
        GameManager.Instance.RestartGame();
        m_ads.RequestInterstitial();
    }

    public void UnityAdClosedCallback(bool watched)
    {
        GameManager.Instance.UnityAdClosed(watched);
    }

    void OnGameOver()
    {
        if (!AdsRemoved() && m_ads.IsBannerLoaded())
            StartCoroutine(ShowBannerWithGameOverScreen());
    }

    // The game-over screen (with its ScorePositioner) opens a moment after OnGameOver; the banner
    // comes the frame after it, so the screen hears OnBannerVisible.
    IEnumerator ShowBannerWithGameOverScreen()
    {
        while (GameManager.Instance.GameState != E_GameState.GameOver)
            yield return null;
        yield return null;
        m_ads.ShowBannerAd();
        if (OnBannerVisible != null)
            OnBannerVisible(true);
    }

    void OnGameRestart()
    {
        m_ads.HideBannerAd();
        if (OnBannerVisible != null)
            OnBannerVisible(false);
    }

    bool AdsRemoved()
    {
        return ProductManager.instance.GetProductInfo("Remove Ads").amount > 0;
    }
}
