// Stands in for the Unity engine's PlayerPrefs: kept in one JSON file at EngineHost.PrefsPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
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
							else if (v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) && v.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
								values[p.Name] = i;
							else if (v.ValueKind == JsonValueKind.Number)
								values[p.Name] = v.GetSingle();
						}
				}
				return values;
			}
		}

		static void Set (string key, object value) {
			Values[key] = value;
			Save();
		}

		public static void SetString (string key, string value) { Set(key, value); }
		public static void SetInt (string key, int value) { Set(key, value); }
		public static void SetFloat (string key, float value) { Set(key, value); }
		public static string GetString (string key) { return GetString(key, ""); }
		public static string GetString (string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt (string key) { return GetInt(key, 0); }
		public static int GetInt (string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat (string key) { return GetFloat(key, 0f); }
		public static float GetFloat (string key, float defaultValue) {
			if (Values.TryGetValue(key, out object v))
				return v is float f ? f : v is int i ? i : defaultValue;
			return defaultValue;
		}
		public static bool HasKey (string key) { return Values.ContainsKey(key); }
		public static void DeleteKey (string key) {
			if (Values.Remove(key))
				Save();
		}
		public static void DeleteAll () {
			Values.Clear();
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
						else if (kv.Value is int i)
							w.WriteNumberValue(i);
						else {
							string f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
							w.WriteRawValue(f.IndexOfAny(new[] { '.', 'E' }) < 0 ? f + ".0" : f);
						}
					}
					w.WriteEndObject();
				}
				File.WriteAllText(EngineHost.PrefsPath, Encoding.UTF8.GetString(ms.ToArray()));
			}
		}
	}
}
