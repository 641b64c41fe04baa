/// <summary>
/// One value per sound effect; SoundManager gets a clip for each in Scenes.
/// </summary>
public enum E_Sound
{
	GameOver,
	PersonalBest,
	ScoreCount,
	LevelUnlocked,
	Touch
}
