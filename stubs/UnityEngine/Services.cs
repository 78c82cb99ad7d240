// Stands in for the Unity engine's Time, Input (keys, touches), Application, Debug and SystemLanguage.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		internal static double timeD;
		internal static int frameCount;
		/// <summary>Scales deltaTime, WaitForSeconds and Invoke; 0 pauses them.</summary>
		public static float timeScale = 1f;
		/// <summary>EngineHost.Step * timeScale.</summary>
		public static float deltaTime { get; internal set; }
		/// <summary>Scaled seconds since the engine started (or was Reset).</summary>
		public static float time { get { return (float)timeD; } }
	}

	public struct Touch {
		public Vector2 position { get; internal set; }
	}

	/// <summary>Keys pressed by the host count for one frame; one touch lasts from EngineHost.Touch to Release.</summary>
	public static class Input {
		internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static bool touching;
		internal static Vector2 touchPos;

		internal static void NextFrame () {
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
		}
		internal static void EndFrame () { down.Clear(); }
		internal static void Clear () { pending.Clear(); down.Clear(); touching = false; }

		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static int touchCount { get { return touching ? 1 : 0; } }
		public static Touch GetTouch (int index) { return new Touch { position = touchPos }; }
	}

	public enum KeyCode { None = 0, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public static class Application {
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static void OpenURL (string url) { EngineHost.Print("OpenURL: " + url); }
		public static void Quit () {
			EngineHost.QuitRequested = true;
			EngineHost.Print("Quit");
		}
	}

	public static class Debug {
		public static void Log (object message) { EngineHost.Print(message == null ? "Null" : message.ToString()); }
		public static void LogError (object message) { EngineHost.Print("Error: " + message); }
	}

	/// <summary>Unity's names and numbers; 18 is spelled "Hugarian" as in Unity.</summary>
	public enum SystemLanguage {
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
		Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
		Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
		ChineseTraditional = 41, Unknown = 42
	}
}
