/*
 * Runs the About pop-up. On enable it sizes its camera, asks GameManager to set up the screen and
 * subscribes to OnAboutClosed; the handler unsubscribes and unloads the About scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AboutScreenManager : MonoBehaviour
{
    public Camera m_cam;

    void OnEnable()
    {
        m_cam.orthographicSize = GameManager.CameraAspectRatio();
        SingletonPerScene<GameManager>.Instance.SetupAboutScreen(m_cam);
        GameManager.OnAboutClosed += OnAboutClosed;
    }

    void OnAboutClosed()
    {
        // GameManager.AboutClosed already gives input back to the main camera.
        GameManager.OnAboutClosed -= OnAboutClosed;
        SceneManager.UnloadScene("About");
    }
}
