// Stand-in for HOTween (Holoville.HOTween): HOTween.To animates named fields or properties of its
// target (float, int, Vector3, Quaternion as Euler angles, a PlugVector3Path) over scaled
// time, with delay, loops, relative values and callbacks. Every ease is linear. As in the real
// library, the tweens are advanced by an updater object (a DontDestroyOnLoad GameObject "HOTween")
// made on the first To; tweens of destroyed Unity objects are dropped.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween {
	public enum EaseType { Linear, EaseInQuad, EaseInCirc, EaseOutBack, EaseOutBounce }

	public enum PathType { Curved }

	public static class HOTween {
		static readonly List<Tweener> tweens = new List<Tweener>();
		static HOTweenComponent updater;

		public static Tweener To (object target, float duration, TweenParms parms) {
			if (updater == null) {
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<HOTweenComponent>();
			}
			Tweener t = new Tweener(target, duration, parms);
			tweens.Add(t);
			return t;
		}

		// Kills the given Tweener, or every tween of the given target; returns how many.
		public static int Kill (object target) {
			int n = 0;
			foreach (Tweener t in tweens)
				if (!t.killed && (ReferenceEquals(t, target) || ReferenceEquals(t.target, target))) {
					t.killed = true;
					n++;
				}
			return n;
		}

		public static bool IsTweening (object target) {
			foreach (Tweener t in tweens)
				if (!t.killed && ReferenceEquals(t.target, target))
					return true;
			return false;
		}

		internal static void Update () {
			foreach (Tweener t in tweens.ToArray())
				if (!t.killed)
					t.Update(Time.deltaTime);
			tweens.RemoveAll(t => t.killed);
		}
	}

	public class TweenParms {
		internal readonly List<PropParms> props = new List<PropParms>();
		internal float delay;
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onComplete, onStepComplete;

		public TweenParms Prop (string p_propName, object p_endVal) {
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop (string p_propName, object p_endVal, bool p_isRelative) {
			props.Add(new PropParms { name = p_propName, end = p_endVal, relative = p_isRelative });
			return this;
		}

		public TweenParms Ease (EaseType p_easeType) {
			return this;
		}

		public TweenParms Delay (float p_delay) {
			delay = p_delay;
			return this;
		}

		public TweenParms Loops (int p_loops) {
			loops = p_loops;
			return this;
		}

		public TweenParms OnComplete (TweenDelegate.TweenCallback p_function) {
			onComplete = p_function;
			return this;
		}

		public TweenParms OnStepComplete (TweenDelegate.TweenCallback p_function) {
			onStepComplete = p_function;
			return this;
		}
	}

	internal class PropParms {
		public string name;
		public object end;
		public bool relative;
	}
}

namespace Holoville.HOTween.Core {
	public class TweenDelegate {
		public delegate void TweenCallback ();
	}

	// The updater: one Update a frame advances every tween.
	public class HOTweenComponent : MonoBehaviour {
		void Update () {
			HOTween.Update();
		}
	}
}

namespace Holoville.HOTween.Plugins {
	// A path for a Vector3 member: the tween runs from the member's value through each point
	// (straight between points) and ends on the last one.
	public class PlugVector3Path {
		internal readonly Vector3[] path;

		public PlugVector3Path (Vector3[] p_path, PathType p_type) {
			path = p_path;
		}

		internal Vector3 At (Vector3 start, bool relative, float f) {
			List<Vector3> pts = new List<Vector3> { start };
			foreach (Vector3 p in path)
				pts.Add(relative ? start + p : p);
			if (f >= 1f)
				return pts[pts.Count - 1];
			float total = 0f;
			for (int i = 1; i < pts.Count; i++)
				total += Vector3.Distance(pts[i - 1], pts[i]);
			float d = f * total;
			for (int i = 1; i < pts.Count; i++) {
				float seg = Vector3.Distance(pts[i - 1], pts[i]);
				if (d <= seg && seg > 0f)
					return pts[i - 1] + (pts[i] - pts[i - 1]) * (d / seg);
				d -= seg;
			}
			return pts[pts.Count - 1];
		}
	}
}
