// Stand-in for the EncryptedPlayerPrefs helper: keeps each value in UnityEngine.PlayerPrefs under
// the same key, in plain text (no encryption).
using UnityEngine;

public static class EncryptedPlayerPrefs {
	public static void SetString (string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	public static string GetString (string key, string defaultValue = "") {
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static bool HasKey (string key) {
		return PlayerPrefs.HasKey(key);
	}
}
