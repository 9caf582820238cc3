// Stand-in for the Unity engine, not Unity's code: time, the log, the application and saved preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		// 0.02 inside FixedUpdate, the frame's scaled length in Update.
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.Error.WriteLine (message);
		}
	}

	public static class Application
	{
		public static event Action quitting;

		// Takes effect at the end of the frame.
		public static void LoadLevel (int index)
		{
			Engine.Load (index);
		}

		public static void Quit ()
		{
			Engine.Clear ();
			PlayerPrefs.Save ();
			quitting?.Invoke ();
		}
	}

	// Kept in memory; written by Save and on quit to a file beside the program, and read back at the next start.
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, object> ();
					foreach (string[] line in File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split ('\t')) : new string[0][]) {
						values [line [1]] = line [0] == "int" ? (object)int.Parse (line [2]) : float.Parse (line [2], CultureInfo.InvariantCulture);
					}
				}
				return values;
			}
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return Values.TryGetValue (key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat (string key, float defaultValue = 0)
		{
			return Values.TryGetValue (key, out object v) && v is float f ? f : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Values [key] = value;
		}

		public static void SetFloat (string key, float value)
		{
			Values [key] = value;
		}

		public static bool HasKey (string key)
		{
			return Values.ContainsKey (key);
		}

		public static void DeleteAll ()
		{
			Values.Clear ();
		}

		public static void Save ()
		{
			File.WriteAllLines (file, Values.Select (p => (p.Value is int ? "int" : "float") + "\t" + p.Key + "\t" + Convert.ToString (p.Value, CultureInfo.InvariantCulture)));
		}
	}
}
