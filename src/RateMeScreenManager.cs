/*
 * Sets up the rate-me popup scene when it is enabled and unloads it when GameManager raises
 * OnRateMeClosed. CacheState must be called first, because the close handler passes the stored
 * camera and game state back to GameManager before unloading "RateMe".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RateMeScreenManager : MonoBehaviour
{
    public Camera m_cam;
    public List<Transform> m_descToRepos;
    Camera m_cachedCam;
    E_GameState m_cachedGameState;

    public void CacheState(Camera cam, E_GameState gs)
    {
        m_cachedCam = cam;
        m_cachedGameState = gs;
    }

    void OnEnable()
    {
        if(Application.systemLanguage == SystemLanguage.French || (LangDetector.m_langToTest == SystemLanguage.French && LangDetector.m_testMode))
        {
            m_descToRepos.ForEach(v =>
            {
                Vector3 pos = v.localPosition;
                pos.y -= 0.4f;
                v.localPosition = pos;
            });
        }

        m_cam.orthographicSize = GameManager.CameraAspectRatio();

        SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam);

        GameManager.OnRateMeClosed += OnRateMeClosed;
    }

    void OnRateMeClosed()
    {
        // The handler unsubscribes first, so a later enable adds a single fresh handler and no
        // duplicates.
        GameManager.OnRateMeClosed -= OnRateMeClosed;
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
        SceneManager.UnloadScene("RateMe");
    }

}
