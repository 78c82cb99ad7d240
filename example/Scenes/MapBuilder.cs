using UnityEngine;

public static class MapBuilder {
	public static void Register () {
	}
}
