// Stand-in for HOTween's Tweener: one running tween of one target (see HOTween.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween {
	public class Tweener {
		internal readonly object target;
		internal bool killed;
		readonly float duration;
		readonly TweenParms parms;
		readonly List<Action<float>> setters = new List<Action<float>>();
		float delayLeft, elapsed;
		int loopsDone;
		bool started;

		internal Tweener (object target, float duration, TweenParms parms) {
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			delayLeft = parms.delay;
		}

		internal void Update (float dt) {
			if (target is UnityEngine.Object u && u == null) {
				killed = true;
				return;
			}
			if (delayLeft > 0f) {
				delayLeft -= dt;
				if (delayLeft > 0f)
					return;
				dt = -delayLeft;
			}
			if (!started) {
				started = true;
				foreach (PropParms p in parms.props)
					Bind(p);
			}
			elapsed += dt;
			bool stepDone = elapsed >= duration - 0.0001f;
			float f = stepDone ? 1f : elapsed / duration;
			foreach (Action<float> set in setters)
				set(f);
			if (!stepDone)
				return;
			loopsDone++;
			elapsed = Mathf.Max(0f, elapsed - duration);
			if (elapsed >= duration)
				elapsed = 0f;
			bool done = parms.loops >= 0 && loopsDone >= parms.loops;
			if (done)
				killed = true;
			if (parms.onStepComplete != null)
				parms.onStepComplete();
			if (done && parms.onComplete != null)
				parms.onComplete();
		}

		// Reads the member's start value and adds a setter for a factor 0..1.
		void Bind (PropParms p) {
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			PropertyInfo pi = target.GetType().GetProperty(p.name, flags);
			FieldInfo fi = pi == null ? target.GetType().GetField(p.name, flags) : null;
			if (pi == null && fi == null) {
				Debug.Log("HOTween: " + target.GetType().Name + " has no member " + p.name);
				return;
			}
			object start = pi != null ? pi.GetValue(target) : fi.GetValue(target);
			// Each value below is a straight blend from start to end by the factor f, so the
			// EaseType picked in TweenParms changes nothing here, unlike HOTween, which reshapes
			// the factor by that ease before applying it.
			Func<float, object> value;
			if (p.end is PlugVector3Path path) {
				Vector3 s = (Vector3)start;
				value = f => path.At(s, p.relative, f);
			} else if (start is Quaternion q) {
				Vector3 s = q.eulerAngles;
				Vector3 e = p.end is Quaternion qe ? qe.eulerAngles : (Vector3)p.end;
				if (p.relative)
					e += s;
				value = f => Quaternion.Euler(s + (e - s) * f);
			} else if (start is Vector3 v) {
				Vector3 e = p.relative ? v + (Vector3)p.end : (Vector3)p.end;
				value = f => v + (e - v) * f;
			} else {
				double s = Convert.ToDouble(start);
				double e = Convert.ToDouble(p.end) + (p.relative ? s : 0d);
				Type type = start.GetType();
				value = f => Convert.ChangeType(s + (e - s) * f, type);
			}
			if (pi != null)
				setters.Add(f => pi.SetValue(target, value(f)));
			else
				setters.Add(f => fi.SetValue(target, value(f)));
		}
	}
}
