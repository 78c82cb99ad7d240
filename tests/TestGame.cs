/*
 * Shared setup and UI helpers for the scene tests. Fresh points the prefs at a new temporary file,
 * resets the engine, registers the scenes and writes each given save section. Start loads a scene
 * and runs 0.1 s so that its start code has run.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts each test on a fresh engine, a fresh save file and the example's scenes.
/// </summary>
public static class TestGame {
	public static void Fresh (params (string key, string json)[] save) {
		// A new file name per call, so no test sees another's save.
		EngineHost.PrefsPath = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".prefs");
		EngineHost.Reset();
		Scenes.RegisterAll();
		foreach (var s in save)
			EncryptedPlayerPrefs.SetString(s.key, s.json);
	}

	public static void Start (string scene) {
		EngineHost.Start(scene);
		EngineHost.Run(0.1f);
	}

	public static GameObject Find (string path) {
		GameObject go = GameObject.Find(path);
		// GameObject.Find returns null for inactive objects, so this fails on anything hidden.
		Assert.True(go != null, "no active object " + path);
		return go;
	}

	public static string Text (string path) {
		return Find(path).GetComponent<UILabel>().text;
	}

	public static void Click (string path) {
		EngineHost.Click(Find(path));
		// One frame, so the handler's effects are visible to the next assert.
		EngineHost.Frame();
	}
}
