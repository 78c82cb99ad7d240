using UnityEngine;

public static class SpaceBuilder {
	public static void Register () {
	}
}
