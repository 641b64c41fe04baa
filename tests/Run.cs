using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using SimpleJSON;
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
	static readonly Dictionary<FieldInfo, object> s_freshEvents = new Dictionary<FieldInfo, object>();
	// An address of this machine where nothing listens: unreachable, as the start's settings are
	// when nothing runs there.
	static readonly string s_nowhere = "http://localhost:" + FreePort() + "/";

	/// <summary>Keeps the game's static events as a fresh process holds them, before any test runs.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void KeepFreshEvents()
	{
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !type.ContainsGenericParameters)
					s_freshEvents[field] = field.GetValue(null);
	}

	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>A launch; the country and analytics addresses point at the given servers, else nowhere.</summary>
	public static void Launch(bool fresh = true, SystemLanguage language = SystemLanguage.English, bool acceptEula = true, string country = null, string analytics = null)
	{
		if (!s_registered)
		{
			Scenes.Register();
			s_registered = true;
		}
		Host.Reset();
		// A launch is a new process: the static state that the game never resets starts fresh.
		foreach (KeyValuePair<FieldInfo, object> e in s_freshEvents)
			e.Key.SetValue(null, e.Value);
		LoadingStaticVariable.wasInteractiveAdWatched = false;
		Scenes.CountryUrl = (country ?? s_nowhere) + "country";
		JSONNode container = JSON.Parse(Resources.Load<TextAsset>("GTM/DefaultContainer").text);
		container["microAnalyticsUrl"] = (analytics ?? s_nowhere) + "events";
		File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GTM", "TestContainer.json"), container.ToString());
		Scenes.ContainerPath = "GTM/TestContainer";
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-PlayerPrefs-" + Environment.ProcessId + ".txt");
		if (fresh)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
		Application.systemLanguage = language;
		s_log = new StringWriter();
		Console.SetOut(s_log);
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

	/// <summary>Sets a tag-manager value, as a remote container update would.</summary>
	public static void Tag(string key, string value)
	{
		var container = (JSONNode)typeof(GoogleTagManagerPlugin).GetField("m_container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GoogleTagManagerPlugin.Instance);
		container[key] = value;
	}

	/// <summary>Presses the dot and holds it still for the given time, so the world scrolls.</summary>
	public static void Play(float seconds)
	{
		Do("touch 0.5 0.5", "wait " + seconds.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>Touches the dot where it is now (after a release the world coasts on).</summary>
	public static void TouchDot()
	{
		Vector3 v = Camera.main.WorldToViewportPoint(CharacterDot.Instance.transform.position);
		Do(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", v.x, v.y));
	}

	/// <summary>Drags the dot onto the left edge and waits until the game reacts.</summary>
	public static void HitEdge()
	{
		Do("move 0.05 0.5", "wait 0.1");
	}

	/// <summary>Plays 3 s, hits the edge, declines the continue and waits for the game-over screen.</summary>
	public static void Lose(E_GameState then = E_GameState.GameOver)
	{
		Play(3f);
		HitEdge();
		Do("wait 0.3", "tap 0.5 0.2", "wait 1.5");
		Assert.Equal(then, GameManager.Instance.GameState);
	}
}
