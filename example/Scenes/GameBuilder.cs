/*
 * Registers the Game scene's builder and the supply-row prefab. BuildGame makes a camera and a
 * Game root holding GameScene. Under that root come the tab buttons, four hidden panels, a notice
 * label and the event popup. BuildPath fills the Path panel: three views are built by View, and
 * the training and healing rows are added by Rows. Rows finds its way back up the tree along the
 * exact Frame/Panel/Table chain that View creates. BuildEventPopup is public so that other scenes
 * can build the same popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The village (Game scene): tabs, one panel per module (PathTap on Path, ShipTap on Ship), notices and the event popup;
/// also the "supply" row prefab and the event popup the Map scene reuses.
/// </summary>
public static class GameBuilder {
	public static void Register () {
		EngineHost.RegisterScene("Game", BuildGame);
		EngineHost.RegisterPrefab("Prefabs/supply", BuildSupply);
	}

	static void BuildGame () {
		Build.Obj("Main Camera").AddComponent<Camera>();
		GameObject root = Build.Obj("Game");
		GameScene scene = root.AddComponent<GameScene>();
		scene.tabs = Build.Obj("Tabs", root);
		// Each tab button is named after a module, matching a panel of the same name under Panels.
		// Every tab sends OnTabClick to the root, where GameScene sits.
		foreach (string m in new[] { "Room", "Outside", "Path", "Ship" })
			Build.Button(m, scene.tabs, root, "OnTabClick", m);
		scene.panels = Build.Obj("Panels", root);
		Build.Obj("Room", scene.panels, false);
		Build.Obj("Outside", scene.panels, false);
		// The Ship panel's button targets the panel itself, so ShipTap gets OnLiftoffClick with
		// the button as its argument. Its saved cooldown key is cooling LiftoffBtn.
		ShipTap ship = Build.Obj("Ship", scene.panels, false).AddComponent<ShipTap>();
		ship.LiftoffBtn = Build.Add<CoolingBtn>("LiftoffBtn", ship.gameObject);
		ship.LiftoffBtn.target = ship.gameObject;
		ship.LiftoffBtn.message = "OnLiftoffClick";
		Build.Label("Label", ship.LiftoffBtn.gameObject, "lift off");
		BuildPath(Build.Obj("Path", scene.panels, false));
		// The notice and the popup come after the panels in the tree, so Screen prints the notice
		// after the panels' texts.
		scene.notice = Build.Label("Notice", root);
		scene.eventPopup = BuildEventPopup(root);
	}

	static void BuildPath (GameObject panel) {
		PathTap path = panel.AddComponent<PathTap>();
		path.PathText = Build.Text("PathText", panel, "a dusty path leads out of the village");
		Build.Button("suppliesBtn", panel, panel, "clickSuppliesView", "supplies");
		// The training and healing buttons send the same OnBtnClick to PathTap.
		path.trainingBtn = Build.Button("trainingBtn", panel, panel, "OnBtnClick", "training");
		path.healingBtn = Build.Button("healingBtn", panel, panel, "OnBtnClick", "healing");
		// The embark button keeps its cooldown under the key cooling EmbarkBtn. Its target is the
		// panel, so OnEmbarkClick reaches PathTap.
		path.EmbarkBtn = Build.Add<CoolingBtn>("EmbarkBtn", panel);
		path.EmbarkBtn.target = panel;
		path.EmbarkBtn.message = "OnEmbarkClick";
		Build.Label("Label", path.EmbarkBtn.gameObject, "embark");
		// The hint sits under the embark button, so it shows and hides along with it.
		GameObject notice = Build.Obj("notice", path.EmbarkBtn.gameObject);
		Build.Label("text", notice, "pack some cured meat, then embark");
		Build.Add<UI2DSprite>("chatbg", notice);

		// The supplies table starts with no rows here; only the free label is added to this view.
		GameObject supplies = View("SuppliesView", panel, out path.supplyTable);
		path.free = Build.Label("free", supplies);

		View("TrainingView", panel, out path.trainingTable);
		// Each key becomes a row named after it. Each listed item becomes a DpTable entry whose
		// Num reads 0; for example, attack power gets goldnum, red stone and meat.
		Rows(path.trainingTable, "trainingUpgrade", new Dictionary<string, string[]> {
			{ "attack power", new[] { "goldnum", "red stone", "meat" } },
			{ "attack speed", new[] { "goldnum", "red stone", "fur" } },
			{ "attack accuracy", new[] { "goldnum", "red stone", "wood" } }
		});
		View("HealingView", panel, out path.healingTable);
		Rows(path.healingTable, "healingUpgrade", new Dictionary<string, string[]> {
			{ "fatigue", new[] { "wood", "fur" } },
			{ "contamination", new[] { "wood", "meat" } }
		});
	}

	// A view off screen (y 1350) holding Frame/Panel/Table, a "stat" list and Title/CloseBtn.
	static GameObject View (string name, GameObject parent, out UITable table) {
		GameObject view = Build.Obj(name, parent, false);
		view.transform.localPosition = new Vector3(0, 1350, 0);
		GameObject pan = Build.Add<UIPanel>("Panel", Build.Obj("Frame", view)).gameObject;
		// The table sits at view/Frame/Panel/Table; Rows relies on exactly this depth.
		table = Build.Add<UITable>("Table", pan);
		// Empty here; Rows adds one entry to it for each row.
		Build.Obj("stat", view);
		// Close targets the panel passed in, so PathTap gets closeView.
		Build.Button("CloseBtn", Build.Obj("Title", view), parent, "closeView", "close");
		return view;
	}

	// Training or healing rows: name/num, name/arrow, child/Btn and child/DpTable/ITEM/Num, with a stat label.
	static void Rows (UITable table, string message, Dictionary<string, string[]> rows) {
		// Three steps up from the table (Panel, Frame, view) reach the view that holds stat. This
		// works only for tables that View built.
		Transform stat = table.transform.parent.parent.parent.Find("stat");
		foreach (KeyValuePair<string, string[]> r in rows) {
			GameObject row = Build.Obj(r.Key, table.gameObject);
			GameObject name = Build.Text("name", row, r.Key).gameObject;
			Build.Label("num", name);
			Build.Add<TweenScale>("arrow", name);
			GameObject child = Build.Add<TweenScale>("child", row).gameObject;
			NGUIBtn btn = Build.Add<NGUIBtn>("Btn", child);
			// Four steps up reach the view's parent, the Path panel, so upgrade and heal go to
			// PathTap.
			btn.target = table.transform.parent.parent.parent.parent.gameObject;
			btn.message = message;
			Build.Label("Label", btn.gameObject, message == "trainingUpgrade" ? "upgrade" : "heal");
			GameObject dps = Build.Obj("DpTable", child);
			foreach (string item in r.Value)
				Build.Label("Num", Build.Text(item, dps, item).gameObject, "0");
			// Each row's stat entry is named after the row and has an empty Num.
			Build.Label("Num", Build.Text(r.Key, stat.gameObject, r.Key).gameObject);
		}
	}

	// The row of the supplies lists (PathTap and PvpScene): name/num, name/arrow, child/updown/+ - 10+ 10-,
	// child/weight/Num, child/available/Num.
	static GameObject BuildSupply () {
		// The row has no parent, so each copy starts as a root until it is placed.
		GameObject row = Build.Obj("supply");
		// The name's English text is left null here, as are the targets and messages of the four
		// buttons below.
		GameObject name = Build.Text("name", row, null).gameObject;
		Build.Label("num", name);
		Build.Obj("arrow", name);
		GameObject child = Build.Obj("child", row);
		GameObject updown = Build.Obj("updown", child);
		foreach (string b in new[] { "+", "-", "10+", "10-" })
			Build.Button(b, updown, null, null, b);
		Build.Label("Num", Build.Text("weight", child, "weight").gameObject);
		Build.Label("Num", Build.Text("available", child, "available").gameObject);
		return row;
	}

	/// <summary>
	/// The event popup, hidden until an event starts: Title, Text and a Buttons list filled per scene.
	/// </summary>
	public static EventPopup BuildEventPopup (GameObject parent) {
		// The popup starts hidden under the given parent; Buttons starts empty.
		EventPopup popup = Build.Add<EventPopup>("EventPopup", parent, false);
		popup.title = Build.Label("Title", popup.gameObject);
		popup.text = Build.Label("Text", popup.gameObject);
		popup.buttons = Build.Obj("Buttons", popup.gameObject);
		return popup;
	}
}
