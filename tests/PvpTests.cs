/*
 * Plays the PvP scene with clicks, key presses, engine time and messages in the native side's
 * format. Each test seeds a save and starts the scene. What the scene sends to the native side
 * appears in EngineHost.Printed as lines starting with "native: ". Fight builds on the lobby, and
 * Win builds on Fight: it fights an opponent of 1 HP with fists until that opponent falls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The PvP arena: lobby, the bot match, combat, loot, losing, leaving. Opponents that are not the
/// bot are played by sending the native side's messages through GameManager.FromNative.
/// </summary>
public class PvpTests {
	static GameManager GM { get { return GameManager.Instance; } }

	/// <summary>
	/// Under battle, "wanderer" is the player and "enemy" is the opponent.
	/// </summary>
	static CharStatus Fighter (string name) {
		return TestGame.Find("battle/" + name).GetComponent<CharStatus>();
	}

	/// <summary>
	/// Matches a whole printed line, not a prefix.
	/// </summary>
	static bool Printed (string line) {
		return EngineHost.Printed.Contains(line);
	}

	// The lobby with that save, then a fight against an opponent of that HP sent as the native side would.
	static void Fight (string pvpitems, float hp, params (string, string)[] save) {
		// The pack goes in as pvpitems after the given save. In the ready message the opponent's
		// name is the second field and its HP the last. The 4.1 s that follow outlast the
		// countdown, which starts at "3" in the bot match.
		TestGame.Fresh(save.Append(("pvpitems", pvpitems)).ToArray());
		TestGame.Start("PvP");
		GM.FromNative("opposite|rival|goblin|7|2|" + hp);
		EngineHost.Run(4.1f);
	}

	// Fists until the opponent (1 HP) falls, then the loot.
	static void Win (string pvpitems, params (string, string)[] save) {
		Fight(pvpitems, 1, save);
		CharStatus enemy = Fighter("enemy");
		// Each click is followed by 2.1 s so the fists are ready again. The cap of 20 stops the
		// loop if blows keep missing.
		for (int i = 0; i < 20 && enemy.hp > 0; i++) {
			TestGame.Click("buttons/fists");
			EngineHost.Run(2.1f);
		}
		// The extra time lets the fight close and the loot buttons appear.
		EngineHost.Run(2.5f);
	}

	[Fact]
	public void Lobby_ShowsCharactersRecordAndPack_TidiesItAndEarnsVillageIncome () {
		TestGame.Fresh(("game", "{\"pvpchar\":2,\"win\":3,\"loss\":1}"), ("stores", "{\"bullets\":20,\"iron sword\":2,\"wood\":5}"),
			("pvpitems", "{\"crystal\":2,\"wood\":3,\"iron sword\":4}"), ("workers", "{\"gatherer\":2}"));
		TestGame.Start("PvP");

		Assert.Equal(30, TestGame.Find("playerTable").transform.childCount);
		Assert.Equal("medusa", TestGame.Text("playerInfo/name"));
		Assert.Equal("3 wins, 1 loss", TestGame.Text("me/history"));
		// crystals became goldnum, wood went back to the stores, the swords were topped up in the
		// stores and one unpacked for the weight (12 of 10)
		Assert.Equal(2, GM.getGame("goldnum"));
		// Wood is 5 stored plus 3 packed, giving 8. Going by the weight comment, a sword weighs 3,
		// so 3 swords weigh 9, leaving the "1/10" free shown below. Of the 4 swords in the stores,
		// 1 is still available to pack.
		Assert.Equal(8, GM.getStore("wood"));
		Assert.Equal("{\"iron sword\":3}", EncryptedPlayerPrefs.GetString("pvpitems"));
		Assert.Equal(4, GM.getStore("iron sword"));
		Assert.Equal("3", TestGame.Text("iron sword/name/num"));
		Assert.Equal("1", TestGame.Text("iron sword/child/available/Num"));
		Assert.Equal("free\n1/10", TestGame.Text("outfitfree"));

		// char_5 picks golem and saves pvpchar 4, while pvpchar 2 showed medusa.
		TestGame.Click("char_5/Image");
		Assert.Equal("golem", TestGame.Text("playerInfo/name"));
		Assert.Contains("\"pvpchar\":4", EncryptedPlayerPrefs.GetString("game"));

		// After one work delay, the 2 gatherers have added 2 wood, taking it from 8 to 10.
		EngineHost.Run(OutsideTap.workdelay);
		Assert.Equal(10, GM.getStore("wood"));
	}

	/// <summary>
	/// Each click's count is checked on both the label and the saved pack. With 15 bullets, the
	/// second "10+" is refused because only 5 remain, while "+" still adds one, and counts stop at
	/// 0. With 3 rifles stored, the third "+" is refused.
	/// </summary>
	[Theory]
	[InlineData("bullets", "10+,10+,+,-,10-,-", 15, "10,10,11,10,0,0")]
	[InlineData("rifle", "+,+,+,-", 3, "1,2,2,1")]
	public void Lobby_PackButtonsFollowStoreAndWeight (string item, string clicks, int store, string counts) {
		TestGame.Fresh(("stores", "{\"" + item + "\":" + store + "}"));
		TestGame.Start("PvP");
		string[] c = clicks.Split(','), n = counts.Split(',');
		for (int i = 0; i < c.Length; i++) {
			TestGame.Click(item + "/child/updown/" + c[i]);
			Assert.Equal(n[i], TestGame.Text(item + "/name/num"));
			Assert.Equal(long.Parse(n[i]), GM.getPvpitems(item));
		}
	}

	[Fact]
	public void Fight_BotMatchFromWaitingToCombat () {
		TestGame.Fresh(("stores", "{\"s armour\":1,\"rifle\":1,\"bullets\":10,\"cured meat\":3,\"medicine\":1}"),
			("pvpitems", "{\"rifle\":1,\"bullets\":10,\"cured meat\":3,\"medicine\":1}"));
		TestGame.Start("PvP");
		// The seed is set after the scene starts and before fight, so the bot's rolls repeat.
		Random.InitState(7);
		EngineHost.Click(TestGame.Find("fight"));
		Assert.True(TestGame.Find("Robby/Waiting").activeSelf);
		Assert.True(Printed("native: MULTI "));
		// One frame is enough for the bot's answer.
		EngineHost.Frame();

		// the bot answered: a ready popup with both sides and the countdown
		Assert.Equal("masked devil", TestGame.Text("ReadyPopup/Child/player/name"));
		string bot = TestGame.Text("ReadyPopup/Child/other/name");
		Assert.Null(GameObject.Find("Robby/Waiting"));
		Assert.Equal("3", TestGame.Text("CountLabel"));
		EngineHost.Run(4f);

		Assert.Null(GameObject.Find("Robby"));
		Assert.Equal(bot, TestGame.Text("battle/enemy/name"));
		Assert.InRange(Fighter("enemy").maxHp, 40, 120);
		Assert.Equal(new[] { "fists", "rifle", "eat", "meds" }, TestGame.Find("combatPopUp/Child/buttons").GetComponentsInChildren<CoolingBtn>().Select(b => b.name));
		// Starting the fight takes the packed items out of the stores and saves the pack as empty.
		// The in-memory pack still holds them, so one shot takes the bullets from 10 to 9.
		Assert.Equal(0, GM.getStore("rifle"));
		Assert.Equal(0, GM.getStore("cured meat"));
		Assert.Equal("{}", EncryptedPlayerPrefs.GetString("pvpitems"));

		TestGame.Click("buttons/rifle");
		Assert.Equal(9, GM.getPvpitems("bullets"));
		Assert.Contains(EngineHost.Printed, l => l.StartsWith("native: attack rifle|"));
		EngineHost.Run(5f);
		CharStatus me = Fighter("wanderer");
		// Five seconds give the bot time to hit. The label floors the HP, and the bar's fill is hp
		// / 80.
		Assert.True(me.hp < 80, "the bot never hit");
		Assert.Equal(Mathf.Floor(me.hp) + "/80", TestGame.Text("wanderer/HP/text"));
		Assert.Equal(me.hp / 80, TestGame.Find("wanderer/HP").GetComponent<HealthBar>().fillAmount);
		Assert.Equal("hp " + Mathf.Floor(me.hp) + "/80", TestGame.Text("healthCounter"));

		float hp = me.hp;
		// Eating uses one of the 3 meat and adds 8 HP, capped at 80. It reports the new HP and the
		// 8 to the native side.
		TestGame.Click("buttons/eat");
		Assert.Equal(2, GM.getPvpitems("cured meat"));
		Assert.Equal(Mathf.Min(80, hp + 8), me.hp);
		Assert.Contains(EngineHost.Printed, l => l == "native: pvphp " + me.hp + "|8");
	}

	[Theory]
	[InlineData(9, "native: achieve 11")]
	[InlineData(99, "native: achieve 12")]
	[InlineData(4, null)]
	public void Win_LootThenLeaveCountsTheWinAndReloads (int wins, string achievement) {
		// leader5 is wins * 3 + losses. For example, 9 wins and 2 losses, with one more win, give
		// 10 * 3 + 2 = 32. Reaching 10 wins reports achieve 11, 100 wins report achieve 12, and 5
		// wins report none.
		Win("{\"bullets\":5}", ("game", "{\"win\":" + wins + ",\"loss\":2}"), ("stores", "{\"bullets\":5}"));
		PvpScene scene = Object.FindObjectOfType<PvpScene>();

		Assert.Null(GameObject.Find("combatPopUp"));
		Assert.Equal(1, GM.getGame("fatigue"));
		Assert.NotNull(GameObject.Find("buttons/loot_cured meat"));
		TestGame.Click("buttons/loot_teeth");
		Assert.Equal(1, GM.getPvpitems("teeth"));
		// Leaving stores the loot, returns the pack to the stores while keeping it packed, and
		// reloads the scene. The old PvpScene then equals null through Unity's null for destroyed
		// objects.
		TestGame.Click("buttons/leave");

		Assert.Equal(wins + 1, GM.getGame("win"));
		Assert.True(Printed("native: leader5 " + ((wins + 1) * 3 + 2)));
		Assert.Equal(achievement != null, EngineHost.Printed.Any(l => l.StartsWith("native: achieve")));
		if (achievement != null)
			Assert.True(Printed(achievement));
		// the pack is back in the stores and stays packed; the loot is stored
		Assert.Equal(5, GM.getStore("bullets"));
		Assert.Equal(1, GM.getStore("teeth"));
		Assert.Equal("{\"bullets\":5}", EncryptedPlayerPrefs.GetString("pvpitems"));
		Assert.True(scene == null);
		Assert.Equal("5", TestGame.Text("bullets/name/num"));
	}

	[Theory]
	[InlineData("killed")]
	[InlineData("escape")]
	[InlineData("pause")]
	public void Lose_CountsTheLossLosesThePackAndReloads (string how) {
		// With 8 bullets stored and 5 packed, a loss gives leader5 = 2 * 3 + 2 = 8, loses the pack
		// and leaves 3 in the stores. The three ways to lose are a 100-damage blow, Escape
		// confirmed with yes, and pausing the app.
		Fight("{\"bullets\":5}", 50, ("game", "{\"win\":2,\"loss\":1}"), ("stores", "{\"bullets\":8}"));
		PvpScene scene = Object.FindObjectOfType<PvpScene>();
		if (how == "killed") {
			GM.FromNative("attack|rifle|100");
			EngineHost.Run(2.6f);
		} else if (how == "escape") {
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Frame();
			TestGame.Click("gotoPreviousPopUp/Child/yes");
			Assert.True(Printed("native: giveup giveup"));
		} else {
			EngineHost.Pause(true);
		}

		Assert.Equal(2, GM.getGame("loss"));
		Assert.True(Printed("native: leader5 8"));
		Assert.Equal("the world darkens", TestGame.Text("toast"));
		Assert.Equal("{}", EncryptedPlayerPrefs.GetString("pvpitems"));
		Assert.Equal(3, GM.getStore("bullets"));
		// while the scene fades out, further blows or pauses count no second loss
		GM.FromNative("attack|rifle|100");
		EngineHost.Pause(true);
		// The 3.1 s let the fade finish and the lobby reload, which shows the new 2 wins, 2 loss
		// record.
		EngineHost.Run(3.1f);
		Assert.Equal(2, GM.getGame("loss"));
		Assert.True(scene == null);
		Assert.Equal("2 wins, 2 loss", TestGame.Text("me/history"));
	}

	[Fact]
	public void HomeGoesToTitle_ShopOpensAndEscapeClosesIt () {
		TestGame.Fresh();
		TestGame.Start("PvP");
		TestGame.Click("shop");
		Assert.True(TestGame.Find("Shop_Popup").GetComponent<Shop>().MaterialFirst);
		TestGame.Find("Shop_Popup/Child/materials");
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.Null(GameObject.Find("Shop_Popup"));
		TestGame.Click("home");
		Assert.Equal("Title", EngineHost.CurrentScene);
	}

	[Fact]
	public void Messages_ReadyAttackHealAndStun () {
		Fight("{}", 50);
		Assert.Equal("rival", TestGame.Text("battle/enemy/name"));
		Assert.Equal("50/50", TestGame.Text("enemy/HP/text"));
		CharStatus me = Fighter("wanderer");

		// The opponent's ready message set 50 HP, and the player, with an empty pack, has 10. A
		// damage of -1 shows "miss" and takes nothing; a damage of 4 leaves 6.
		GM.FromNative("attack|fists|-1");
		EngineHost.Run(0.3f);
		Assert.Equal(10, me.hp);
		Assert.Equal("miss", TestGame.Text("wanderer/floatText(Clone)"));

		GM.FromNative("attack|iron sword|4");
		EngineHost.Run(0.3f);
		Assert.Equal(6, me.hp);
		Assert.Equal("6/10", TestGame.Text("wanderer/HP/text"));
		Assert.Equal("hp 6/10", TestGame.Text("healthCounter"));

		// a heal is capped at the opponent's HP of the ready message
		Fighter("enemy").hp = 20;
		// The message carries 70 and 20. Since 70 is above the 50 from the ready message, the HP
		// becomes 50 and the float shows +20.
		GM.FromNative("pvphp|70|20");
		Assert.Equal(50, Fighter("enemy").hp);
		Assert.Equal("+20", TestGame.Text("enemy/floatText(Clone)"));

		// a bola that hits (0 damage) stuns for 3 s: no attack meanwhile
		GM.FromNative("attack|bola|0");
		EngineHost.Run(0.5f);
		Assert.True(me.stunned);
		TestGame.Find("wanderer/stun");
		TestGame.Click("buttons/fists");
		Assert.DoesNotContain(EngineHost.Printed, l => l.StartsWith("native: attack"));
		// After 3 s more the stun is gone, and the next fists click reaches the native side.
		EngineHost.Run(3f);
		Assert.False(me.stunned);
		Assert.Null(GameObject.Find("wanderer/stun"));
		TestGame.Click("buttons/fists");
		Assert.Contains(EngineHost.Printed, l => l.StartsWith("native: attack fists|"));
	}

	[Fact]
	public void Loot_FullPackOpensDropMenuAndDroppingFreesRoom () {
		// with fatigue 30 the pack holds 5.45; 20 bullets and 8 bolas weigh 5.2
		Win("{\"bullets\":20,\"bola\":8}", ("game", "{\"fatigue\":30}"), ("stores", "{\"bullets\":20,\"bola\":8}"));
		// The counts on the loot buttons are read before anything is taken.
		int teeth = Loot("teeth"), bolas = Loot("bola");
		Assert.InRange(teeth, 1, 3);
		Assert.InRange(Loot("cured meat"), 1, 3);

		// Room is 5.45 - 5.2 = 0.25, and one tooth lacks 0.75 more, so the click opens the drop
		// menu instead of taking it.
		TestGame.Click("buttons/loot_teeth");
		Assert.Equal(0, GM.getPvpitems("teeth"));
		// the fewest of each other item that free the 0.75 missing: 8 bullets, 2 bolas
		Assert.Equal("bullets x8", TestGame.Text("dropMenu/Child/menu/SubPanel/Table/bullets/Label"));
		Assert.Equal("bola x2", TestGame.Text("Table/bola/Label"));
		TestGame.Click("dropMenu/Child/Title/CloseBtn");
		Assert.Null(GameObject.Find("dropMenu"));

		TestGame.Click("buttons/loot_teeth");
		// Choosing bola drops 2 of the 8 packed bolas, which reappear as loot (bolas + 2), and
		// closes the menu. The next teeth click then fits.
		TestGame.Click("Table/bola");
		Assert.Null(GameObject.Find("dropMenu"));
		Assert.Equal(6, GM.getPvpitems("bola"));
		Assert.Equal(bolas + 2, Loot("bola"));

		TestGame.Click("buttons/loot_teeth");
		Assert.Equal(1, GM.getPvpitems("teeth"));
		Assert.Equal(teeth - 1, Loot("teeth"));
	}

	// The count on an item's loot button ("teeth(2)"), 0 without one.
	static int Loot (string item) {
		GameObject b = GameObject.Find("buttons/loot_" + item);
		if (b == null)
			return 0;
		string t = b.GetComponentInChildren<UILabel>().text;
		// For "teeth(2)", the number starts after the name and "(" at index 6 and is 8 - 5 - 2 = 1
		// character long.
		return int.Parse(t.Substring(item.Length + 1, t.Length - item.Length - 2));
	}
}
