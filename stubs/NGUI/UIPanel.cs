// Stand-in for NGUI's UIPanel: keeps alpha, depth and the clip offset (the scroll position).
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
	public int depth;
	public Vector2 clipOffset;
}
