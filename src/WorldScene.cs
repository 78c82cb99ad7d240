using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The world map's controller. It reads the stage, draws the tiles seen so far, moves the wanderer
/// one tile a key or button, uses up food and water, opens the buildings and the encounters in the
/// event popup, fights their enemies and goes home on the village tile.
/// </summary>
public class WorldScene : World {
	public FovShadow fovShadow;
	public EventPopup eventPopup;
	public Transform tiles;
	public UILabel view;
	public UILabel toast;
	public UILabel supplies;

	string building;
	scenesParam foe;
	float enemyHp;
	float stunnedUntil;

	void Start () {
		StartCoroutine(load());
	}

	IEnumerator load () {
		LANDMARKS.Add("P", new tileParam { scene = "outpost", label = "an outpost" });
		LANDMARKS.Add("H", new tileParam { scene = "house", label = "an old house" });
		LANDMARKS.Add("V", new tileParam { scene = "cave", label = "a damp cave" });
		LANDMARKS.Add("I", new tileParam { scene = "ironmine", label = "an iron mine" });
		LANDMARKS.Add("W", new tileParam { scene = "dragon", label = "a crashed dragon" });
		LANDMARKS.Add("X", new tileParam { scene = "boss", label = "the boss's castle" });
		yield return readMap(GameManager.Instance.currentstage);
		getStageData();
		int village = GameManager.Instance.map.IndexOf("A");
		VILLAGE_POS = curPos = new IVector2(village % MAP_WIDTH, village / MAP_WIDTH);
		for (int i = 0; i < MAP_WIDTH * MAP_HEIGHT; i++) {
			lightmask.Add(false);
			usedOutposts.Add(false);
		}
		for (; GameManager.Instance.getGame("uncovermap") > 0; GameManager.Instance.addGame("uncovermap", -1))
			applyMap();
		fovShadow.cover(MAP_WIDTH, MAP_HEIGHT);
		tileList = new GameObject[MAP_WIDTH, MAP_HEIGHT];
		lightMap(curPos.x, curPos.y);
		plyerhealth = getMaxHealth();
		// Having reached the world opens healing and the visitors who come from it.
		if (!GameManager.Instance.game.ContainsKey("world"))
			GameManager.Instance.setGame("world", 1);
		setWater(getMaxWater());
		drawMap();
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.UpArrow))
			move(0, -1);
		if (Input.GetKeyDown(KeyCode.DownArrow))
			move(0, 1);
		if (Input.GetKeyDown(KeyCode.LeftArrow))
			move(-1, 0);
		if (Input.GetKeyDown(KeyCode.RightArrow))
			move(1, 0);
		if (activeEvent() != null && eventPopup.currentEvent == null) {
			eventStack.RemoveAt(0);
			updateSupplies();
		}
		if (b_drawRoad && activeEvent() == null) {
			drawRoad();
			drawMap();
		}
	}

	/// <summary>
	/// A direction button, named up, down, left or right.
	/// </summary>
	void moveClick (GameObject g) {
		move(g.name == "left" ? -1 : g.name == "right" ? 1 : 0, g.name == "up" ? -1 : g.name == "down" ? 1 : 0);
	}

	void move (int dx, int dy) {
		int x = curPos.x + dx;
		int y = curPos.y + dy;
		if (tileList == null || dead || activeEvent() != null || x < 0 || y < 0 || x >= MAP_WIDTH || y >= MAP_HEIGHT)
			return;
		string oldTile = (string)GameManager.Instance.map[curPos.x + curPos.y * MAP_WIDTH];
		curPos = new IVector2(x, y);
		narrateMove(oldTile, (string)GameManager.Instance.map[x + y * MAP_WIDTH]);
		lightMap(x, y);
		drawMap();
		doSpace();
		if (checkDanger())
			notify(danger ? "dangerous to be this far from the village without proper protection" : "safer here");
	}

	/// <summary>
	/// The village sends the wanderer home (the stage is won once its boss tile is gone), a
	/// landmark opens its building (an outpost only once a trip), anywhere else costs supplies and
	/// may bring a fight.
	/// </summary>
	void doSpace () {
		int i = curPos.x + curPos.y * MAP_WIDTH;
		string tile = (string)GameManager.Instance.map[i];
		if (tile == "A") {
			goHome(true, !GameManager.Instance.map.Contains("X"));
		} else if (LANDMARKS.ContainsKey(tile) && (tile != "P" || !usedOutposts[i])) {
			building = LANDMARKS[tile].scene;
			startEvent(Setpieces[building]);
		} else if (useSupplies()) {
			checkFight();
		}
	}

	/// <summary>
	/// Eats a cured meat from the pack every MOVES_PER_FOOD moves and drinks every MOVES_PER_WATER
	/// moves (twice as far with slow metabolism / desert rat). The first time there is none starts
	/// starvation or thirst, the second kills. False when the wanderer died.
	/// </summary>
	bool useSupplies () {
		foodMove++;
		waterMove++;
		if (foodMove >= MOVES_PER_FOOD * (perk("slow metabolism") ? 2 : 1)) {
			foodMove = 0;
			if (GameManager.Instance.getOutfit("cured meat") > 0) {
				GameManager.Instance.addOutfit("cured meat", -1);
				starvation = false;
				setHp(plyerhealth + meatHeal());
				if (GameManager.Instance.getOutfit("cured meat") == 0)
					notify("the meat has run out");
			} else if (!starvation) {
				starvation = true;
				notify("starvation sets in");
			} else {
				die();
				return false;
			}
		}
		if (waterMove >= MOVES_PER_WATER * (perk("desert rat") ? 2 : 1)) {
			waterMove = 0;
			if (water > 0) {
				thirst = false;
				setWater(water - 1);
				if (water == 0)
					notify("there is no more water");
			} else if (!thirst) {
				thirst = true;
				notify("the thirst becomes unbearable");
			} else {
				die();
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// After FIGHT_DELAY moves each move starts an encounter available here by FIGHT_CHANCE
	/// (halved when stealthy).
	/// </summary>
	void checkFight () {
		fightMove++;
		if (fightMove > FIGHT_DELAY && Random.value < FIGHT_CHANCE * (perk("stealthy") ? 0.5f : 1)) {
			fightMove = 0;
			List<EventParam> possible = Encounters.FindAll(e => e.isAvailable());
			if (possible.Count > 0) {
				building = null;
				startEvent(possible[Random.Range(0, possible.Count)]);
			}
		}
	}

	void startEvent (EventParam e) {
		eventStack.Insert(0, e);
		eventPopup.startEvent(e);
	}

	/// <summary>
	/// From the event popup: a scene with an enemy. The popup's buttons become the pack's weapons
	/// (cooling faster with attack speed), meat and meds; the enemy strikes every attackDelay seconds.
	/// </summary>
	void startCombat (scenesParam sp) {
		foe = sp;
		enemyHp = sp.health;
		won = false;
		stunnedUntil = 0;
		foreach (KeyValuePair<string, weaponParam> w in Weapons) {
			if (w.Key == "fists" || GameManager.Instance.getOutfit(w.Key) > 0)
				fightButton(w.Key, "useWeapon", w.Value.cooldown / (w.Value.type == "unarmed" && perk("unarmed master") ? 2 : 1) * Mathf.Pow(0.98f, GameManager.Instance.getGame("attack speed")));
		}
		fightButton("eat meat", "eatMeat", _EAT_COOLDOWN);
		fightButton("use meds", "useMeds", _MEDS_COOLDOWN);
		showEnemy();
		updateSupplies();
		_enemyAttackTimer = HOTween.To(transform, sp.attackDelay, new TweenParms().Prop("localPosition", transform.localPosition).Loops(-1).OnStepComplete(enemyAttack));
	}

	void fightButton (string name, string message, float cooltime) {
		CoolingBtn btn = addButton(name, GameManager.Instance.getString(name)).AddComponent<CoolingBtn>();
		btn.target = gameObject;
		btn.message = message;
		btn.cooltime = cooltime;
	}

	GameObject addButton (string name, string text) {
		GameObject go = new GameObject(name);
		go.transform.parent = eventPopup.buttons.transform;
		go.AddComponent<UILabel>().text = text;
		return go;
	}

	void showEnemy () {
		eventPopup.text.text = GameManager.Instance.getString(getEnemyText(foe.enemy, building)) + "\n" + GameManager.Instance.getString(foe.enemy) + " " + Mathf.Max(0, Mathf.Ceil(enemyHp)) + "/" + foe.health;
	}

	/// <summary>
	/// The evasive perk dodges a fifth of the hits; a bola stuns the enemy for STUN_DURATION.
	/// </summary>
	void enemyAttack () {
		if (Time.time < stunnedUntil || Random.value > foe.hit * (perk("evasive") ? 0.8f : 1))
			return;
		setHp(plyerhealth - foe.damage);
		if (plyerhealth <= 0)
			die();
	}

	/// <summary>
	/// A weapon button: pays the weapon's cost from the pack (nothing happens without it), then hits
	/// by getHitChance, with the training's and the perks' damage.
	/// </summary>
	void useWeapon (GameObject g) {
		weaponParam w = Weapons[g.name];
		if (w.cost != null) {
			foreach (KeyValuePair<string, long> c in w.cost) {
				if (GameManager.Instance.getOutfit(c.Key) < c.Value)
					return;
				GameManager.Instance.addOutfit(c.Key, -c.Value);
			}
			updateSupplies();
		}
		if (Random.value > getHitChance(false))
			return;
		float dmg = w.damage * Mathf.Pow(1.04f, GameManager.Instance.getGame("attack power"));
		if (w.type == "unarmed")
			dmg *= (perk("boxer") ? 1.8f : 1) * (perk("martial artist") ? 1.8f : 1) * (perk("unarmed master") ? 1.8f : 1);
		if (w.type == "melee" && perk("barbarian"))
			dmg *= 1.5f;
		if (dmg == 0)
			stunnedUntil = Time.time + STUN_DURATION;
		enemyHp -= dmg;
		showEnemy();
		if (enemyHp <= 0)
			winFight();
	}

	void eatMeat (GameObject g) {
		heal("cured meat", meatHeal());
	}

	void useMeds (GameObject g) {
		heal("medicine", medsHeal());
	}

	void heal (string item, int amount) {
		if (GameManager.Instance.getOutfit(item) > 0) {
			GameManager.Instance.addOutfit(item, -1);
			setHp(plyerhealth + amount);
		}
	}

	/// <summary>
	/// The enemy's loot is offered, each by its chance and between min and max, next to the scene's
	/// own buttons (or a leave button for an encounter, which has none).
	/// </summary>
	void winFight () {
		won = true;
		HOTween.Kill(transform);
		SpongeUtils.DestroyAllChild(eventPopup.buttons.transform);
		if (foe.loot != null) {
			foreach (KeyValuePair<string, lootParam> l in foe.loot) {
				if (Random.value < l.Value.chance) {
					NGUIBtn btn = addButton("loot_" + l.Key, "").AddComponent<NGUIBtn>();
					btn.target = gameObject;
					btn.message = "getLoot";
					btn.numLeft = (int)Random.Range(l.Value.min, l.Value.max + 1);
					showLoot(btn);
				}
			}
		}
		if (foe.buttons == null) {
			NGUIBtn leave = addButton("leave", GameManager.Instance.getString("leave")).AddComponent<NGUIBtn>();
			leave.target = gameObject;
			leave.message = "leaveFight";
			return;
		}
		eventPopup.showButtons(foe);
	}

	void showLoot (NGUIBtn btn) {
		btn.GetComponent<UILabel>().text = GameManager.Instance.getString(btn.name.Substring(5)) + " (" + btn.numLeft + ")";
	}

	/// <summary>
	/// Takes one of the loot into the pack when it has room for it.
	/// </summary>
	void getLoot (GameObject g) {
		NGUIBtn btn = g.GetComponent<NGUIBtn>();
		string key = g.name.Substring(5);
		if (PathTap.getWeight(key) > PathTap.getFreeSpace())
			return;
		GameManager.Instance.addOutfit(key, 1);
		btn.numLeft--;
		showLoot(btn);
		if (btn.numLeft == 0)
			Destroy(g);
		updateSupplies();
	}

	void leaveFight (GameObject g) {
		eventPopup.endEvent();
	}

	/// <summary>
	/// The pack is lost and the wanderer wakes in the village.
	/// </summary>
	void die () {
		dead = true;
		HOTween.Kill(transform);
		notify("the world fades");
		// The lost pack waits in a supply cache (World.collectStores) for a later trip.
		EncryptedPlayerPrefs.SetString("previousstores", Json.Serialize(GameManager.Instance.outfit));
		GameManager.Instance.outfit.Clear();
		goHome(true, false);
	}

	void setHp (float hp) {
		plyerhealth = Mathf.Min(hp, getMaxHealth());
		updateSupplies();
	}

	static bool perk (string name) {
		return GameManager.Instance.perks.ContainsKey(name);
	}

	/// <summary>
	/// Makes and shows every tile seen so far, lifts the shadow off them and writes the map as text,
	/// the wanderer as '@' and unseen tiles blank.
	/// </summary>
	void drawMap () {
		string text = "";
		for (int y = 0; y < MAP_HEIGHT; y++) {
			for (int x = 0; x < MAP_WIDTH; x++) {
				if ((bool)GameManager.Instance.mask[x + y * MAP_WIDTH]) {
					updateSingleTile(x, y, lightmask[x + y * MAP_WIDTH]);
					fovShadow.LightFov(x, y);
				}
				text += x == curPos.x && y == curPos.y ? "@" : tileList[x, y] == null ? " " : tileList[x, y].GetComponent<Tile>().image.Substring(0, 1);
			}
			text += "\n";
		}
		fovShadow.FoVmap.Apply(false);
		view.text = text;
	}

	public void updateSingleTile (int x, int y, bool lit) {
		if (tileList[x, y] == null)
			makeOneTile(x, y);
		string name = (string)GameManager.Instance.map[x + y * MAP_WIDTH];
		tileList[x, y].GetComponent<Tile>().setImage(name, x, y, lit, name);
	}

	public GameObject makeOneTile (int x, int y) {
		GameObject tile = new GameObject("tile");
		tile.transform.parent = tiles;
		tile.AddComponent<Tile>();
		tileList[x, y] = tile;
		return tile;
	}

	public void useOutpost () {
		usedOutposts[curPos.x + curPos.y * MAP_WIDTH] = true;
	}

	/// <summary>
	/// The building here is done: its tile gets a '!' and no longer opens.
	/// </summary>
	public void markVisited () {
		GameManager.Instance.map[curPos.x + curPos.y * MAP_WIDTH] += "!";
		updateSingleTile(curPos.x, curPos.y, true);
		if (getCleardText(building).Length > 0)
			notify(getCleardText(building));
	}

	/// <summary>
	/// The newest notices first, four at most.
	/// </summary>
	public void notify (string msg) {
		string[] lines = (GameManager.Instance.getString(msg) + "\n" + toast.text).Trim().Split('\n');
		toast.text = string.Join("\n", lines, 0, Mathf.Min(lines.Length, 4));
	}

	public void updateSupplies () {
		string text = GameManager.Instance.getString("water") + " " + water + "/" + getMaxWater() + "\n" + GameManager.Instance.getString("hp") + " " + Mathf.Floor(plyerhealth) + "/" + Mathf.Floor(getMaxHealth());
		foreach (KeyValuePair<string, long> item in GameManager.Instance.outfit)
			if (item.Value > 0)
				text += "\n" + GameManager.Instance.getString(item.Key) + " " + item.Value;
		supplies.text = text;
	}
}
