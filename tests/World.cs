using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one world all tests share, as on a device: the engine's objects, the singletons and Vars
/// live for the whole run, so each test loads the scene it needs through the host's builders.
/// </summary>
public static class World
{
	static bool started;

	/// <summary>
	/// The first time: fresh PlayerPrefs, the host's scenes, and the first scene (sign-in,
	/// language, country). Then `scene` is loaded anew and run for a second.
	/// </summary>
	public static void Load(string scene)
	{
		if (!started)
		{
			started = true;
			PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"), "prefs.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(PlayerPrefs.path));
			Debug.logEnabled = false;
			Scenes.Register();
			Application.LoadLevel(Scenes.First);
			Engine.Run(1f);
		}
		Application.LoadLevel(scene);
		Engine.Run(1f);
	}

	/// <summary>
	/// Host commands (`touch X Y`, `click OBJECT FUNCTION [BUTTON]`, `key Escape`, `wait S`,
	/// `peer …`), each followed by 0.1 s of frames, as the host runs them. Each click reaches a button.
	/// </summary>
	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Assert.DoesNotContain("no button sends", Run(c));
	}

	/// <summary>A click that no tappable button of the scene sends: the host refuses it.</summary>
	public static void Refused(string click)
	{
		Assert.Contains("no button sends", Run(click));
	}

	/// <summary>The map's side menu opened, then its button that sends `function`.</summary>
	public static void SideMenu(string function)
	{
		Do("click Panel_UI_Side openMenu", "wait 0.3", "click Panel_UI_Side " + function);
	}

	static string Run(string command)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			Program.Command(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			Engine.Run(0.1f);
		}
		finally { Console.SetOut(console); }
		return printed.ToString();
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}
}
