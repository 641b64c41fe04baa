using UnityEngine;
using UnityEngine.SceneManagement;

public class ContinueScreenManager : MonoBehaviour
{
    public Camera m_cam;
    Camera m_cachedCam;
    E_GameState m_cachedGameState;

    public void CacheState(Camera cam, E_GameState gs)
    {
        m_cachedCam = cam;
        m_cachedGameState = gs;
    }

    void OnEnable()
    {
        m_cam.orthographicSize = GameManager.CameraAspectRatio();
        SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam);
        GameManager.OnResurrectClicked += OnResurrectClicked;
        GameManager.OnContinueClosed += OnContinueClosed;
    }

    void OnResurrectClicked()
    {
        Close(false);
    }

    void OnContinueClosed()
    {
        Close(true);
    }

    /// <summary>
    /// Gives the cached camera and state back; a declined continue then ends the game, with the
    /// restored Resurrect state giving GameOver its shorter delay.
    /// </summary>
    void Close(bool gameOver)
    {
        GameManager.OnResurrectClicked -= OnResurrectClicked;
        GameManager.OnContinueClosed -= OnContinueClosed;
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);

        if (gameOver)
            SingletonPerScene<GameManager>.Instance.GameOver();

        SceneManager.UnloadScene("Continue");
    }
}
