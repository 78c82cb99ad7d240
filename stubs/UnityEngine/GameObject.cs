// Stands in for the Unity engine's GameObject, Component and Behaviour: components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, keep, asset;
		public Transform transform { get; }

		public GameObject (string name) {
			this.name = name;
			asset = EngineHost.assetDepth > 0;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			if (!asset)
				EngineHost.roots.Add(this);
		}
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return !dead && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value) {
			if (selfActive == value)
				return;
			bool was = activeInHierarchy;
			selfActive = value;
			EngineHost.ActiveChanged(this, was);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent (Type type) {
			// No RequireComponent types are added here, only the one asked for; Unity also adds
			// the components that a class requires.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (!asset) {
				EngineHost.all.Add(c);
				if (EngineHost.building == 0)
					EngineHost.Wake(c);
			}
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.dead)
					return c;
			return null;
		}
		public T GetComponentInChildren<T> () {
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) {
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		/// <summary>Components of type T down the tree (GameObjects too, for FindObjectsOfType&lt;GameObject&gt;).</summary>
		internal static void Collect<T> (GameObject go, bool includeInactive, List<T> list) {
			if (!includeInactive && !go.activeInHierarchy)
				return;
			if (go is T g)
				list.Add(g);
			foreach (Component c in go.components)
				if (c is T t && !c.dead)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}
		public void SendMessage (string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage (string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy)
				return;
			if (!EngineHost.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options) {
			if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast (GameObject go, string methodName, object value) {
			if (!go.activeInHierarchy)
				return false;
			bool got = EngineHost.Message(go, methodName, value);
			foreach (Transform child in go.transform.children.ToArray())
				got |= Broadcast(child.gameObject, methodName, value);
			return got;
		}

		/// <summary>An active object by name, or by path such as "a/b".</summary>
		public static GameObject Find (string name) {
			string[] parts = name.Split('/');
			foreach (GameObject root in EngineHost.roots.ToArray()) {
				GameObject found = FindAny(root, parts);
				if (found != null)
					return found;
			}
			return null;
		}
		static GameObject FindAny (GameObject go, string[] parts) {
			if (!go.activeInHierarchy)
				return null;
			if (go.name == parts[0]) {
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.Find(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			foreach (Transform child in go.transform.children) {
				GameObject found = FindAny(child.gameObject, parts);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T> () { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage (string methodName) { go.SendMessage(methodName); }
		/// <summary>Called when the object becomes active in the scene (engine components such as ParticleSystem use it).</summary>
		internal virtual void Activated () { }
	}

	public class Behaviour : Component {
		internal bool enabledField = true;
		public bool enabled {
			get { return enabledField; }
			set {
				if (enabledField == value)
					return;
				enabledField = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}
}
