/*
 * Runs the overworld of a stage. It builds random encounters and building setpieces from per-stage
 * XML resources, loads or rebuilds the tile map and explored mask kept as JSON in
 * EncryptedPlayerPrefs, reveals tiles around the player, lays roads and saves progress when a trip
 * ends. Map state lives in GameManager.Instance.map and mask as flat lists indexed x + y *
 * MAP_WIDTH. These are shared through the static curPos, VILLAGE_POS, MAP_WIDTH and MAP_HEIGHT, so
 * readMap must set the dimensions before any indexing method runs. Many instance methods cast this
 * to WorldScene, so the component is expected to be one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Xml;
using System.IO;
using System.Globalization;

public class World : MonoBehaviour
{
	/// <summary>
	/// Built by readMap for the current stage; its mapSize sets MAP_WIDTH and MAP_HEIGHT, and its
	/// first layer seeds a fresh map.
	/// </summary>
	public TileMap tileMap;

	/// <summary>
	/// Random fights read from the stage's terrain XML. Each entry has a single "start" combat
	/// scene and an isAvailable test that is evaluated against the player's position at the moment
	/// it is called.
	/// </summary>
	protected List<EventParam> Encounters = new List<EventParam>();
	/// <summary>
	/// Multi-scene building events from the stage's building XML, keyed by the building attribute.
	/// Keys must be unique across the file because Dictionary.Add throws on a repeat.
	/// </summary>
	protected Dictionary<string, EventParam> Setpieces = new Dictionary<string, EventParam>();
	
	/// <summary>
	/// Water capacity with no container; getMaxWater adds the bonus of the best container owned.
	/// </summary>
	private static int BASE_WATER = 10;
	/// <summary>
	/// Health before the armour bonus and contamination scaling in getMaxHealth.
	/// </summary>
	private static int BASE_HEALTH = 10;
	/// <summary>
	/// Starting hit chance; getHitChance adds perk and accuracy bonuses to it without capping at 1.
	/// </summary>
	private static float BASE_HIT_CHANCE = 0.8f;
	/// <summary>
	/// Base heal per meat, doubled by the gastronome perk in meatHeal.
	/// </summary>
	private static int MEAT_HEAL = 8;
	public static int MEDS_HEAL = 20;
	
	/// <summary>
	/// Manhattan radius revealed by lightMap, doubled when the scout perk is present.
	/// </summary>
	private int LIGHT_RADIUS = 2;
	//ratio of moves to resource use
	protected int MOVES_PER_FOOD = 2;
	protected int MOVES_PER_WATER = 1;
	
	protected float FIGHT_CHANCE = 0.2f;
	//number of turns before the wanderer gets an attack
	protected int FIGHT_DELAY = 3; 
	
	//location of the village
	protected static IVector2 VILLAGE_POS;
	
	//dimensions of the world map
	public static int MAP_WIDTH;
	public static int MAP_HEIGHT;
	public static int TILE_SIZE = 64;
	public static float _FIGHT_SPEED = 0.1f;
	public static float _EAT_COOLDOWN = 5.0f;
	public static float _MEDS_COOLDOWN = 7.0f;
	public static float STUN_DURATION = 4f;
	
	//world landmarks
	protected bool sulphurmine = false;
	protected bool ironmine = false;
	protected bool coalmine = false;
	protected bool icevolcano = false;
	protected bool dragon = false;
	
	/// <summary>
	/// Searched by getStageData for an entry whose scene equals a building key, and that entry's
	/// label becomes the setpiece title.
	/// </summary>
	protected Dictionary<string, tileParam> LANDMARKS = new Dictionary<string, tileParam>();
	
	protected List<bool> usedOutposts = new List<bool>();
	/// <summary>
	/// Player tile. It is static so the static helpers getDistance and getTerrain, and the road and
	/// dungeon methods, all read the same position.
	/// </summary>
	public static IVector2 curPos = IVector2.zero;

	/// <summary>
	/// Current water, kept at or below getMaxWater by setWater.
	/// </summary>
	public int water;

	protected int foodMove;
	protected int waterMove;
	protected int fightMove;
	protected float plyerhealth;
	
	//ordering of events
	protected List<EventParam> eventStack = new List<EventParam>();
	
	//status effects
	protected bool starvation; //true when out of food
	protected bool thirst; //true when out of water
	protected bool won = false;
	public bool dead = false;
	/// <summary>
	/// Set and cleared only by checkDanger, which returns true on each flip.
	/// </summary>
	public bool danger;
	
	protected string activeScene;

	//timer for enemy attacks
	protected Holoville.HOTween.Tweener _enemyAttackTimer;
	
	//tile mask
	public List<bool> lightmask = new List<bool>();
	/// <summary>
	/// Tile objects indexed [x, y]; drawRoad creates a missing entry through makeOneTile before
	/// changing its image.
	/// </summary>
	protected GameObject[,] tileList;
	
	/// <summary>
	/// Raised by clearDungeon and by the "drawRoad" onLoad token; drawRoad lowers it again when it
	/// runs.
	/// </summary>
	protected bool b_drawRoad;
	protected long reviveNum;
	protected long oldCuredmeatNum;

	/// <summary>
	/// Weapon table keyed by item name. Ranged entries carry a cost dictionary of store item name
	/// to count, such as one "bullets" for the rifle, while melee and unarmed entries leave cost
	/// unset.
	/// </summary>
	public static Dictionary<string, weaponParam> Weapons = new Dictionary<string, weaponParam>() {
		{ "fists",         new weaponParam { type = "unarmed", damage = 1, cooldown = 2 } },
		{ "bone spear",    new weaponParam { type = "melee", damage = 2, cooldown = 2 } },
		{ "iron sword",    new weaponParam { type = "melee", damage = 4, cooldown = 2 } },
		{ "steel sword",   new weaponParam { type = "melee", damage = 6, cooldown = 2 } },
		{ "bayonet",       new weaponParam { type = "melee", damage = 8, cooldown = 2 } },
		{ "rifle",         new weaponParam {
				type = "ranged",
				damage = 10,
				cooldown = 1,
				cost = new Dictionary<string, long> { { "bullets", 1 } }
			}
		},
		{ "laser rifle",   new weaponParam {
				type = "ranged",
				damage = 25,
				cooldown = 3,
				cost = new Dictionary<string, long> { { "energy cell", 1 } }
			}
		},
		{ "grenade",       new weaponParam {
				type = "ranged",
				damage = 20,
				cooldown = 5,
				cost = new Dictionary<string, long> { { "grenade", 1 } }
			}
		},
		{ "bola",       new weaponParam {
				type = "ranged",
				damage = 0,
				cooldown = 2,
				cost = new Dictionary<string, long> { { "bola", 1 } }
			}
		},
	};
	
	/// <summary>
	/// Maps a terrain name used in the terrain XML to the one-character symbol stored in the map;
	/// any other name falls to the default branch.
	/// </summary>
	public string getTerrainSymbol (string t)
	{
		switch (t)
		{
		case "FOREST":
			return    ";";
		case "BARRENS":
			return    ".";
		case "FIELD":
			return    ",";
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Substring test, so any enemy name that contains one of the three words, such as "masked
	/// soldier", counts as ranged.
	/// </summary>
	public bool israngedEnemy(string e) {
		if (e.Contains ("soldier") || e.Contains ("sniper") || e.Contains ("commando")) {
			return true;
		}
		return false;
	}
	
	public void getStageData() {

		// Ten stages share a chapter folder: stage 10 gives (9 / 10) + 1 = 1 and stage 11 gives
		// (10 / 10) + 1 = 2, so stage 11 loads Map/chapter2/terrain_11.
		int chapter = (int)(((GameManager.Instance.currentstage - 1) / 10)+1);
		string mapath = "Map/chapter" + chapter.ToString() + "/terrain_" + GameManager.Instance.currentstage.ToString();
		// Resources.Load returns null for a missing asset, and reading .text then throws before
		// any parsing starts.
		TextAsset gameMapXmlAsset = (TextAsset)Resources.Load(mapath, typeof(TextAsset));
		XmlTextReader gameMapreader = new XmlTextReader(new StringReader(gameMapXmlAsset.text));
		// Reads forward through every node. Only elements named "t", in any letter case, become
		// encounters; all other nodes are skipped.
		while (gameMapreader.Read ()) {
			if (gameMapreader.NodeType == XmlNodeType.Element && gameMapreader.Name.ToLower().Equals("t")) {
				EventParam encounter = new EventParam();
				try {
					float min = 0;
					float max = 0;
					string terrain=string.Empty;
					// isAvailable holds '&'-separated pairs such as min=3&max=8&terrain=FOREST.
					// Each piece is classified by substring and takes the text after its first
					// '=', and a key left out keeps min or max at 0 or terrain empty.
					string conditions = gameMapreader.GetAttribute("isAvailable");
					string[] conditionarr = conditions.Split ('&');
					for (int i=0;i<conditionarr.Length;i++) {
						if (conditionarr[i].Contains("min")) {
							min = float.Parse (conditionarr[i].Split ('=')[1], CultureInfo.InvariantCulture);
						}
						if (conditionarr[i].Contains("max")) {
							max = float.Parse (conditionarr[i].Split ('=')[1], CultureInfo.InvariantCulture);
						}
						if (conditionarr[i].Contains("terrain")) {
							terrain = conditionarr[i].Split ('=')[1];
						}
					}
					// The delegate captures min, max and terrain and reads the player's position
					// each time it runs, so availability changes as the player moves. With min 3
					// and max 8 it is true at distances 4 through 8 but not at 3, and only on
					// tiles whose first character equals the symbol for the terrain name.
					encounter.isAvailable = delegate () { 
						return getDistance() > min && getDistance() <= max && getTerrain() == getTerrainSymbol(terrain);
					};
					encounter.scenes = new Dictionary<string, scenesParam>();

					// Every encounter is combat: a single scene named "start" whose stats are read
					// straight from the element.
					scenesParam sp = new scenesParam();
					sp.combat = true;
					sp.enemy = gameMapreader.GetAttribute("enemy");
					// The enemy name doubles as the encounter title, which the catch popup below
					// prints.
					encounter.title = sp.enemy;
					sp.ranged = israngedEnemy(sp.enemy);
					// damage, hit and attackDelay parse with the invariant culture, so "0.5" reads
					// the same under any device locale; health is an integer. A missing attribute
					// makes Parse throw, which the catch below reports.
					sp.damage = float.Parse (gameMapreader.GetAttribute("damage"), CultureInfo.InvariantCulture);
					sp.hit = float.Parse (gameMapreader.GetAttribute("hit"), CultureInfo.InvariantCulture);
					sp.attackDelay = float.Parse (gameMapreader.GetAttribute("attackDelay"), CultureInfo.InvariantCulture);
					sp.health = int.Parse (gameMapreader.GetAttribute("health"));
					sp.loot = new Dictionary<string, lootParam>();
					// Loot lines are newline-separated, each "item:min=1&max=3&chance=0.5". The
					// part before ':' becomes the key, so one enemy cannot list the same item
					// twice without Dictionary.Add throwing.
					string loot = gameMapreader.GetAttribute("loot");
					string[] loots = loot.Split('\n');
					for (int i=0;i<loots.Length;i++){
						string[] loots2 = loots[i].Split (':');
						lootParam sl = new lootParam();

						// Keys missing from a loot line leave that field at its default value.
						string[] ls = loots2[1].Split ('&');
						for (int j=0;j<ls.Length;j++) {
							if (ls[j].Contains("min")) {
								sl.min = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
							}
							if (ls[j].Contains("max")) {
								sl.max = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
							}
							if (ls[j].Contains("chance")) {
								sl.chance = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
							}
						}
						sp.loot.Add (loots2[0], sl);
					}
					encounter.scenes.Add ("start", sp);
					Encounters.Add (encounter);
				} catch( System.Exception ) {
					// Any parse failure shows a popup naming the terrain file and the title read
					// so far, then rethrows so loading stops. localPosition is saved before
					// parenting to the camera and restored after, so the popup keeps its prefab
					// offset relative to the camera instead of its old world position.
					GameObject alert = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
					Vector3 savedpos = alert.transform.localPosition;
					alert.transform.parent = Camera.main.transform;
					alert.transform.localScale = Vector3.one;
					alert.transform.localPosition = savedpos;			
					alert.transform.Find("Child/Label").GetComponent<UILabel>().text= "Error : " + "terrain_" + GameManager.Instance.currentstage.ToString() + ".xml" + "\n" + " title:" + encounter.title;
					throw;
				}
			}
		}

		// Same chapter folder, building file. Its "t" elements are read in order: an element with
		// a building attribute opens a new setpiece and is also that setpiece's first scene, and
		// the elements after it without that attribute add more scenes to the same setpiece.
		mapath = "Map/chapter" + chapter.ToString() + "/building_" + GameManager.Instance.currentstage.ToString();
		gameMapXmlAsset = (TextAsset)Resources.Load(mapath, typeof(TextAsset));
		gameMapreader = new XmlTextReader(new StringReader(gameMapXmlAsset.text));
		EventParam setpiece = null;
		string bkey = null;
		while (gameMapreader.Read ()) {
			if (gameMapreader.NodeType == XmlNodeType.Element && gameMapreader.Name.ToLower().Equals("t")) {
				string bld = gameMapreader.GetAttribute("building");
				if( bld != null)
				{
					// The previous setpiece is finished when the next building begins; the last
					// one is stored after the loop.
					if (setpiece != null && bkey != null ) {
						Setpieces.Add (bkey, setpiece);
					}
					bkey = bld;
					setpiece = new EventParam();
					// The title comes from the first LANDMARKS entry whose scene equals the
					// building key; with no match the title stays unset.
					foreach (string key in LANDMARKS.Keys) {
						if (LANDMARKS[key].scene == bkey) {
							setpiece.title = LANDMARKS[key].label;
							break;
						}
					}
					
					setpiece.scenes = new Dictionary<string, scenesParam>();
				}
				scenesParam sp = new scenesParam();
				
				string sc = gameMapreader.GetAttribute("scene");
				
				try { 
					// getSceneText returns null for an unknown building and scene pair, which
					// leaves text unset rather than creating an array. Known texts split on '\n'
					// into one entry per line.
					string st = getSceneText (bkey, sc);
					if (st!=null) {
						sp.text = st.Split ('\n');
					}

					// Only the element that opens a building gets the arrival notification.
					if (bld != null) {
						sp.notification = getBuildingText (bld);
					}

					sp.enemy = gameMapreader.GetAttribute("enemy");
					// Unlike encounters, combat is optional here. Without an enemy attribute the
					// scene is not combat and its stats stay at their defaults.
					if (sp.enemy != null) {
						sp.combat = true;
						sp.ranged = israngedEnemy(sp.enemy);
						sp.damage = float.Parse (gameMapreader.GetAttribute("damage"), CultureInfo.InvariantCulture);
						sp.hit = float.Parse (gameMapreader.GetAttribute("hit"), CultureInfo.InvariantCulture);
						sp.attackDelay = float.Parse (gameMapreader.GetAttribute("attackDelay"), CultureInfo.InvariantCulture);
						sp.health = int.Parse (gameMapreader.GetAttribute("health"));
					}

					// Same loot format as the terrain file, but the attribute may be absent.
					string loot = gameMapreader.GetAttribute("loot");
					if (loot != null) {
						sp.loot = new Dictionary<string, lootParam>();
						string[] loots = loot.Split('\n');
						for (int i=0;i<loots.Length;i++){
							string[] loots2 = loots[i].Split (':');
							lootParam sl = new lootParam();
							
							string[] ls = loots2[1].Split ('&');
							for (int j=0;j<ls.Length;j++) {
								if (ls[j].Contains("min")) {
									sl.min = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
								}
								if (ls[j].Contains("max")) {
									sl.max = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
								}
								if (ls[j].Contains("chance")) {
									sl.chance = float.Parse (ls[j].Split ('=')[1], CultureInfo.InvariantCulture);
								}
							}
							sp.loot.Add (loots2[0], sl);
						}
					}
					
					// onLoad lists newline-separated tokens. Each known token appends a delegate
					// to sp.onLoad, so several tokens run in listed order when the scene loads,
					// and unknown tokens are ignored without error.
					string onLoad = gameMapreader.GetAttribute("onLoad");
					if (onLoad != null) {
						string[] conds = onLoad.Split ('\n');

						foreach (string c in conds)
						{
							switch( c )
							{							
							// The cast to WorldScene happens when the delegate runs, not while
							// parsing.
							case "useOutpost":
								sp.onLoad += delegate() {
									((WorldScene)this).useOutpost ();
								};
								break;
								
							case "markVisited":
								sp.onLoad += delegate() {
									((WorldScene)this).markVisited ();
								};
								break;
								
							case "gastronome":
								sp.onLoad += delegate() {
									GameManager.Instance.addPerk ("gastronome");
								};
								break;
								
							case "clearDungeon":
								sp.onLoad += delegate() {
									((WorldScene)this).clearDungeon ();
								};
								break;
								
							case "cityCleared":
								sp.onLoad += delegate() {
									GameManager.Instance.setGame ("cityCleared", 1);
								};
								break;
								
							// Refills water to the current maximum, which setWater would cap
							// anyway, then notifies the player.
							case "setWater":
								sp.onLoad += delegate() {
									setWater (getMaxWater ());
									// update scene
									((WorldScene)this).notify("water replenished");
								};
								break;
								
							case "drawRoad":
								sp.onLoad += delegate() {
									b_drawRoad = true;
								};
								break;
								
							// The landmark flags set by these tokens become buildings only when
							// goHome runs at the end of the trip.
							case "sulphurmine":
								sp.onLoad += delegate() {
									sulphurmine = true;
								};
								break;
								
							case "coalmine":
								sp.onLoad += delegate() {
									coalmine = true;
								};
								break;
								
							case "ironmine":
								sp.onLoad += delegate() {
									ironmine = true;
								};
								break;
								
							case "dragon":
								sp.onLoad += delegate() {
									dragon  = true;
								};
								break;
								
							// collectStores makes its own chance roll, so this token may add
							// nothing.
							case "collectStores":
								sp.onLoad += delegate() {
									collectStores ();
								};
								break;

							case "makegold":
								sp.onLoad += delegate() {
									GameManager.Instance.setGame ("makegold", 1);
								};
								break;

							case "icevolcano" :
								sp.onLoad += delegate() { 
									icevolcano = true;
								};
								break;
							}
						}
					}	

					// buttons is required: a missing attribute makes Split throw inside the try
					// and triggers the popup.
					sp.buttons = new Dictionary<string, Buttons>();
					string btns = gameMapreader.GetAttribute("buttons");

					// Each line is one button made of '/'-separated parts, such as
					// "action=leave/cost:wood=2/nextScene:a2=0.5&a3=0.5". A part is tested for
					// "action", then "cost", then "nextScene", and a part that matches none of
					// these is ignored.
					string[] btn = btns.Split ('\n');
					for (int i = 0; i<btn.Length;i++) {
						string[] btn2 = btn[i].Split ('/');
						string action = string.Empty;
						Buttons sbt = new Buttons();
						for (int j=0;j<btn2.Length;j++) {
							if (btn2[j].Contains ("action")) {
								action = btn2[j].Split('=')[1];
							} else if (btn2[j].Contains ("cost")) {				
								sbt.cost = new Dictionary<string,long>();
								string[] comps = btn2[j].Split(':')[1].Split('&');
								for (int k=0;k<comps.Length;k++) {
									string[] lr = comps[k].Split('=');
									sbt.cost.Add(lr[0], long.Parse(lr[1]));
								}
								
							} else if( btn2[j].Contains ("nextScene")) {		
								// Each nextScene pair maps a scene name to its weight as a float
								// parsed with the invariant culture.
								sbt.nextScene = new Dictionary<string,float>();
								string[] comps = btn2[j].Split(':')[1].Split('&');
								for (int k=0;k<comps.Length;k++) {
									string scn = comps[k].Split('=')[0];
									float prob = float.Parse(comps[k].Split('=')[1], CultureInfo.InvariantCulture);
									sbt.nextScene.Add(scn,prob);
								}
							}
						}
						// Buttons are keyed by their action name, so two buttons with the same
						// action in one scene make Add throw.
						sp.buttons.Add(action,sbt);
					}
					// Scenes are keyed by the scene attribute, so a repeated scene name within one
					// building throws.
					setpiece.scenes.Add (sc, sp);
				} catch( System.Exception ) {
					// Reports the building file, building key and scene name in the popup, then
					// rethrows so loading stops.
					GameObject alert = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
					Vector3 savedpos = alert.transform.localPosition;
					alert.transform.parent = Camera.main.transform;
					alert.transform.localScale = Vector3.one;
					alert.transform.localPosition = savedpos;			
					alert.transform.Find("Child/Label").GetComponent<UILabel>().text= "Error : " + "building_" + GameManager.Instance.currentstage.ToString() + ".xml" + "\n" + "  building:" + bkey + " ,scene : " + sc;

					throw;
				}
			}
		}
		// Stores the last setpiece, which no later building element closed.
		if (setpiece != null && bkey != null ) {
			Setpieces.Add (bkey, setpiece);
		}
	}
	
	/// <summary>
	/// A coroutine that builds the TileMap, yields one frame, then sets the static map size and
	/// loads the saved map and mask for this stage. A saved map whose length differs from MAP_WIDTH
	/// * MAP_HEIGHT, including the "[]" default on a first visit, is replaced. The replacement uses
	/// the tile names of layer 0 and an all-false mask, and both are saved at once. For a 30 by 20
	/// map that is 600 names and 600 false entries.
	/// </summary>
	public IEnumerator readMap(long currentstage) {
		tileMap = new TileMap(currentstage);
		yield return null;
		
		World.MAP_WIDTH = tileMap.mapSize.x;
		World.MAP_HEIGHT = tileMap.mapSize.y;

		// Load map from PlayerPrefs
		GameManager.Instance.map = Json.Deserialize( EncryptedPlayerPrefs.GetString ("map" + currentstage.ToString(), "[]")) as List<object>;
		GameManager.Instance.mask = Json.Deserialize( EncryptedPlayerPrefs.GetString ("mask" + currentstage.ToString(), "[]")) as List<object>;		

		// Only the map length is checked; a stored mask is used as loaded.
		if (GameManager.Instance.map.Count != World.MAP_WIDTH*World.MAP_HEIGHT) {
			// Build map from world description
			GameManager.Instance.map.Clear ();
			GameManager.Instance.mask.Clear ();

			for (int index = 0; index < World.MAP_WIDTH*World.MAP_HEIGHT; ++index)
			{
				// Layer 0 names are copied in index order into the flat map list.
				GameManager.Instance.map.Add(tileMap.layers[0].names[index]);
			}
			for (int index = 0; index < World.MAP_WIDTH*World.MAP_HEIGHT; ++index)
			{
				GameManager.Instance.mask.Add (false);
			}
			
			// Keys are per stage, such as "map3" and "mask3". Saving right away means the next
			// load finds a full-size map and keeps it.
			EncryptedPlayerPrefs.SetString ("map" + currentstage.ToString(), Json.Serialize(GameManager.Instance.map));
			EncryptedPlayerPrefs.SetString ("mask" + currentstage.ToString(), Json.Serialize(GameManager.Instance.mask));
		}
		
	}
	
	/// <summary>
	/// Picks a message only for a change between two different symbols among the three terrain
	/// symbols. The same terrain, roads, buildings or any other pair leave newmessage null, and
	/// nothing is shown.
	/// </summary>
	public void narrateMove(string oldTile, string newTile)
	{
		string newmessage = null;

		switch (oldTile)
		{
		case ";":
			switch (newTile)
			{
			case ",":
				newmessage = "the trees are getting dried, and the yellowed leaves rustle in the wind.";
				break;
			case ".":
				newmessage = "the trees are gone. parched earth and blowing dust are poor replacements.";
				break;
			}
			break;
		case ",":
			switch (newTile)
			{
			case ";":
				newmessage = "trees loom on the horizon. grasses gradually yield to dry branches and fallen leaves.";
				break;
			case ".":    
				newmessage = "the grasses are getting thinner. Soon, only dust remains.";
				break;
			}
			break;
		case ".":
			switch (newTile)
			{
			case ",":
				newmessage = "the land is becoming wasteland. Only the dry breeze blows.";
				break;
			case ";":    
				newmessage = "a wall of gnarled trees rises from the dust. their branches make up skeletal canopies overhead.";
				break;
			}
			break;
		}

		if (newmessage != null) {
			((WorldScene)this).notify(newmessage);
		}
	}
	
	/// <summary>
	/// Clears the whole view mask, then marks every tile within Manhattan distance lightRadius of
	/// (x, y). Each is marked both in lightmask, the current view, and in GameManager's mask, the
	/// lasting explored record. Radius 2 lights 13 tiles and the scout radius of 4 lights 41, when
	/// no map edge cuts the diamond off.
	/// </summary>
	public void lightMap(int x, int y) {
		for (int i=0; i<lightmask.Count;i++) {
			lightmask[i] = false;
		}
		
		//diameter of visual radius calculated using formula
		int lightRadius = LIGHT_RADIUS * (GameManager.Instance.perks.ContainsKey("scout")?2:1);
		
		//set values in mask to true in visual radius
		lightmask[x+y*MAP_WIDTH] = true;
		// For column offset i, the row offset j runs from -(r - |i|) to r - |i|, which keeps |i| +
		// |j| <= r. At r = 2 and i = 1, j covers -1 to 1. Tiles past an edge are skipped, not
		// wrapped.
		for (int i=-lightRadius; i<=lightRadius;i++) {
			for (int j=-lightRadius+Mathf.Abs(i); j<=lightRadius-Mathf.Abs(i);j++) {
				if ((y+j>=0)&&(y+j<MAP_HEIGHT)&&(x+i<MAP_WIDTH)&&(x+i>=0)) {
					lightmask[x+i+(y+j)*MAP_WIDTH] = true;
					GameManager.Instance.mask[x+i+(y+j)*MAP_WIDTH] = true;
				}
			}
		}
	}
	
	public void clearDungeon() {
		// "P" counts as road for findClosestRoad, so a cleared dungeon becomes a target for later
		// roads.
		GameManager.Instance.map[curPos.x+curPos.y*MAP_WIDTH] = "P";
		((WorldScene)this).updateSingleTile(curPos.x, curPos.y, true);
		// Flags that a road should be drawn from this tile; drawRoad resets the flag.
		b_drawRoad = true;
	}
	
	/// <summary>
	/// Draws an L-shaped road from the nearest road tile toward the player. Only terrain tiles
	/// along the path turn into "#", and each changed tile is marked explored and lit in the
	/// field-of-view shadow, which is applied once at the end.
	/// </summary>
	public void drawRoad() {
		b_drawRoad = false;
		// findClosestRoad skips distance zero, so closest can equal curPos only through its
		// VILLAGE_POS fallback; in that case there is nothing to draw.
		IVector2 closest = findClosestRoad(curPos);
		if (Vector2.Distance(closest.toVector2(), curPos.toVector2()) < 1) {
			return;
		}
		int diffX = curPos.x - closest.x;
		int diffY = curPos.y - closest.y;
		
		// stepX and stepY are the signs of the two differences: -1, 0 or 1.
		int stepX = 0;
		if (Mathf.Abs(diffX) > 0) {
			stepX = Mathf.Abs(diffX)/diffX;
		}
		int stepY = 0;
		if (Mathf.Abs(diffY) > 0) {
			stepY = Mathf.Abs(diffY)/diffY;
		}
		
		//placing start point
		IVector2 middle;
		// The corner lies on the player's row when the horizontal gap is larger, otherwise on the
		// player's column. Example: road at (2,3) and player at (7,5) give diffX 5, diffY 2 and a
		// corner at (2,5). The first loop paves x 2 to 6 on row 5, and the second paves y 3 to 4
		// on column 2, ending beside the player.
		if (Mathf.Abs(diffX) > Mathf.Abs(diffY)) {
			middle = new IVector2(closest.x, closest.y+diffY);
		} else {
			middle = new IVector2(closest.x+diffX, closest.y);
		}
		
		for (int i=0;i<Mathf.Abs(diffX); i++) {
			// Tiles that are not terrain, such as existing roads or buildings, keep their value
			// and image.
			if (isTerrain((string)GameManager.Instance.map[closest.x+stepX*i+middle.y*MAP_WIDTH])) {
				string originterrain = (string)GameManager.Instance.map[closest.x+stepX*i+middle.y*MAP_WIDTH];
				GameManager.Instance.map[closest.x+stepX*i+middle.y*MAP_WIDTH] = "#";
				GameObject curTile = tileList[closest.x+stepX*i, middle.y];
				if (curTile == null) {
					curTile = ((WorldScene)this).makeOneTile(closest.x+stepX*i, middle.y);
				}
				Tile tileControl = curTile.GetComponent<Tile>();
				tileControl.setImage("#", closest.x+stepX*i, middle.y, true, originterrain);
				
				GameManager.Instance.mask[closest.x+stepX*i+middle.y*MAP_WIDTH] = true;
				((WorldScene)this).fovShadow.LightFov (closest.x+stepX*i, middle.y);
			}
		}
		
		for (int i=0;i<Mathf.Abs(diffY); i++) {
			// The vertical leg runs along the corner's column from the road's row toward the
			// player's row.
			if (isTerrain((string)GameManager.Instance.map[middle.x+(closest.y+stepY*i)*MAP_WIDTH])) {
				string originterrain = (string)GameManager.Instance.map[middle.x+(closest.y+stepY*i)*MAP_WIDTH];
				GameManager.Instance.map[middle.x+(closest.y+stepY*i)*MAP_WIDTH] = "#";
				GameObject curTile = tileList[middle.x, closest.y+stepY*i];
				if (curTile == null) {
					curTile = ((WorldScene)this).makeOneTile(middle.x, closest.y+stepY*i);
				}
				Tile tileControl = curTile.GetComponent<Tile>();
				tileControl.setImage("#", middle.x, closest.y+stepY*i, true, originterrain);
				
				GameManager.Instance.mask[middle.x+(closest.y+stepY*i)*MAP_WIDTH] = true;
				((WorldScene)this).fovShadow.LightFov (middle.x, closest.y+stepY*i);
			}
		}
		
		((WorldScene)this).fovShadow.FoVmap.Apply(false);
	}
	
	/// <summary>
	/// Only the best armour owned counts, adding 140, 70, 40 or 10 to the base of 10. The total
	/// then shrinks by 2% per contamination level. With "s armour" and contamination 5: (10 + 70) *
	/// 0.98^5 ≈ 80 * 0.904 ≈ 72.3.
	/// </summary>
	public static float getMaxHealth() {
		float amt = BASE_HEALTH;
		long contaminationLevel = GameManager.Instance.getGame ("contamination");
		if (GameManager.Instance.getStore("gold armour") > 0)
		{
			amt += 140;
		}
		else if (GameManager.Instance.getStore("s armour") > 0)
		{
			amt += 70;
		}
		else if (GameManager.Instance.getStore("i armour") > 0)
		{
			amt += 40;
		}
		else if (GameManager.Instance.getStore("l armour") > 0)
		{
			amt += 10;
		}
		amt *= Mathf.Pow(0.98f, (float)contaminationLevel);
		return amt;
	}
	
	/// <summary>
	/// pvp skips the accuracy bonus. Example: the precise perk and attack accuracy 10 give 0.8 +
	/// 0.05 + 0.03 = 0.88; nothing caps the result at 1.
	/// </summary>
	public static float getHitChance(bool pvp) {
		float chance = BASE_HIT_CHANCE;
		if (GameManager.Instance.perks.ContainsKey("precise")) {
			chance += 0.05f;
		}
		if (!pvp) {  
			chance += 0.003f * GameManager.Instance.getGame("attack accuracy");
		}
		return chance;
	}
	
	/// <summary>
	/// The largest container owned sets the capacity and bonuses do not stack: 100, 60, 30 or 20,
	/// otherwise 10.
	/// </summary>
	public static int getMaxWater() {
		if (GameManager.Instance.getStore("gold water cask") > 0)
		{
			return BASE_WATER + 90;
		}
		else if (GameManager.Instance.getStore("water tank") > 0)
		{
			return BASE_WATER + 50;
		}
		else if (GameManager.Instance.getStore("cask") > 0)
		{
			return BASE_WATER + 20;
		}
		else if (GameManager.Instance.getStore("waterskin") > 0)
		{
			return BASE_WATER + 10;
		}
		return BASE_WATER;
	}
	
	/// <summary>
	/// 8 per meat, or 16 with the gastronome perk.
	/// </summary>
	public static int meatHeal() {
		return MEAT_HEAL*(GameManager.Instance.perks.ContainsKey("gastronome")?2:1);
	}
	
	/// <summary>
	/// A fixed amount; no perk changes it here.
	/// </summary>
	public static int medsHeal() {
		return MEDS_HEAL;
	}
	
	/// <summary>
	/// Substring match, so a tile string with any of the four symbols anywhere counts as terrain,
	/// while "#", "P" and "A" do not.
	/// </summary>
	public static bool isTerrain(string tile) {
		return (tile.Contains(";") || tile.Contains(",") || tile.Contains(".") || tile.Contains("?"));
	}
	
	/// <summary>
	/// Scans every tile linearly for the smallest straight-line distance to a tile that contains
	/// "#" or "P" or equals "A". The start tile is skipped by the curdis &gt; 0 test. On a tie the
	/// lower index wins, because only a strictly smaller distance replaces the best. With no road
	/// anywhere, it returns VILLAGE_POS.
	/// </summary>
	public static IVector2 findClosestRoad(IVector2 startPos) {
		//index of closest road
		int outpos = -1;
		float dis = Mathf.Infinity;
		
		//find nearest road tile
		for (int i=0;i<GameManager.Instance.map.Count;i++) {
			string curTile = (string)GameManager.Instance.map[i];
			if ((curTile.Contains("#")||curTile.Contains("P")||(curTile == "A"))) {
				// Index i maps to x = i % MAP_WIDTH and y = i / MAP_WIDTH; at width 10, index 23
				// is (3, 2).
				float curdis = Vector2.Distance(startPos.toVector2(), new Vector2(i%MAP_WIDTH, i/MAP_WIDTH));
				if ((curdis > 0) && (curdis < dis)) {
					dis = curdis;
					outpos = i;
				}
			}
		}
		
		if (outpos >= 0) {
			return new IVector2(outpos%MAP_WIDTH, outpos/MAP_WIDTH);
		}
		
		//village position is road
		return VILLAGE_POS;
	}
	
	/// <summary>
	/// Ends a trip. Landmark flags become buildings, the map and mask are saved, and bossclear
	/// advances currentstage only while it is below highstage. Only when gohome is true does the
	/// player gain contamination, return the outfit to the stores and reload the "Game" scene.
	/// </summary>
	public void goHome(bool gohome,bool bossclear) {
		// stop sounds
		GameManager.Instance.Effect_soundStop ();

		//save structures
		if (sulphurmine && GameManager.Instance.getBuilding("sulphur mine") == 0) {
			// Each flag adds a building only while its count is still 0, so a mine flagged on a
			// later trip does not add a second one.
			GameManager.Instance.addBuilding("sulphur mine", 1);
		}
		if (ironmine && GameManager.Instance.getBuilding("iron mine") == 0) {
			GameManager.Instance.addBuilding("iron mine", 1);
		}
		if (coalmine && GameManager.Instance.getBuilding("coal mine") == 0) {
			GameManager.Instance.addBuilding("coal mine", 1);
		}
		if (icevolcano && GameManager.Instance.getBuilding("ice volcano") == 0) {
			GameManager.Instance.addBuilding("ice volcano", 1);
		}
		// ShipTap.init runs only while game has no "spaceShip" key.
		if (dragon && !GameManager.Instance.game.ContainsKey("spaceShip")) {
			ShipTap.init();
		}

		//save game.
		EncryptedPlayerPrefs.SetString ("map" + GameManager.Instance.currentstage.ToString(), Json.Serialize(GameManager.Instance.map));
		// These are the same per-stage keys readMap loads, so roads and cleared dungeons from this
		// trip reappear on the next visit.
		EncryptedPlayerPrefs.SetString ("mask" + GameManager.Instance.currentstage.ToString(), Json.Serialize(GameManager.Instance.mask));
		GameManager.Instance.activeModule = ActiveModule.Path;

		if (bossclear) {
			if (GameManager.Instance.currentstage < GameManager.Instance.highstage) {
				GameManager.Instance.currentstage++;
				GameManager.Instance.setGame("currentstage",GameManager.Instance.currentstage);
			}
		}

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if (gohome) {
			//became contaminated
			contaminated();
			
			//put outift back in store
			restoreOutiftToStore();
			
			// The scene change comes last, after the outfit has been returned and saved.
			SceneManager.LoadScene ("Game");
		}
	}
	
	/// <summary>
	/// Iterates over a copy of outfit because entries are removed from the live dictionary inside
	/// the loop, which would break enumeration of the original. "crystal" is added to goldnum and
	/// always removed. Every other item is added to the store and stays in the outfit only when
	/// PathTap.carryable has its key. The remaining outfit is then saved.
	/// </summary>
	public static void restoreOutiftToStore()
	{
		//put outfit back in store
		var outfitDict = new Dictionary<string, long>(GameManager.Instance.outfit);
		foreach (string i in outfitDict.Keys) {
			if( i == "crystal" )
			{
				GameManager.Instance.addGame("goldnum", GameManager.Instance.getOutfit(i));
				GameManager.Instance.outfit.Remove(i);
			}
			else
			{
				GameManager.Instance.addStore(i, GameManager.Instance.getOutfit(i));
				if (!PathTap.carryable.ContainsKey(i))
				{
					GameManager.Instance.outfit.Remove(i);
				}
			}
		}

		// save the outfit
		EncryptedPlayerPrefs.SetString ("outfit", Json.Serialize (GameManager.Instance.outfit));
	}
	
	/// <summary>
	/// Each call adds 1 fatigue and 1 contamination. Because the add happens only below 30, each
	/// value stops at 30.
	/// </summary>
	public static void contaminated() {
		if (GameManager.Instance.getGame ("fatigue") < 30) {
			GameManager.Instance.addGame ("fatigue", 1);
		}
		if (GameManager.Instance.getGame ("contamination") < 30) {
			GameManager.Instance.addGame ("contamination", 1);
		}
	}
	
	/// <summary>
	/// Caps water at getMaxWater but sets no lower bound, then calls WorldScene.updateSupplies.
	/// </summary>
	public void setWater(int w) {
		water = w;
		if (water > getMaxWater()) {
			water = getMaxWater();
		}
		((WorldScene)this).updateSupplies ();
	}
	
	/// <summary>
	/// The first entry of eventStack is the active event; the result is null when the list is empty
	/// or null.
	/// </summary>
	public EventParam activeEvent() {
		if (eventStack != null && eventStack.Count > 0) {
			return eventStack[0];
		}
		return null;
	}
	
	/// <summary>
	/// Manhattan distance from the village: a player at (5,3) with the village at (2,7) gives 3 + 4
	/// = 7. Encounter ranges and the checkDanger thresholds both use this value.
	/// </summary>
	public static float getDistance() {
		return Mathf.Abs(curPos.x - VILLAGE_POS.x) + Mathf.Abs (curPos.y - VILLAGE_POS.y);
	}
	
	/// <summary>
	/// Returns only the first character of the current tile, so a longer tile string compares by
	/// its leading symbol, as getTerrainSymbol's values do.
	/// </summary>
	public static string getTerrain() {
		string terrain = (string)GameManager.Instance.map [curPos.x + curPos.y * MAP_WIDTH];
		if (terrain.Length > 1)
		{
			terrain = terrain.Substring(0, 1);
		}
		return terrain;
	}
	
	/// <summary>
	/// Returns true only when danger changes. Danger starts with no "i armour" at distance 8 or
	/// more, no "s armour" at 18 or more, or no "gold armour" at 30 or more. It clears at any
	/// distance under 8, or under 18 with "i armour". Example: owning only "i armour" at distance
	/// 20 sets danger through the second test, and walking back to 17 clears it.
	/// </summary>
	public bool checkDanger() {
		if (!danger) {
			if (GameManager.Instance.getStore("i armour") == 0 && getDistance () >= 8) {
				danger = true;
				return true;
			}
			if (GameManager.Instance.getStore("s armour") == 0 && getDistance () >= 18) {
				danger = true;
				return true;
			}
			if (GameManager.Instance.getStore("gold armour") == 0 && getDistance () >= 30) {
				danger = true;
				return true;
			}
		} else {
			if (getDistance () < 8) {
				danger = false;
				return true;
			}
			if (getDistance () < 18 && GameManager.Instance.getStore("i armour") > 0) {
				danger = false;
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Reveals a diamond of radius 6, up to 85 tiles, around a random tile. Only the lasting mask
	/// changes; lightmask and curPos are left alone.
	/// </summary>
	public static void applyMap() {
		int startx = Random.Range(0, MAP_WIDTH);
		int starty = Random.Range(0, MAP_HEIGHT);
		
		GameManager.Instance.mask[startx+starty*MAP_WIDTH] = true;
		
		int lightRadius = 6;
		
		//set values in mask to true in visual radius
		for (int i=-lightRadius; i<=lightRadius;i++) {
			for (int j=-lightRadius+Mathf.Abs(i); j<=lightRadius-Mathf.Abs(i);j++) {
				if ((starty+j>=0)&&(starty+j<MAP_HEIGHT)&&(startx+i<MAP_WIDTH)&&(startx+i>=0)) {
					GameManager.Instance.mask[startx+i+(starty+j)*MAP_WIDTH] = true;
				}
			}
		}
	}
	
	/// <summary>
	/// About 30% of calls do nothing, because Random.value above 0.7 returns early, and the saved
	/// entries then wait for a later call. Otherwise 70% of each amount in "previousstores" is
	/// added to the stores and the saved record is cleared, so it pays out at most once: an entry
	/// of 10 adds 7.
	/// </summary>
	public static void collectStores() {
		if (Random.value > 0.7f) {
			return;
		}
		
		Dictionary<string, float> previousstores = new Dictionary<string, float> (); 
		Dictionary<string, object> prestores = Json.Deserialize( EncryptedPlayerPrefs.GetString("previousstores","{}")) as Dictionary<string,object>;
		foreach (var key in prestores.Keys)
		{
			// Each JSON number is handled as either a boxed long or a boxed double, and both
			// become float.
			if( prestores[key] is long )
			{
				previousstores.Add(key, (float)(long)prestores[key]);
			}
			else
			{
				previousstores.Add(key, (float)(double)prestores[key]);
			}
		}
		
		// An empty record leaves the saved value as it is.
		if (previousstores.Count > 0) {
			Dictionary<string, float> addstores = new Dictionary<string, float>();
			foreach (string i in previousstores.Keys) {
				addstores.Add (i, previousstores[i] * 0.7f);
			}
			
			GameManager.Instance.addStoreM (addstores);
			
			previousstores.Clear ();
			EncryptedPlayerPrefs.SetString ("previousstores", Json.Serialize (previousstores));
		}
	}
	
	// type text on enemy
	protected string getEnemyText(string enemy, string building) {
		// Unknown enemy names give an empty string. Scavenger, lizard, beast and thug vary with
		// the building passed in, so the same enemy reads differently in a town, city, cave or
		// boss building.
		string text = string.Empty;
		switch (enemy) {
		case "snarling beast":
			text = "a snarling beast leaps out of the bush";
			break;
		case "gaunt man":
			text = "a gaunt man approaches, a crazed look in his eye";
			break;
		case "strange bird":
			text = "a strange looking bird speeds across the plains";
			break;
		case "shivering man":
			text = "a shivering man approaches and attacks with surprising force";
			break;
		case "man-eater":
			text = "a large creature attacks, claws freshly bloodied";
			break;
		case "scavenger":
			if (building == "town") {
				text = "a panicked scavenger bursts through the door, screaming.";
			} else if (building == "boss") {
				text = "a scavenger waits just inside the door.";
			} else {
				text = "a scavenger draws close, hoping for an easy score";
			}
			break;
		case "lizard":
			if (building == "city") {
				text = "a pack of lizards rounds the corner.";
			} else if (building == "cave") {
				text = "a giant lizard shambles forward";
			} else {
				text = "the grass thrashes wildly as a huge lizard pushes through";
			}
			break;
		case "infectious terror":
			text = "a beast, unimaginably fierce, jumps out of the tree leaves";
			break;
		case "soldier":
			text = "a soldier, alerted, opens fire.";
			break;
		case "sniper":
			text = "a shot rings out, from somewhere in the long grass";
			break;
		case "werwolf":
			text = "werwolf with powerful claws is approaching fast";
			break;
		case "beast man":
			text = "the one with human wisdom and beasty power is blocking the road.";
			break;
		case "scorpion":
			text = "the scorpion with deadly poison raises his tail.";
			break;
		case "white-haired witch":
			text = "white hair witch with fatal attraction is approaching slowly";
			break;
		case "messenger of death":
			text = "the messenger of death holds out the hands, saying \"Let's go with me.\"";
			break;
		case "Huge God in the forest":
			text = "gigantic forest spirit is approaching.";
			break;
		case "beast":    
			if (building == "town") {
				text = "a beast stands alone in an overgrown park.";
			} else if (building == "city") {
				text = "a beast charges out of a collapsed classroom.";
			} else {
				text = "a large beast charges out of the dark";
			}
			break;
		case "cave lizard":
			text = "a cave lizard attacks";
			break;
		case "thug":
			if (building == "town") {
				text = "ambushed on the street.";
			} else {
				text = "a thug is waiting on the other side of the wall.";
			}
			break;
		case "madman":
			text = "a madman attacks, screeching.";
			break;
		case "vigilante":
			text = "a man stands over a dead wanderer. Noticing that he's not alone.";
			break;
		case "frail man":
			text = "a frail man stands defiantly, blocking the path.";
			break;
		case "old man":
			text = "an old man bursts through a door, wielding a scalpel.";
			break;
		case "squatter":
			text = "a man charges down the hall, a rusty blade in his hand";
			break;
		case "squatters":
			text = "a tribe of elderly squatters is camped out in this ward.";
			break;
		case "bird":
			text = "a large bird nests at the top of the stairs.";
			break;
		case "rats":
			text = "a swarm of rats rushes up the tunnel.";
			break;
		case "veteran":
			text = "a large man attacks, waving a bayonet.";
			break;
		case "commando":
			text = "a masked soldier rounds the corner, gun drawn";
			break;
		case "tentacles":
			text = "as soon as the door is opened just a crack, hundreds of tentacles erupt.";
			break;
		case "youth":
			text = "a youth lashes out with a tree branch.";
			break;
		case "deformed":
			text = "behind the door, a deformed figure awakes and attacks.";
			break;
		case "man":
			text = "a man joins the fight";
			break;
		case "chief":
			text = "only the chief remains.";
			break;
		case "beastly matriarch":
			text = "a large creature lunges, muscles rippling in the torchlight";
			break;
		case "guardian of gods":
			text = "the one who protects the God of darkness is approaching.";
			break;
		case "swordsman of devil":
			text = "the one with the figure of devil appeared in the darkness";
			break;
		case "cerberus":
			text = "monster with three heads is approaching slowly.";
			break;
		case "killer martin":
			text = "killer with cold-blooded eyes is standing in front of me.";
			break;
		case "masked devil":
			text = "A man with a devil mask on his face is standing.";
			break;
		case "fire lizard":
			text = "A Lizard covered with flames coming slowly.";
			break;
		case "medusa":
			text = "Many snakes in her hair wriggle.";
			break;
		case "green tentacles":
			text = "Tentacle monster contaminated with green fluorescent substance crawls.";
			break;
		case "goblin":
			text = "A little goblin stares with scary eyes.";
			break;
		case "golem":
			text = "The huge golem made of rock is blocking the way.";
			break;
		case "zombies":
			text = "Zombies with shining eyes emitting an aurora are coming fast.";
			break;
		case "blue dragon":
			text = "The blue dragon, wearing a rock mask on his face and armor, is coming.";
			break;
		case "red dragon":
			text = "Dragon with a red-colored pattern rushes forward.";
			break;
		case "mystery man":
			text = "The unknown mystery man keeps standing in the way.";
			break;
		case "God of darkness":
			text = "a dark ghost comes as the darkness spreads.";
			break;
		case "skeleton of the dark":
			text = "Dark skull revealed itself along with the trembling coldness.";
			break;
		case "legendary general":
			text = "ancient legend is blocking the road.";
			break;
		case "witch of darkness":
			text = "witch contaminated with darkness approaches slowly.";
			break;
		case "mutated whale":
			text = "horribly deformed whale is blocking the road.";
			break;
		case "white dragon":
			text = "In the spreading darkness, shows up a brightly shining dragon.";
			break;
		case "ice mermaid":
			text = "Ice mermaid appeared in fascinating figure.";
			break;
		case "cruel chief":
			text = "cruel chieftain fiercely runs towards me.";
			break;
		case "legendary shaman":
			text = "powerful legendary magician is blocking the road.";
			break;
		case "yeti":
			text = "huge yeti is approaching";
			break;
		}
		return text;
	}
	
	// type notification text
	protected string getBuildingText(string building) {
		// Arrival lines for each building. Unknown buildings, and dragon, borehole, battlefield
		// and ice volcano, give an empty string.
		string no = string.Empty;
		switch (building) {
		case "outpost":
			no = "a safe place in the wilds.";
			break;
		case "ironmine":
			no = "the path leads to an abandoned mine";
			break;
		case "coalmine":
			no = "this old mine is not abandoned";
			break;
		case "sulphurmine":
			no = "a military perimeter is set up around the mine.";
			break;
		case "house":
			no = "the remains of an old house stand as a monument to simpler times";
			break;
		case "cave":
			no = "the earth here is split, as if bearing an ancient wound";
			break;
		case "town":
			no = "the town lies abandoned, its citizens long dead";
			break;
		case "city":
			no = "the towers of a decaying city dominate the skyline";
			break;
		case "dragon":
			no = string.Empty;
			break;
		case "borehole":
			no = string.Empty;
			break;
		case "battlefield":
			no = string.Empty;
			break;
		case "swamp":
			no = "a swamp festers in the stagnant air.";
			break;
		case "cache":
			no = "the metallic tang of wanderer afterburner hangs in the air.";
			break;
		case "boss":
			no = "Many enemies guard the boss.";
			break;
		case "ice swamp":
			no = "it is so cold that whole body felt like frozen.";
			break;
		case "ancient temple":
			no = "the road has spread like a maze.";
			break;
		case "cannibal village":
			no = "cannibal tribe lives there";
			break;
		case "ice dungeon":
			no = "all walls are made of ice.";
			break;
		case "alchemist's house":
			no = "It is escorted by guarding soldiers.";
			break;
		case "treasure dungeon":
			no = "I feel something does not like my arrival.";
			break;
		case "yeti mountain":
			no = "there is no one who saw the Yeti.";
			break;
		case "ice volcano":
			no = string.Empty;
			break;
		}
		return no;
	}
	
	// type cleard text on building
	protected string getCleardText (string building) {
		// Only five buildings have a cleared line; any other building gives an empty string.
		string building_cleard_text = string.Empty;
		switch( building ) {
		case "ironmine":
			building_cleard_text = "the iron mine is clear of dangers";
			break;
		case "coalmine":
			building_cleard_text = "the coal mine is clear of dangers";
			break;
		case "sulphurmine":
			building_cleard_text = "the sulphur mine is clear of dangers";
			break;
		case "alchemist's house":
			building_cleard_text = "the alchemist was persuaded.";
			break;
		case "ice volcano":
			building_cleard_text = "conquered Ice volcano.";
			break;
		}
		return building_cleard_text;
	}
	
	// type text on scene
	protected string getSceneText (string building, string scene) {
		// Starts at null rather than empty, so an unknown building or scene returns null and
		// getStageData leaves that scene's text unset. Lines inside one text are separated by '\n'
		// for that split.
		string text = null;
		switch (building) {
		case "outpost":
			switch( scene ) { 
			case "start":
				text = "a safe place in the wilds.";
				break;
			}
			break;
		case "ironmine":
			switch( scene ) { 
			case "start":
				text = "an old iron mine sits here, tools abandoned and left to rust.\n bleached bones are strewn about the entrance. many deeply scored with jagged grooves.\n feral howls echo out of the darkness.";
				break;
			case "cleared":
				text = "the military presence has been cleared.\n the mine is now safe for workers.";
				break;
			}
			break;
		case "coalmine":
			switch( scene ) { 
			case "start":
				text = "camp fires burn by the entrance to the mine.\n men mill about, weapons at the ready.";
				break;
			case "cleared":
				text = "the camp is still, save for the crackling of the fires.\n the mine is now safe for workers.";
				break;
			}
			break;
		case "sulphurmine":
			switch( scene ) { 
			case "start":
				text = "the military is already set up at the mine's entrance.\n soldiers patrol the perimeter, rifles slung over their shoulders.";
				break;
			case "cleared":
				text = "the military presence has been cleared.\n the mine is now safe for workers.";
				break;
			}
			break;
		case "house":
			switch( scene ) { 
			case "start":
				text = "an old house remains here, once white siding yellowed and peeling.\n the door hangs open.";
				break;
			case "supplies":
				text = "the house is abandoned, but not yet picked over.\n still a few drops of water in the old well.";
				break;
			case "medicine":
				text = "the house has been ransacked.\n but there is a cache of medicine under the floorboards.";
				break;
			}
			break;
		case "cave":
			switch( scene ) { 
			case "start":
				text = "the mouth of the cave is wide and dark.\n can't see what's inside.";
				break;
			case "a2":
				text = "the cave narrows a few feet in.\n the walls are moist and moss-covered";
				break;
			case "a3":
				text = "the remains of an old camp sit just inside the cave.\n bedrolls, torn and blackened, lay beneath a thin layer of dust.";
				break;
			case "b1":
				text = "the body of a wanderer lies in a small cavern.\n it's beginning to rot, and some of the pieces are missing.\n can't tell what's this leftover.";
				break;
			case "b2":
				text = "the torch sputters and dies in the damp air\n the darkness is absolute";
				break;
			case "end1":
				text = "the nest of a large animal lies at the back of the cave.";
				break;
			case "end2":
				text = "a small supply cache is hidden at the back of the cave.";
				break;
			case "end3":
				text = "an old case is wedged behind a rock, covered in a thick layer of dust.";
				break;
			}
			break;
		case "town":
			switch( scene ) { 
			case "start":
				text = "a small suburb lays ahead, empty houses scorched and peeling.\n broken streetlights stand, rusting. light hasn't graced this place in a long time.";
				break;
			case "a1":
				text = "where the windows of the schoolhouse aren't shattered, they're blackened with soot.\n the double doors creak endlessly in the wind.";
				break;
			case "a3":
				text = "a squad building up ahead.\n a green cross barely visible behind grimy windows.";
				break;
			case "b1":
				text = "a small cache of supplies is tucked inside a rusting locker.";
				break;
			case "b4":
				text = "an overturned caravan is spread across the pockmarked street.\n it's been picked over by scavengers, but there's still some things worth taking.";
				break;
			case "c3":
				text = "through the large gymnasium doors, footsteps can be heard.\n the torchlight casts a flickering glow down the hallway.\n the footsteps stop.";
				break;
			case "c5":
				text = "something's causing a commotion a ways down the road.\n a fight, maybe.";
				break;
			case "c6":
				text = "a small basket of food is hidden under a park bench, with a note attached.\n can't read the words.";
				break;
			case "end1":
				text = "scavenger had a small camp in the school.\n collected scraps spread across the floor like they had fallen from heaven.";
				break;
			case "end2":
				text = "a scavenger had been looking for supplies in here, it seems.\n a shame to let what he'd found go to waste.";
				break;
			case "end3":
				text = "beneath the wanderer's rags, clutched in one of its many hands, a glint of steel.\n worth killing for, it seems.";
				break;
			case "end4":
				text = "eye for an eye seems fair.\n always worked before, at least.\n picking the bones finds some useful trinkets.";
				break;
			case "end5":
				text = "some medicine abandoned in the drawers.";
				break;
			case "end6":
				text = "the clinic has been ransacked.\n only dust and stains remain.";
				break;
			}
			break;
		case "city":
			switch( scene ) { 
			case "start":
				text = "a battered highway sign stands guard at the entrance to this once-great city.\n the towers that haven't crumbled jut from the landscape like the ribcage of some ancient beast.\n might be things worth having still inside.";
				break;
			case "a1":
				text = "the streets are empty.\n the air is filled with dust, driven relentlessly by the hard winds.";
				break;
			case "a2":
				text = "orange traffic cones are set across the street, faded and cracked.\n lights flash through the alleys between buildings.";
				break;
			case "a3":
				text = "a large shanty town sprawls across the streets.\n faces, darkened by soot and blood, stare out from crooked huts.";
				break;
			case "a4":
				text = "the shell of an abandoned hospital looms ahead.";
				break;
			case "b1":
				text = "the old tower seems mostly intact.\n the shell of a burned out car blocks the entrance.\n most of the windows at ground level are busted anyway.";
				break;
			case "b6":
				text = "nothing but downcast eyes.\n the people here were broken a long time ago.";
				break;
			case "b7":
				text = "empty corridors.\n the place has been swept clean by scavengers.";
				break;
			case "c3":
				text = "street above the subway platform is blown away.\n lets some light down into the dusty haze.\n a sound comes from the tunnel, just ahead.";
				break;
			case "c4":
				text = "looks like a camp of sorts up ahead.\n rusted chainlink is pulled across an alleyway.\n fires burn in the courtyard beyond.";
				break;
			case "c5":
				text = "more voices can be heard ahead.\n they must be here for a reason.";
				break;
			case "c6":
				text = "the sound of gunfire carries on the wind.\n the street ahead glows with firelight.";
				break;
			case "c7":
				text = "more squatters are crowding around now.\n someone throws a stone.";
				break;
			case "c8":
				text = "an improvised shop is set up on the sidewalk.\n the owner stands by, stoic.";
				break;
			case "c9":
				text = "strips of meat hang drying by the side of the street.\n the people back away, avoiding eye contact.";
				break;
			case "c10":
				text = "someone has locked and barricaded the door to this operating theatre.";
				break;
			case "c13":
				text = "strips of meat are hung up to dry in this ward.";
				break;
			case "d2":
				text = "the debris is denser here.\n maybe some useful stuff in the rubble.";
				break;
			case "end1":
				text = "bird must have liked shiny things.\n some good stuff woven into its nest.";
				break;
			case "end2":
				text = "not much here.\n scavengers must have gotten to this place already.";
				break;
			case "end3":
				text = "the tunnel opens up at another platform.\n the walls are scorched from an old battle.\n bodies and supplies from both sides litter the ground.";
				break;
			case "end4":
				text = "the small military outpost is well supplied.\n arms and munitions, relics from the war, are neatly arranged on the store-room floor.\n just as deadly now as they were then.";
				break;
			case "end5":
				text = "searching the bodies yields a few supplies.\n more soldiers will be on their way.\n time to move on.";
				break;
			case "end6":
				text = "the small settlement has clearly been burning a while.\n the bodies of the wanderers that lived here are still visible in the flames.\n still time to rescue a few supplies.";
				break;
			case "end7":
				text = "the remaining settlers flee from the violence, their belongings forgotten.\n there's not much, but some useful things can still be found.";
				break;
			case "end8":
				text = "the young settler was carrying a canvas sack.\n it contains travelling gear, and a few trinkets.\n there's nothing else here.";
				break;
			case "end9":
				text = "inside the hut, a child cries.\n a few belongings rest against the walls.\n there's nothing else here.";
				break;
			case "end10":
				text = "the stench of rot and death fills the operating theatres.\n a few items are scattered on the ground.\n there is nothing else here.";
				break;
			case "end11":
				text = "a pristine medicine cabinet stands at the end of a hallway.\n the rest of the hospital is empty.";
				break;
			case "end12":
				text = "someone had been stockpiling loot here.";
				break;
			case "end13":
				text = "the tentacular horror is defeated.\n inside, the remains of its victims are everywhere.";
				break;
			case "end14":
				text = "the warped man lies dead.\n the operating theatre has a lot of curious equipment.";
				break;
			case "end15":
				text = "the old man had a small cache of interesting items.";
				break;
			}
			break;
		case "dragon":
			switch( scene ) { 
			case "start":
				text = "the familiar curves of a dragon rise up out of the dust and ash.\n luckily, the natives can't find the dragon.\n with a little bit of curing, it might fly again.";
				break;
			}
			break;
		case "borehole":
			switch( scene ) { 
			case "start":
				text = "a huge hole is cut deep into the earth, evidence of the past harvest.\n they took what they came for, and left.\n castoff from the mammoth drills can still be found by the edges of the precipice.";
				break;
			}
			break;
		case "battlefield":
			switch( scene ) { 
			case "start":
				text = "a battle was fought here, long ago.\n battered technology from both sides lays dormant on the blasted landscape.";
				break;
			}
			break;
		case "swamp":
			switch( scene ) { 
			case "start":
				text = "rotting reeds rise out of the swampy earth.\n a lone frog sits in the muck, silently.";
				break;
			case "cabin":
				text = "deep in the swamp is a moss-covered cabin.\n an old wanderer sits inside, in a seeming trance.";
				break;
			case "talk":
				text = "the wanderer takes the charm and nods slowly.\n he speaks of once leading the great dragon to fresh worlds.\n unfathomable destruction to fuel wanderer hungers.\n his time here, now, is his penance.";
				break;
			}
			break;
		case "cache":
			switch( scene ) { 
			case "start":
				text = "a destroyed village lies in the dust.\n charred bodies litter the ground.";
				break;
			case "underground":
				text = "a shack stands at the center of the village.\n there are still supplies inside.";
				break;
			case "exit":
				text = "all the work of a previous generation is here.\n ripe for the picking.";
				break;
			}
			break;
		case "boss":
			switch( scene ) { 
			case "start":
				// The boss introduction depends on the stage, not on the building. Stages 1 to 20
				// map to cases 0 to 19 through cstage - 1, so stage 7 reads case 6, and any other
				// stage leaves the start text null.
				long cstage = GameManager.Instance.currentstage;
				if (cstage >= 1 && cstage <= 20) {
					switch (cstage - 1) {
					case 0:
						text = "master of this castle is always wearing a mask, and he has never left the castle.";
						break;
					case 1:
						text = "The burning lizard that was accidently stroke by a thunder is the master of the castle.";
						break;
					case 2:
						text = "medusa with a snake's head awaits you, knowing that you are to come.";
						break;
					case 3:
						text = "monster contaminated with darkness lives there.";
						break;
					case 4:
						text = "small but cruel dwarf monster lives there.";
						break;
					case 5:
						text = "a person who has a body made of rock lives there.";
						break;
					case 6:
						text = "a herd of those who can neither live nor die lives together in this castle.";
						break;
					case 7:
						text = "there are rumors that dragon lives in the castle, but there is no way to confirm, because no one came back.";
						break;
					case 8:
						text = "red dragon of legend has kept the castle.";
						break;
					case 9:
						text = "the person who knows many secrets of the Dark Island lives in the castle.";
						break;
					case 10:
						text = "the god of darkness lives there.\n Be careful not to get contaminated with the darkness.";
						break;
					case 11:
						text = "a dark skeleton that has been soaked in the darkness lives here.";
						break;
					case 12:
						text = "a general in the ancient temple who was unsealed and revived is the master of the castle.";
						break;
					case 13:
						text = "a very dangerous woman lives there";
						break;
					case 14:
						text = "a huge monster that has been deformed by contamination lives in the water.";
						break;
					case 15:
						text = "Too dark to see even an inch ahead.\n For some reason, it doesn't feel right.";
						break;
					case 16:
						text = "an ice mermaid lives there\n Ice mermaid is very beautiful, but she can freeze hearts. ";
						break;
					case 17:
						text = "the cruel chieftain of the cannibal tribe lives there";
						break;
					case 18:
						text = "there are rumors that magician of the legend might live in this castle.";
						break;
					case 19:
						text = "an unknown monster that left no witness is rumored to live there.";
						break;
					}
				}
				break;
			// The defeat text is the same for every stage.
			case "d1":
				text = "the boss is dead.\n stage is cleared.";
				break;
			}
			break;
		case "ice swamp":
			switch( scene ) { 
			case "start":
				text = "it's completely filled with chill";
				break;
			case "a2":
				text = "corpses are visible under the clear ice.";
				break;
			case "a3":
				text = "corpses are visible under the clear ice.\n the torn bag was abandoned in ice.";
				break;
			case "b1":
				text = "icy part of the swamp is shattered\n something wriggling is visible through broken ice.";
				break;
			case "b2":
				text = "the torch sputters and dies in the damp air\n the darkness is absolute";
				break;
			case "end1":
				text = "stuffs were sparsely left around frozen corpses.";
				break;
			case "end2":
				text = "Something is hidden among the shattered ice pieces.";
				break;
			case "end3":
				text = "old boxes are broken on the ice.";
				break;
			case "end4":
				text = "there is something looks like a weapon in the ice.\n break a little bit of ice, really there is a weapon.";
				break;
			}
			break;
		case "ancient temple":
			switch( scene ) { 
			case "start":
				text = "it is very dark in the temple. an ancient key is hidden there.";
				break;
			case "a2":
				text = "the strange statue is in the temple.";
				break;
			case "a3":
				text = "hieroglyphics and paintings are drawn on the aged walls.";
				break;
			case "b1":
				text = "skeletons and mummies are protruding out of the coffin, which was half-open.";
				break;
			case "b2":
				text = "the torch sputters and dies in the damp air\n the darkness is absolute";
				break;
			case "d1":
				text = "someone wrote the translation next to the hieroglyphs.\n with alchemy, it is possible to make gold out of steel.";
				break;
			case "d2":
				text = "some letters are written on the half opened coffin of mummy.\n those with golden armor are going to be the rulers of the world.";
				break;
			case "d3":
				text = "skeletons and teeth are scattered around.\n the torch is hanging by the wall.";
				break;
			case "d4":
				text = "there is a drug in the box which restores weak body.";
				break;
			case "end1":
				text = "ancient temple is conquered, obtained the ancient key.\n it has become possible to learn the secret battle technique of ancient warriors.";
				break;
			case "end2":
				text = "ancient temple is conquered, obtained the ancient key.\n found the ancient book. Author, Sofia.\n It is written with the combat training method that exceeds human limit.";
				break;
			case "end3":
				text = "ancient temple is conquered, obtained the ancient key.\n wording of the passage is written in old tombstone.\n only those who have a pure soul without fear can be stronger.";
				break;
			}
			break;
		case "cannibal village":
			switch( scene ) { 
			case "start":
				text = "Once entered, it is difficult to return alive. ";
				break;
			case "a1":
				text = "a group of skeletons are piled high.";
				break;
			case "a3":
				text = "houses of natives are over there.\n It is visible through the window that natives are eating unkwown meat.";
				break;
			case "b1":
				text = "the warehouse contains little of supplies.";
				break;
			case "b4":
				text = "a group of skeletons are piled high.\n There would be things that could be of use.";
				break;
			case "c3":
				text = "footsteps of native group can be heard.";
				break;
			case "c5":
				text = "native people are eating something.\n pretending that I do not notice,I will quietly pass by.";
				break;
			case "c6":
				text = "The basket is hidden in a large tree.\n a letter was left.\n the note says, eat the meat as much as you want.";
				break;
			case "end1":
				text = "It seems that a cannibal tribe passed by.\n skeletons made piles.";
				break;
			case "end2":
				text = "Hyenas are eating meat scraps that cannibal has left.\n meat chunks and goods are left on the ground";
				break;
			case "end3":
				text = "many are stacked in the village warehouse";
				break;
			case "end4":
				text = "reached the location where canibals and skeletons are piled up in harmony\n It seems there was a terrible fight.\n many things have been abandoned on the floor.";
				break;
			case "end5":
				text = "There are lots of wounds over the body.\n before cannibals come tracing the smell of blood, I must leave the village.";
				break;
			case "end6":
				text = "It seems that the village was conquered by cannibals.\n there is something among collapsed house debris.";
				break;
			}
			break;
		case "ice dungeon":
			switch( scene ) { 
			case "start":
				text = "it is very dark. It is said that ancient key is trapped in the ice.";
				break;
			case "a1":
				text = "passage is empty.\n all the road and the wall are frozen, cold wind blows endlessly.";
				break;
			case "a2":
				text = "the passage is covered with a thin layer of ice.";
				break;
			case "a3":
				text = "corpses are visible under the clear ice.\n people screaming and bleeding were trapped in the ice.";
				break;
			case "a4":
				text = "the house came in sight, which is made of ice and abandoned.";
				break;
			case "b1":
				text = "there is shining room at the end of mazelike passage.\n a figure is dashing towards from an ice gate exuding unidentifiable light beams";
				break;
			case "b6":
				text = "it feels like feet are turning frozen gradually.";
				break;
			case "b7":
				text = "there is no one.\n However, strangely the chill flows in from the surrounding.";
				break;
			case "c3":
				text = "ice ceiling was already fallen apart and crushed.\n light is coming through the ceiling.";
				break;
			case "c4":
				text = "there seems to be something like a tent over there.\n woods on the ice floor are burning";
				break;
			case "c5":
				text = "voices are heard over the wall.";
				break;
			case "c6":
				text = "the sound of scraping ice with a knife is heard.\n The sound is getting closer.";
				break;
			case "c7":
				text = "it feels like someone is following closely";
				break;
			case "c8":
				text = "jewels are tacked in the ice.\n when breaking ice and taking it out, a shadow appears and makes a shade.";
				break;
			case "c9":
				text = "nasty bugs crawl all over the ice floor.\n as soon as my foot approached, a lot of bugs scattered.";
				break;
			case "c10":
				text = "someone is standing behind the ice gate.";
				break;
			case "c13":
				text = "meat chunks are stuck around the ice.";
				break;
			case "d2":
				text = "there are many things hidden in the ice cave.";
				break;
			case "end1":
				text = "conquered Ice dungeon.\n the key was taken.\n lots of decent goods are piled up.";
				break;
			case "end2":
				text = "not much here.\n scavengers must have gotten to this place already.";
				break;
			case "end3":
				text = "ice tunnel is found.\n the key was also seen among bodies and supplies.";
				break;
			case "end4":
				text = "the small military outpost is well supplied.\n arms and munitions, relics from the war, are neatly arranged on the store-room floor.\n just as deadly now as they were then.";
				break;
			case "end5":
				text = "I found the key in the bodies.\n body is trembling.\n it is very cold.\n need to get out quickly.";
				break;
			case "end6":
				text = "monsters in the ice are twitching.\n I better take even a few of the supplies and get out quickly.";
				break;
			case "end7":
				text = "There is a sign that people were here just a moment ago.\n The key is on the floor.";
				break;
			case "end8":
				text = "Decent goods are piled up on top of the ice table.";
				break;
			case "end9":
				text = "In the ice cave, mother and child are watching.\n held out my hand, but they turned away.";
				break;
			case "end10":
				text = "Corpses lying on the ice reek of rotting flesh.\n better get out quickly with some supplies.";
				break;
			case "end11":
				text = "the medicine box is visible in the ice.\n break the ice with my fist and take out the medicine box.";
				break;
			case "end12":
				text = "someone had been stockpiling loot here.";
				break;
			case "end13":
				text = "the whole body is freezing.";
				break;
			case "end14":
				text = "People are dying with parts of their body getting frostbites.\n my body is freezing.";
				break;
			case "end15":
				text = "the old key sits on the top of ice.\n It is possible to open a treasure chest with this key.";
				break;
			}
			break;
		case "alchemist's house":
			switch( scene ) { 
			case "start":
				text = "Alchemist who can make gold through alchemy lives there";
				break;
			case "cleared":
				text = "alchemy workers can produce gold.";
				break;
			}
			break;
		case "treasure dungeon":
			switch( scene ) { 
			case "start":
				text = "the ancient key is needed to enter.";
				break;
			case "a1":
				text = "there are gems and gold on the corridor that are dropped by someone.";
				break;
			case "a2":
				text = "I feel someone is staring at me.";
				break;
			case "a3":
				text = "The opened treasure boxes were lying around in the big room.\n It seems that someone had already taken the treasure.";
				break;
			case "a4":
				text = "the room with a trace of burning is visible.\n there is a trace of somebody hurried away.";
				break;
			case "b1":
				text = "I found a room with collected treasure chests.\n when trying to enter the room, monsters with unrecognizable figures are blocking the way.";
				break;
			case "b6":
				text = "someone hastily enter the room and close the door.\n I followed him in a hurry.";
				break;
			case "b7":
				text = "Animals in this dungeon are all turned into monsters.";
				break;
			case "c3":
				text = "They killed most of the treasure guardians.";
				break;
			case "c4":
				text = "There is a pile of bloody corpses in the room.";
				break;
			case "c5":
				text = "rumbling of fast approaching monsters is heard.";
				break;
			case "c6":
				text = "the noise of fighting against monsters is heard over the wall.\n Besides me, it seems someone adventuring is here.";
				break;
			case "c7":
				text = "There were bums hanging out and looking for something to eat.";
				break;
			case "c8":
				text = "My eyes and those of monsters met while looking into a small room.";
				break;
			case "c9":
				text = "a huge door is visible at the end of the long corridor.";
				break;
			case "c10":
				text = "Treasure hunters already passed by like a storm.";
				break;
			case "c13":
				text = "the monsters are drying out chunks of meat.";
				break;
			case "d2":
				text = "This place has more hidden treasures.";
				break;
			case "end1":
				text = "there are lots of treasures in the purple room.";
				break;
			case "end2":
				text = "the treasure chests are already open.\n I will take the rest, at least.";
				break;
			case "end3":
				text = "There is a note beside the treasure box.\n the note says, people who had taken the treasure are all dead.";
				break;
			case "end4":
				text = "conquered the treasure dungeon.\n I feel someone is staring at me in the dark.";
				break;
			case "end5":
				text = "It seems some people had lived here until recently.\n There are traces of the fire.";
				break;
			case "end6":
				text = "I found a secret treasure room.\n There are many good stuffs.\n I better take them quickly.";
				break;
			case "end7":
				text = "An old man stands next to a treasure chest.\n he says that he had collected them while traveling around the world.";
				break;
			case "end8":
				text = "Finding the treasures, a lady is taking them greedily.\n Still I can take some of supplies.";
				break;
			case "end9":
				text = "a child hiding in the treasure room from the monsters is crying.\n After relieving the child, I will take supplies.";
				break;
			case "end10":
				text = "A crying mother of child is leaning against the wall beside the long passage.";
				break;
			case "end11":
				text = "particularly more bodies has been laid in front of the treasure room";
				break;
			case "end12":
				text = "I defeated all the monsters guarding the treasures.\n now, only need to take supplies.";
				break;
			case "end13":
				text = "Defeating the monsters, all of the torches in dungeon lit up.\n now, take all the treasures as you wish.";
				break;
			case "end14":
				text = "the peculialry tall man is pointing at a room.\n When I went to the room, the great treasure has been hidden.\n Let's get the treasures as much as the bag can hold.";
				break;
			case "end15":
				text = "conquered the treasure dungeon.\n now, take all the treasures as you wish.";
				break;
			}
			break;
		case "yeti mountain":
			switch( scene ) { 
			case "start":
				text = "Native people who worship the Yeti lives.";
				break;
			case "a2":
				text = "The mountain is steep and tough.";
				break;
			case "a3":
				text = "Yeti is not visible anywhere.";
				break;
			case "b1":
				text = "I found a huge yeti footprints.\n It seems to be somewhere where a Yeti live.";
				break;
			case "b2":
				text = "the torch sputters and dies in the damp air\n the darkness is absolute";
				break;
			case "end1":
				text = "There are many hidden supplies on top of a mountain.";
				break;
			case "end2":
				text = "Yeti is looking at me with sticking out his face.";
				break;
			case "end3":
				text = "Yeti approaches, and hands out his sufff and things to eat.";
				break;
			}
			break;
		case "ice volcano":
			switch( scene ) { 
			case "start":
				text = "those who possess the red stone is going to be the ruler of the world.";
				break;
			case "a2":
				text = "the magic Red Stone is stored in the hot lava.";
				break;
			case "a4":
				text = "the wise man says.\n red stone can enhance the power of human";
				break;
			case "cleared":
				text = "conquered Ice volcano.\n The sorcerer was added.\n Now you can create a red stone.";
				break;
			}
			break;
		}
		
		return text;
	}
	
}
