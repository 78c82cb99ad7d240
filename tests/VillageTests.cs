/*
 * Tests of the Game scene: its tabs, the Path tab's panels and the event popup. Path clears the
 * save, writes the given sections and sets activeModule to Path before the scene starts, so that
 * the scene opens on that tab. The local Click runs the given extra seconds after TestGame.Click,
 * for panels that slide in. Scene and Popup look the scene up on each read, so they follow
 * reloads. Outside opens the Outside tab on a given save and starts one event there.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The Game scene: the Path tab (PathTap), the tab switch and the visitor events in the event popup.
/// </summary>
public class VillageTests {
	const string Table = "Panels/Path/SuppliesView/Frame/Panel/Table/";
	static GameManager gm { get { return GameManager.Instance; } }

	// The Game scene on the Path tab, as after the map.
	static void Path (params (string, string)[] save) {
		TestGame.Fresh(save);
		gm.activeModule = ActiveModule.Path;
		TestGame.Start("Game");
	}

	static void Click (string path, float wait = 0) {
		TestGame.Click(path);
		EngineHost.Run(wait);
	}

	[Fact]
	public void StartTidiesThePack () {
		Path(("game", "{\"goldnum\":1}"), ("stores", "{\"bullets\":2,\"rifle\":3}"),
			("outfit", "{\"crystal\":3,\"fur\":4,\"cured meat\":2,\"bullets\":5,\"rifle\":3}"));
		// The 3 packed crystals join the 1 saved (4), and the 4 packed furs go to the store.
		Assert.Equal(4, gm.getGame("goldnum"));
		Assert.Equal(4, gm.getStore("fur"));
		Assert.Equal(5, gm.getStore("bullets"));
		// 17.5 packed in a bag of 10: the meat and the bullets go back whole, then one rifle.
		Assert.Equal("{\"cured meat\":0,\"bullets\":0,\"rifle\":2}", EncryptedPlayerPrefs.GetString("outfit"));
		// The store keeps its 3 rifles.
		Assert.Equal(3, gm.getStore("rifle"));
		// No cured meat left packed: embark does nothing. The first-embark hint is sized to its text.
		Click("EmbarkBtn");
		Assert.Equal("Game", EngineHost.CurrentScene);
		// With firstembark unset, the button shows its hint.
		Assert.True(TestGame.Find("EmbarkBtn/notice/chatbg").GetComponent<UI2DSprite>().height > 28);
	}

	[Fact]
	public void WorkersBringIncomeWhileTheVillageIsOpen () {
		TestGame.Fresh(("workers", "{\"gatherer\":2}"), ("stores", "{\"wood\":5}"));
		TestGame.Start("Game");
		EngineHost.Run(21);
		// Two gatherers over 21 s raise the stored wood from 5 to 9.
		Assert.Equal(9, gm.getStore("wood"));
	}

	[Fact]
	public void TheShipTabLiftsOffToTheSky () {
		TestGame.Fresh(("game", "{\"spaceShip\":1}"));
		TestGame.Start("Game");
		// The lift-off button appears only once the Ship tab is open.
		Assert.Null(GameObject.Find("LiftoffBtn"));
		Click("Tabs/Ship");
		Click("LiftoffBtn");
		Assert.Equal("Space", EngineHost.CurrentScene);
	}

	[Fact]
	public void TrainingAndHealingFollowTheCampAndTheWorld () {
		Path(("buildings", "{\"training camp\":1}"));
		// With a training camp the training view opens, and pressing healing right after leaves no
		// healing view.
		Click("trainingBtn", 1);
		Click("healingBtn", 1);
		Assert.NotNull(GameObject.Find("TrainingView"));
		Assert.Null(GameObject.Find("HealingView"));

		// With world set and no camp it is the other way round, and the healing view slides in to
		// y 518.
		Path(("game", "{\"world\":1}"));
		Click("trainingBtn", 1);
		Click("healingBtn", 1);
		Assert.Null(GameObject.Find("TrainingView"));
		Assert.Equal(518, TestGame.Find("HealingView").transform.localPosition.y);
	}

	[Fact]
	public void SuppliesSlideInWithRowsAndPackByTheRules () {
		Path(("stores", "{\"cured meat\":25,\"bullets\":3,\"l armour\":1}"));
		Click("suppliesBtn", 1);
		Assert.Equal(518, TestGame.Find("SuppliesView").transform.localPosition.y);
		// The armour row shows the leather armour's name, and water shows the world's maximum.
		Assert.Equal("leather", TestGame.Text(Table + "armour/name/num"));
		Assert.Equal(World.getMaxWater().ToString(), TestGame.Text(Table + "water/name/num"));
		Assert.Equal("1", TestGame.Text(Table + "cured meat/child/weight/Num"));
		Assert.Equal("25", TestGame.Text(Table + "cured meat/child/available/Num"));
		Assert.Equal("0.1", TestGame.Text(Table + "bullets/child/weight/Num"));

		Click(Table + "cured meat/child/updown/10+");
		// Ten meat at weight 1 fill the bag of 10, leaving 15 available.
		Assert.Equal("free\n0/10", TestGame.Text("SuppliesView/free"));
		Assert.Equal("15", TestGame.Text(Table + "cured meat/child/available/Num"));
		Click(Table + "cured meat/child/updown/+");      // no space left
		Click(Table + "bullets/child/updown/10+");       // only 3 in store
		Assert.Equal(10, gm.getOutfit("cured meat"));
		Assert.Equal(0, gm.getOutfit("bullets"));
		Click(Table + "cured meat/child/updown/-");
		// After the minus 9 meat are packed, so the 10- step is refused.
		Click(Table + "cured meat/child/updown/10-");    // fewer than 10 packed
		Click(Table + "bullets/child/updown/+");
		Assert.Equal(9, gm.getOutfit("cured meat"));
		Assert.Equal(1, gm.getOutfit("bullets"));
		Assert.Equal("free\n0/10", TestGame.Text("SuppliesView/free"));

		Click("suppliesBtn", 1);
		Assert.Null(GameObject.Find("SuppliesView"));
		// Closing empties the table rows, so they are rebuilt on the next open.
		Assert.Equal(0, GameObject.Find("Panels/Path").transform.Find("SuppliesView/Frame/Panel/Table").childCount);
	}

	[Fact]
	public void TrainingPaysRefusesAndStopsAtFiftyHealingTakesOneOff () {
		const string Row = "TrainingView/Frame/Panel/Table/";
		Path(("game", "{\"temperature\":5,\"attack power\":20,\"attack speed\":49,\"goldnum\":5,\"fatigue\":2,\"world\":1}"),
			("stores", "{\"red stone\":100,\"meat\":1000,\"fur\":1000,\"wood\":1000}"), ("buildings", "{\"training camp\":1}"));
		Click("trainingBtn", 1);
		// At level 20 the next attack power level costs 7 red stone and 132 meat. After it, stone
		// is 93 and meat 868.
		Assert.Equal("x 2.19", TestGame.Text("TrainingView/stat/attack power/Num"));
		Assert.Equal("7", TestGame.Text(Row + "attack power/child/DpTable/red stone/Num"));
		Assert.Equal("132", TestGame.Text(Row + "attack power/child/DpTable/meat/Num"));
		Click(Row + "attack power/child/Btn");
		Assert.Equal(21, gm.getGame("attack power"));
		Assert.Equal(93, gm.getStore("red stone"));
		Assert.Equal(868, gm.getStore("meat"));
		// At level 21 a crystal cost of 1 joins the row.
		Assert.Equal("1", TestGame.Text(Row + "attack power/child/DpTable/goldnum/Num"));

		// Past level 20 crystals are paid too, and only once every row is covered.
		Click(Row + "attack speed/child/Btn");
		// Attack speed stops at 50 and reads Max. Red stone falls from 93 to the 50 checked below.
		Assert.Equal(50, gm.getGame("attack speed"));
		Assert.Equal("Max", TestGame.Text(Row + "attack speed/name/num"));
		Assert.Equal(1, gm.getGame("goldnum"));
		Click(Row + "attack speed/child/Btn");
		gm.addStore("meat", -800);
		// With 800 meat gone the click is refused with a notice, and nothing is paid, crystals
		// included.
		Click(Row + "attack power/child/Btn");
		Assert.Equal("not enough meat", TestGame.Text("Game/Notice"));
		Assert.Equal(1, gm.getGame("goldnum"));
		Assert.Equal(50, gm.getGame("attack speed"));
		Assert.Equal(21, gm.getGame("attack power"));
		Assert.Equal(50, gm.getStore("red stone"));
		// Missing crystals open the prompt, whose yes opens the shop.
		gm.addStore("meat", 800);
		gm.addGame("goldnum", -1);
		// With 0 crystals the click changes nothing and opens the crystal prompt.
		Click(Row + "attack power/child/Btn");
		Assert.Equal(21, gm.getGame("attack power"));
		Click("YesNoPopUp/Child/yes");
		Assert.NotNull(GameObject.Find("Shop_Popup"));

		gm.setGame("temperature", 1);
		// At temperature 1 training is refused with the shivering notice.
		Click(Row + "attack power/child/Btn");
		Assert.Equal("builder just shivers", TestGame.Text("Game/Notice"));
		Assert.Equal(21, gm.getGame("attack power"));

		Click("TrainingView/Title/CloseBtn", 1);
		Click("healingBtn", 1);
		gm.setGame("temperature", 5);
		Click("HealingView/Frame/Panel/Table/fatigue/child/Btn");
		// Healing takes one fatigue off and leaves 500 wood and 77 fur. The row reads "- 1".
		Assert.Equal(1, gm.getGame("fatigue"));
		Assert.Equal(500, gm.getStore("wood"));
		Assert.Equal(77, gm.getStore("fur"));
		Assert.Equal("- 1", TestGame.Text("HealingView/Frame/Panel/Table/fatigue/name/num"));
	}

	[Fact]
	public void EmbarkTakesThePackKeepsTheCooldownAndLoadsTheMap () {
		Path(("game", "{\"firstembark\":1}"), ("stores", "{\"cured meat\":8}"), ("outfit", "{\"cured meat\":5}"));
		Assert.Null(GameObject.Find("EmbarkBtn/notice"));
		Click("EmbarkBtn");
		// Embark takes the 5 packed meat out of the store of 8 and saves a 60 s cooldown.
		Assert.Equal(3, gm.getStore("cured meat"));
		Assert.Equal("Map", EngineHost.CurrentScene);
		Assert.Equal(60, PlayerPrefs.GetFloat("cooling EmbarkBtn"), 0);

		gm.activeModule = ActiveModule.Path;
		TestGame.Start("Game");
		Click("EmbarkBtn", 30);
		Assert.Equal("Game", EngineHost.CurrentScene);
		// 30 s after the first click the cooldown still holds. 31 s later it has passed.
		Click("EmbarkBtn", 31);
		Click("EmbarkBtn");
		Assert.Equal("Map", EngineHost.CurrentScene);
	}

	static EventPopup Popup { get { return Scene.eventPopup; } }
	static GameScene Scene { get { return TestGame.Find("Game").GetComponent<GameScene>(); } }

	[Fact]
	public void VisitorsComeToTheRoomTradeAndTheWandererReturns () {
		TestGame.Fresh(("stores", "{\"fur\":100,\"scales\":20,\"teeth\":10,\"wood\":200}"), ("game", "{\"readmindnum\":9}"));
		TestGame.Start("Game");
		// The Path tab is hidden until a compass is bought.
		Assert.Null(GameObject.Find("Tabs/Path"));
		// By 61 s an event is running and the scene has switched to the Room tab.
		EngineHost.Run(61);
		Assert.True(Popup.currentEvent.isAvailable());
		Assert.Equal(ActiveModule.Room, gm.activeModule);
		Random.InitState(1);
		// Redraws at most 50 times until the nomad comes.
		for (int i = 0; Popup.currentEvent.title != "The Nomad" && i < 50; i++) {
			Popup.endEvent();
			Scene.startEvent();
		}
		Assert.Equal("a nomad arrives, looking to trade", TestGame.Text("Game/Notice"));
		Click("EventPopup/Buttons/buy compass");
		Assert.Equal(1, gm.getStore("compass"));
		// The compass costs 50 of the 100 fur.
		Assert.Equal(50, gm.getStore("fur"));
		Assert.NotNull(GameObject.Find("Tabs/Path"));
		Click("EventPopup/Buttons/say goodbye");

		// The wood wanderer comes back 60 s later with 300 wood when the draw after the button's is below 0.5.
		Scene.CancelInvoke("startEvent");
		int seed = 0;
		float button, onLoad;
		do {
			Random.InitState(++seed);
			button = Random.value;
			// The first draw is taken by the button and the second by what follows, so the seed
			// search keeps the second one below 0.5.
			onLoad = Random.value;
		} while (onLoad >= 0.5f);
		Random.InitState(seed);
		Popup.startEvent(new EventsRoom().Room[4]);
		Click("EventPopup/Buttons/give 100");
		Assert.Equal(100, gm.getStore("wood"));
		EngineHost.Run(59);
		Assert.Equal(100, gm.getStore("wood"));
		EngineHost.Run(2);
		// 100 left after giving 100, plus 300 on the wanderer's return: 400.
		Assert.Equal(400, gm.getStore("wood"));
		Assert.Equal("the mysterious wanderer returns, cart piled high with wood.", TestGame.Text("Game/Notice"));
	}

	// Only the one Outside event the save allows starts on the Outside tab.
	static EventPopup Outside (params (string, string)[] save) {
		TestGame.Fresh(save);
		TestGame.Start("Game");
		Click("Tabs/Outside");
		Scene.startEvent();
		return Popup;
	}

	[Fact]
	public void OutsideEventsRunWithTheirEffects () {
		Assert.Equal("A Ruined Trap", Outside(("buildings", "{\"trap\":10}")).currentEvent.title);
		// The ruined trap leaves between 5 and 9 of the 10 traps.
		Assert.InRange(gm.getBuilding("trap"), 5, 9);
		Assert.Equal("some traps have been destroyed", TestGame.Text("Game/Notice"));

		Assert.Equal("Fire", Outside(("buildings", "{\"hut\":31}"), ("stores", "{\"wood\":20000}"),
			("game", "{\"population\":10}"), ("workers", "{\"gatherer\":5,\"hunter\":4}")).currentEvent.title);
		// The fire takes one hut, population 10 → 6 and gatherers 5 → 2, and leaves the hunters at
		// 4.
		Assert.Equal(6, gm.getGame("population"));
		Assert.Equal(2, gm.workers["gatherer"]);
		Assert.Equal(4, gm.workers["hunter"]);
		Assert.Equal(30, gm.getBuilding("hut"));

		(string, string)[] thief = { ("game", "{\"thieves\":1}"), ("stolen", "{\"wood\":5}"), ("stores", "{\"wood\":10}") };
		Outside(thief);
		Click("EventPopup/Buttons/hang him");
		// Hanging the thief returns the 5 stolen wood (10 → 15) and clears both the stolen list
		// and the thieves flag.
		Assert.Equal(15, gm.getStore("wood"));
		Assert.Equal("{}", EncryptedPlayerPrefs.GetString("stolen"));
		Assert.False(gm.game.ContainsKey("thieves"));
		Outside(thief);
		Click("EventPopup/Buttons/spare him");
		Assert.Equal(10, gm.getStore("wood"));
		// Sparing him returns nothing, gives the stealthy perk and still clears the stolen list.
		Assert.True(gm.perks.ContainsKey("stealthy"));
		Assert.Equal("{}", EncryptedPlayerPrefs.GetString("stolen"));
	}

	[Fact]
	public void PopupRefusesShortCostsDrawsByOddsPaysFromThePackAndEnds () {
		TestGame.Fresh(("stores", "{\"fur\":30,\"wood\":1}"));
		TestGame.Start("Game");
		EventPopup popup = Popup;
		popup.startEvent(new EventsRoom().Room[0]);
		Click("EventPopup/Buttons/buy compass");
		// 30 fur is short for the compass, so nothing is taken. The teeth cost 20 (30 → 10).
		Assert.Equal("not enough fur", TestGame.Text("Game/Notice"));
		Assert.Equal(30, gm.getStore("fur"));
		Click("EventPopup/Buttons/buy teeth");
		Assert.Equal(10, gm.getStore("fur"));
		Assert.Equal(1, gm.getStore("teeth"));

		// investigate: "stuff" up to 0.6, else "nothing".
		for (int seed = 1; seed <= 6; seed++) {
			// The test draws once to learn the outcome, then reseeds so that the popup's draw
			// repeats it.
			Random.InitState(seed);
			string expect = Random.value <= 0.6f ? "stuff" : "nothing";
			Random.InitState(seed);
			popup.startEvent(new EventsRoom().Room[1]);
			Click("EventPopup/Buttons/investigate");
			Assert.Equal(expect, popup.currentScene);
		}

		gm.addOutfit("fur", 10);
		long stored = gm.getStore("fur");
		// With payFromOutfit set, the 10 packed fur pay for the scales, which go into the pack,
		// while the store is left as it was.
		popup.payFromOutfit = true;
		popup.startEvent(new EventsRoom().Room[0]);
		Click("EventPopup/Buttons/buy scales");
		Assert.Equal(0, gm.getOutfit("fur"));
		Assert.Equal(1, gm.getOutfit("scales"));
		Assert.Equal(stored, gm.getStore("fur"));
		Click("EventPopup/Buttons/say goodbye");
		// Saying goodbye closes the popup and clears its current event.
		Assert.Null(GameObject.Find("EventPopup"));
		Assert.Null(popup.currentEvent);
	}
}
