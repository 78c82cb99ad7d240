// Stand-in for the phone's native side (achievements, leaderboards, matchmaking, billing), which
// the game reaches through GameManager.ToMobileNative and which answers through the "GameManager"
// object's FromNative message.
using UnityEngine;

public static class MobileNative {
	/// <summary>
	/// Prints what it is asked. The match maker finds no opponent, so the PvP scene plays its bot;
	/// the billing answers every purchase "unpaid".
	/// </summary>
	public static void Send (string command, string arg) {
		EngineHost.Print("native: " + command + " " + arg);
		if(command == "MULTI")
			EngineHost.Post(() => GameObject.Find("GameManager").SendMessage("FromNative", "noopponent"));
		else if(command == "purchase")
			EngineHost.Post(() => GameObject.Find("GameManager").SendMessage("FromNative", "purchase|unpaid"));
	}
}
