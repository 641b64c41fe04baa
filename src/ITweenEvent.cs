/// <summary>
/// Callbacks for a tween starting, resuming, pausing or restarting.
/// </summary>
public interface ITweenEvent
{
	void OnStart();
	void OnResume();
	void OnPause();
	void OnRestart();
}
