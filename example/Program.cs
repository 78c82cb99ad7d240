/*
 * Runs the game from the console. Main reads two file paths from environment variables, registers
 * every scene and opens the start scene. It then runs one second of game time and hands each input
 * line to Command. Command acts through EngineHost, runs half a second more and prints the screen
 * line with Screen; show prints an object tree with Tree instead. Screen and Tree walk only active
 * objects, and a failing command is reported without ending the session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The console player: builds the start scene (args[0], default Title), runs the frame loop and
/// reads typed commands from stdin, printing the screen as text after each.
/// </summary>
public static class Program {
	/// <summary>
	/// Seconds of game time run after each acting command and before show prints, so what the
	/// command set off has had time to play out.
	/// </summary>
	const float After = 0.5f;

	public static int Main (string[] args) {
		string scene = args.Length > 0 ? args[0] : "Title";
		// Without GAME_PREFS, prefs go to save.prefs in the working directory.
		EngineHost.PrefsPath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "save.prefs";
		string playfabData = Environment.GetEnvironmentVariable("GAME_PLAYFAB") ?? "playfab.json";
		EngineHost.Redirects["playfabapi.com"] = PlayFabServer.Start(playfabData);
		Scenes.RegisterAll();
		EngineHost.Start(scene);
		EngineHost.Run(1f);
		Screen();
		string line;
		// The loop ends on quit, when the game asks to quit, or at the end of input. Blank lines
		// and lines starting with # are skipped, so a command file may carry comments.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try {
				if (!Command(line))
					break;
			} catch (Exception e) {
				// A bad path or an unparsable number only prints a line such as error:
				// ArgumentException: no active object X, and the next line is read.
				Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			}
		}
		PlayFabServer.Stop();
		return 0;
	}

	/// <summary>Runs one command; false ends the session.</summary>
	static bool Command (string line) {
		// Splits only at the first space, so the rest stays whole: click Game/Tabs/Path gives
		// click and the argument Game/Tabs/Path.
		string[] w = line.Split(' ', 2);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		switch (w[0].ToLowerInvariant()) {
			case "quit":
				return false;
			case "show":
				EngineHost.Run(After);
				if (arg.Length > 0)
					Tree(Need(arg).transform, "");
				else
					foreach (GameObject root in EngineHost.Roots)
						if (root.activeSelf)
							Tree(root.transform, "");
				// show returns here, so no screen line follows the tree.
				return true;
			case "click":
				EngineHost.Click(Need(arg));
				break;
			case "key":
				// Names match without regard to case: key escape parses to KeyCode.Escape.
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				break;
			case "wait":
				EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "type":
				// type Title/code HELLO WORLD sets that input to HELLO WORLD. With no text the
				// value is cleared, and a path cannot hold a space.
				int cut = arg.IndexOf(' ');
				string path = cut < 0 ? arg : arg.Substring(0, cut);
				Need(path).GetComponent<UIInput>().value = cut < 0 ? "" : arg.Substring(cut + 1);
				break;
			case "touch":
				// Fewer than two numbers throw, and Main reports the error.
				string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				EngineHost.Touch(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				break;
			case "release":
				EngineHost.Release();
				break;
			case "pause":
			case "resume":
				EngineHost.Pause(w[0].ToLowerInvariant() == "pause");
				break;
			default:
				// An unknown word prints this help and runs no game time.
				Console.WriteLine("commands: click PATH, key NAME, wait SECONDS, type PATH TEXT, touch X Y, release, pause, resume, show [PATH], quit");
				return true;
		}
		EngineHost.Run(After);
		Screen();
		return true;
	}

	static GameObject Need (string path) {
		// Find returns only active objects, so a child of a hidden popup can't be reached until
		// the popup shows.
		GameObject go = GameObject.Find(path);
		if (go == null)
			throw new ArgumentException("no active object " + path);
		return go;
	}

	/// <summary>The scene's name and the texts of the active labels, in tree order.</summary>
	static void Screen () {
		List<string> texts = new List<string>();
		foreach (GameObject root in EngineHost.Roots)
			if (root.activeSelf)
				Labels(root.transform, texts);
		// For example: [Game] Room | Outside | Path | Ship | ...
		Console.WriteLine("[" + EngineHost.CurrentScene + "] " + string.Join(" | ", texts));
	}

	static void Labels (Transform t, List<string> texts) {
		UILabel label = t.GetComponent<UILabel>();
		// Labels holding only whitespace are left out here but still listed by Tree.
		if (label != null && !string.IsNullOrWhiteSpace(label.text))
			texts.Add(OneLine(label.text));
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf)
				Labels(t.GetChild(i), texts);
	}

	/// <summary>The active tree under t: one object a line, indented, with its label's text.</summary>
	static void Tree (Transform t, string indent) {
		UILabel label = t.GetComponent<UILabel>();
		Console.WriteLine(indent + t.gameObject.name + (label != null ? " \"" + OneLine(label.text) + "\"" : ""));
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf)
				Tree(t.GetChild(i), indent + "  ");
	}

	static string OneLine (string text) {
		// Keeps a multi-line label on one output line: a\r\nb becomes a / b, and a null text
		// becomes empty.
		return (text ?? "").Replace("\r", "").Replace("\n", " / ");
	}
}
