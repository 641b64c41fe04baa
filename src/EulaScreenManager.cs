/*
 * Runs the EULA pop-up and restores the previous view when it closes. A caller stores the camera
 * and game state to return to through CacheState. OnEnable sizes the pop-up camera, hands it to
 * GameManager.SetupEula and listens for OnEulaClosed. The close handler passes the stored pair to
 * SetupGamePlayOnPopupClose before unloading the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EulaScreenManager : MonoBehaviour
{
    public Camera m_cam;
    Camera m_cachedCam;
    E_GameState m_cachedGameState;

    /// <summary>
    /// If this is never called, the restore gets a null camera and BeforeGameplay, the enum's
    /// default value.
    /// </summary>
    public void CacheState(Camera cam, E_GameState gs)
    {
        m_cachedCam = cam;
        m_cachedGameState = gs;
    }

    void OnEnable()
    {
        m_cam.orthographicSize = GameManager.CameraAspectRatio();
        SingletonPerScene<GameManager>.Instance.SetupEula(m_cam);
        GameManager.OnEulaClosed += OnEulaClosed;
    }

    void OnEulaClosed()
    {
        // Unsubscribe before unloading; GameManager does not reset this event on destroy.
        GameManager.OnEulaClosed -= OnEulaClosed;
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
        SceneManager.UnloadScene("Eula");
    }
}
