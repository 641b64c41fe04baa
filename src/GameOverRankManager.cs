using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Records the finished run when the game-over screen opens and shows its score and the best one.
/// </summary>
public class GameOverRankManager : MonoBehaviour
{
    public TextMesh m_scoreText;
    public TextMesh m_bestText;

    void OnEnable()
    {
        GameManager.OnGameRestart += OnGameRestart;
        GameManager.OnRateMeClosed += OnPopupClosed;
        GameManager.OnLikeMeClosed += OnPopupClosed;
    }

    void OnDisable()
    {
        GameManager.OnGameRestart -= OnGameRestart;
        GameManager.OnRateMeClosed -= OnPopupClosed;
        GameManager.OnLikeMeClosed -= OnPopupClosed;
    }

    void Start()
    {
        GameManager gameManager = SingletonPerScene<GameManager>.Instance;
        StatsManager stats = SingletonPerScene<StatsManager>.Instance;
        SoundManager sound = SingletonPerScene<SoundManager>.Instance;

        gameManager.SetupGameOverScreen();

        int score = stats.Score;
        if (score > stats.HighScore)
        {
            stats.HighScore = score;
            stats.SaveHighScoreToPrefs();
            sound.PlaySound(E_Sound.PersonalBest);
        }
        stats.UpdateHistoryScoresAndDistance();

        TilesManager tiles = gameManager.m_tilesManager;
        if (tiles.TileToUnlock != null)
        {
            // While the x2 reward runs, the run counts twice towards the next segment.
            tiles.UpdateProgressScore();
            if (new RewardLogic().IsDoubleMultiplerOn())
                tiles.UpdateProgressScore();

            if (tiles.UnlockNextTileAndResetProgress())
                sound.PlaySound(E_Sound.LevelUnlocked);
        }

        SingletonPerScene<RateMeLikeMe>.Instance.TryShowRateMePopup(score, tiles.p_tileUnlockedInTurn);
        FindObjectOfType<SaveLoadManager>().SaveOnRestart();

        m_scoreText.text = score.ToString();
        m_bestText.text = stats.HighScore.ToString();
    }

    /// <summary>
    /// A rate-me or like-me pop-up over this screen gives input back to the main camera and the
    /// state BeforeGameplay when it closes; the screen takes input and the GameOver state back on
    /// the next frame, so a reward video then counts as a reward, not a resurrect.
    /// </summary>
    void OnPopupClosed()
    {
        StartCoroutine(TakeInputBack());
    }

    IEnumerator TakeInputBack()
    {
        yield return 0;
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(GameObject.FindGameObjectWithTag("GameOverCamera").GetComponent<Camera>(), E_GameState.GameOver);
    }

    void OnGameRestart()
    {
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnRestarting();
        SceneManager.UnloadScene("GameOverRank");
    }
}
