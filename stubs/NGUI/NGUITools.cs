// Stand-in for NGUI's NGUITools and TypewriterEffect. Panels are not cached here, so a parent
// change needs no notice; a typewriter label shows its whole text at once.
using UnityEngine;

public static class NGUITools {
	public static void MarkParentAsChanged (GameObject go) {
	}
}

public class TypewriterEffect : MonoBehaviour {
	public void ResetToBeginning () {
	}
}
