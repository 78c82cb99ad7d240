// Stands in for the Unity engine's player loop: the host API the example and tests drive (scenes, prefabs, frames, input),
// plus the life cycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), messages, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		public static float Step = 1f / 30;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Dictionary<string, string> Redirects = new Dictionary<string, string>();
		public static List<string> Printed = new List<string>();
		public static bool QuitRequested;
		public static string CurrentScene = "";

		static string prefsPath = "save.prefs";
		/// <summary>The PlayerPrefs file (a JSON object); setting it makes PlayerPrefs read the new file.</summary>
		public static string PrefsPath {
			get { return prefsPath; }
			set { prefsPath = value; PlayerPrefs.Unload(); }
		}

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> all = new List<Component>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<WWW> web = new List<WWW>();
		internal static int building, assetDepth;
		internal static string pendingScene;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static List<Action> posted = new List<Action>();

		internal class Invocation {
			public MonoBehaviour owner;
			public string name;
			public double due;
		}

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab (string path, Func<GameObject> build) { prefabs[path] = build; Resources.cache.Remove(path); }
		public static IEnumerable<GameObject> Roots { get { return roots.FindAll(g => !g.dead); } }
		public static void Post (Action a) { posted.Add(a); }
		public static void PressKey (KeyCode k) { Input.pending.Add(k); }
		public static void Touch (float x, float y) {
			Input.touchPos = new Vector2(x, y);
			Input.touching = true;
		}
		public static void Release () { Input.touching = false; }
		public static void Click (GameObject go) { go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
		public static void Print (string line) {
			Printed.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>Sends OnApplicationPause(paused) to every component on an active object.</summary>
		public static void Pause (bool paused) {
			foreach (Component c in all.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.dead && mb.go.activeInHierarchy)
					Call(mb, "OnApplicationPause", paused);
		}

		/// <summary>Loads a scene now: destroys the roots not kept by DontDestroyOnLoad, builds the scene, runs Awake/OnEnable.</summary>
		public static void Start (string scene) {
			pendingScene = null;
			foreach (GameObject g in roots.ToArray())
				if (!g.keep)
					DestroyNow(g);
			CurrentScene = scene;
			building++;
			try {
				// A name with no registered builder still destroys the old roots and leaves an
				// empty scene here; Unity logs an error for a scene it cannot load and keeps the
				// current one.
				if (scenes.TryGetValue(scene, out Action build))
					build();
			} finally {
				building--;
			}
			foreach (GameObject g in roots.ToArray())
				Activate(g);
		}

		public static void Run (float seconds) {
			int frames = (int)Math.Ceiling(seconds / Step - 1e-4);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static void Frame () {
			// This blocks the frame for up to ten seconds in total while pending WWW downloads
			// finish. Unity never waits for a download inside a frame, so there a request can take
			// several frames.
			WaitWeb();
			Time.frameCount++;
			// deltaTime is always the fixed Step times timeScale here, not the measured length of
			// the last frame as in Unity, so a run repeats exactly.
			Time.deltaTime = Step * Time.timeScale;
			Time.timeD += Time.deltaTime;
			Input.NextFrame();
			List<Action> now = posted;
			posted = new List<Action>();
			foreach (Action a in now)
				a();
			foreach (Component c in all.ToArray())
				if (c is MonoBehaviour mb && mb.live && !mb.started && !mb.dead) {
					mb.started = true;
					Call(mb, "Start", null);
				}
			foreach (Component c in all.ToArray())
				if (c is MonoBehaviour mb && mb.live && mb.started && !mb.dead)
					Call(mb, "Update", null);
			foreach (Invocation inv in invokes.ToArray())
				if (Time.timeD + 1e-6 >= inv.due && invokes.Remove(inv) && !Call(inv.owner, inv.name, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.lastFrame != Time.frameCount && Ready(co))
					Advance(co);
			EndOfFrame();
		}

		static void EndOfFrame () {
			foreach (Object obj in destroyQueue.ToArray()) {
				destroyQueue.Remove(obj);
				DestroyNow(obj);
			}
			Input.EndFrame();
			if (pendingScene != null)
				Start(pendingScene);
		}

		/// <summary>Destroys every object (also DontDestroyOnLoad ones) without callbacks and clears queues, input, time and Printed.</summary>
		public static void Reset () {
			foreach (GameObject g in roots.ToArray())
				Kill(g);
			roots.Clear();
			all.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			coroutines.Clear();
			web.Clear();
			posted.Clear();
			Resources.cache.Clear();
			Input.Clear();
			pendingScene = null;
			building = assetDepth = 0;
			Time.timeScale = 1;
			Time.timeD = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			QuitRequested = false;
			Printed.Clear();
			CurrentScene = "";
		}
		static void Kill (GameObject g) {
			g.dead = true;
			foreach (Component c in g.components)
				c.dead = true;
			foreach (Transform t in g.transform.children)
				Kill(t.gameObject);
		}

		// ---- life cycle ----

		/// <summary>Awake (once) then OnEnable for one component on an active object; engine components hear Activated.</summary>
		internal static void Wake (Component c) {
			if (c.dead || !c.go.activeInHierarchy)
				return;
			c.Activated();
			if (!(c is MonoBehaviour mb))
				return;
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabledField && !mb.live && !mb.dead && mb.go.activeInHierarchy) {
				mb.live = true;
				Call(mb, "OnEnable", null);
			}
		}

		/// <summary>After a scene build, an Instantiate or SetActive(true): Wake for the active tree under go, in tree order.</summary>
		internal static void Activate (GameObject go) {
			foreach (Component c in go.components.ToArray())
				Wake(c);
			foreach (Transform t in go.transform.children.ToArray())
				Activate(t.go);
		}

		static void Disable (MonoBehaviour mb) {
			if (mb.live) {
				mb.live = false;
				Call(mb, "OnDisable", null);
			}
		}

		/// <summary>OnDisable down the tree; coroutines and Invokes of its behaviours stop.</summary>
		static void Deactivate (GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) {
					StopAll(mb);
					Disable(mb);
				}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.go.selfActive)
					Deactivate(t.go);
		}

		static void StopAll (MonoBehaviour mb) {
			invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, mb))
					co.Finish();
		}

		internal static void ActiveChanged (GameObject go, bool was) {
			if (go.asset || building > 0 || go.dead)
				return;
			bool now = go.activeInHierarchy;
			if (now && !was)
				Activate(go);
			else if (was && !now)
				Deactivate(go);
		}

		internal static void EnabledChanged (Behaviour b) {
			if (!(b is MonoBehaviour mb) || mb.dead || !mb.awoken)
				return;
			if (mb.enabledField)
				Wake(mb);
			else
				Disable(mb);
		}

		internal static void DestroyNow (Object obj) {
			if (ReferenceEquals(obj, null) || obj.dead)
				return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy && !go.asset)
					Deactivate(go);
				DestroyTree(go);
				if (go.transform.parentField != null)
					go.transform.parentField.children.Remove(go.transform);
				roots.Remove(go);
			} else if (obj is Component c && !(c is Transform)) {
				if (c is MonoBehaviour mb) {
					StopAll(mb);
					Disable(mb);
					if (mb.awoken)
						Call(mb, "OnDestroy", null);
				}
				c.dead = true;
				c.go.components.Remove(c);
				all.Remove(c);
			} else if (!(obj is Component))
				obj.dead = true;
		}

		static void DestroyTree (GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken) {
					StopAll(mb);
					Call(mb, "OnDestroy", null);
				}
			go.dead = true;
			foreach (Component c in go.components) {
				c.dead = true;
				all.Remove(c);
			}
			foreach (Transform t in go.transform.children.ToArray())
				DestroyTree(t.go);
		}

		// ---- calls by name ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The most derived method of that name (public or private) taking 0 or 1 parameter; with an argument the 1-parameter one comes first.</summary>
		internal static MethodInfo FindMethod (Type type, string name, bool withArg) {
			if (!methodCache.TryGetValue((type, name), out MethodInfo[] pair)) {
				pair = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length < 2 && pair[m.GetParameters().Length] == null && !m.IsGenericMethod)
							pair[m.GetParameters().Length] = m;
				methodCache[(type, name)] = pair;
			}
			return withArg ? pair[1] ?? pair[0] : pair[0] ?? pair[1];
		}

		/// <summary>Calls a method by name (a null argument reaches a value-type parameter as its default); an exception is printed
		/// (as Unity logs it) and the frame goes on. False when there is no such method.</summary>
		internal static bool Call (MonoBehaviour mb, string name, object arg) {
			MethodInfo m = FindMethod(mb.GetType(), name, arg != null);
			if (m == null)
				return false;
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				if (arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) {
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + " with a " + arg.GetType().Name);
					return true;
				}
				args = new[] { arg };
			}
			try {
				object r = m.Invoke(mb, args);
				if (r is IEnumerator routine)
					mb.StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
			return true;
		}

		static void Report (Exception e) {
			Print("Exception: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}

		/// <summary>SendMessage to every MonoBehaviour on the object; true when one had the method.</summary>
		internal static bool Message (GameObject go, string name, object arg) {
			bool got = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.dead)
					got |= Call(mb, name, arg);
			return got;
		}

		// ---- coroutines ----

		static bool Ready (Coroutine co) {
			return co.waitFor != null ? co.waitFor.isDone : Time.timeD + 1e-6 >= co.until;
		}

		/// <summary>Runs a coroutine to its next yield; nested IEnumerators run inside it.</summary>
		internal static void Advance (Coroutine co) {
			co.lastFrame = Time.frameCount;
			co.waitFor = null;
			co.until = 0;
			while (!co.done) {
				if (co.owner.dead || !co.owner.go.activeInHierarchy) {
					co.Finish();
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(e);
					co.Finish();
					return;
				}
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0)
						co.Finish();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				// Any other yielded value, a Coroutine from StartCoroutine included, resumes on
				// the next frame in this stub; Unity waits for a yielded Coroutine to finish
				// first.
				if (y is WaitForSeconds w)
					co.until = Time.timeD + w.seconds;
				else if (y is WWW www)
					co.waitFor = www;
				return;
			}
		}

		static void WaitWeb () {
			DateTime limit = DateTime.UtcNow.AddSeconds(10);
			foreach (WWW w in web.ToArray()) {
				TimeSpan left = limit - DateTime.UtcNow;
				if (left > TimeSpan.Zero)
					w.task.Wait(left);
				if (w.task.IsCompleted) {
					web.Remove(w);
					w.Deliver();
				}
			}
		}
	}
}
