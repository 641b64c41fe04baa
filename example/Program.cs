using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: registers the scene builders, loads "Loading" and plays the commands read from
/// standard input, printing one status line after each. Arguments set the phone's side:
/// `notification ID` (launched from that notification), `no-fill` (the ad network has no fill).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "no-fill")
				IronSource.NoFill = true;
			else if (args[i] == "notification" && i + 1 < args.Length)
				AndroidNotificationManager.LaunchNotificationId = int.Parse(args[++i], CultureInfo.InvariantCulture);
			else
				Console.WriteLine("unknown argument: " + args[i]);
		}
		Scenes.Register();
		Host.Start("Loading");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0 || p[0].StartsWith("#"))
				continue;
			if (p[0] == "quit")
				break;
			if (!Play(p))
				Console.WriteLine("unknown command: " + line);
			Console.WriteLine(Status());
		}
		Host.Quit();
	}

	/// <summary>Runs one command; viewport coordinates (0..1) are turned into screen pixels.</summary>
	public static bool Play(string[] p)
	{
		switch (p[0])
		{
			case "wait": Host.Run(F(p[1])); return true;
			case "touch": Host.Touch(Screen(p)); Host.Frame(); return true;
			case "move": Host.Move(Screen(p)); Host.Frame(); return true;
			case "release": Host.Release(); Host.Frame(); return true;
			case "tap": Host.Touch(Screen(p)); Host.Frame(); Host.Release(); Host.Frame(); return true;
			case "escape": Host.PressEscape(); Host.Frame(); return true;
			case "pause-app": Host.SetApplicationPause(true); Host.Frame(); return true;
			case "resume-app": Host.SetApplicationPause(false); Host.Frame(); return true;
		}
		return false;
	}

	public static string Status()
	{
		GameManager gm = GameManager.Instance;
		StatsManager stats = StatsManager.Instance;
		CharacterDot dot = CharacterDot.Instance;
		Camera cam = Camera.main;
		return string.Format(CultureInfo.InvariantCulture, "t={0:0.00} state={1} score={2} high={3} dot=({4:0.00}, {5:0.00}) cam={6:0.00}",
			Time.time, gm ? gm.GameState.ToString() : "-", stats ? stats.Score : 0, stats ? stats.HighScore : 0,
			dot ? dot.transform.position.x : 0f, dot ? dot.transform.position.y : 0f, cam ? cam.transform.position.y : 0f);
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static Vector2 Screen(string[] p) { return new Vector2(F(p[1]) * UnityEngine.Screen.width, F(p[2]) * UnityEngine.Screen.height); }
}
