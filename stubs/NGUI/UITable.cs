// Stand-in for NGUI's UITable: Reposition stacks the active children in order, one under another
// by each child's height plus padding.y. Like NGUI's, a table lays itself out on Start.
using UnityEngine;

public class UITable : MonoBehaviour {
	public Vector2 padding = Vector2.zero;

	void Start () {
		Reposition();
	}

	public void Reposition () {
		float y = 0f;
		foreach (Transform t in transform) {
			if (t == null || !t.gameObject.activeSelf)
				continue;
			t.localPosition = new Vector3(0f, -y, t.localPosition.z);
			y += HeightOf(t) + padding.y;
		}
	}

	// The child's own widget, or else the tallest widget inside it.
	static float HeightOf (Transform t) {
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
			return w.height;
		float height = 0f;
		foreach (UIWidget c in t.GetComponentsInChildren<UIWidget>())
			height = Mathf.Max(height, c.height);
		return height;
	}
}
