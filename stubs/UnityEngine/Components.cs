// Stands in for the Unity engine's built-in components: AudioSource, ParticleSystem, Camera, colliders, Physics and Physics2D.
using System;

namespace UnityEngine {
	/// <summary>No sound here: isPlaying is true from Play until Pause or Stop.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool mute, loop;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
		public void Pause () { isPlaying = false; }
		public void Stop () { isPlaying = false; }
	}

	/// <summary>Plays on activation and is alive until duration has passed in scaled time.</summary>
	public class ParticleSystem : Component {
		public float duration = 1f;
		double start = double.NaN;
		public bool IsAlive (bool withChildren) { return !double.IsNaN(start) && Time.timeD < start + duration - 1e-6; }
		internal override void Activated () { start = Time.timeD; }
	}

	public class Camera : Behaviour {
		/// <summary>The first active, enabled Camera.</summary>
		public static Camera main {
			get {
				foreach (Component c in EngineHost.all)
					if (c is Camera cam && !cam.dead && cam.enabledField && cam.go.activeInHierarchy)
						return cam;
				return null;
			}
		}
		/// <summary>Plain: screen x,y are world x,y.</summary>
		public Vector3 ScreenToWorldPoint (Vector3 position) { return position; }
	}

	/// <summary>Base of every collider here (3D ones too, so a Physics2D point test also finds a 3D box).</summary>
	public class Collider2D : Behaviour {
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return !dead && enabledField && go.activeInHierarchy; } }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class Collider : Collider2D { }

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		/// <summary>World box: at the transform's position, size * lossyScale.</summary>
		public override Bounds bounds {
			get {
				Vector3 sz = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Math.Abs(sz.x), Math.Abs(sz.y), Math.Abs(sz.z)));
			}
		}
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics {
		/// <summary>The nearest active 3D collider box the ray enters (boxes holding the origin are skipped, as in Unity).</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Component c in EngineHost.all.ToArray())
				if (c is Collider col && col.Live) {
					Bounds b = col.bounds;
					if (b.Contains(origin))
						continue;
					float t = Enter(b, origin, direction);
					if (t >= 0 && t < best) {
						best = t;
						hitInfo.collider = col;
					}
				}
			return hitInfo.collider != null;
		}

		/// <summary>Distance (in direction lengths) along the ray to where it enters the box, or -1.</summary>
		internal static float Enter (Bounds b, Vector3 o, Vector3 d) {
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			Vector3 lo = b.min, hi = b.max;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
			for (int i = 0; i < 3; i++) {
				if (ds[i] == 0) {
					if (os[i] < los[i] || os[i] > his[i])
						return -1;
					continue;
				}
				double t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmax >= Math.Max(tmin, 0) ? (float)Math.Max(tmin, 0) : -1;
		}
	}

	public static class Physics2D {
		/// <summary>The nearest collider box (x and y only) along the ray; with a zero direction, the box holding the point,
		/// the one nearest the camera (lowest z) first.</summary>
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction) {
			RaycastHit2D hit = new RaycastHit2D();
			float best = float.PositiveInfinity, bestZ = float.PositiveInfinity;
			foreach (Component c in EngineHost.all.ToArray())
				if (c is Collider2D col && col.Live) {
					Bounds b = col.bounds;
					float t = Physics.Enter(new Bounds(new Vector3(b.center.x, b.center.y, 0), new Vector3(b.size.x, b.size.y, 0)), origin, direction);
					if (t < 0 || t > best || (t == best && b.center.z >= bestZ))
						continue;
					best = t;
					bestZ = b.center.z;
					hit.collider = col;
				}
			return hit;
		}
	}
}
