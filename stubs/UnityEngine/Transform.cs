// Stands in for the Unity engine's Transform: the object tree (parent, ordered children, Find by path) and plain positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent {
			get { return parentField; }
			set { SetParent(value, true); }
		}

		/// <summary>Keeps the local position, scale and rotation either way (plain stand-in).</summary>
		public void SetParent (Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, parentField))
				return;
			bool was = go.activeInHierarchy;
			if (parentField != null)
				parentField.children.Remove(this);
			else
				EngineHost.roots.Remove(go);
			parentField = p;
			if (p != null)
				p.children.Add(this);
			else if (!go.asset)
				EngineHost.roots.Add(go);
			EngineHost.ActiveChanged(go, was);
		}

		public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return children.ToArray().GetEnumerator(); }
		public void SetAsFirstSibling () {
			if (parentField == null)
				return;
			parentField.children.Remove(this);
			parentField.children.Insert(0, this);
		}

		/// <summary>A child by name, or a path of names "a/b"; inactive children count; null when absent.</summary>
		public Transform Find (string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.go.name == part && !c.dead) {
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Vector3 lossyScale {
			get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
		}
		/// <summary>World position = parent's position + localPosition * parent's scale (rotation left out).</summary>
		public Vector3 position {
			get { return parentField == null ? localPosition : parentField.position + Vector3.Scale(localPosition, parentField.lossyScale); }
		}
	}
}
