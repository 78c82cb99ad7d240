using UnityEngine;

public static class TitleBuilder {
	public static void Register () {
	}
}
