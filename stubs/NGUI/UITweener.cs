// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenPosition, TweenAlpha): while enabled, a
// tween moves its factor from 0 to 1 (or back, when played in reverse) over `duration` seconds of
// scaled time after `delay`, applying from..to to its object, and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float delay;
	public float duration = 1f;
	[SerializeField] float mFactor;
	[SerializeField] bool mForward = true;
	[SerializeField] float mDelayLeft = -1f;

	void Update () {
		float dt = Time.deltaTime;
		if (mDelayLeft < 0f)
			mDelayLeft = delay;
		if (mDelayLeft > 0f) {
			mDelayLeft -= dt;
			return;
		}
		float step = duration > 0f ? dt / duration : 1f;
		mFactor += mForward ? step : -step;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (mFactor == (mForward ? 1f : 0f))
			enabled = false;
	}

	public void Play (bool forward) {
		mForward = forward;
		mDelayLeft = -1f;
		enabled = true;
	}

	public void PlayForward () {
		Play(true);
	}

	public void PlayReverse () {
		Play(false);
	}

	public void ResetToBeginning () {
		mFactor = mForward ? 0f : 1f;
		mDelayLeft = -1f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate (float factor);

	protected static T Begin<T> (GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.mDelayLeft = -1f;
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
		if (duration <= 0f) {
			comp.OnUpdate(1f);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate (float factor) {
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
			rect.alpha = from + (to - from) * factor;
	}
}
