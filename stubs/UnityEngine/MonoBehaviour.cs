// Stands in for the Unity engine's MonoBehaviour (Invoke, coroutines), yield instructions and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, live, started;

		/// <summary>Calls the method after time seconds of scaled time (at a frame's Invoke step).</summary>
		public void Invoke (string methodName, float time) {
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, name = methodName, due = Time.timeD + Math.Max(time, 0f) });
		}
		public void CancelInvoke (string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.name == methodName); }

		public Coroutine StartCoroutine (string methodName) {
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, false);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { null } : null);
			return Begin(routine, methodName);
		}
		public Coroutine StartCoroutine (IEnumerator routine) { return Begin(routine, null); }
		Coroutine Begin (IEnumerator routine, string name) {
			if (!go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = this, name = name };
			co.stack.Push(routine);
			EngineHost.coroutines.Add(co);
			EngineHost.Advance(co);
			return co;
		}
		public void StopCoroutine (string methodName) { Stop(c => c.name == methodName); }
		public void StopAllCoroutines () { Stop(c => true); }
		void Stop (Predicate<Coroutine> match) {
			foreach (Coroutine c in EngineHost.coroutines.ToArray())
				if (c.owner == (object)this && match(c))
					c.Finish();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int lastFrame = -1;
		internal WWW waitFor;
		internal double until;
		internal void Finish () {
			done = true;
			EngineHost.coroutines.Remove(this);
		}
	}

	/// <summary>Waits in scaled time (Time.timeScale 0 holds it).</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The argument is dropped, so the attribute has no effect in this stub.
		/// </summary>
		public RequireComponent (Type requiredComponent) { }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
