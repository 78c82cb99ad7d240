using UnityEngine;

public static class GameBuilder {
	public static void Register () {
	}
}
