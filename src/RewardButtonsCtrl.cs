using UnityEngine;

/// <summary>
/// Picks the game-over reward when the screen opens, shows its button only for a reward, and
/// applies the reward once its video has been watched.
/// </summary>
public class RewardButtonsCtrl : MonoBehaviour
{
    public GameObject m_rewardButton;
    public TextMesh m_rewardText;
    RewardLogic m_logic;

    void OnEnable()
    {
        GameManager.OnRewardRewarded += OnRewardRewarded;
    }

    void OnDisable()
    {
        GameManager.OnRewardRewarded -= OnRewardRewarded;
    }

    void Start()
    {
        TilesManager tiles = SingletonPerScene<GameManager>.Instance.m_tilesManager;
        // Progress towards the next segment, 1 when everything is unlocked.
        float progress = tiles.TileToUnlock == null ? 1f : tiles.ProgressScore / (float)tiles.TileToUnlock.m_scoreToUnlock;

        m_logic = new RewardLogic();
        RewardLogic.RewardType type = m_logic.DetermineRewardType(progress);

        m_rewardButton.SetActive(type != RewardLogic.RewardType.Nothing);
        m_rewardText.text = type.ToString();
    }

    public void OnTouchEnded()
    {
        SingletonPerScene<GameManager>.Instance.RewardPressed();
    }

    void OnRewardRewarded()
    {
        TilesManager tiles = SingletonPerScene<GameManager>.Instance.m_tilesManager;

        switch (m_logic.p_rewardType)
        {
            case RewardLogic.RewardType.UnlockNow:
                tiles.UpdateProgressToUnlock();
                tiles.UnlockNextTileAndResetProgress();
                break;
            case RewardLogic.RewardType.FastForward:
                tiles.UpdateProgressByPercent(m_logic.GetFastForwardUnlockPercent());
                break;
            case RewardLogic.RewardType.DoubleMultipler:
                m_logic.SetDoubleMultiplerTimer();
                break;
        }

        m_rewardButton.SetActive(false);
    }
}
