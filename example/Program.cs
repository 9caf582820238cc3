// The start: does the Unity player's part. It registers the two scenes, loads scene 0, runs the frame loop and turns
// typed commands, one a line, into what a player's touches do (see README.md).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	const float FrameLength = 0.02f;

	public static void Main ()
	{
		bool quit = false;
		Application.quitting += () => quit = true;
		Scenes.Register ();
		Application.LoadLevel (0);
		// The first frame lays out scene 0, the second starts its scripts.
		Engine.Frame (FrameLength);
		Engine.Frame (FrameLength);
		string line;
		while (!quit && (line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			if (Console.IsInputRedirected) {
				Console.WriteLine ("> " + line);
			}
			try {
				if (Command (words)) {
					// A touch happens within a frame.
					Engine.Frame (FrameLength);
				}
			} catch (Exception e) {
				Console.WriteLine ("? " + e.Message);
			}
		}
		if (!quit) {
			Application.Quit ();
		}
	}

	// Runs one command; true when a frame follows it.
	static bool Command (string[] words)
	{
		switch (words [0]) {
		case "click":
			Click (words [1], words.Length > 2 ? new object[] { int.Parse (words [2]) } : null);
			return true;
		case "slider":
			GM gm = Object.FindObjectOfType<GM> ();
			gm.slider.value = float.Parse (words [1], CultureInfo.InvariantCulture);
			gm.Speed ();
			return true;
		case "open":
		case "close":
			Named (words [1]).SetActive (words [0] == "open");
			return true;
		case "wait":
			for (float t = float.Parse (words [1], CultureInfo.InvariantCulture); t > FrameLength / 2; t -= FrameLength) {
				Engine.Frame (FrameLength);
			}
			return false;
		case "look":
			Look ();
			return false;
		case "quit":
			Application.Quit ();
			return false;
		}
		throw new ArgumentException ("commands: click METHOD [N], slider V, open NAME, close NAME, wait S, look, quit");
	}

	// What a button does: the public method on the first active script that has it.
	static void Click (string method, object[] args)
	{
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ()) {
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Public | BindingFlags.Instance);
			if (m != null) {
				try {
					m.Invoke (b, args);
				} catch (TargetInvocationException e) {
					Console.WriteLine (e.InnerException);
				}
				return;
			}
		}
		throw new ArgumentException ("no active script has " + method);
	}

	static GameObject Named (string name)
	{
		foreach (GameObject g in Engine.Objects) {
			if (g.name == name) {
				return g;
			}
		}
		throw new ArgumentException ("no object " + name);
	}

	// What the screen shows: texts, sliders, the loading bar and the camera in use.
	static void Look ()
	{
		foreach (GameObject g in Engine.Objects) {
			if (!g.activeInHierarchy) {
				continue;
			}
			Text text = g.GetComponent<Text> ();
			if (text != null && text.enabled && text.text != "") {
				Console.WriteLine ("  " + g.name + ": " + text.text);
			}
			Slider slider = g.GetComponent<Slider> ();
			if (slider != null) {
				Console.WriteLine ("  " + g.name + " = " + slider.value.ToString (CultureInfo.InvariantCulture));
			}
			Camera camera = g.GetComponent<Camera> ();
			if (camera != null && camera.enabled) {
				Console.WriteLine ("  camera: " + g.name);
			}
			if (g == Scenes.loadingBar?.gameObject) {
				Console.WriteLine ("  loading bar: " + Scenes.loadingBar.fillAmount.ToString ("P0", CultureInfo.InvariantCulture));
			}
		}
	}
}
