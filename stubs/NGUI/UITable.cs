// Stand-in for NGUI's UITable: Reposition lays the active children out in order (by name when
// sorting is Alphabetic): one under another by each child's height plus padding.y, or in rows of
// `columns` when columns > 1. Like NGUI's, a table lays itself out on Start.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour {
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns;
	public Sorting sorting = Sorting.None;
	public Vector2 padding = Vector2.zero;

	void Start () {
		Reposition();
	}

	List<Transform> GetChildList () {
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t != null && t.gameObject.activeSelf)
				list.Add(t);
		if (sorting == Sorting.Alphabetic)
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	public void Reposition () {
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in GetChildList()) {
			t.localPosition = new Vector3(x, -y, t.localPosition.z);
			Vector2 size = SizeOf(t);
			if (columns <= 1) {
				y += size.y + padding.y;
				continue;
			}
			x += size.x + padding.x;
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y);
			if (++col == columns) {
				col = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}

	// The child's own widget, or else the largest widget inside it.
	static Vector2 SizeOf (Transform t) {
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
			return w.localSize;
		Vector2 size = Vector2.zero;
		foreach (UIWidget c in t.GetComponentsInChildren<UIWidget>())
			size = new Vector2(Mathf.Max(size.x, c.width), Mathf.Max(size.y, c.height));
		return size;
	}
}
