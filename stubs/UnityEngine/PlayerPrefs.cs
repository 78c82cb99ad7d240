// Stands in for the Unity engine's PlayerPrefs: kept in one JSON file at EngineHost.PrefsPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		internal static void Unload () { values = null; }

		static Dictionary<string, object> Values {
			get {
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(EngineHost.PrefsPath)) {
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(EngineHost.PrefsPath)))
						foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
							JsonElement v = p.Value;
							if (v.ValueKind == JsonValueKind.String)
								values[p.Name] = v.GetString();
							else if (v.ValueKind == JsonValueKind.Number)
								values[p.Name] = v.GetSingle();
						}
				}
				return values;
			}
		}

		static void Set (string key, object value) {
			Values[key] = value;
			// Each change is written to the file at once, while Unity keeps changes in memory
			// until Save or quit.
			Save();
		}

		public static void SetString (string key, string value) { Set(key, value); }
		public static void SetFloat (string key, float value) { Set(key, value); }
		public static string GetString (string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static float GetFloat (string key) { return GetFloat(key, 0f); }
		public static float GetFloat (string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static bool HasKey (string key) { return Values.ContainsKey(key); }
		public static void DeleteKey (string key) {
			if (Values.Remove(key))
				Save();
		}

		public static void Save () {
			using (MemoryStream ms = new MemoryStream()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in Values) {
						w.WritePropertyName(kv.Key);
						if (kv.Value is string s)
							w.WriteStringValue(s);
						else
							w.WriteNumberValue((float)kv.Value);
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(EngineHost.PrefsPath, ms.ToArray());
			}
		}
	}
}
