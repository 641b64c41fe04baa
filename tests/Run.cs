using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program the way the start does (the example's scenes, Loading first) and plays
/// the start's commands; the log is what the game printed since the launch.
/// </summary>
public static class Run
{
	static bool s_registered;
	static StringWriter s_log;

	public static void Launch(bool fresh = true, SystemLanguage language = SystemLanguage.English, bool acceptEula = true)
	{
		if (!s_registered)
		{
			Scenes.Register();
			s_registered = true;
		}
		Host.Reset();
		// A launch is a new process: the static events that the game never resets start empty.
		GameManager.OnPowerUpStart = null;
		GameManager.OnPowerUpEnded = null;
		GameManager.OnCharacterDotSpawned = null;
		GameManager.OnOpenCustomAds = null;
		GameManager.OnEulaClosed = null;
		LanguageManager.ChangeLanguage = () => { };
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-PlayerPrefs-" + System.Environment.ProcessId + ".txt");
		if (fresh)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
		Application.systemLanguage = language;
		s_log = new StringWriter();
		System.Console.SetOut(s_log);
		Host.Start("Loading");
		Host.Run(0.5f);
		for (int i = 0; i < 600 && GameManager.Instance == null; i++)
			Host.Frame();
		if (acceptEula && GameManager.Instance.GameState == E_GameState.Eula)
			Do("tap 0.5 0.3");
	}

	/// <summary>Plays commands of the start's script format.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(Program.Play(command.Split(' ')), command);
	}

	public static string Log { get { return s_log.ToString(); } }

	/// <summary>Presses the dot and holds it still for the given time, so the world scrolls.</summary>
	public static void Play(float seconds)
	{
		Do("touch 0.5 0.5", "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>Drags the dot onto the left edge and waits until the game reacts.</summary>
	public static void HitEdge()
	{
		Do("move 0.05 0.5", "wait 0.1");
	}
}
