/*
 * Runs the PvP scene: a lobby for choosing a fighter and packing items, then one fight against a
 * remote opponent or a local bot, then a loot screen. Messages from the native layer enter through
 * the public methods (readyFight, pvpEenemyAttack, pvpSetHp, leftroom), and local actions go out
 * through GameManager.ToMobileNative. Packed items live in GameManager.pvpitems. They are taken
 * out of the store when combat starts and put back by restorePvpItemsToStore only after a win. The
 * won, dead and battle_start flags guard every combat callback. Many HOTween calls tween
 * transform.localPosition to its own value, so they work only as delay timers for their OnComplete
 * callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using JsonFx.Json;

/// <summary>
/// Its button handlers (selectChar, increaseSupply, useWeapon, getLoot and others) are reached only
/// through the target/message fields set on SpongeBtn, NGUIBtn and CoolingBtn, so renaming one
/// breaks its buttons without any compile error.
/// </summary>
public class PvpScene : MonoBehaviour
{
	public UILabel toast;
	public UILabel healthCounter;
	public UILabel backpackTitle;
	public UILabel free;
	public UILabel outfitfree;
	public UILabel CountLabel;
	public UITable suppliesTable;
	public UITable pvpitemTable;
	public UITable playerTable;
	public GameObject Robby;
	public GameObject worldEventPopUp;
	public GameObject combatPopUp;
	public GameObject ReadyPopup;
	public GameObject FadeOut;
	public GameObject char1;
	public GameObject Mask_ani;
	public GameObject Waiting;
	public Shop Shop_Popup;
	public Sprite laser;
	public Sprite grenade;
	public Sprite bola;
	public Transform playerInfo;

	/// <summary>
	/// wandererT and enemyT are set only in startCombat, so combat methods that use them must not
	/// run before the countdown ends.
	/// </summary>
	Transform wandererT;
	Transform enemyT;
	AudioClip missSound;
	/// <summary>
	/// Player health shown on the healthCounter label. setHp keeps it at or below
	/// World.getMaxHealth(), and combat copies it into the wanderer's CharStatus.hp.
	/// </summary>
	float plyerhealth;
	float pvphealth;
	float max_pvphealth;
	/// <summary>
	/// dead and won end a fight and make later combat callbacks return early. battle_start is true
	/// only between startCombat and the loot screen or a loss, and it decides whether Escape or
	/// pausing counts as a defeat.
	/// </summary>
	bool dead;
	bool won;
	bool battle_start;
	/// <summary>
	/// Set by readyFight from the match message: pvp_enemyname picks the opponent's portrait and
	/// death sound, and pvp_alias is the name shown for the opponent.
	/// </summary>
	public string pvp_enemyname;
	public string pvp_alias;

	/// <summary>
	/// Item keys that may stay packed between fights and that get rows in the lobby table. Start
	/// and restorePvpItemsToStore return any other packed key to the store, and add crystal to
	/// goldnum. The type value is not read in this class.
	/// </summary>
	Dictionary<string,ItemCraftable> Pvp_carryable = new Dictionary<string, ItemCraftable>{ { "grenade", new ItemCraftable{ type = "weapon"} },					  
		{ "bola", new ItemCraftable{type = "weapon"} },
		{ "bone spear", new ItemCraftable{type = "weapon"} },
		{ "iron sword", new ItemCraftable{type = "weapon"} },
		{ "steel sword", new ItemCraftable{type = "weapon"} },
		{ "laser rifle", new ItemCraftable{type = "weapon"} },
		{ "bayonet", new ItemCraftable{type = "weapon"} },
		{ "rifle", new ItemCraftable{type = "weapon"} },
		{ "bullets", new ItemCraftable{type = "weapon"} },
		{ "energy cell", new ItemCraftable{type = "weapon"} },
		{ "cured meat", new ItemCraftable{type = "tool"} },
		{ "medicine", new ItemCraftable{type = "tool"} }
	};

	/// <summary>
	/// The saved "pvpchar" value is an index into this array, so reordering or removing entries
	/// changes which fighter an existing save selects. It also feeds the selection cards, the bot's
	/// random pick and the portrait lookups.
	/// </summary>
	string[] playerArray = new string[]{
		"masked devil","fire lizard","medusa","goblin","golem","zombies","blue dragon","red dragon","mystery man","skeleton of the dark","witch of darkness",
		"white dragon","ice mermaid","cruel chief","yeti","snarling beast","strange bird","shivering man",
		"sniper","werwolf","beast man","scorpion","beast","youth","deformed","beastly matriarch","guardian of gods","swordsman of devil","cerberus","killer martin",
	};
	/// <summary>
	/// Seconds a landed zero-damage ranged hit keeps its target stunned (see animateRanged).
	/// </summary>
	static float STUN_DURATION = 3f;


	/// <summary>
	/// Builds one selection card per playerArray entry under playerTable, named char_1 to char_N.
	/// Each card's image button targets this object and scrolls playerTable's parent scroll view
	/// when dragged. The lobby is then filled by InitRobby.
	/// </summary>
	void Awake(){
		GameManager.Instance.showInterstitial();

		// The mask starts active and Start tweens its scale up to 30 over 1.2 s before hiding it.
		Mask_ani.SetActive (true);
		AudioClip pvpsound = Resources.Load ("Sounds/dungeon", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Bg_sound (pvpsound);

		missSound = Resources.Load("Sounds/miss",typeof(AudioClip)) as AudioClip;

		for (int i = 0; i < playerArray.Length; i++) {
			GameObject go = Instantiate (char1);
			go.name = "char_" + (i+1);
			go.transform.parent = playerTable.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.Find ("Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage (playerArray[i]);
			go.transform.Find ("Image").GetComponent<SpongeBtn> ().target = gameObject;
			go.transform.Find ("Image").GetComponent<UIDragScrollView> ().scrollView = playerTable.transform.parent.GetComponent<UIScrollView> ();
			go.transform.Find ("name").GetComponent<LocalText> ().changeText (playerArray[i]);
		}

		playerTable.Reposition ();

		InitRobby ();
	}

	/// <summary>
	/// Starts the background timers. It then reconciles saved packed items with the store and with
	/// carrying capacity, and saves pvpitems only if something changed.
	/// </summary>
	void Start ()
	{
		// A tween from localPosition to itself that loops forever (-1), so the callback runs every
		// OutsideTap.workdelay seconds and village income keeps growing while this scene is open.
		HOTween.To (transform, OutsideTap.workdelay, new TweenParms ().Prop ("localPosition", transform.localPosition).Loops (-1).OnStepComplete (delegate() {
			GameManager.Instance.updateVillageIncome ();
		
		}));
		HOTween.To (Mask_ani.transform, 1.2f, new TweenParms ().Prop ("localScale", new Vector3(30f,30f,1f)).Ease (EaseType.EaseInQuad).OnComplete (delegate() {
			Mask_ani.SetActive (false);
		}));

		//pvpitem store
		bool changed = false;
		// The keys are enumerated from a copy because entries are removed from
		// GameManager.pvpitems inside the loop, and removing them from a dictionary while
		// enumerating it would throw.
		Dictionary<string,long> packed = new Dictionary<string,long>( GameManager.Instance.pvpitems );
		foreach (string key in packed.Keys) {
			if (key == "crystal") {
				GameManager.Instance.addGame ("goldnum", GameManager.Instance.pvpitems [key]);
				GameManager.Instance.pvpitems.Remove (key);
				changed = true;
			}else{
				if (Pvp_carryable.ContainsKey (key) == false) {
					GameManager.Instance.addStore (key, GameManager.Instance.pvpitems [key]);
					GameManager.Instance.pvpitems.Remove (key);
					changed = true;
				}
				// Raises the store count to at least the packed count, because the lobby table
				// treats the store as the upper limit for packing. For example, 5 packed against 3
				// stored adds 2 to the store.
				if (GameManager.Instance.getPvpitems (key) > GameManager.Instance.getStore (key)) {
					GameManager.Instance.addStore (key, GameManager.Instance.getPvpitems (key) - GameManager.Instance.getStore (key));
				}
			}
		}

		// Second pass: if the packed weight exceeds capacity, items are dropped in the
		// dictionary's enumeration order until enough room is freed.
		packed = new Dictionary<string,long>( GameManager.Instance.pvpitems );
		float free = getFreeSpace ();
		if (free < 0) {
			float freeNeeded = -free;
			foreach (string key in packed.Keys) {
				long num = GameManager.Instance.getPvpitems (key);
				float totWeight = num * PathTap.getWeight (key);
				// A stack lighter than the remaining shortfall is dropped whole. Otherwise items
				// are dropped one at a time until the shortfall reaches zero, and the outer loop
				// stops. Example: capacity 10 and weight 14 give a shortfall of 4. Three items of
				// weight 1 (3 < 4) all go, leaving 1. Then one item of weight 2 goes, bringing the
				// shortfall to -1, and the loop ends.
				if (totWeight < freeNeeded) {
					freeNeeded -= totWeight;
					changed = true;
					GameManager.Instance.addPvpitems (key, -num, false);
				} else {
					for (int i = 0; i < num; i++) {
						changed = true;
						GameManager.Instance.addPvpitems (key, -1, false);
						freeNeeded -= PathTap.getWeight (key);
						if (freeNeeded <= 0) {
							break;
						}
					}
					break;
				}
			}
		}

		// Written back only when the reconciliation changed something. updatePvpTable redraws the
		// rows because InitRobby drew them before Start ran.
		if (changed) {
			EncryptedPlayerPrefs.SetString ("pvpitems", Json.Serialize (GameManager.Instance.pvpitems));
			updatePvpTable ();
		}
	}

	/// <summary>
	/// Escape handling, in order: close the open "go back" confirmation, else the lackofcost popup,
	/// else any YesNoPopUp, else the shop. If none of those is open, a new confirmation is created.
	/// </summary>
	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// The confirmation created below is renamed gotoPreviousPopUp, so a second Escape
			// finds it here and closes it, acting as a toggle.
			GameObject gotoPreviousPop = GameObject.Find ("gotoPreviousPopUp");
			if (gotoPreviousPop == null) {
				if (GameObject.Find ("lackofcost") != null) {
					Destroy (GameObject.Find ("lackofcost"));
				
				} else if (GameObject.Find ("YesNoPopUp") != null) {
					Destroy (GameObject.Find ("YesNoPopUp"));
				} else if (Shop_Popup.gameObject.activeInHierarchy) {
					Shop_Popup.gameObject.SetActive (false);
				} else {
					GameObject newPopup = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/YesNoPopUp"));
					newPopup.name = "gotoPreviousPopUp";
					Vector3 newVecPopup = newPopup.transform.localPosition;
					newPopup.transform.parent = Camera.main.transform;
					newPopup.transform.localScale = Vector3.one;
					newPopup.transform.localPosition = newVecPopup;

					UIPopup popup = newPopup.GetComponent<UIPopup> ();
					newPopup.transform.Find ("Child/Label").GetComponent<UILabel> ().text = GameManager.Instance.getString ("Do you want to go to the previous scene?");
					// Confirming during a fight counts as a loss (die) and tells the native side
					// "giveup". Outside a fight it simply returns to the Title scene.
					popup.OnYesCallback = delegate(GameObject x) {
						if (battle_start) {
							die ();
							GameManager.Instance.ToMobileNative ("giveup", "giveup");
						} else {
							gotoHome (x);
						}
					};
					popup.objectdestoy = true;
				}
			} else {
				Destroy (gotoPreviousPop);
			}
		}
	}

	/// <summary>
	/// Shows the lobby with the saved fighter and its win/loss record, then fills the packing
	/// table.
	/// </summary>
	void InitRobby(){
		
		Robby.SetActive (true);
		Waiting.SetActive (false);

		// Reads the stored index; a value outside the array's range would throw here.
		GameManager.Instance.player_char_name = playerArray [GameManager.Instance.getGame ("pvpchar")];
		playerInfo.Find ("name").GetComponent<LocalText> ().changeText (GameManager.Instance.player_char_name);
		playerInfo.Find ("Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage (GameManager.Instance.player_char_name);

		playerInfo.parent.Find ("history").GetComponent<UILabel> ().text = GameManager.Instance.getGame("win").ToString() + " " + GameManager.Instance.getString("wins") + ", " + GameManager.Instance.getGame("loss").ToString() + " " + GameManager.Instance.getString("loss");
		// Waits 0.2 s (a same-value tween) before resetting the packing panel's clip offset and
		// position, so the scroll view starts at the top after the table has been laid out.
		HOTween.To (transform, 0.2f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			UIPanel panel = pvpitemTable.transform.parent.GetComponent<UIPanel>();
			panel.clipOffset = Vector2.zero;
			panel.transform.localPosition = Vector3.zero;
		}));
		updatePvpTable ();
	}

	/// <summary>
	/// Carrying capacity minus the total weight of packed items (count × PathTap.getWeight). The
	/// result can be negative, which Start uses to detect overload. Example: capacity 10 with 3
	/// items of weight 2 gives 4.
	/// </summary>
	float getFreeSpace(){
		float weight = 0;
		if (GameManager.Instance.pvpitems.Count > 0) {
			foreach (string key in GameManager.Instance.pvpitems.Keys) {
				long num = GameManager.Instance.getPvpitems (key);
				weight += num * PathTap.getWeight (key);
			}
		}
		// With nothing packed the loop is skipped and the full capacity is returned.
		return PathTap.getCapacity () - weight;
	}

	/// <summary>
	/// Redraws the lobby packing table: one fixed armour row, then one row per carryable key that
	/// is either stored or packed, each with ±1 and ±10 buttons whose enabled state follows the
	/// store count and free weight.
	/// </summary>
	void updatePvpTable(){
		// The armour row names only the best stored armour, checked in the order gold, steel,
		// iron, leather, falling back to "none". Its item controls are hidden because armour is
		// not packed.
		string outfitname = "none";
		if (GameManager.Instance.getStore ("gold armour") > 0) {
			outfitname = "gold";
		} else if (GameManager.Instance.getStore ("s armour") > 0) {
			outfitname = "steel";
		} else if (GameManager.Instance.getStore ("i armour") > 0) {
			outfitname = "iron";
		} else if (GameManager.Instance.getStore ("l armour") > 0) {
			outfitname = "leather";
		}
		Transform t = pvpitemTable.transform.Find ("armour");
		GameObject go;
		if (t == null) {
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/supply"));
			go.transform.parent = pvpitemTable.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.name = "armour";
			go.transform.Find ("name").GetComponent<LocalText> ().changeText ("armour");
			go.transform.Find ("name/num").GetComponent<UILabel> ().text = GameManager.Instance.getString (outfitname);

			go.transform.Find ("child/updown").gameObject.SetActive (false);
			go.transform.Find ("child/weight").gameObject.SetActive (false);
			go.transform.Find ("child/available").gameObject.SetActive (false);
			go.transform.Find ("child/available").gameObject.SetActive (false);
			go.transform.Find ("name/arrow").gameObject.SetActive (false);

		} else {
			go = t.gameObject;
			go.transform.Find ("name/num").GetComponent<UILabel> ().text = GameManager.Instance.getString (outfitname);
		}
		float free = getFreeSpace();
		// Row GameObjects are named after the item key. The supply handlers read that name three
		// parents up from the pressed button, so the prefab hierarchy and these names must stay in
		// step.
		foreach (string key in Pvp_carryable.Keys) {
			float num = GameManager.Instance.getPvpitems (key);
			float storeNum = GameManager.Instance.getStore (key);
			t = pvpitemTable.transform.Find (key);
			// A row exists while the item is either stored or packed. "available" shows stored
			// minus packed, for example 8 stored and 3 packed shows 5.
			if (storeNum > 0 || num > 0) {
				if (t == null) {
					go = (GameObject)Instantiate (Resources.Load ("Prefabs/supply"));
					go.transform.parent = pvpitemTable.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					go.name = key;
					go.transform.Find ("name").GetComponent<LocalText> ().changeText (key);
					go.transform.Find ("name/num").GetComponent<UILabel> ().text = num.ToString ();

					GameObject childgo = go.transform.Find ("child/weight").gameObject;
					childgo.transform.GetComponent<LocalText> ().changeText (childgo.name);
					childgo.transform.Find ("Num").GetComponent<UILabel> ().text = PathTap.getWeight(key).ToString();
					GameObject childgo2 = go.transform.Find ("child/available").gameObject;
					childgo2.transform.GetComponent<LocalText> ().changeText (childgo2.name);
					childgo2.transform.Find ("Num").GetComponent<UILabel> ().text = (storeNum - num).ToString ();
				} else {
					go = t.gameObject;
					go.transform.Find ("name/num").GetComponent<UILabel> ().text = num.ToString ();
					GameObject childgo = go.transform.Find ("child/weight").gameObject;
					childgo.transform.GetComponent<LocalText> ().changeText (childgo.name);
					childgo.transform.Find ("Num").GetComponent<UILabel> ().text = PathTap.getWeight(key).ToString();
					GameObject childgo2 = go.transform.Find ("child/available").gameObject;
					childgo2.transform.GetComponent<LocalText> ().changeText (childgo2.name);
					childgo2.transform.Find ("Num").GetComponent<UILabel> ().text = (storeNum - num).ToString ();
				}

				SpongeBtn plus = go.transform.Find ("child/updown/+").GetComponent<SpongeBtn>();
				plus.target = gameObject;
				plus.message = "increaseSupply";

				SpongeBtn minus = go.transform.Find ("child/updown/-").GetComponent<SpongeBtn>();
				minus.target = gameObject;
				minus.message = "decreaseSupply";

				// +1 is disabled once everything stored is packed, or when one more unit would not
				// fit in the remaining free weight. −1 is disabled at zero packed.
				if (num >= storeNum || PathTap.getWeight (key) > free) {
					plus.setDisable (true);
				} else {
					plus.setDisable (false);
				}
				if (num == 0) {
					minus.setDisable (true);
				} else {
					minus.setDisable (false);
				}

				SpongeBtn plus10 = go.transform.Find ("child/updown/10+").GetComponent<SpongeBtn>();
				plus10.target = gameObject;
				plus10.message = "increaseSupply10";

				SpongeBtn minus10 = go.transform.Find ("child/updown/10-").GetComponent<SpongeBtn>();
				minus10.target = gameObject;
				minus10.message = "decreaseSupply10";

				// +10 needs at least 10 unpacked in the store: num + 9 >= storeNum means 9 or
				// fewer remain. For example, 15 stored and 5 packed gives 14 >= 15, which is
				// false, so +10 stays enabled. It also needs room for ten units' weight.
				if (num + 9 >= storeNum || PathTap.getWeight (key) * 10 > free) {
					plus10.setDisable (true);
				} else {
					plus10.setDisable (false);
				}
				// −10 needs at least ten packed.
				if (num < 10) {
					minus10.setDisable (true);
				} else {
					minus10.setDisable (false);
				}

			} else {
				//delete
				if (storeNum == 0 && t != null) {
					// A row is removed only when nothing of that key is stored or packed.
					Destroy (t.gameObject);
				}
			}
		}
		// Waits 0.2 s so that rows created or destroyed this frame are settled before the table is
		// repositioned.
		HOTween.To (transform, 0.2f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			pvpitemTable.Reposition ();
		}));

		outfitfree.text = GameManager.Instance.getString ("free") + "\n" + Math.Floor (free) + "/" + Math.Floor (PathTap.getCapacity ());

	}

	/// <summary>
	/// Handles a fighter card tap. The card's untranslated name is looked up in playerArray, and
	/// its index is saved as "pvpchar" and becomes the current fighter. A name not found in the
	/// array still updates the preview but leaves the saved choice unchanged.
	/// </summary>
	void selectChar(GameObject g){
		string newname = g.transform.parent.Find ("name").GetComponent<LocalText> ().english;
		for (long i = 0; i < playerArray.Length; i++) {
			if (newname == playerArray [i]) {
				GameManager.Instance.setGame ("pvpchar", i);
				GameManager.Instance.player_char_name = playerArray [GameManager.Instance.getGame ("pvpchar")];
				break;
			}
		}
		playerInfo.Find ("name").GetComponent<LocalText> ().changeText (newname);
		playerInfo.Find ("Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage (newname);
	}

	void gotoHome(GameObject g){
		GameManager.Instance.BgAudio.Stop ();
		Resources.UnloadUnusedAssets ();
		GC.Collect ();
		SceneManager.LoadScene ("Title");
	}

	/// <summary>
	/// Shows the waiting overlay and asks the native layer for a multiplayer match. readyFight or
	/// leftroom hide the overlay again.
	/// </summary>
	void fightClick(GameObject g){
		Waiting.SetActive (true);
		GameManager.Instance.ToMobileNative ("MULTI", String.Empty);
	}
		
	/// <summary>
	/// Fakes a match locally by passing GameManager.FromNative a pipe-separated message whose
	/// fields line up with what readyFight parses (alias, name, wins, losses, health), and then
	/// starts the bot's attack loop.
	/// </summary>
	void AutoBotConnect(){
		GameManager.Instance.myname = GameManager.Instance.player_char_name;
		// The bot uses one random fighter for both its alias and its portrait name.
		string randomChar = playerArray [UnityEngine.Random.Range (0, playerArray.Length)];
		// The bot's record is drawn near the player's own: with 10 wins, the integer
		// Random.Range(5, 15) gives 5 to 14. Its health is the player's maximum ±50%, for example
		// 100 gives 50 to 150.
		string arg = string.Format ("{0}|{1}|{2}|{3}|{4}|{5}", new object[]{
			"opposite",
			randomChar,
			randomChar,
			UnityEngine.Random.Range((int)(GameManager.Instance.getGame("win")/2), (int)(GameManager.Instance.getGame("win")+(int)(GameManager.Instance.getGame("win")/2))),
			UnityEngine.Random.Range((int)(GameManager.Instance.getGame("loss")/2), (int)(GameManager.Instance.getGame("loss")+(int)(GameManager.Instance.getGame("loss")/2))),
			World.getMaxHealth() + World.getMaxHealth()*UnityEngine.Random.Range(-0.5f,0.5f)
		});
		GameManager.Instance.FromNative (arg);
		// The bot's first action comes 4.5 to 5.5 s later, which covers the countdown started by
		// readyFight.
		Invoke ("robotAction", UnityEngine.Random.Range(4.5f, 5.5f));
	}

	/// <summary>
	/// One bot turn. The bot picks a random action from fists, the weapons present in this player's
	/// own pvpitems, and (only when the bot is hurt) food and medicine. It applies the action
	/// through the same inbound paths a real opponent would use, then schedules its next turn.
	/// </summary>
	void robotAction(){
		// While stunned, the bot retries every 0.1 to 0.5 s instead of acting, so the stun really
		// delays it.
		if (enemyT.GetComponent<CharStatus> ().stunned) {
			Invoke ("robotAction", UnityEngine.Random.Range(0.1f, 0.5f));
			return;
		}
		// Choices are judged by the local pvpitems counts and perks, and nothing is deducted from
		// them, so the bot can use an item repeatedly.
		List<string> choices = new List<string>();
		choices.Add ("fists");
		foreach (string key in World.Weapons.Keys) {
			if (GameManager.Instance.getPvpitems (key) > 0) {
				choices.Add (key);
			}
		}
		if (enemyT.GetComponent<CharStatus> ().hp < enemyT.GetComponent<CharStatus> ().maxHp) {
			if (GameManager.Instance.getPvpitems ("cured meat") > 0) {
				choices.Add ("cured meat");
			}
			if (GameManager.Instance.getPvpitems ("medicine") > 0) {
				choices.Add ("medicine");
			}
		}
		// Every choice has equal odds, for example 1 in 3 with fists plus two weapons.
		string thing = choices [UnityEngine.Random.Range (0, choices.Count)];
		float cooldown = 1.0f;
		float hp = enemyT.GetComponent<CharStatus> ().hp;
		if (thing == "cured meat") {
			hp += World.meatHeal ();
			pvpSetHp ("pvphp|" + hp.ToString () + "|" + World.meatHeal ().ToString ());
		} else if (thing == "medicine") {
			hp += World.medsHeal ();
			pvpSetHp ("pvphp|" + hp.ToString () + "|" + World.medsHeal ().ToString ());
		} else {
			weaponParam param = World.Weapons [thing];
			float dmg = -1.0f;
			// Damage follows the same rules as useWeapon. -1 means a miss. The unarmed perks
			// multiply together, so damage 1 with all three becomes 1 × 1.8³ ≈ 5.83, and barbarian
			// gives ×1.5 for melee.
			if (UnityEngine.Random.value <= World.getHitChance (true)) {
				dmg = param.damage;
				if (param.damage > 0) {
					if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("boxer")) {
						dmg *= 1.8f;
					}
					if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("martial artist")) {
						dmg *= 1.8f;
					}
					if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("unarmed master")) {
						dmg *= 1.8f;
					}
					if (param.type == "melee" && GameManager.Instance.perks.ContainsKey ("barbarian")) {
						dmg *= 1.5f;
					}
				}
			}
			// The weapon's cooldown decides when the bot acts next, halved for unarmed attacks
			// with "unarmed master".
			cooldown = param.cooldown;
			if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("unarmed master")) {
				cooldown /= 2;
			}
			GameManager.Instance.FromNative ("attack|" + thing + "|" + dmg);
		}

		// The loop ends once either fighter reaches 0 hp.
		if (wandererT.GetComponent<CharStatus> ().hp > 0 && enemyT.GetComponent<CharStatus> ().hp > 0) {
			// With fewer than four choices the next turn waits cooldown plus up to 0.2 s. With
			// four or more it waits cooldown + Range(-cooldown + 0.1, -0.1), which is 0.1 s to
			// cooldown − 0.1 s, so a cooldown of 2 gives 0.1 to 1.9 s.
			if (choices.Count < 4) {
				Invoke ("robotAction", cooldown + UnityEngine.Random.Range(0, 0.2f));
			} else {
				Invoke ("robotAction", cooldown + UnityEngine.Random.Range(-cooldown + 0.1f, -0.1f));
			}
		}
	}

	/// <summary>
	/// Handles a found match. The message is split on '|', and fields 1 to 5 are alias, fighter
	/// name, wins, losses and health. Field 0 is ignored. Too few fields or a non-numeric count
	/// throws. It fills the ready popup and starts the countdown one second later.
	/// </summary>
	public void readyFight(string strMsg){
		string[] s = strMsg.Split ('|');
		string alias = s[1];
		string name = s[2];
		int gamewin = int.Parse (s[3]);
		int gameloss = int.Parse (s [4]);
		float enemyHealth = float.Parse (s [5]);

		pvp_alias = alias;
		// The received health sets both the enemy's starting hp and the ceiling pvpSetHp clamps
		// heals to.
		max_pvphealth = pvphealth = enemyHealth;

		Waiting.SetActive (false);
		pvp_enemyname = name;
		ReadyPopup.SetActive (true);

		ReadyPopup.transform.Find ("Child/player/history").GetComponent<UILabel> ().text = GameManager.Instance.getGame("win").ToString() + " " + GameManager.Instance.getString("wins") + ", " + GameManager.Instance.getGame("loss").ToString() + " " + GameManager.Instance.getString("loss");
		ReadyPopup.transform.Find ("Child/player/name").GetComponent<UILabel> ().text = GameManager.Instance.myname;
		ReadyPopup.transform.Find ("Child/player/Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage(GameManager.Instance.player_char_name);

		ReadyPopup.transform.Find ("Child/other/history").GetComponent<UILabel> ().text = gamewin.ToString() + " " + GameManager.Instance.getString("wins") + ", " + gameloss.ToString() + " " + GameManager.Instance.getString("loss");
		ReadyPopup.transform.Find ("Child/other/name").GetComponent<UILabel> ().text = pvp_alias;
		ReadyPopup.transform.Find ("Child/other/Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage(pvp_enemyname);
		// Starts countStart, which re-invokes itself each second.
		Invoke ("countStart", 1);
	}

	/// <summary>
	/// Decrements the number in CountLabel once per second and starts combat when it drops below
	/// zero. From "3" the label shows 2, 1, 0, then -1, and startCombat runs on that fourth tick.
	/// The label must hold an integer or int.Parse throws.
	/// </summary>
	void countStart(){
		int num = int.Parse (CountLabel.text);
		num--;
		CountLabel.text = num.ToString ();
		if (num >= 0) {
			Invoke ("countStart", 1);
		} else {
			startCombat ();
		}
	}

	/// <summary>
	/// Rebuilds the in-combat supply list from pvpitems: a label per key reading "name count",
	/// created when the count is positive and destroyed at zero. It also refreshes the
	/// rucksack/pockets title and the free-weight text, and lays out the list after 0.2 s.
	/// </summary>
	public void updateSupplies(){
		Transform t;
		GameObject go = null;

		// Enumerates pvpitems directly, so callers must not change that dictionary while this
		// runs.
		foreach (string key in GameManager.Instance.pvpitems.Keys) {
			float num = GameManager.Instance.getPvpitems(key);
			t = suppliesTable.transform.Find (key);
			if (t == null) {
				if (num > 0) {
					go = (GameObject)Instantiate (Resources.Load ("Prefabs/worldsupply"));
					go.transform.parent = suppliesTable.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					go.name = key;
					go.GetComponent<UILabel> ().text = GameManager.Instance.getString (key) + " " + num;
					
				}
			} else {
				go = t.gameObject;
				if (num > 0) {
					go.GetComponent<UILabel> ().text = GameManager.Instance.getString (key) + " " + num;
				} else {
					Destroy (go);
				}
			}
			// Cured meat is shown white above 3 and red at 1 to 3 as a low-food hint.
			if (key == "cured meat") {
				if (num > 3) {
					go.GetComponent<UILabel> ().color = Color.white;
				} else if (num > 0) {
					go.GetComponent<UILabel>().color = Color.red;
				}
			}
		}

		// "rucksack" is shown when one is stored, otherwise "pockets".
		string rucksack = "pockets";
		if (GameManager.Instance.getStore ("rucksack") > 0) {
			rucksack = "rucksack";
		}
		backpackTitle.text = GameManager.Instance.getString(rucksack);
		// Free weight and capacity are floored for display, for example 4.6/10.0 reads "4/10".
		free.text = GameManager.Instance.getString("free") + " "  + Math.Floor (getFreeSpace()) + "/" + Math.Floor (PathTap.getCapacity());
		HOTween.To (transform, 0.2f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			suppliesTable.Reposition ();

			UIPanel panel = suppliesTable.transform.parent.GetComponent<UIPanel>();
			Vector3 newVec = panel.transform.localPosition;
			newVec.x = 0;
			panel.transform.localPosition = newVec;
			panel.clipOffset = Vector2.zero;

		}));
	}

	/// <summary>
	/// Packs one more unit of the row's item if its weight fits. The store limit is enforced only
	/// by updatePvpTable disabling the button, not here.
	/// </summary>
	void increaseSupply(GameObject g){
		string name = g.transform.parent.parent.parent.name;
		// The item key is the row name three parents above the pressed button.
		if (getFreeSpace () >= PathTap.getWeight (name)) {
			GameManager.Instance.addPvpitems (name, 1, true);
		}
		updatePvpTable ();
	}
	/// <summary>
	/// Unpacks one unit if any is packed, then redraws.
	/// </summary>
	void decreaseSupply(GameObject g){
		string name = g.transform.parent.parent.parent.name;
		float num = GameManager.Instance.getPvpitems (name);
		if (num > 0) {
			GameManager.Instance.addPvpitems (name, -1, true);
		}
		updatePvpTable ();
	}

	/// <summary>
	/// Packs ten units at once only when all ten fit in the free weight.
	/// </summary>
	void increaseSupply10(GameObject g){
		string name = g.transform.parent.parent.parent.name;
		if (getFreeSpace () >= PathTap.getWeight (name) * 10) {
			GameManager.Instance.addPvpitems (name, 10, true);
		}
		updatePvpTable ();
	}
	/// <summary>
	/// Unpacks ten units only when at least ten are packed; fewer leaves the count unchanged.
	/// </summary>
	void decreaseSupply10(GameObject g){
		string name = g.transform.parent.parent.parent.name;
		float num = GameManager.Instance.getPvpitems (name);
		if (num >= 10) {
			GameManager.Instance.addPvpitems (name, -10, true);
		}
		updatePvpTable ();
	}

	/// <summary>
	/// Stores the player's health, capped at the maximum, and shows it floored. It does not change
	/// the fighter's CharStatus; callers set that themselves.
	/// </summary>
	void setHp(float hp){
		plyerhealth = hp;
		if (plyerhealth > World.getMaxHealth ()) {
			plyerhealth = World.getMaxHealth ();
		}
		healthCounter.text = GameManager.Instance.getString("hp") + " " + Math.Floor (plyerhealth) + "/" + Math.Floor (World.getMaxHealth ());		
	}

	public void die(){
		// A fight is lost once: not after a win, nor again while the death already runs.
		if (won || !battle_start) {
			return;
		}
		// Flags are set first so the pending combat callbacks and leftroom return early.
		dead = true;
		battle_start = false;
		GameManager.Instance.addGame ("loss", 1);
		// The leaderboard score is wins × 3 + losses, for example 4 wins and 2 losses gives 14.
		long iscore = GameManager.Instance.getGame("win") * 3 + GameManager.Instance.getGame("loss");
		GameManager.Instance.ToMobileNative ("leader5", iscore.ToString());
		GameManager.Instance.Effect_soundStop ();
		AudioClip pvpsound = Resources.Load ("Sounds/pc_death", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Effect_sound (pvpsound);
		notify ("the world darkens");

		// A loss forfeits everything that was packed. startCombat has already taken those items
		// out of the store, so clearing and saving here means they are gone for good.
		GameManager.Instance.pvpitems.Clear ();
		EncryptedPlayerPrefs.SetString("pvpitems",Json.Serialize(GameManager.Instance.pvpitems));

		FadeOut.SetActive (true);
		// Reloads the PvP scene after a 3 s delay while the fade-out plays.
		HOTween.To (transform, 3.0f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			Resources.UnloadUnusedAssets ();
			GC.Collect ();
			SceneManager.LoadScene("PvP");
		}));
	}

	/// <summary>
	/// Shows a translated toast with a typewriter effect. It holds for 1 s, then fades to
	/// transparent over 2.5 s and hides itself.
	/// </summary>
	public void notify(string msg){
		// Stops any running toast fade first, so a new message is not hidden by the previous
		// message's completion callback.
		HOTween.Kill (toast);
		toast.gameObject.SetActive (true);
		toast.text = GameManager.Instance.getString(msg);
		toast.GetComponent<TypewriterEffect> ().ResetToBeginning ();	
		toast.alpha = 1;
		TweenParms parms = new TweenParms().Prop ("alpha", 0).Ease (EaseType.EaseInCirc).Delay (1.0f).OnComplete(delegate {
			toast.gameObject.SetActive (false);
		});
		HOTween.To (toast, 2.5f, parms);
	}

	/// <summary>
	/// Starts the fight. Packed items are taken out of the store, and the saved packed list is
	/// emptied at once, so quitting mid-fight keeps neither. Then the lobby is hidden, both
	/// fighters are initialised, and one button is built per usable action.
	/// </summary>
	void startCombat(){
		// Subtracts each packed count from the store. Only restorePvpItemsToStore, run after a
		// win, adds them back.
		foreach (string key in GameManager.Instance.pvpitems.Keys) {
			GameManager.Instance.addStore (key, -GameManager.Instance.getPvpitems (key));
		}
		// Saved as an empty JSON object while the in-memory pvpitems keeps the loadout for this
		// fight.
		EncryptedPlayerPrefs.SetString ("pvpitems", "{}");
		PlayerPrefs.Save ();

		// From here on, Escape, pausing and die() treat leaving as a loss.
		battle_start = true;
		combatPopUp.SetActive (true);
		Robby.SetActive (false);
		updateSupplies ();
		setHp (World.getMaxHealth ());
		GameManager.Instance.Effect_soundStop ();

		Transform battleDiv = combatPopUp.transform.Find ("Child/battle");
		wandererT = battleDiv.Find ("wanderer");
		wandererT.Find ("name").GetComponent<UILabel> ().text = GameManager.Instance.myname;
		wandererT.Find ("Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage(GameManager.Instance.player_char_name);
		enemyT = battleDiv.Find ("enemy");

		CharStatus charStat = wandererT.GetComponent<CharStatus> ();
		CharStatus enemyStat = enemyT.GetComponent<CharStatus> ();

		charStat.hp = plyerhealth;
		charStat.maxHp = World.getMaxHealth ();
		updateFighterDiv (wandererT);

		enemyStat.maxHp = enemyStat.hp = pvphealth;
		enemyT.Find ("name").GetComponent<UILabel> ().text = pvp_alias;
		enemyT.Find ("Image").GetComponent<UI2DSprite> ().sprite2D = WorldImage.getEnemyImage (pvp_enemyname);
		enemyT.Find ("HP").GetComponent<HealthBar> ().Init ();
		updateFighterDiv (enemyT);

		UITable btns = combatPopUp.transform.Find ("Child/buttons").GetComponent<UITable> ();
		SpongeUtils.DestroyAllChild (btns.transform);
		//create btns
		createAttackButton (btns.transform, "fists");
		// Fists are always offered. A weapon gets a button only when its own key has a positive
		// packed count; ammunition is checked separately through each weapon's cost.
		foreach (string key in World.Weapons.Keys) {
			if (GameManager.Instance.getPvpitems (key) > 0) {
				createAttackButton (btns.transform, key);
			}

		}
		// Cooldown 1.0 (not 0) selects the CoolingBtn variant, which makeAllBtnEnable relies on.
		// The meat button is always added, though it starts disabled without meat.
		createEatMeatButton (btns.transform, 1.0f);
		if (GameManager.Instance.getPvpitems ("medicine") > 0) {
			createUseMedsButton (btns.transform, 1.0f);
		}
		// Past ten buttons the vertical padding is removed so they still fit.
		if (btns.transform.childCount > 10) {
			btns.padding.y = 0;
		}
		btns.Reposition ();
	}

	/// <summary>
	/// Applies an opponent attack. The message is "attack|weapon|damage", with -1 meaning a miss
	/// and 0 a stun. The weapon key must exist in World.Weapons. It is ignored once the fight is
	/// decided.
	/// </summary>
	public void pvpEenemyAttack(string strMsg){
		if (won || dead) {
			return;
		}
		string[] s = strMsg.Split ('|');
		string partUsed = s[1];
		float dmg = float.Parse (s [2]);
		weaponParam wp = World.Weapons [partUsed];
		if (wp.type == "ranged") {
			animateRanged (enemyT, partUsed, dmg, delegate() {
				// The check uses the integer part of hp, so 0.7 hp left counts as defeated.
				if ((int)wandererT.GetComponent<CharStatus> ().hp <= 0) {
					looseCombat ();
				}
			});
		} else {
			animateMelee (enemyT, partUsed, dmg, delegate() {
				if ((int)wandererT.GetComponent<CharStatus> ().hp <= 0) {
					looseCombat ();
				}
			});
		}
		// Weapon sounds load from Sounds/<weapon key>, and the grenade is excluded here and for
		// the attack buttons.
		AudioClip attacksound = Resources.Load ("Sounds/" + partUsed, typeof(AudioClip)) as AudioClip;
		if (attacksound != null && partUsed != "grenade"){
			GameManager.Instance.Effect_sound (attacksound);
		}

	}

	/// <summary>
	/// Plays the player's defeat. It snaps the wanderer to x = -180 and slides it down to y = -448
	/// over 1.2 s. A 1 s delay plus a 1.2 s same-value tween call die() about 2.2 s after the
	/// start.
	/// </summary>
	void looseCombat(){
		if (dead) {
			return;
		}
		dead = true;
		HOTween.Kill (wandererT);
		// Running tweens on the wanderer are killed first, so an unfinished lunge cannot move it
		// back afterwards.
		Vector3 dest = wandererT.localPosition;
		dest.x = -180;
		wandererT.localPosition = dest;

		dest.y = -448;
		makeAllBtnEnable (false);
		HOTween.To (wandererT, 1.2f, new TweenParms ().Prop ("localPosition", dest).Ease (EaseType.Linear));
		// die() checks battle_start, so this still records one loss even though dead is already
		// set.
		HOTween.To (combatPopUp.transform, 1.2f, new TweenParms ().Prop ("localPosition", combatPopUp.transform.localPosition).Delay(1.0f).OnComplete (delegate() {
			die();
		}));
	}

	/// <summary>
	/// Enables or disables every combat button. Each child must carry a CoolingBtn, which holds
	/// because startCombat builds them all as CoolingBtn.
	/// </summary>
	void makeAllBtnEnable(bool enable){
		Transform btns = combatPopUp.transform.Find ("Child/buttons");
		foreach (Transform t in btns) {
			CoolingBtn btn = t.GetComponent<CoolingBtn> ();
			if (enable) {
				// When enabling, a button with a cost comes back as soon as any one of its cost
				// items is affordable. Buttons without a cost always come back.
				if (btn.cost != null) {
					foreach (string key in btn.cost.Keys) {
						float val = btn.cost [key];
						if (GameManager.Instance.getPvpitems (key) >= val) {
							btn.setDisable (false);
							break;
						}
					}
				} else {
					btn.setDisable (false);
				}
			} else {
				btn.setDisable (true);
			}
		}
	}

	/// <summary>
	/// A cooldown of 0 gives a plain event button. Any other value gives a CoolingBtn using
	/// World._EAT_COOLDOWN, so the value itself is not used as the cooldown. Either way the button
	/// is named "eat" and calls eatMeat.
	/// </summary>
	void createEatMeatButton(Transform btns, float cooldown){
		if (cooldown == 0) {
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
			go.name = "eat";
			NGUIBtn btn = go.GetComponent<NGUIBtn> ();
			btn.target = gameObject;
			btn.message = "eatMeat";

			go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString("consume meat");
			go.transform.parent = btns;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getPvpitems ("cured meat") == 0) {
				btn.setDisable (true);
			}
		} else {
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/coolBtn"));
			go.name = "eat";
			go.transform.parent = btns;
			go.transform.localScale = Vector3.one;
			CoolingBtn btn = go.GetComponent<CoolingBtn> ();
			btn.target = gameObject;
			btn.message = "eatMeat";
			
			// The cost entry lets makeAllBtnEnable keep the button disabled when no meat is left.
			btn.cooltime = World._EAT_COOLDOWN;
			btn.cost = new Dictionary<string, long>{ { "cured meat", 1 } };

			go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString("consume meat");
			go.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getPvpitems ("cured meat") == 0) {
				btn.setDisable (true);
			}
		}
	}

	/// <summary>
	/// Builds the "meds" button the same way as the meat button, using World._MEDS_COOLDOWN and a
	/// cost of one medicine, and calls useMeds.
	/// </summary>
	void createUseMedsButton(Transform btns, float cooldown){
		if (cooldown == 0) {
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
			go.name = "meds";
			NGUIBtn btn = go.GetComponent<NGUIBtn> ();
			btn.target = gameObject;
			btn.message = "useMeds";
			
			go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString("use meds");
			go.transform.parent = btns;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getPvpitems ("medicine") == 0) {
				btn.setDisable (true);
			}
		} else {
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/coolBtn"));
			go.name = "meds";
			go.transform.parent = btns;
			go.transform.localScale = Vector3.one;
			CoolingBtn btn = go.GetComponent<CoolingBtn> ();
			btn.target = gameObject;
			btn.message = "useMeds";
			
			btn.cooltime = World._MEDS_COOLDOWN;
			btn.cost = new Dictionary<string, long>{ { "medicine", 1 } };
			go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString("use meds");
			go.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getPvpitems ("medicine") == 0) {
				btn.setDisable (true);
			}
		}
	}

	/// <summary>
	/// Builds one attack button named after the weapon key, which useWeapon reads back through
	/// g.name. It carries the weapon's cooldown and cost, and starts disabled if any cost item is
	/// short.
	/// </summary>
	void createAttackButton(Transform btns, string weaponName){
		weaponParam param = World.Weapons [weaponName];
		float cooldown = param.cooldown;
		// "unarmed master" halves the cooldown of unarmed weapons, for example 2 s becomes 1 s.
		if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("unarmed master")) {
			cooldown /= 2;
		}
		GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/coolBtn"));
		go.name = weaponName;
		go.transform.parent = btns;
		go.transform.localScale = Vector3.one;
		CoolingBtn btn = go.GetComponent<CoolingBtn> ();
		btn.target = gameObject;
		btn.message = "useWeapon";
		
		btn.cooltime = cooldown;
		btn.cost = param.cost;
		AudioClip attacksound = Resources.Load ("Sounds/" + weaponName, typeof(AudioClip)) as AudioClip;
		if (attacksound != null && weaponName != "grenade"){
			btn.btn_sound = attacksound;
		}
		
		go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(weaponName);
		go.transform.localPosition = Vector3.zero;
		// Only weapons with positive damage are flagged as weapon buttons.
		if (param.damage > 0) {
			btn.weaponButton = true;
		}
		// One short cost item is enough to disable the button.
		if (param.cost != null) {
			foreach (string key in param.cost.Keys) {
				if (GameManager.Instance.getPvpitems (key) < param.cost [key]) {
					btn.setDisable (true);
					break;
				}
			}
		}
	}
		
	/// <summary>
	/// Shows a floating number over a fighter. It starts at y = 220, rises 100 units over 1.5 s,
	/// fades out from 0.2 s over 1.3 s, and is destroyed when the rise ends. Heals pass plus = true
	/// to show green.
	/// </summary>
	void drawFloatText(string text, Transform p, bool plus = false){
		GameObject floatText = (GameObject)Instantiate (Resources.Load ("Prefabs/floatText"));
		UILabel floatLabel = floatText.GetComponent<UILabel> ();
		if (plus) {
			floatLabel.color = Color.green;
		}
		// The prefab's own x and z are kept; only y is set.
		Vector3 newpos = floatText.transform.localPosition;
		newpos.y = 220;
		floatLabel.text = text;
		floatText.transform.parent = p;
		floatText.transform.localScale = Vector3.one;
		floatText.transform.localPosition = newpos;

		TweenParms opacityParms = new TweenParms ().Prop ("alpha", 0f);
		HOTween.To (floatLabel, 1.3f, opacityParms.Delay (0.2f));

		newpos.y += 100;
		TweenParms parms = new TweenParms ().Prop ("localPosition", newpos).OnComplete (delegate() {
			Destroy (floatText);
		});
		HOTween.To (floatText.transform, 1.5f, parms);
	}

	/// <summary>
	/// Eats one cured meat if any is packed and heals by World.meatHeal(), capped at maximum
	/// health. In combat it updates the wanderer's bar and sends the new hp and the heal amount as
	/// "pvphp" so the other side can show it.
	/// </summary>
	void eatMeat(GameObject g){
		if (GameManager.Instance.getPvpitems ("cured meat") > 0) {
			AudioClip eatsound = Resources.Load ("Sounds/eat", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound (eatsound);
			GameManager.Instance.addPvpitems ("cured meat", -1, false);
			updateSupplies ();
			// Disables the pressed button when the last meat is eaten, whether it is a CoolingBtn
			// or a plain NGUIBtn.
			if (GameManager.Instance.getPvpitems ("cured meat") == 0) {
				CoolingBtn btn = g.GetComponent<CoolingBtn> ();
				if (btn != null) {
					btn.setDisable (true);
				} else {
					g.GetComponent<NGUIBtn> ().setDisable (true);
				}
			}
			// Heals from the stored health rather than CharStatus.hp; the two are kept equal by
			// setHp in animateMelee and animateRanged.
			float newHp = plyerhealth;
			newHp += World.meatHeal ();
			newHp = newHp > World.getMaxHealth () ? World.getMaxHealth () : newHp;
			setHp (newHp);
			if (wandererT != null) {
				CharStatus charStat = wandererT.GetComponent<CharStatus> ();
				charStat.hp = newHp;
				updateFighterDiv (wandererT);
				drawFloatText ("+" + World.meatHeal (), wandererT, true);

				// The payload is "newHp|heal", the same layout robotAction builds after the
				// "pvphp|" prefix for pvpSetHp.
				GameManager.Instance.ToMobileNative ("pvphp", newHp.ToString() + "|" + World.meatHeal ().ToString());
			}
		}
	}
	/// <summary>
	/// Applies an opponent heal from "pvphp|newHp|heal". The hp is capped at the health received in
	/// readyFight, the enemy bar is updated, and a green "+heal" is shown. It is ignored once the
	/// fight is decided.
	/// </summary>
	public void pvpSetHp(string strMsg){
		if (won || dead) {
			return;
		}
		string[] s = strMsg.Split ('|');
		float newHp = float.Parse(s[1]);
		float healhp = float.Parse (s [2]);
		// Example: max 120 and a reported 130 sets 120.
		if (newHp > max_pvphealth) {
			newHp = max_pvphealth;
		}
		CharStatus charStat = enemyT.GetComponent<CharStatus> ();
		charStat.hp = newHp;
		updateFighterDiv (enemyT);
		drawFloatText ("+" + healhp, enemyT, true);
		AudioClip eatSound = Resources.Load ("Sounds/eat", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Effect_sound (eatSound);
	}

	/// <summary>
	/// Called when the opponent or room goes away. It hides the waiting overlay; in any other state
	/// nothing further happens here.
	/// </summary>
	public void leftroom(){
		Waiting.SetActive (false);
		if (battle_start) {
			if (won || dead) {
				return;
			}
		}
	}

	/// <summary>
	/// Uses one medicine the same way eatMeat uses meat, healing by World.medsHeal() and reporting
	/// "pvphp" to the other side.
	/// </summary>
	void useMeds(GameObject g){
		if (GameManager.Instance.getPvpitems ("medicine") > 0) {
			GameManager.Instance.addPvpitems ("medicine", -1, false);
			updateSupplies ();
			if (GameManager.Instance.getPvpitems ("medicine") == 0) {
				CoolingBtn btn = g.GetComponent<CoolingBtn> ();
				if (btn != null) {
					btn.setDisable (true);
				} else {
					g.GetComponent<NGUIBtn> ().setDisable (true);
				}
			}
			float newHp = plyerhealth;
			newHp += World.medsHeal ();
			newHp = newHp > World.getMaxHealth () ? World.getMaxHealth () : newHp;
			setHp (newHp);
			if (wandererT != null) {
				CharStatus charStat = wandererT.GetComponent<CharStatus> ();
				charStat.hp = newHp;
				updateFighterDiv (wandererT);
				drawFloatText ("+" + World.medsHeal (), wandererT, true);

				GameManager.Instance.ToMobileNative ("pvphp", newHp.ToString() + "|" + World.medsHeal ().ToString());
			}
			AudioClip eatSound = Resources.Load ("Sounds/eat", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound (eatSound);
		}
	}

	/// <summary>
	/// Handles an attack button press. It pays the weapon's cost from packed items, rolls hit and
	/// damage, animates the attack, checks for a win, and sends "attack" with the weapon and damage
	/// to the native side.
	/// </summary>
	void useWeapon(GameObject g){
		// When the fight is over or the player is stunned, the cooldown just started by the press
		// is cleared, so the button is not left cooling for nothing.
		if (won || dead || wandererT.GetComponent<CharStatus> ().stunned) {
			g.GetComponent<CoolingBtn> ().clearCooldown ();
			return;
		}
		string partUsed = g.name;
		weaponParam param = World.Weapons [partUsed];
		if (param.cost != null) {
			// Costs are collected into a separate dictionary and applied afterwards, so param.cost
			// is not enumerated while pvpitems changes.
			Dictionary<string,long> amountParams = new Dictionary<string, long> ();
			foreach (string key in param.cost.Keys) {
				amountParams.Add (key, -param.cost [key]);
			}
			foreach (string key in amountParams.Keys) {
				GameManager.Instance.addPvpitems (key, amountParams [key], false);
			}
			// Attack buttons whose ammunition is now short are disabled, and the supply list is
			// refreshed.
			refreshAttackBtns ();
			updateSupplies ();
		}
		// Damage rules: -1 means a miss, otherwise the weapon's damage with perk multipliers. A
		// hit with a zero-damage weapon stays 0, which animateRanged treats as a stun.
		float dmg = -1;
		if (UnityEngine.Random.value <= World.getHitChance(true)) {
			dmg = param.damage;
			if (param.damage > 0) {
				if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("boxer")) {
					dmg *= 1.8f;
				}
				if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("martial artist")) {
					dmg *= 1.8f;
				}
				if (param.type == "unarmed" && GameManager.Instance.perks.ContainsKey ("unarmed master")) {
					dmg *= 1.8f;
				}
				if (param.type == "melee" && GameManager.Instance.perks.ContainsKey ("barbarian")) {
					dmg *= 1.5f;
				}
			}
		}
		// A win needs the enemy's integer hp at 0 or below while the player still has hp, so a
		// player who dies at the same moment does not also win.
		if (param.type == "ranged") {
			animateRanged(wandererT,partUsed, dmg, delegate() {
				if ((int)enemyT.GetComponent<CharStatus>().hp <= 0 && wandererT.GetComponent<CharStatus>().hp > 0) {
					winFight();
				}
			});
		} else {
			animateMelee(wandererT,partUsed, dmg, delegate() {
				if ((int)enemyT.GetComponent<CharStatus>().hp <= 0 && wandererT.GetComponent<CharStatus>().hp > 0) {
					winFight ();
				}
			});
		}

		// Misses are sent as -1, and the opponent's pvpEenemyAttack applies the value unchanged.
		GameManager.Instance.ToMobileNative ("attack", partUsed + "|" + dmg);
	}

	/// <summary>
	/// Disables any attack button whose cost can no longer be paid. It never re-enables a button;
	/// makeAllBtnEnable does that.
	/// </summary>
	void refreshAttackBtns(){
		UITable btns = combatPopUp.transform.Find ("Child/buttons").GetComponent<UITable> ();
		foreach (string key in World.Weapons.Keys) {
			weaponParam param = World.Weapons [key];
			Transform t = btns.transform.Find (key);
			if (t != null && param.cost != null) {
				foreach (string key2 in param.cost.Keys) {
					float val = param.cost [key2];
					if (GameManager.Instance.getPvpitems (key2) < val) {
						t.GetComponent<CoolingBtn> ().setDisable (true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Melee attack animation. The attacker lunges 280 units toward the other side, applies damage
	/// on arrival, returns to its start, and then runs the callback. If the fight ends before
	/// arrival, it neither returns nor calls back.
	/// </summary>
	void animateMelee(Transform fighter, string weaponName, float dmg, Action callback){
		Transform opposite;
		Vector3 pos = fighter.localPosition;
		Vector3 startPos = fighter.localPosition;
		// Start positions are fixed at x = -180 for the wanderer and 180 for the enemy, so the
		// wanderer lunges to 100 and the enemy to -100, whatever the current x is.
		if (fighter.gameObject.name == "wanderer") {
			opposite = enemyT;
			startPos.x = -180;
			pos.x = startPos.x + 280;
		} else {
			opposite = wandererT;
			startPos.x = 180;
			pos.x = startPos.x - 280;
		}
		CharStatus enemy = opposite.GetComponent<CharStatus> ();

		// EaseOutBack overshoots slightly before settling, which gives the hit its bump.
		TweenParms parms = new TweenParms ().Prop ("localPosition", pos).Ease (EaseType.EaseOutBack).OnComplete (delegate() {
			if (won || dead) {
				return;
			}
			float hp = enemy.hp;
			string text = string.Empty;
			// A negative damage value shows "miss". Damage 0 still takes the hit branch, showing
			// "-0" and the hit effects without lowering hp.
			if (dmg < 0) {
				text = GameManager.Instance.getString("miss");
				dmg = 0;
				GameManager.Instance.Effect_sound(missSound);
			} else {
				// Damage is rounded for display and hp stops at 0, for example 5 hp taking 7.6
				// shows "-8" and sets 0.
				text = "-" + Math.Round((double)dmg);
				hp = hp - dmg < 0 ? 0 : hp - dmg;
				enemy.hp = hp;
				// When the enemy hits, the player's stored health and label follow the new hp.
				if (fighter.gameObject.name == "enemy") {
					setHp (hp);
				}
				updateFighterDiv (opposite);
				makeOppositeAttacked (opposite, weaponName);
			}
			if (text.Length > 0) {
				drawFloatText (text, opposite);
			}

			// The return takes World._FIGHT_SPEED seconds, the same as the lunge.
			TweenParms goBackParms = new TweenParms ().Prop ("localPosition", startPos).Ease (EaseType.Linear);
			HOTween.To (fighter, World._FIGHT_SPEED, goBackParms.OnComplete (delegate() {
				callback();
			}));
		});
		// Existing tweens on the attacker are killed so a new attack replaces an unfinished one.
		HOTween.Kill (fighter);
		HOTween.To (fighter, World._FIGHT_SPEED, parms);
	}

	/// <summary>
	/// Ranged attack animation. A bullet flies 420 units from the attacker toward the other side
	/// and applies the result on arrival: a stun for 0 damage, "miss" for negative damage,
	/// otherwise hp loss. It then runs the callback, unless the fight ended or the target was
	/// already stunned.
	/// </summary>
	void animateRanged(Transform fighter, string weaponName, float dmg, Action callback){
		Transform opposite;
		Vector3 pos = fighter.localPosition;
		if (fighter.gameObject.name == "wanderer") {
			opposite = enemyT;
			pos.x += 420;
		} else {
			opposite = wandererT;
			pos.x -= 420;
		}
		CharStatus enemy = opposite.GetComponent<CharStatus> ();
		GameObject bullet = (GameObject)Instantiate (Resources.Load ("Prefabs/bullet"));
		UI2DSprite bs = bullet.GetComponent<UI2DSprite>();
		// Flight durations: the default and the laser rifle take twice World._FIGHT_SPEED, the
		// bola four times and the grenade six times, so larger factors fly slower.
		float bulletspeed = World._FIGHT_SPEED * 2;
		switch (weaponName) {
		case "laser rifle":
			bs.sprite2D = laser;
			bs.MakePixelPerfect ();
			break;
		case "grenade":
			bs.sprite2D = grenade;
			bs.MakePixelPerfect ();
			bulletspeed = World._FIGHT_SPEED * 6;
			break;
		case "bola":
			bs.sprite2D = bola;
			bs.MakePixelPerfect ();
			bulletspeed = World._FIGHT_SPEED * 4;
			break;
		}
		bullet.name = "bullet";
		bullet.transform.parent = opposite.parent;
		bullet.transform.localPosition = fighter.localPosition;
		// Bullets heading to a positive x keep their sprite as is, and the rest are mirrored to
		// point left.
		if (pos.x > 0) {
			bullet.transform.localScale = Vector3.one;
		} else {
			bullet.transform.localScale = new Vector3 (-1, 1, 1);
		}

		// The bullet is destroyed before the flags are checked, so it never lingers after a
		// decided fight.
		TweenDelegate.TweenCallback callb = delegate() {
			Destroy (bullet);
			if (won || dead) {
				return;
			}
			float hp = enemy.hp;
			string text = string.Empty;
			// Zero damage stuns the target for STUN_DURATION seconds by showing its "stun" child
			// and setting CharStatus.stunned. If the stun child is already showing, the hit does
			// nothing, not even the callback.
			if (dmg == 0) {
				GameObject stunbomb = SpongeUtils.getChildGameObject(opposite,"stun",true);
				// The stun check relies on getChildGameObject returning the stun child; the code
				// does not check it for null.
				if(stunbomb.activeInHierarchy){
					return;
				}
				stunbomb.SetActive(true);

				// A stunned player also loses every combat button until the stun ends, when
				// makeAllBtnEnable(true) restores the affordable ones.
				if (fighter.gameObject.name == "enemy") {
					makeAllBtnEnable (false);
				}
				enemy.stunned = true;
				HOTween.Kill(stunbomb.transform);
				// A same-value tween on the stun child works as a 3 s timer. It is killed first so
				// the timer starts over from the beginning.
				HOTween.To(stunbomb.transform, STUN_DURATION, new TweenParms().Prop("localPosition",stunbomb.transform.localPosition).OnComplete(delegate(){
					stunbomb.SetActive(false);

					if (fighter.gameObject.name == "enemy") {
						makeAllBtnEnable (true);
					}
					enemy.stunned = false;
				}));
			} else if (dmg < 0) {
				text = GameManager.Instance.getString("miss");
				dmg = 0;
				GameManager.Instance.Effect_sound(missSound);
			} else {
				text = "-" + Math.Round((double)dmg);
				hp = hp - dmg < 0 ? 0 : hp - dmg;
				enemy.hp = hp;
				if (fighter.gameObject.name == "enemy") {
					setHp (hp);
				}
				updateFighterDiv (opposite);
				makeOppositeAttacked (opposite, weaponName);
			}
			if (text.Length > 0) {
				drawFloatText (text, opposite);
			}
			callback();
		};
		TweenParms parms;
		// Grenades and bolas fly a curved two-point path. From an attacker at x = -180 the target
		// is 240, the path rises through (-20, y + 100) for a grenade or y + 80 for a bola, and it
		// lands at 210.
		if (weaponName == "grenade") {
			Vector3[] arcs = new Vector3[2];
			arcs [0] = pos;
			arcs [0].y += 100;
			arcs [1] = pos;
			if (fighter.gameObject.name == "wanderer") {
				arcs[0].x -= 260;
				arcs[1].x -= 30;
			} else {
				arcs[0].x += 260;
				arcs[1].x += 30;
			}
			parms = new TweenParms ().Prop ("localPosition", new PlugVector3Path (arcs,PathType.Curved)).Ease (EaseType.Linear).OnComplete (callb);
		} else if (weaponName == "bola") {
			Vector3[] arcs = new Vector3[2];
			arcs [0] = pos;
			arcs [0].y += 80;
			arcs [1] = pos;
			if (fighter.gameObject.name == "wanderer") {
				arcs[0].x -= 260;
				arcs[1].x -= 30;
			} else {
				arcs[0].x += 260;
				arcs[1].x += 30;
			}
			parms = new TweenParms ().Prop ("localPosition", new PlugVector3Path (arcs,PathType.Curved)).Ease (EaseType.Linear).OnComplete (callb);
			// Both branches spin the bola two full turns, each taking half the flight, so the spin
			// ends as it lands.
			if (fighter.gameObject.name == "wanderer") {
				TweenParms p = new TweenParms ().Prop ("localRotation", new Vector3(0,0,-360),true).Ease (EaseType.Linear).Loops(2);
				HOTween.To (bullet.transform, bulletspeed/2, p);
			} else {
				TweenParms p = new TweenParms ().Prop ("localRotation", new Vector3(0,0,-360),true).Ease (EaseType.Linear).Loops(2);
				HOTween.To (bullet.transform, bulletspeed/2, p);
			}
		} else {
			parms = new TweenParms ().Prop ("localPosition", pos).Ease (EaseType.Linear).OnComplete (callb);
		}
		// The flight itself. Its completion callback applies the result.
		HOTween.To (bullet.transform, bulletspeed, parms);
	}

	/// <summary>
	/// Sets a fighter's health bar fill to hp / maxHp and its label to floored values, for example
	/// 37.6 of 120 shows 37/120 and fills 0.313.
	/// </summary>
	void updateFighterDiv(Transform fighter){
		CharStatus stat = fighter.GetComponent<CharStatus> ();
		fighter.Find ("HP").GetComponent<HealthBar> ().fillAmount = stat.hp / stat.maxHp;
		fighter.Find ("HP/text").GetComponent<UILabel> ().text = Math.Floor (stat.hp) + "/" + Math.Floor (stat.maxHp);
	}

	/// <summary>
	/// Flashes the hit fighter red for 0.2 s. After 0.04 s it shows the child named after the
	/// weapon, or the generic "attacked" child when no such child exists.
	/// </summary>
	void makeOppositeAttacked(Transform fighter, string weaponName){
		UI2DSprite fighterImage = fighter.Find ("Image").GetComponent<UI2DSprite> ();
		fighterImage.color = Color.red;
		HOTween.To (transform, 0.2f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			fighterImage.color = Color.white;
		}));

		GameObject effect = SpongeUtils.getChildGameObject(fighter,weaponName,true);
		if (effect != null) {
			HOTween.To (transform, 0.04f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
				effect.SetActive (true);
				
			}));
		} else {
			SpongeUtils.getChildGameObject (fighter, "attacked", true).SetActive (true);
		}
	}

	/// <summary>
	/// Handles a win. It disables the buttons and sets won at once, plays a death sound after 1 s,
	/// and slides the enemy off screen. It then hides combat and opens the loot screen. The win
	/// itself is counted later, in leaveBtn.
	/// </summary>
	void winFight(){
		if (won || dead) {
			return;
		}

		// The death sound depends on the opponent's fighter: the dragons, goblin, golem and yeti
		// have their own, and every other fighter uses enemy_death.
		HOTween.To (transform, 1f, new TweenParms ().Prop ("localPosition", transform.localPosition).OnComplete (delegate() {
			string sound = "enemy_death";
			if(pvp_enemyname == "blue dragon" || pvp_enemyname == "red dragon" || pvp_enemyname == "white dragon"){
				sound = "dragon_death";
			} else if(pvp_enemyname == "goblin"){
				sound = "goblin_death";
			} else if(pvp_enemyname == "golem" || pvp_enemyname == "yeti"){
				sound = "golem_death";
			}
			AudioClip deathSound = Resources.Load ("Sounds/" + sound, typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound (deathSound);
		}));
		makeAllBtnEnable (false);
		won = true;
		HOTween.Kill (enemyT);

		// The enemy snaps to x = 180. After 1 s it moves over 1.2 s right to x = 600 for mystery
		// man and yeti, or down to y = -440 for every other fighter.
		Vector3 dest = enemyT.localPosition;
		dest.x = 180;
		enemyT.localPosition = dest;
		if (pvp_enemyname == "mystery man" || pvp_enemyname == "yeti") {
			dest.x = 600;
		} else {
			dest.y = -440;
		}
		// register the callback
		HOTween.To (enemyT, 1.2f, new TweenParms ().Prop ("localPosition", dest).Ease (EaseType.Linear).Delay(1.0f).OnComplete (delegate() {
			// Calls World.contaminated() and then fills the loot popup once the exit animation
			// ends.
			combatPopUp.SetActive (false);
			World.contaminated();
			startStory ();

		}));
	}

	/// <summary>
	/// Rolls each loot entry independently against its chance. A success creates a
	/// "loot_&lt;key&gt;" button holding a count of Random.Range(min, max + 1) cast to int, and the
	/// button calls getLoot.
	/// </summary>
	void drawLoot(UITable btns, Dictionary<string,lootParam> lootList){
		foreach (string key in lootList.Keys) {
			lootParam param = lootList [key];
			if (UnityEngine.Random.value < param.chance) {
				
				// The count is shown in the label and kept in numLeft, which getLoot lowers as
				// items are taken.
				int num = (int)UnityEngine.Random.Range(param.min, param.max + 1);
				GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
				go.name = "loot_" + key;
				NGUIBtn btn = go.GetComponent<NGUIBtn> ();
				btn.target = gameObject;
				btn.message = "getLoot";
				btn.numLeft = num;
				
				go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(key) + "(" + num + ")";
				go.transform.parent = btns.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
			}
		}
	}


	/// <summary>
	/// Drop-menu choice: unpacks the button's count of its item to make room. The dropped amount
	/// goes into the loot list, either added to the existing loot button for that key or as a new
	/// one at the top. Then the drop menu closes and the supplies are refreshed.
	/// </summary>
	void dropStuff(GameObject btn){
		string key = btn.name;
		long num = btn.GetComponent<NGUIBtn> ().num;
		// The loot list's "buttons" table sits six parents above the drop button, so this path and
		// the Destroy below depend on the dropMenu prefab's nesting.
		Transform exist = btn.transform.parent.parent.parent.parent.parent.parent.Find ("buttons/loot_" + key);
		if (exist != null) {
			long numLeft = exist.GetComponent<NGUIBtn>().numLeft + num;
			exist.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(key) + "(" + numLeft + ")";
			exist.GetComponent<NGUIBtn>().numLeft = (int)numLeft;
		} else {
			UITable btns = btn.transform.parent.parent.parent.parent.parent.parent.Find ("buttons").GetComponent<UITable> ();
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
			go.name = "loot_" + key;
			NGUIBtn buttn = go.GetComponent<NGUIBtn> ();
			buttn.target = gameObject;
			buttn.message = "getLoot";
			buttn.numLeft = (int)num;
			
			go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(key) + "(" + num + ")";
			go.transform.parent = btns.transform;
			go.transform.SetAsFirstSibling ();
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			btns.Reposition ();
			exist = buttn.transform;
		}

		// Dropped items leave the pack but stay in the loot list, so the player can take them back
		// later.
		GameManager.Instance.addPvpitems (key, -num, true);
		Destroy (btn.transform.parent.parent.parent.parent.parent.gameObject);

		updateSupplies ();
	}

	/// <summary>
	/// Takes one unit of a loot item per tap if it fits. If it does not fit, a drop menu offers,
	/// for each other packed item, how many to drop to make room.
	/// </summary>
	void getLoot(GameObject btn){
		// Strips the 5-character "loot_" prefix to get the item key.
		string key = btn.name.Substring(5);
		UITable btns = btn.transform.parent.GetComponent<UITable>();
		if (btn.GetComponent<NGUIBtn> ().numLeft > 0) {
			float weight = PathTap.getWeight (key);
			float free = getFreeSpace ();
			int numLeft = btn.GetComponent<NGUIBtn> ().numLeft;
			// Example: a weight-1 item with 1.5 free is packed and numLeft goes from 3 to 2.
			if (weight <= free) {
				int num = btn.GetComponent<NGUIBtn> ().numLeft;
				num--;
				btn.GetComponent<NGUIBtn> ().numLeft = numLeft = num;
				if (num == 0) {
					// DestroyImmediate removes the last-taken button at once, so the Reposition
					// right after no longer lays it out.
					DestroyImmediate (btn);
					btns.Reposition ();
				} else {
					btn.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(key) + "(" + num + ")";
				}
				GameManager.Instance.addPvpitems (key, 1, true);
				updateSupplies ();

				weight = PathTap.getWeight(key);
				free = getFreeSpace ();

			} else if(weight > free && numLeft > 0) {
				// The drop menu goes next to the loot table and keeps the prefab's own local
				// position.
				GameObject dropMenu = (GameObject)Instantiate (Resources.Load ("Prefabs/dropMenu"));
				dropMenu.name = "dropMenu";
				Vector3 newPos = dropMenu.transform.localPosition;
				dropMenu.transform.parent = btns.transform.parent;
				dropMenu.transform.localScale = Vector3.one;
				dropMenu.transform.localPosition = newPos;
				NGUITools.MarkParentAsChanged(dropMenu);

				dropMenu.transform.Find ("Child/Title/CloseBtn").GetComponent<SpongeBtn> ().target = gameObject;

				UITable t = dropMenu.transform.Find ("Child/menu/SubPanel/Table").GetComponent<UITable>();
				foreach (string key2 in GameManager.Instance.pvpitems.Keys) {
					if (key == key2) {continue;}

					float weight2 = PathTap.getWeight (key2);
					if (weight2 > 0) {
						// Units to drop are ceil(shortfall / that item's weight), capped at the
						// packed count. Example: a loot item of weight 2 with 0.5 free, against a
						// packed item of weight 1, gives ceil(1.5) = 2. Weightless items are
						// skipped because dropping them frees nothing.
						int dropCount = (int)Mathf.Ceil ((weight - free) / weight2);
						if (dropCount > GameManager.Instance.getPvpitems (key2)) {
							dropCount = (int)GameManager.Instance.getPvpitems (key2);
						}

						if (dropCount > 0) {
							GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
							go.name = key2;
							NGUIBtn btn2 = go.GetComponent<NGUIBtn> ();
							btn2.target = gameObject;
							btn2.message = "dropStuff";
							
							go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString(key2) + " x" + dropCount;
							go.transform.parent = t.transform;
							go.transform.localScale = Vector3.one;
							go.transform.localPosition = Vector3.zero;
							btn2.num = dropCount;
							
							go.AddComponent<UIDragScrollView> ().scrollView = t.transform.parent.GetComponent<UIScrollView> ();
						}
					}
				}
				t.Reposition ();
				// When nothing can be dropped, the menu is removed straight away and the tap does
				// nothing visible.
				if (t.transform.childCount == 0) {
					Destroy (dropMenu);
				}
			}
		}
	}

	/// <summary>
	/// Close handler: removes the popup three parents above the pressed button.
	/// </summary>
	void PopUpDelete(GameObject g){
		Destroy (g.transform.parent.parent.parent.gameObject);
	}

	/// <summary>
	/// Opens the shop popup, with the MaterialFirst flag set before Init.
	/// </summary>
	void ShopClick(GameObject g){
		Shop_Popup.MaterialFirst = true;
		Shop_Popup.gameObject.SetActive (true);
		Shop_Popup.Init(true);
	}

	/// <summary>
	/// Opens the post-win loot screen. battle_start is cleared first, so Escape and pausing no
	/// longer count as a loss. It rolls a fixed loot table and adds a "leave" button after the loot
	/// buttons.
	/// </summary>
	void startStory(){
		// Each entry below is min, max and chance. Cured meat and teeth always drop; crystal has
		// the lowest chance, 0.06.
		battle_start = false;
		UITable btns = worldEventPopUp.transform.Find ("Child/buttons").GetComponent<UITable>();
		Dictionary<string,lootParam> items = new Dictionary<string, lootParam>();
		lootParam param;
		param = new lootParam ();
		param.min = 1;
		param.max = 3;
		param.chance = 1f;
		items.Add ("cured meat", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 1;
		param.chance = 0.3f;
		items.Add ("medicine", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 2;
		param.chance = 0.3f;
		items.Add ("red stone",param);
		param = new lootParam ();
		param.min = 1;
		param.max = 2;
		param.chance = 0.4f;
		items.Add ("gold", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 3;
		param.chance = 1f;
		items.Add ("teeth", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 5;
		param.chance = 0.5f;
		items.Add ("bullets", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 1;
		param.chance = 0.1f;
		items.Add ("energy cell", param);	
		param = new lootParam ();
		param.min = 1;
		param.max = 3;
		param.chance = 0.3f;
		items.Add ("dragon herb", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 1;
		param.chance = 0.2f;
		items.Add ("bola", param);
		param = new lootParam ();
		param.min = 1;
		param.max = 1;
		param.chance = 0.06f;
		items.Add ("crystal", param);
		// The loot buttons go into the same table as the leave button, so they are laid out
		// together by the Reposition below.
		drawLoot (btns, items);

		GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/eventBtn"));
		go.name = "leave";
		NGUIBtn btn = go.GetComponent<NGUIBtn> ();
		btn.target = gameObject;
		btn.message = "leaveBtn";
		go.GetComponentInChildren<UILabel> ().text = GameManager.Instance.getString("leave");
		go.transform.parent = btns.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		btns.Reposition ();
	}

	/// <summary>
	/// Leaving after a win returns the packed items and loot to the store and records the win. It
	/// updates the leaderboard score (wins × 3 + losses), sends achievements at exactly 10 and 100
	/// wins, and reloads the PvP scene.
	/// </summary>
	void leaveBtn(GameObject g){
		restorePvpItemsToStore ();

		GameManager.Instance.addGame ("win", 1);
		long iscore = GameManager.Instance.getGame ("win") * 3 + GameManager.Instance.getGame ("loss");
		GameManager.Instance.ToMobileNative ("leader5", iscore.ToString ());

		// The achievements are sent only on the exact counts, so they fire once as the count
		// passes each value.
		if (GameManager.Instance.getGame ("win") == 10) {
			GameManager.Instance.ToMobileNative ("achieve", "11");
		} else if (GameManager.Instance.getGame ("win") == 100) {
			GameManager.Instance.ToMobileNative ("achieve", "12");
		}
		Resources.UnloadUnusedAssets ();
		GC.Collect ();
		SceneManager.LoadScene ("PvP");
	}

	/// <summary>
	/// Adds every packed count back to the store, which cancels startCombat's deduction and adds
	/// looted items. Crystal instead goes to goldnum. Carryable keys stay in pvpitems as the next
	/// fight's loadout, and all other keys are removed, then the result is saved.
	/// </summary>
	void restorePvpItemsToStore(){
		Dictionary<string,long> packed = new Dictionary<string,long>(GameManager.Instance.pvpitems);
		// Uses a copy of the dictionary because entries are removed while looping.
		foreach (string key in packed.Keys) {
			if(key == "crystal"){
				GameManager.Instance.addGame ("goldnum", GameManager.Instance.getPvpitems (key));
				GameManager.Instance.pvpitems.Remove (key);
			} else {
				GameManager.Instance.addStore (key, GameManager.Instance.getPvpitems (key));
				// Carryable items stay packed while also being in the store, which matches Start's
				// rule that the store holds at least the packed count.
				if (Pvp_carryable.ContainsKey (key) == false) {
					GameManager.Instance.pvpitems.Remove (key);
				}
			}
		}
		EncryptedPlayerPrefs.SetString("pvpitems",Json.Serialize(GameManager.Instance.pvpitems));
	}

	/// <summary>
	/// Sending the app to the background during a fight counts as a loss, so a fight cannot be
	/// paused or escaped this way.
	/// </summary>
	public void OnApplicationPause(bool pause) {
		if (pause) {
			if (battle_start) {
				die();
			}
		}
	}
}
