// Plain stand-in for the promoted app's own full-screen ad (not rebuilt): it logs that the ad was
// shown and closes a second later. As a scene of its own (m_backScene set) it marks the ad watched
// and goes back to that scene; in GameScene it opens on GameManager.OnOpenCustomAds and hands the
// close to GameManager.CloseFullScreen.
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractiveAd : MonoBehaviour
{
	public string m_backScene;

	void OnEnable()
	{
		GameManager.OnOpenCustomAds += Show;
	}

	void OnDisable()
	{
		GameManager.OnOpenCustomAds -= Show;
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(m_backScene))
			Show();
	}

	void Show()
	{
		Debug.Log("InteractiveAd: the promoted app's ad is shown");
		Invoke("Close", 1f);
	}

	void Close()
	{
		Debug.Log("InteractiveAd: closed");
		if (string.IsNullOrEmpty(m_backScene))
		{
			GameManager.Instance.CloseFullScreen();
			return;
		}
		LoadingStaticVariable.wasInteractiveAdWatched = true;
		SceneManager.LoadScene(m_backScene);
	}
}
