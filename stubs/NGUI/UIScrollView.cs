// Stand-in for NGUI's UIScrollView and UIDragScrollView: there is no dragging here; the drag
// script only keeps the scroll view it is linked to.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
}

public class UIDragScrollView : MonoBehaviour {
	public UIScrollView scrollView;
}
