// Stands in for the Unity engine's base Object: Unity's null for destroyed objects, Destroy, Instantiate (whole-tree clone), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId;
		internal bool dead;
		internal int id = ++nextId;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals (object o) { return ReferenceEquals(this, o) || (o == null && dead); }
		public override int GetHashCode () { return id; }

		static bool IsNull (Object o) { return ReferenceEquals(o, null) || o.dead; }
		public static bool operator == (Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull(o); }

		/// <summary>At the end of the frame.</summary>
		public static void Destroy (Object obj) {
			if (!IsNull(obj))
				EngineHost.destroyQueue.Add(obj);
		}
		public static void DestroyImmediate (Object obj) { EngineHost.DestroyNow(obj); }

		public static void DontDestroyOnLoad (Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// The root of the object's tree is kept even when a child is passed. Unity applies
			// DontDestroyOnLoad only to root objects and warns for a child.
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T> () { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : default(T); }
		/// <summary>Components (or GameObjects) on active scene objects, in tree order.</summary>
		public static T[] FindObjectsOfType<T> () {
			List<T> found = new List<T>();
			foreach (GameObject root in EngineHost.roots.ToArray())
				GameObject.Collect(root, false, found);
			return found.ToArray();
		}

		public static Object Instantiate (Object original) { return Clone(original); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Clone(original); }

		static Object Clone (Object original) {
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root;
			EngineHost.building++;
			try {
				root = CloneTree(src, map);
				root.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, (Component)pair.Value, map);
			} finally {
				EngineHost.building--;
			}
			if (EngineHost.building == 0 && !root.asset)
				EngineHost.Activate(root);
			return map[original];
		}

		static GameObject CloneTree (GameObject src, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name);
			go.selfActive = src.selfActive;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localRotation = src.transform.localRotation;
			foreach (Component c in src.components)
				if (!(c is Transform))
					map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static void CopyFields (Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Behaviour b)
				((Behaviour)to).enabledField = b.enabledField;
			if (!fieldCache.TryGetValue(from.GetType(), out List<FieldInfo> fields)) {
				fields = new List<FieldInfo>();
				// Every instance field declared below the engine base classes is copied, including
				// private and non-serialized ones, and lists and dictionaries get new copies.
				// Unity's Instantiate carries over only serialized fields.
				for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						fields.Add(f);
				fieldCache[from.GetType()] = fields;
			}
			foreach (FieldInfo f in fields)
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>Objects inside the cloned tree become their clones; arrays, lists and dictionaries are copied.</summary>
		static object CopyValue (object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out Object c) ? c : o;
			if (v is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && (v is IList || v is IDictionary) && t.GetConstructor(Type.EmptyTypes) != null) {
				if (v is IList list) {
					IList copy = (IList)Activator.CreateInstance(t);
					foreach (object e in list)
						copy.Add(CopyValue(e, map));
					return copy;
				}
				IDictionary dict = (IDictionary)v, dcopy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict)
					dcopy[e.Key] = CopyValue(e.Value, map);
				return dcopy;
			}
			// Any other reference, such as an instance of a plain class, is shared with the
			// original. Unity gives the clone its own copy of a serializable class instead.
			return v;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
