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

	public static void SetInt (string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static int GetInt (string key, int defaultValue = 0) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static bool HasKey (string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey (string key) {
		PlayerPrefs.DeleteKey(key);
	}
}
