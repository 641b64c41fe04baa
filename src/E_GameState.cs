/// <summary>
/// Game states, from before gameplay through pause, loss and game over, plus one state per pop-up.
/// </summary>
public enum E_GameState
{
	BeforeGameplay,
	Gameplay,
	Pause,
	IntersistialTime,
	HasLost,
	GameOver,
	BeforeGameOver,
	Eula,
	About,
	RateMe,
	LikeMe,
	Resurrect
}
