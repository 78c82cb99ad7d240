/*
 * Registers the PvP scene and the prefabs that only this scene loads. Each prefab builds a
 * parentless object. BuildScene puts a camera under UI Root and hangs everything else from it: a
 * hidden character template, the lobby (Robby) with its waiting and ready popups, the hidden
 * combat popup with two fighters, the loot popup, the toast, the fades and a shop copy. It then
 * makes PvpScene as a separate root. PvpScene becomes the target of the lobby's buttons and gets a
 * reference to each part.
 */
using UnityEngine;

/// <summary>
/// The PvP scene (lobby, waiting and ready popups, combat, loot) and the prefabs only it loads.
/// </summary>
public static class PvpBuilder {
	public static void Register () {
		EngineHost.RegisterScene("PvP", BuildScene);
		// The floating-text and supply prefabs are bare labels, and the bullet is a bare sprite.
		EngineHost.RegisterPrefab("Prefabs/worldsupply", () => Build.Label("worldsupply", null).gameObject);
		EngineHost.RegisterPrefab("Prefabs/floatText", () => Build.Label("floatText", null).gameObject);
		EngineHost.RegisterPrefab("Prefabs/bullet", () => Build.Add<UI2DSprite>("bullet", null).gameObject);
		EngineHost.RegisterPrefab("Prefabs/eventBtn", () => Button<NGUIBtn>("eventBtn"));
		EngineHost.RegisterPrefab("Prefabs/coolBtn", () => Button<CoolingBtn>("coolBtn"));
		EngineHost.RegisterPrefab("Prefabs/dropMenu", DropMenu);
	}

	/// <summary>
	/// A component of type T with an empty Label child for its caption. It is used for both the
	/// event button and the cooling button.
	/// </summary>
	static GameObject Button<T> (string name) where T : Component {
		GameObject go = Build.Add<T>(name, null).gameObject;
		Build.Label("Label", go);
		return go;
	}

	/// <summary>
	/// dropMenu/Child/Title/CloseBtn, plus menu/SubPanel, a scroll view with its own panel and a
	/// Table for entries.
	/// </summary>
	static GameObject DropMenu () {
		GameObject menu = Build.Obj("dropMenu");
		GameObject child = Build.Obj("Child", menu);
		GameObject title = Build.Label("Title", child, "drop what?").gameObject;
		Build.Sponge("CloseBtn", title, null, "PopUpDelete");
		GameObject sub = Build.Add<UIScrollView>("SubPanel", Build.Obj("menu", child)).gameObject;
		sub.AddComponent<UIPanel>();
		Build.Add<UITable>("Table", sub);
		return menu;
	}

	static void BuildScene () {
		GameObject root = Build.Obj("UI Root");
		// The camera is a child of UI Root, and the lobby, combat and other popups hang from the
		// camera.
		GameObject cam = Build.Add<Camera>("Camera", root).gameObject;

		// the character template the lobby clones 30 times
		GameObject templates = Build.Obj("Templates", root, false);
		GameObject char1 = Build.Obj("char1", templates);
		// The template's button lies outside Robby, so the retargeting loop below does not change
		// its target.
		GameObject image = Build.Sponge("Image", char1, null, "selectChar").gameObject;
		image.AddComponent<UI2DSprite>();
		image.AddComponent<UIDragScrollView>();
		Build.Text("name", char1, null);

		// The lobby: the player's own info and history, the players list, the pack of items and
		// the outfitfree label.
		GameObject robby = Build.Obj("Robby", cam);
		GameObject me = Build.Obj("me", robby);
		GameObject info = Build.Obj("playerInfo", me);
		Build.Text("name", info, null);
		Build.Add<UI2DSprite>("Image", info);
		Build.Label("history", me);
		GameObject players = Build.Add<UIScrollView>("players", robby).gameObject;
		players.AddComponent<UIPanel>();
		UITable playerTable = Build.Add<UITable>("playerTable", players);
		GameObject pack = Build.Add<UIPanel>("pack", robby).gameObject;
		UITable pvpitemTable = Build.Add<UITable>("pvpitemTable", pack);
		UILabel outfitfree = Build.Label("outfitfree", robby);
		// the popups live in the lobby: startCombat hides them with it
		GameObject waiting = Build.Obj("Waiting", robby, false);
		Build.Label("Label", waiting, "waiting for an opponent...");
		// ReadyPopup/Child holds a player side and an other side, each with a name, a history and
		// an image.
		GameObject ready = Build.Obj("ReadyPopup", robby, false);
		GameObject readyChild = Build.Obj("Child", ready);
		foreach (string side in new string[] { "player", "other" }) {
			GameObject s = Build.Obj(side, readyChild);
			Build.Label("name", s);
			Build.Label("history", s);
			Build.Add<UI2DSprite>("Image", s);
		}
		// combat starts 4 s after the ready message, before the bot's first move (4.5 to 5.5 s)
		UILabel countLabel = Build.Label("CountLabel", readyChild, "3");

		// Combat sits under the camera rather than in Robby, so hiding the lobby leaves it in
		// place.
		GameObject combat = Build.Obj("combatPopUp", cam, false);
		GameObject combatChild = Build.Obj("Child", combat);
		GameObject battle = Build.Obj("battle", combatChild);
		// The two fighters stand 180 units either side of the centre.
		Fighter("wanderer", battle, -180);
		Fighter("enemy", battle, 180);
		// Buttons in the combat table are spaced 10 units apart vertically, with no horizontal
		// padding.
		Build.Add<UITable>("buttons", combatChild).padding = new Vector2(0, 10);
		UILabel healthCounter = Build.Label("healthCounter", combatChild);
		UILabel backpackTitle = Build.Label("backpackTitle", combatChild);
		UILabel free = Build.Label("free", combatChild);
		UITable suppliesTable = Build.Add<UITable>("suppliesTable", Build.Add<UIPanel>("supplies", combatChild).gameObject);

		// nothing shows it: it stays active, empty until the loot of a won fight
		GameObject eventPopup = Build.Obj("worldEventPopUp", cam);
		Build.Add<UITable>("buttons", Build.Obj("Child", eventPopup));

		UILabel toast = Build.Label("toast", cam);
		toast.gameObject.AddComponent<TypewriterEffect>();
		// The toast starts hidden, with its typewriter effect already attached.
		toast.gameObject.SetActive(false);
		GameObject fadeOut = Build.Add<UI2DSprite>("FadeOut", cam, false).gameObject;
		GameObject mask = Build.Add<UI2DSprite>("Mask_ani", cam, false).gameObject;
		// The shop copy is hidden under the camera.
		Shop shop = Prefabs.Shop(cam);

		// These three start with no target; the loop below points them at PvpScene.
		Build.Button("fight", robby, null, "fightClick", "fight");
		Build.Button("home", robby, null, "gotoHome", "home");
		Build.Button("shop", robby, null, "ShopClick", "shop");

		// last in the tree, so the labels it writes to in Awake have woken first
		PvpScene scene = Build.Add<PvpScene>("PvpScene", null);
		// Passing true includes inactive descendants, so a button under a hidden part of the lobby
		// is retargeted too.
		foreach (SpongeBtn b in robby.GetComponentsInChildren<SpongeBtn>(true))
			b.target = scene.gameObject;
		scene.toast = toast;
		scene.healthCounter = healthCounter;
		scene.backpackTitle = backpackTitle;
		scene.free = free;
		scene.outfitfree = outfitfree;
		scene.CountLabel = countLabel;
		scene.suppliesTable = suppliesTable;
		scene.pvpitemTable = pvpitemTable;
		scene.playerTable = playerTable;
		scene.Robby = robby;
		scene.worldEventPopUp = eventPopup;
		scene.combatPopUp = combat;
		scene.ReadyPopup = ready;
		scene.FadeOut = fadeOut;
		scene.char1 = char1;
		scene.Mask_ani = mask;
		scene.Waiting = waiting;
		scene.Shop_Popup = shop;
		// Each sprite is null if the resource is missing or is not a Sprite.
		scene.laser = Resources.Load("Images/laser", typeof(Sprite)) as Sprite;
		scene.grenade = Resources.Load("Images/grenade", typeof(Sprite)) as Sprite;
		scene.bola = Resources.Load("Images/bola", typeof(Sprite)) as Sprite;
		scene.playerInfo = info.transform;
	}

	// a fighter: its status, name, portrait, HP bar with its text, and the stun and hit effects
	static void Fighter (string name, GameObject battle, float x) {
		// The fighter's CharStatus is on the object named wanderer or enemy.
		GameObject f = Build.Add<CharStatus>(name, battle).gameObject;
		f.transform.localPosition = new Vector3(x, 0, 0);
		Build.Label("name", f);
		Build.Add<UI2DSprite>("Image", f);
		Build.Label("text", Build.Add<HealthBar>("HP", f).gameObject);
		Build.Label("Label", Build.Obj("stun", f, false), "stunned");
		// The hit effect starts hidden. OnlyDeactivate is set so the effect is meant to hide
		// rather than be destroyed, letting it play again on the next hit.
		Build.Add<ParticleSystem>("attacked", f, false).gameObject.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
	}
}
