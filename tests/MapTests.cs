/*
 * Plays the Map scene through key presses and button clicks, then checks the world's static state,
 * the text of UI labels and the saved prefs. Each test seeds a save, fixes the random seed and
 * starts the scene. Key then runs one frame after each press, because a pressed key counts for
 * that frame only. World.curPos is static, so tests set it directly to jump next to a tile before
 * stepping onto it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map played through the Map scene: start, moves, buildings, fights and going home.
/// Stage 1's village is at (7,7), the outpost at (7,5), the cave at (3,3), the dragon at (10,2).
/// </summary>
public class MapTests {
	const string Popup = "Map/EventPopup/";

	/// <summary>
	/// The seed is set after the save is written and before the scene starts, so the random rolls
	/// of a test repeat from run to run and a given encounter can be expected.
	/// </summary>
	static WorldScene Map (params (string key, string json)[] save) {
		TestGame.Fresh(save);
		Random.InitState(3);
		TestGame.Start("Map");
		return TestGame.Find("Map").GetComponent<WorldScene>();
	}

	static void Key (KeyCode k) {
		EngineHost.PressKey(k);
		EngineHost.Frame();
	}

	/// <summary>Steps from (x, y) in the direction of the key.</summary>
	static void StepFrom (int x, int y, KeyCode k) {
		World.curPos = new IVector2(x, y);
		Key(k);
	}

	static string Tile (int x, int y) {
		// The map is one flat list, row by row, so tile (x, y) sits at x + y * MAP_WIDTH. For
		// example, with a width of 15, (10, 2) is at 10 + 30 = 40.
		return (string)GameManager.Instance.map[x + y * World.MAP_WIDTH];
	}

	static int Lit (WorldScene ws) {
		// Lit tiles are the true entries of lightmask.
		return ws.lightmask.FindAll(l => l).Count;
	}

	static int Hp () {
		// The second line of the supplies label is, for example, "hp 10/10". Splitting it on space
		// and slash gives "hp", "10", "10", and the middle entry is the current HP.
		return int.Parse(TestGame.Text("Map/Supplies").Split('\n')[1].Split(' ', '/')[1]);
	}

	[Fact]
	public void StartReadsTheStageLightsTheVillageAndFillsWaterAndHealth () {
		// The stage data's dotted decimals read the same on a device whose locale uses a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The old culture is put back in finally, so a failed start cannot leave later tests
		// parsing numbers under a comma locale.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		WorldScene ws;
		try {
			ws = Map(("perks", "{\"scout\":1}"), ("game", "{\"uncovermap\":1}"), ("stores", "{\"waterskin\":1}"));
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(new IVector2(7, 7), World.curPos);
		// With the scout perk, 41 tiles are lit, against 13 without it in LightingDangerAndRoads.
		// The uncovermap flag reads 0 afterwards, and the uncovered mask reaches past the lit
		// area.
		Assert.Equal(41, Lit(ws));
		Assert.True(GameManager.Instance.mask.FindAll(m => (bool)m).Count > 41);
		Assert.Equal(0, GameManager.Instance.getGame("uncovermap"));
		Assert.Equal(1, GameManager.Instance.getGame("world"));
		// A waterskin lifts the water to 20, and both water and HP start full. The player's '@'
		// sits at row 7, column 7 of the view, the village tile.
		Assert.Equal("water 20/20\nhp 10/10", TestGame.Text("Map/Supplies"));
		Assert.Equal('@', TestGame.Text("Map/View").Split('\n')[7][7]);
		// The field-of-view texture is indexed like the map. The uncovered tile (7, 3) is clear.
		// The first hidden mask index i, split into x = i % 15 and y = i / 15, is black.
		Assert.Equal(Color.clear, ws.fovShadow.FoVmap.GetPixel(7, 3));
		int dark = GameManager.Instance.mask.FindIndex(m => !(bool)m);
		Assert.Equal(Color.black, ws.fovShadow.FoVmap.GetPixel(dark % 15, dark / 15));
	}

	[Fact]
	public void MovingNarratesAndUsesWaterAndFoodFromThePack () {
		WorldScene ws = Map(("outfit", "{\"cured meat\":1}"));
		// One step costs 1 water, taking it from 10 to 9. The next move, made by clicking the
		// right arrow button, eats the only cured meat.
		Key(KeyCode.RightArrow);
		Assert.Equal(new IVector2(8, 7), World.curPos);
		Assert.Equal("water 9/10\nhp 10/10\ncured meat 1", TestGame.Text("Map/Supplies"));
		TestGame.Click("Map/Directions/right");
		Assert.Equal(0, GameManager.Instance.getOutfit("cured meat"));
		Assert.Equal("the meat has run out", TestGame.Text("Map/Notice"));
		// Jumping to (10, 7) and stepping right reaches thinner grass. Water is now 7 after three
		// moves at 1 each, and the '@' is at column 11 of row 7.
		StepFrom(10, 7, KeyCode.RightArrow);
		Assert.StartsWith("the grasses are getting thinner.", TestGame.Text("Map/Notice"));
		Assert.Equal("water 7/10\nhp 10/10", TestGame.Text("Map/Supplies"));
		Assert.Equal("@", TestGame.Text("Map/View").Split('\n')[7].Substring(11, 1));
	}

	[Fact]
	public void StarvationAndThirstKillTheSecondTimeAndThePackIsLost () {
		WorldScene ws = Map(("outfit", "{\"fur\":3,\"bullets\":2}"));
		// With 1 water, the first step empties it. The second brings thirst and starvation, since
		// no food is packed, but not death. The third step kills and returns to the Game scene.
		ws.water = 1;
		Key(KeyCode.RightArrow);
		Assert.Equal("there is no more water", TestGame.Text("Map/Notice"));
		Key(KeyCode.RightArrow);
		Assert.Equal("the thirst becomes unbearable\nstarvation sets in\nthere is no more water", TestGame.Text("Map/Notice"));
		Assert.False(ws.dead);
		Key(KeyCode.RightArrow);
		Assert.True(ws.dead);
		Assert.Equal("Game", EngineHost.CurrentScene);
		Assert.Empty(GameManager.Instance.outfit);
		// The packed fur is not put into the stores on death; the whole pack is saved under
		// previousstores instead.
		Assert.Equal(0, GameManager.Instance.getStore("fur"));
		// The lost pack waits in the cave's cache, which the setpiece fight's test empties.
		Assert.Equal("{\"fur\":3,\"bullets\":2}", EncryptedPlayerPrefs.GetString("previousstores", ""));
	}

	[Fact]
	public void BuildingsRunTheirSetpiecesAndOnLoadKeywords () {
		WorldScene ws = Map(("outfit", "{\"cured meat\":2}"));
		// Water is set below the full 10 so the refill by the outpost shows.
		ws.water = 3;
		StepFrom(7, 6, KeyCode.UpArrow);
		Assert.Equal("an outpost", TestGame.Text(Popup + "Title"));
		Assert.Equal(10, ws.water);
		Assert.Equal("a safe place in the wilds.\nwater replenished", TestGame.Text("Map/Notice"));
		TestGame.Click(Popup + "Buttons/leave");
		// Stepping off the outpost and back onto it opens no popup a second time.
		Key(KeyCode.DownArrow);
		Key(KeyCode.UpArrow);
		Assert.Null(GameObject.Find("Map/EventPopup"));

		StepFrom(3, 4, KeyCode.UpArrow);
		Assert.Equal("a damp cave", TestGame.Text(Popup + "Title"));
		// The pack holds no torch, so going inside is refused by a notice and the popup stays open
		// for leave.
		TestGame.Click(Popup + "Buttons/go inside");
		Assert.StartsWith("not enough torch", TestGame.Text("Map/Notice"));
		TestGame.Click(Popup + "Buttons/leave");

		// Entering the dragon's tile at (10, 2) turns it into "W!" and opens a popup, which is
		// then left.
		StepFrom(10, 3, KeyCode.UpArrow);
		Assert.Equal("W!", Tile(10, 2));
		TestGame.Click(Popup + "Buttons/leave");
		// Stepping left from (8, 7) onto the village at (7, 7) sets the spaceShip game value to 1.
		StepFrom(8, 7, KeyCode.LeftArrow);
		Assert.Equal(1, GameManager.Instance.getGame("spaceShip"));
	}

	[Fact]
	public void SetpieceFightsUseThePacksWeaponsAndOfferLootAndTheCacheReturnsALostPack () {
		// The pack has a torch, a bayonet and a rifle. The barbarian perk is set, and
		// previousstores holds the pack lost in the starvation test.
		Map(("outfit", "{\"torch\":1,\"bayonet\":1,\"rifle\":1,\"cured meat\":1}"), ("perks", "{\"barbarian\":1}"),
			("previousstores", "{\"fur\":3,\"bullets\":2}"));
		StepFrom(3, 4, KeyCode.UpArrow);
		TestGame.Click(Popup + "Buttons/go inside");
		// Going inside uses the one torch. The fight's buttons list fists, then the packed
		// weapons, then eating and meds, in that order.
		Assert.Equal(0, GameManager.Instance.getOutfit("torch"));
		List<string> buttons = new List<string>();
		foreach (Transform b in TestGame.Find(Popup + "Buttons").transform)
			buttons.Add(b.name);
		Assert.Equal(new[] { "fists", "bayonet", "rifle", "eat meat", "use meds" }, buttons);
		// After a rifle click the lizard is still at 8/8; the pack holds no bullets.
		TestGame.Click(Popup + "Buttons/rifle");
		Assert.EndsWith("cave lizard 8/8", TestGame.Text(Popup + "Text"));
		// Each bayonet click is followed by 2.1 s of engine time so that the button has cooled
		// before the next click. The loop ends once the finished fight offers continue.
		while (GameObject.Find(Popup + "Buttons/continue") == null) {
			TestGame.Click(Popup + "Buttons/bayonet");
			EngineHost.Run(2.1f);
		}
		Assert.EndsWith("cave lizard 0/8", TestGame.Text(Popup + "Text"));
		TestGame.Click(Popup + "Buttons/loot_scales");
		Assert.Equal(1, GameManager.Instance.getOutfit("scales"));
		// Continuing marks the cave tile as "P" and opens the cache. The 3 fur and 2 bullets saved
		// in previousstores come back to the stores as 2 and 1.
		TestGame.Click(Popup + "Buttons/continue");
		Assert.Equal("P", Tile(3, 3));
		Assert.Equal(2, GameManager.Instance.getStore("fur"));
		Assert.Equal(1, GameManager.Instance.getStore("bullets"));
		// Leaving lays a road, "#", on (4, 3), the tile beside the cave.
		TestGame.Click(Popup + "Buttons/leave");
		Assert.Equal("#", Tile(4, 3));
	}

	[Fact]
	public void TrainingStrengthensAndSpeedsTheWeapons () {
		Map(("outfit", "{\"torch\":1,\"iron sword\":1}"), ("game", "{\"attack power\":10,\"attack speed\":10}"));
		StepFrom(3, 4, KeyCode.UpArrow);
		TestGame.Click(Popup + "Buttons/go inside");
		// With attack speed 10, the sword's 2 s cool-down shrinks by a factor of 0.98 per point: 2
		// x 0.98^10 is about 1.634 s, compared to three decimals.
		Assert.Equal(2 * Mathf.Pow(0.98f, 10), TestGame.Find(Popup + "Buttons/iron sword").GetComponent<CoolingBtn>().cooltime, 3);
		// Sword blows 2.1 s apart continue until the lizard's HP first leaves 8/8; misses keep the
		// loop going.
		while (TestGame.Text(Popup + "Text").EndsWith("8/8")) {
			TestGame.Click(Popup + "Buttons/iron sword");
			EngineHost.Run(2.1f);
		}
		// 8 - 4 x 1.48 leaves 2.08.
		Assert.EndsWith("cave lizard 3/8", TestGame.Text(Popup + "Text"));
	}

	[Fact]
	public void EncountersComeAfterTheFightDelayAndALossWakesInTheVillage () {
		WorldScene ws = Map(("outfit", "{\"cured meat\":40,\"medicine\":1,\"fur\":2}"));
		// Ample water and meat keep the walk going. Stepping right and left from (8, 7) alternates
		// between two tiles until an encounter popup opens, which takes more than three moves.
		ws.water = 1000;
		World.curPos = new IVector2(8, 7);
		int moves = 0;
		while (GameObject.Find("Map/EventPopup") == null)
			Key(moves++ % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
		Assert.True(moves > 3);
		Assert.Equal("strange bird", TestGame.Text(Popup + "Title"));
		long meat = GameManager.Instance.getOutfit("cured meat");
		// Time passes until the bird first hurts the player. Eating one meat then lifts the HP
		// above the hurt value.
		while (Hp() == 10)
			EngineHost.Run(0.5f);
		int hurt = Hp();
		TestGame.Click(Popup + "Buttons/eat meat");
		Assert.Equal(meat - 1, GameManager.Instance.getOutfit("cured meat"));
		Assert.True(Hp() > hurt);
		while (Hp() == 10)
			EngineHost.Run(0.5f);
		// Meds bring the HP back to the full 10.
		TestGame.Click(Popup + "Buttons/use meds");
		Assert.Equal(10, Hp());
		// Sixty seconds with no input end the fight in the Game scene, with the packed fur not in
		// the stores.
		EngineHost.Run(60);
		Assert.Equal("Game", EngineHost.CurrentScene);
		Assert.Equal(0, GameManager.Instance.getStore("fur"));
	}

	[Fact]
	public void TheVillageTileGoesHomeAndAClearedBossAdvancesTheStage () {
		// The saved map is stage 1's layout with "X" replaced by "P", together with an all-false
		// 225-entry mask, so nothing starts uncovered.
		List<object> map = new List<object>(new TileMap(1).layers[0].names);
		map[map.IndexOf("X")] = "P";
		string mask = Json.Serialize(new List<object>(new object[225]).ConvertAll(m => (object)false));
		Map(("outfit", "{\"fur\":5,\"crystal\":2,\"bayonet\":1}"), ("game", "{\"currentstage\":1,\"highstage\":2}"),
			("map1", Json.Serialize(map)), ("mask1", mask));
		// Stepping off the village and back onto it goes home. The stage moves from 1 to 2, the 2
		// crystals become goldnum, the fur and the bayonet stay, and fatigue and contamination are
		// both 1.
		Key(KeyCode.RightArrow);
		Key(KeyCode.LeftArrow);
		Assert.Equal("Game", EngineHost.CurrentScene);
		Assert.Equal(2, GameManager.Instance.currentstage);
		Assert.Equal(2, GameManager.Instance.getGame("currentstage"));
		Assert.Equal(5, GameManager.Instance.getStore("fur"));
		Assert.Equal(2, GameManager.Instance.getGame("goldnum"));
		Assert.Equal(1, GameManager.Instance.getOutfit("bayonet"));
		Assert.Equal(1, GameManager.Instance.getGame("fatigue"));
		Assert.Equal(1, GameManager.Instance.getGame("contamination"));
		Assert.Equal(ActiveModule.Path, GameManager.Instance.activeModule);
		// The saved mask now has tiles set, uncovered by the start.
		Assert.Contains("true", EncryptedPlayerPrefs.GetString("mask1", ""));
	}

	[Fact]
	public void LightingDangerAndRoads () {
		WorldScene ws = Map();
		// Without scout, 13 tiles are lit around the village. At (8, 14) only 9 are lit and the
		// danger notice shows; one step back clears it.
		Assert.Equal(13, Lit(ws));
		StepFrom(7, 14, KeyCode.RightArrow);
		Assert.Equal(9, Lit(ws));
		Assert.True(ws.danger);
		Assert.Equal("dangerous to be this far from the village without proper protection", TestGame.Text("Map/Notice"));
		Key(KeyCode.LeftArrow);
		Assert.False(ws.danger);
		Assert.StartsWith("safer here", TestGame.Text("Map/Notice"));

		// Clearing the cave at (3, 3) lays a road from (7, 4) up to (7, 3) and then west to (4,
		// 3), each tile "#" and uncovered. Row 3 of the view then reads "@####" from column 3.
		World.curPos = new IVector2(3, 3);
		ws.clearDungeon();
		EngineHost.Frame();
		foreach (IVector2 p in new[] { new IVector2(7, 4), new IVector2(7, 3), new IVector2(6, 3), new IVector2(5, 3), new IVector2(4, 3) }) {
			Assert.Equal("#", Tile(p.x, p.y));
			Assert.Equal(Color.clear, ws.fovShadow.FoVmap.GetPixel(p.x, p.y));
		}
		Assert.Equal("@####", TestGame.Text("Map/View").Split('\n')[3].Substring(3, 5));
	}

	[Fact]
	public void BadStageDataShowsTheErrorPopup () {
		string original = EngineHost.ResourcesPath;
		// A copy of stage 1's files goes into a new temp folder, with terrain_1.xml swapped for a
		// one-entry file. ResourcesPath is set two levels above, so Map/chapter1 resolves to the
		// copy.
		string dir = Path.Combine(Path.GetTempPath(), "map-" + System.Guid.NewGuid().ToString("N"), "Map", "chapter1");
		Directory.CreateDirectory(dir);
		File.Copy(Path.Combine(original, "Map/chapter1/map_1.txt"), Path.Combine(dir, "map_1.txt"));
		File.Copy(Path.Combine(original, "Map/chapter1/building_1.xml"), Path.Combine(dir, "building_1.xml"));
		File.WriteAllText(Path.Combine(dir, "terrain_1.xml"), "<map><t isAvailable=\"min=0&amp;max=5&amp;terrain=FOREST\" enemy=\"snarling beast\" damage=\"1\" hit=\"0.8\" attackDelay=\"1\" health=\"5\" loot=\"fur\"/></map>");
		EngineHost.ResourcesPath = Path.GetDirectoryName(Path.GetDirectoryName(dir));
		try {
			Map();
			// The error popup is the main camera's first child. Its label names the bad file and
			// the entry's title.
			Assert.Equal("Error : terrain_1.xml\n title:snarling beast", Camera.main.transform.GetChild(0).Find("Child/Label").GetComponent<UILabel>().text);

			// A second start, with an empty terrain file and a building whose onLoad is unknown,
			// names building_1.xml instead.
			File.WriteAllText(Path.Combine(dir, "terrain_1.xml"), "<map/>");
			File.WriteAllText(Path.Combine(dir, "building_1.xml"), "<map><t building=\"house\" scene=\"start\" onLoad=\"unknown\"/></map>");
			Map();
			Assert.Equal("Error : building_1.xml\n  building:house ,scene : start", Camera.main.transform.GetChild(0).Find("Child/Label").GetComponent<UILabel>().text);
		} finally {
			EngineHost.ResourcesPath = original;
		}
	}
}
