/*
 * Handles one social or leaderboard button. On release it logs the click and runs the action
 * chosen by m_buttonType. While pressed, it plays a touch sound and scales the button toward
 * m_targetScalePercent. The press, resume, cancel and release callbacks share m_buttonReleased
 * with the ScaleButton coroutine, which waits on that flag before scaling back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialButtons : GUIBase
{
    public enum ButtonType
    {
        GameCenter, Leaderboards, Facebook, Twitter, Leaderboards_best, Leaderboards_total
    }

    public ButtonType m_buttonType;
    private bool m_buttonReleased;
    public float m_targetScalePercent = 1f;
    /// <summary>
    /// Vector3.one * 100 marks the rest scale as not yet captured. ScaleButton reads localScale the
    /// first time it runs.
    /// </summary>
    private Vector3 m_startScale = Vector3.one * 100;

    private void Awake()
    {
    }
    
    public override void OnClickEnded()
    {
        base.OnClickEnded();

        switch (m_buttonType)
        {
            case ButtonType.GameCenter:

                GoogleAnalyticsV4.instance.LogEvent("GameCenterClick", "GameCenterClick", string.Empty, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("GameCenterClick", "GameCenterClick");
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.Login();

                break;

            case ButtonType.Leaderboards:

                GoogleAnalyticsV4.instance.LogEvent("LeaderboardClick", "LeaderboardClick", string.Empty, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("LeaderboardClick", "LeaderboardClick");
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards();

                break;

            case ButtonType.Facebook:

                GoogleAnalyticsV4.instance.LogEvent("FacebookClick", "FacebookClick", string.Empty, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("FacebookClick", "FacebookClick");
                Application.OpenURL("http://www.facebook.com/examplegamestudio");

                break;

            case ButtonType.Twitter:

                GoogleAnalyticsV4.instance.LogEvent("TwitterClick", "TwitterClick", string.Empty, 0);
                SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("TwitterClick", "TwitterClick");

                break;

            case ButtonType.Leaderboards_best:
                {
                    SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards(RCLeaderboard.BEST);
                    break;
                }

            case ButtonType.Leaderboards_total:
                {
                    SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards(RCLeaderboard.TOTAL);
                    break;
                }
        }

        m_buttonReleased = true;
    }

    public override void OnClickResumed()
    {
        base.OnClickResumed();
        m_buttonReleased = false;
        DoButtonScale();
    }

    public override void OnClickCanceled()
    {
        base.OnClickCanceled();
        // Cancel counts as a release, so the button scales back without running the action.
        m_buttonReleased = true;
    }

    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
        DoButtonScale();
    }

    private void DoButtonScale()
    {
        m_buttonReleased = false;
        // A target of 1 would not change the size, so no coroutine runs. Otherwise a running one
        // is restarted from the captured rest scale.
        if (!Mathf.Approximately(1, m_targetScalePercent))
        {
            StopCoroutine("ScaleButton");
            StartCoroutine("ScaleButton");
        }
    }

    private IEnumerator ScaleButton()
    {
        // Other behaviours on this object are disabled during the animation and re-enabled only
        // when it reaches its end.
        List<MonoBehaviour> monoBehavioursToBlock = GetComponents<MonoBehaviour>().Where(v => v != this).ToList();
        monoBehavioursToBlock.ForEach(behaviour => behaviour.enabled = false);

        float t = 0;
        if (m_startScale == Vector3.one * 100)
            m_startScale = transform.localScale;

        while (t <= 1f)
        {
            // Grows over 0.12 s. At 60 fps, t rises by about 0.14 per frame, so the growth takes
            // about 8 frames. Lerp clamps t, so the last step lands on the target.
            t += Time.deltaTime / 0.12f;
            transform.localScale = m_startScale * Mathf.Lerp(1, m_targetScalePercent, t);
            yield return 0;
        }

        // Holds the pressed size until release or cancel sets m_buttonReleased.
        while (!m_buttonReleased)
        {
            yield return 0;
        }

        t = 0;
        // Shrinks back over 0.18 s. The flag check ends the loop if a new press clears it first.
        while (t <= 1f && m_buttonReleased)
        {
            t += Time.deltaTime / 0.18f;
            transform.localScale = m_startScale * Mathf.Lerp(m_targetScalePercent, 1, t);
            yield return 0;
        }

        monoBehavioursToBlock.ForEach(behaviour => behaviour.enabled = true);
    }
}
