// Stands in for the Unity engine's Resources and asset types: prefabs from templates the host registers,
// TextAssets read from EngineHost.ResourcesPath, blank placeholders for art loaded by type (AudioClip, Sprite); Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>A prefab the host registered, or null as in Unity.</summary>
		public static Object Load (string path) {
			return EngineHost.prefabs.TryGetValue(path, out Func<GameObject> build) ? Template(path, build) : null;
		}
		public static Object Load (string path, Type systemTypeInstance) {
			if (systemTypeInstance == typeof(TextAsset))
				return LoadText(path);
			string key = path + "|" + systemTypeInstance.FullName;
			if (cache.TryGetValue(key, out Object found))
				return found;
			// With no asset behind it, any type still gets a blank object, cached per path and
			// type; Unity returns null for a missing asset instead.
			Object blank = (Object)Activator.CreateInstance(systemTypeInstance, true);
			blank.name = path;
			cache[key] = blank;
			return blank;
		}

		static GameObject Template (string path, Func<GameObject> build) {
			if (cache.TryGetValue(path, out Object t) && !t.dead)
				return (GameObject)t;
			GameObject go;
			EngineHost.assetDepth++;
			try {
				go = build();
			} finally {
				EngineHost.assetDepth--;
			}
			cache[path] = go;
			return go;
		}

		static TextAsset LoadText (string path) {
			foreach (string ext in new[] { ".xml", ".txt", ".json" }) {
				string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = path };
			}
			return null;
		}

		/// <summary>
		/// Unloads nothing and keeps the cache, unlike Unity, which frees assets nothing
		/// references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets () { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction { }

	public class TextAsset : Object {
		readonly byte[] bytes;
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		internal TextAsset (byte[] data) { bytes = data; }
	}

	public class AudioClip : Object { }

	public class Sprite : Object { }

	/// <summary>Keeps its pixels (nothing is drawn; Apply does nothing).</summary>
	public class Texture2D : Object {
		readonly Color[] pixels;
		readonly int width, height;
		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public void SetPixel (int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}
		public Color GetPixel (int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void Apply (bool updateMipmaps) { }
	}
}
