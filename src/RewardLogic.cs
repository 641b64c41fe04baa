/*
 * Picks the reward offered for a progress fraction by trying unlock-now, then fast-forward, then
 * double multiplier, and stores the pick in p_rewardType. Thresholds and probabilities come from a
 * ParameterCustomizer. The double-multiplier timer is a UTC tick count kept in PlayerPrefs under
 * "__x2".
 */
using System;
using UnityEngine;

public class RewardLogic
{
    public enum RewardType
    {
        Nothing,
        DoubleMultipler,
        FastForward,
        UnlockNow
    }

    public RewardType p_rewardType { get; private set; }

    ParameterCustomizer m_paramCustomizer;
    /// <summary>
    /// Each DetermineRewardType call sets this value and the condition checks read it; it is -1
    /// before the first call.
    /// </summary>
    float m_progressPercent = -1f;
    // One generator for both draws: time-seeded ones made in the same tick give the same value.
    static System.Random m_random = new System.Random();

    public RewardLogic()
    {
        m_paramCustomizer = new ParameterCustomizer(); 
    }

    public RewardType DetermineRewardType(float progressPercent)
    {
        m_progressPercent = progressPercent;
        // The type is reset first, so the result is Nothing when no condition holds.
        p_rewardType = RewardType.Nothing;

        if (UnlockNowCondition())
        {
            p_rewardType = RewardType.UnlockNow;
        }
        else if (FastForwardCondition())
        {
            p_rewardType = RewardType.FastForward;
        }
        else if (DoubleMultiplerCondition())
        {
            p_rewardType = RewardType.DoubleMultipler;
        }

        return p_rewardType;
    }

    public void SetForceState(RewardType rewardType)
    {
        p_rewardType = rewardType;
    }

    bool UnlockNowCondition()
    {
        // A fresh draw in [0,1) must fall below the probability. Progress must not already be
        // about 1 and must lie strictly inside the down/up band. A separate band applies while the
        // double multiplier runs.
        float random = Convert.ToSingle(m_random.NextDouble());

        return
            m_paramCustomizer.p_unlockNowProbability > random
            && !Mathf.Approximately(m_progressPercent, 1f)
            && ( 
                (!IsDoubleMultiplerOn() && m_paramCustomizer.p_unlockNowDownLevel < m_progressPercent && m_paramCustomizer.p_unlockNowUpLevel > m_progressPercent) 
                || (IsDoubleMultiplerOn() && m_paramCustomizer.p_unlockNowDownLevelx2 < m_progressPercent && m_paramCustomizer.p_unlockNowUpLevelx2 > m_progressPercent)
            );
    }

    bool FastForwardCondition()
    {
        float random = Convert.ToSingle(m_random.NextDouble());
        Debug.Log("Random " + random);

        return
            m_paramCustomizer.p_victoryRewardType == (int) VictoryRewardLogic.VictoryReward.FastForward
            && m_paramCustomizer.p_fastForwardProbability > random
            && m_paramCustomizer.p_fastForwardDownLevel < m_progressPercent
            && m_paramCustomizer.p_fastForwardUpLevel > m_progressPercent;
    }

    bool DoubleMultiplerCondition()
    {
        return
            m_paramCustomizer.p_victoryRewardType == (int) VictoryRewardLogic.VictoryReward.DoubleMultiplier
            && !IsDoubleMultiplerOn();
    }

    public float GetFastForwardUnlockPercent()
    {
        return m_paramCustomizer.p_fastForwardUnlockPercent;
    }

    public bool IsDoubleMultiplerOn()
    {
        // Zero seconds left still counts as on. With no stored start the start tick is 0, so the
        // elapsed time is huge and the result is off.
        return DoubleMultiplerTimeLeft() >= 0;
    }

    public long DoubleMultiplerTimeLeft()
    {
        long startTicks = long.Parse(PlayerPrefs.GetString("__x2", "0"));
        TimeSpan localTimeSpanForStartDate = new TimeSpan(DateTime.UtcNow.Ticks - startTicks);
        // With a 600 s length, a start 100 s ago gives 500, and a start 700 s ago gives -100.
        return Convert.ToInt64(m_paramCustomizer.p_doubleMultiplerSecLength - localTimeSpanForStartDate.TotalSeconds);
    }

    public void SetDoubleMultiplerTimer()
    {
        long currentDateTicks = System.DateTime.UtcNow.Ticks;
        PlayerPrefs.SetString("__x2", currentDateTicks.ToString());
    }
}
