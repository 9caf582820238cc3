// The tests' way into the game: the start's scenes, loaded and run frame by frame as the start runs them.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

// The engine is one static world: tests run one at a time.
[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

static class World
{
	// A fresh start: what ran before quits, PlayerPrefs are cleared and seeded, scene 0 is laid out and started.
	public static MM Garage (Action seed = null)
	{
		Application.Quit ();
		PlayerPrefs.DeleteAll ();
		seed?.Invoke ();
		Time.timeScale = 1;
		Scenes.Register ();
		Application.LoadLevel (0);
		Run (0.04f);
		return Object.FindObjectOfType<MM> ();
	}

	// Mission 1 played from the garage, until the loading is done.
	public static MenuScript Menu (Action seed = null)
	{
		Garage (seed).PlayMission (1);
		Run (0.5f);
		return Object.FindObjectOfType<MenuScript> ();
	}

	// A run started from the menu, the throttle moved to the given place.
	public static GM Race (float throttle, Action seed = null)
	{
		MenuScript ms = Menu (seed);
		ms.OnStartGameClick ();
		Throttle (ms.gm, throttle);
		return ms.gm;
	}

	public static void Throttle (GM gm, float value)
	{
		gm.slider.value = value;
		gm.Speed ();
	}

	public static void Run (float seconds)
	{
		for (float t = seconds; t > 0.01f; t -= 0.02f) {
			Engine.Frame (0.02f);
		}
	}

	// Runs frames until the condition holds, for at most the given seconds; true when it held.
	public static bool RunUntil (Func<bool> condition, float seconds)
	{
		for (float t = seconds; t > 0 && !condition (); t -= 0.02f) {
			Engine.Frame (0.02f);
		}
		return condition ();
	}

	// Drives on until "stop" shows where the station begins, then stops there with the emergency brake.
	public static void DriveToStation (GM gm)
	{
		RunUntil (() => gm.speedLimitText.text == "stop", 200);
		gm.EmergStop ();
		RunUntil (() => gm.Panel_WinLose.activeSelf, 5);
	}

	// What the scripts write to the log while the action runs.
	public static string Log (Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter ();
		Console.SetOut (log);
		try {
			action ();
		} finally {
			Console.SetOut (console);
		}
		return log.ToString ();
	}
}
