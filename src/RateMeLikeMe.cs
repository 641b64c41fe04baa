using System;
using UnityEngine;

//Checking for the initial install, are we show it 
//comparing the current time with the save time
public class RateMeLikeMe : SingletonPerScene<RateMeLikeMe>
{
	public int m_minimumScores;
    [HideInInspector] public bool m_showAlways;

    //adding install time guard 
    void Awake()
    {
        base.Awake();

        if (PlayerPrefs.HasKey("_installTime") == false)
        {
            PlayerPrefs.SetString("_installTime", System.DateTime.UtcNow.Ticks.ToString());
        }
    }

    /// <summary>
    /// True only if forced, or when a day has passed since the last prompt, a rate or like prompt
    /// is left, the install is over an hour old, the score beats the minimum or a segment
    /// unlocked, and the last ad was over 100 seconds ago.
    /// </summary>
    public bool IsRateMeTime(int scores, bool isNewSegmentUnlocked)
    {
        long curTicks = System.DateTime.UtcNow.Ticks;
        // A missing key parses as 0, so the elapsed span is huge and that check passes.
        long installTicks = long.Parse(PlayerPrefs.GetString("_installTime", "0"));
        TimeSpan installTimeSpan = new TimeSpan(curTicks - installTicks);

        // In seconds.
        long hour = 60 * 60;
        long day = hour * 24;

        long lastTicks = long.Parse(PlayerPrefs.GetString("_rateMeLastTime", "0"));
        TimeSpan span = new TimeSpan(curTicks - lastTicks);

        long lastAdShownTicks = long.Parse(PlayerPrefs.GetString("_adsShownTime", "0"));
        TimeSpan lastAdShownSpan = new TimeSpan(curTicks - lastAdShownTicks);
        
        return m_showAlways || (
            span.TotalSeconds > day
            && ( PlayerPrefs.GetInt("_ratedShowTimes", 0) < 3
                    || PlayerPrefs.GetInt("_likedShowTimes", 0) < 1) 
            && installTimeSpan.TotalSeconds > hour
            && (m_minimumScores < scores || isNewSegmentUnlocked)
            && lastAdShownSpan.TotalSeconds > 100
        );
    }

    public void TryShowRateMePopup(int scores, bool isNewSegmentUnlocked)
    {
        if (IsRateMeTime(scores, isNewSegmentUnlocked))
        {
            // Up to three rate prompts are used first; the single like prompt comes only after
            // those.
            if (PlayerPrefs.GetInt("_ratedShowTimes", 0) < 3)
            {
                PlayerPrefs.SetInt("_ratedShowTimes", PlayerPrefs.GetInt("_ratedShowTimes", 0) + 1);
                PlayerPrefs.SetString("_rateMeLastTime", DateTime.UtcNow.Ticks.ToString());
                SingletonPerScene<GameManager>.Instance.RateMeClicked();
            }
            else if (PlayerPrefs.GetInt("_likedShowTimes", 0) < 1)
            {
                PlayerPrefs.SetInt("_likedShowTimes", PlayerPrefs.GetInt("_likedShowTimes", 0) + 1);
                PlayerPrefs.SetString("_rateMeLastTime", DateTime.UtcNow.Ticks.ToString());
                SingletonPerScene<GameManager>.Instance.LikeMeClicked();
            }
        }
    }
}
