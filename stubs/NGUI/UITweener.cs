// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenPosition): while enabled, a tween moves
// its factor from 0 to 1 over `duration` seconds of unscaled time (the frame step, as NGUI ignores
// the time scale by default), applying from..to to its object, and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	[SerializeField] float mFactor;

	void Update () {
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + EngineHost.Step / duration) : 1f;
		OnUpdate(mFactor);
		if (mFactor == 1f)
			enabled = false;
	}

	public void PlayForward () {
		enabled = true;
	}

	protected abstract void OnUpdate (float factor);

	protected static T Begin<T> (GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate (float factor) {
		transform.localScale = from + (to - from) * factor;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor) {
		transform.localPosition = from + (to - from) * factor;
	}

	public static TweenPosition Begin (GameObject go, float duration, Vector3 pos) {
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp;
	}
}
