using UnityEngine;

/// <summary>
/// While enabled, passes the game's start, resume and pause to the ITweenEvent it is part of;
/// OnRestart comes by BroadcastMessage.
/// </summary>
public class TweenBase : MonoBehaviour
{
	public virtual void Awake()
	{
	}

	public virtual void OnEnable()
	{
		ITweenEvent tweenEvent = this as ITweenEvent;
		if (tweenEvent == null)
			return;

		GameManager.OnGameStart += tweenEvent.OnStart;
		GameManager.OnGameResume += tweenEvent.OnResume;
		GameManager.OnGamePause += tweenEvent.OnPause;
	}

	public virtual void OnDisable()
	{
		ITweenEvent tweenEvent = this as ITweenEvent;
		if (tweenEvent == null)
			return;

		GameManager.OnGameStart -= tweenEvent.OnStart;
		GameManager.OnGameResume -= tweenEvent.OnResume;
		GameManager.OnGamePause -= tweenEvent.OnPause;
	}
}
