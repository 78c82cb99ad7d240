// Stand-in for NGUI's UIPanel: keeps alpha, depth and the clip offset (the scroll position).
using UnityEngine;

public class UIPanel : UIRect {
	[SerializeField] float mAlpha = 1f;
	public int depth;
	public Vector2 clipOffset;

	public override float alpha {
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}
