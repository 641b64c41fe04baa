/*
 * Opens a popup camera on enable and waits for GameManager.OnLikeMeClosed. On close, it restores
 * gameplay with the camera and state stored earlier by CacheState, then destroys itself.
 */
using UnityEngine;

public class LikeMeManager : MonoBehaviour {

	public Camera m_cam;
	private Camera m_cachedCam;
	private E_GameState m_cachedGameState;

	public void CacheState(Camera cam, E_GameState gs)
	{
		m_cachedCam = cam;
		m_cachedGameState = gs;
	}

	void OnEnable()
	{
		m_cam.orthographicSize = GameManager.CameraAspectRatio();
		SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam);
		GameManager.OnLikeMeClosed+= OnLikeMeClosed;
	}

	void OnLikeMeClosed()
	{
		GameManager.OnLikeMeClosed -= OnLikeMeClosed;
		SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
		Destroy(gameObject);
	}
}
