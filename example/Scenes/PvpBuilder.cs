using UnityEngine;

public static class PvpBuilder {
	public static void Register () {
	}
}
