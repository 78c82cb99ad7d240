/*
 * Runs the path tab: at start it makes the saved outfit fit the store and the bag capacity, then
 * lets the player slide open the supply, training and healing panels. Supply rows are built from
 * the carryable table, and their buttons change outfit counts by one or ten, each change redrawing
 * every row and the embark button through updateOutfitting. The training and healing panels show
 * level counters from GameManager's game data with their multipliers and material costs; the
 * upgrade handlers read those costs back from the row labels before spending store items. The
 * static getWeight, getCapacity and getFreeSpace helpers feed every weight check, and embarking
 * subtracts the outfit from the store before loading the Map scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using JsonFx.Json;

//manage path tab: supplies, training, healing and embark buttons.
public class PathTap : MonoBehaviour {

	/// <summary>
	/// Cooldown given to the embark button in Start; in debug mode Start divides it by 30 with
	/// integer division, so 60 becomes 2.
	/// </summary>
	private int DEATH_COOLDOWN = 60;

	public LocalText PathText;
	public CoolingBtn EmbarkBtn;
	public SpongeBtn trainingBtn;
	public SpongeBtn healingBtn;
	public UITable supplyTable;
	public UITable trainingTable;
	public UITable healingTable;
  public UILabel free;

	/// <summary>
	/// Base bag capacity; getCapacity adds the best vehicle bonus to it, scales by fatigue and adds
	/// the bought-bag bonus.
	/// </summary>
	private static int DEFAULT_BAG_SPACE = 10;
  /// <summary>
  /// Perk texts keyed by perk name, each entry holding a "desc" string and a "notify" string.
  /// </summary>
  public static Dictionary<string,Dictionary<string,string>> Perks = new Dictionary<string, Dictionary<string, string>>{
		{"boxer", new Dictionary<string, string>{{"desc", "punches do more damage"}, {"notify", "learned how to throw punches"}}},
		{"martial artist", new Dictionary<string, string>{{"desc", "punches deal even more damage."}, {"notify", "learned to fight quite effectively without weapons"}}},
		{"unarmed master", new Dictionary<string, string>{{"desc", "not only punches twice as fast, but also stronger"}, {"notify", "learned to strike faster without weapons"}}},
		{"barbarian", new Dictionary<string, string>{{"desc", "melee weapons deal more damage"}, {"notify", "learned to swing weapons with force"}}},
		{"slow metabolism", new Dictionary<string, string>{{"desc", "go twice as far without eating"}, {"notify", "learned how to persevere the hunger"}}},
		{"desert rat", new Dictionary<string, string>{{"desc", "go twice as far without drinking"}, {"notify", "dry air is no longer a hazard"}}},
		{"evasive", new Dictionary<string, string>{{"desc", "dodge attacks more effectively"}, {"notify", "learned to sidestep there when it comes here"}}},
		{"precise", new Dictionary<string, string>{{"desc", "land blows more often"}, {"notify", "learned to predict their movement"}}},
		{"scout", new Dictionary<string, string>{{"desc", "see further"}, {"notify", "learned to look ahead"}}},
		{"stealthy", new Dictionary<string, string>{{"desc", "better avoid conflict in the wild"}, {"notify", "learned how to move unseen"}}},
		{"gastronome", new Dictionary<string, string>{{"desc", "restore more health when eating"}, {"notify", "learned to make the most of food"}}},
		{"insight", new Dictionary<string, string>{{"desc", "learned how to read map"}, {"notify", "learned how to read map"}}},
		{"mind reading", new Dictionary<string, string>{{"desc", "can read enemy's attack"}, {"notify", "learned where to avoid"}}},
	};

	/// <summary>
	/// Weight of a single unit. Items not listed weigh 1 through getWeight, so a cured meat or
	/// torch counts 1 and one bullet counts 0.1.
	/// </summary>
	public static Dictionary<string,float> Weight = new Dictionary<string, float> {
		{"bone spear",2},
		{"iron sword",3},
		{"steel sword",5},
		{"rifle",5},
		{"bullets",0.1f},
		{"energy cell",0.2f},
		{"laser rifle",8},
		{"bola",0.4f},
		{"key",0.2f},
		{"gold",0.3f},
		{"red stone",0.25f},
		{"crystal",0.5f},
	};
	/// <summary>
	/// Items allowed in the outfit. Start sends any other outfit key back to the store, and
	/// updateOutfitting builds one supply row for each key here that is stored or packed.
	/// </summary>
	public static Dictionary<string,ItemCraftable> carryable = new Dictionary<string, ItemCraftable> {
		{"grenade",new ItemCraftable{type="weapon"}},
		{"bola",new ItemCraftable{type="weapon"}},
		{"bone spear",new ItemCraftable{type="weapon"}},
		{"iron sword",new ItemCraftable{type="weapon"}},
		{"steel sword",new ItemCraftable{type="weapon"}},
		{"laser rifle",new ItemCraftable{type="weapon"}},
		{"bayonet",new ItemCraftable{type="weapon"}},
		{"rifle",new ItemCraftable{type="weapon"}},
		{"bullets",new ItemCraftable{type="weapon"}},
		{"energy cell",new ItemCraftable{type="weapon"}},
		{"cured meat",new ItemCraftable{type="tool"}},
		{"torch",new ItemCraftable{type="tool"}},
		{"charm",new ItemCraftable{type="tool"}},
		{"medicine",new ItemCraftable{type="tool"}},
		{"key",new ItemCraftable{type="tool"}},
	};

  /// <summary>
  /// Runs before the tab is used: it converts crystals to goldnum, returns items that can't be
  /// carried to the store, trims weight beyond capacity, and saves the outfit once if anything
  /// changed.
  /// </summary>
  void Start() {
    // Clearing buybag here drops getCapacity's +30 bonus, which can leave the current outfit
    // overweight; the trim below handles that.
    if(GameManager.Instance.getGame("buybag") > 0) {
      GameManager.Instance.setGame("buybag",0);
    }
    if(GameManager.Instance.debugMode) {
      DEATH_COOLDOWN = DEATH_COOLDOWN / 30;
    }
    EmbarkBtn.cooltime = DEATH_COOLDOWN;
    // Once firstembark exists the notice bubble is removed for good. Otherwise its background is
    // sized to the label height plus 28 so the text fits.
    if(GameManager.Instance.game.ContainsKey("firstembark")) {
      Destroy(EmbarkBtn.transform.Find("notice").gameObject);
    } else {
      GameObject chat =  EmbarkBtn.transform.Find("notice").gameObject;
      UILabel chatText = chat.transform.Find("text").GetComponent<UILabel>();
      UI2DSprite chatComp = chat.transform.Find("chatbg").GetComponent<UI2DSprite>();
      chatComp.height = (int)chatText.localSize.y + 28;
    }

    // Set by every branch that changes the outfit, so the outfit is written to storage at most
    // once, at the end.
    bool UpdateOutfit = false;

    //휴대할 수 없는 물품을 store에 이동
    Dictionary<string,long> packed = new Dictionary<string, long>(GameManager.Instance.outfit);
    foreach (string key in packed.Keys) {
      //set crystal to goldnum
      if(key == "crystal") {
        // Crystals never stay in the outfit; their whole count is added to the goldnum game
        // counter instead of the store.
        GameManager.Instance.addGame("goldnum",GameManager.Instance.getOutfit(key));
        GameManager.Instance.outfit.Remove(key);
        UpdateOutfit = true;
      } else {
        if(!carryable.ContainsKey(key)) {
          GameManager.Instance.addStore(key,GameManager.Instance.getOutfit(key));
          GameManager.Instance.outfit.Remove(key);
          UpdateOutfit = true;
        }
        // Keeps the store at least as large as the outfit, because embarking subtracts the outfit
        // from the store. For example, outfit 5 and store 3 adds 2 to the store.
        if(GameManager.Instance.getOutfit(key) > GameManager.Instance.getStore(key)) {
          GameManager.Instance.addStore(key,GameManager.Instance.getOutfit(key) - GameManager.Instance.getStore(key));
        }
      }
    }
    // Fresh copy, because the loop above may have removed keys.
    packed = new Dictionary<string, long>(GameManager.Instance.outfit);
    // A negative value is the weight over capacity, for example after the buybag bonus was cleared
    // above.
    float space = getFreeSpace();
    if (space < 0) {
      float excess = -space;
      // Sheds weight in dictionary order. A stack lighter than the remaining excess is dropped
      // whole; the first stack that can cover it loses one unit at a time until the excess is
      // gone, and then the outer loop stops. Example: excess 4, then 3 torches (weight 3 < 4) are
      // dropped, leaving 1; a following stack of 5 cured meat loses one unit and the excess
      // reaches 0.
      foreach (string key in packed.Keys) {
        long num = GameManager.Instance.getOutfit(key);
        float totalWeight = num*getWeight(key);
        if (totalWeight < excess) {
          excess -= totalWeight;
          UpdateOutfit = true;
          GameManager.Instance.addOutfit(key,-num,false);
        } else {
          for(int i=0;i<num;i++) {
            UpdateOutfit = true;
            GameManager.Instance.addOutfit(key,-1,false);
            excess -= getWeight(key);
            if(excess <= 0) {
              break;
            }
          }
          // Leaves the outer loop, since the partial removal has covered the remaining excess.
          break;
        }
      }
    }
    // Embarking requires at least one cured meat in the outfit.
    if (GameManager.Instance.getOutfit("cured meat") <= 0) {
      EmbarkBtn.setDisable(true);
		}
    if(UpdateOutfit) {
      // Saves the outfit as JSON under the "outfit" key.
      EncryptedPlayerPrefs.SetString("outfit",Json.Serialize(GameManager.Instance.outfit));
    }
  }

  /// <summary>
  /// Checked on every enable, so the buttons follow state that changes while the tab is hidden:
  /// training needs a built training camp, and healing needs a "world" entry in game data.
  /// </summary>
  void OnEnable() {
    if(GameManager.Instance.getBuilding("training camp") > 0) {
      trainingBtn.setDisable(false);
    } else {
      trainingBtn.setDisable(true);
    }
    if(GameManager.Instance.game.ContainsKey("world")) {
      healingBtn.setDisable(false);
    } else {
      healingBtn.setDisable(true);
    }

  }

  //supply버튼을 누르면 열리는 창 메소드
  private void clickSuppliesView(GameObject g) {
		// The container three parents above the table is what slides. A running tween is killed so
		// a quick second tap doesn't compete with the first.
		if( HOTween.IsTweening(supplyTable.transform.parent.parent.parent) ) {
        Holoville.HOTween.HOTween.Kill(supplyTable.transform.parent.parent.parent);
		}

    // Activated before its position is read so that opening works from the hidden state.
    supplyTable.transform.parent.parent.parent.gameObject.SetActive(true);

		Vector3 pos = supplyTable.transform.parent.parent.parent.localPosition;
    // A y above 1000 means the panel is parked off screen at 1350, so it opens to 518 and builds
    // its rows. Otherwise it slides back up.
    if(pos.y > 1000) {
      pos.y = 518;
      updateOutfitting(true);
    } else {
      pos.y = 1350;
    }


  	HOTween.To(supplyTable.transform.parent.parent.parent,0.5f,new TweenParms().Prop("localPosition",pos).OnComplete(()=>{
  		// After closing, the rows are destroyed, the scroll panel is reset to the top (position y
  		// 0, clip offset 0) and the container is deactivated, so the next open rebuilds
  		// everything.
  		if(pos.y== 1350) {
  			SpongeUtils.DestroyAllChild(supplyTable.transform);
  			UIPanel pan = supplyTable.transform.parent.GetComponent<UIPanel>();
  			Vector3 pan_pos = pan.transform.localPosition;
  			pan_pos.y = 0;
  			pan.transform.localPosition = pan_pos;
  			pan.clipOffset = new Vector2(0,0);
  			supplyTable.transform.parent.parent.parent.gameObject.SetActive(false);
  		}
  	}));

	}

  /// <summary>
  /// Opens the training or the healing panel, chosen by the clicked object's name. Each child row
  /// of the table is named after a game counter, whose level drives the labels, the costs and the
  /// button state.
  /// </summary>
  private void OnBtnClick(GameObject obj) {
    UITable table = null;
    switch(obj.transform.name) {
      case "trainingBtn":
        Transform stat = trainingTable.transform.parent.parent.parent.Find("stat");
        table = trainingTable;
        table.transform.parent.parent.parent.gameObject.SetActive(true);
        foreach(Transform t in table.transform) {
          string name = t.gameObject.name;
          long level = GameManager.Instance.getGame(name);
          bool disable = false;
          // Level 50 is the training cap: the row shows Max, its button is disabled and every cost
          // reads 0.
          if(level >= 50) {
            disable = true;
          }
					switch(name) {
						case "attack power":
							// Multipliers shown for a level of 10: attack power 1.04^10 shows "x
							// 1.48", attack speed 1/0.98^10 shows "x 1.22", and accuracy at 0.3%
							// per level shows "+ 3.0%".
							stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(1.04f,(float)level).ToString("0.00");
							break;
						case "attack speed":
							stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+(1/Mathf.Pow(0.98f,(float)level)).ToString("0.00");
							break;
						case "attack accuracy":
							stat.Find(name+"/Num").GetComponent<UILabel>().text = "+ "+(0.003f*level*100).ToString("0.0")+"%";
							break;
					}
					NGUIBtn btn = table.transform.Find(name+"/child/Btn").GetComponent<NGUIBtn>();
					if(disable) {
						table.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "Max";
						btn.setDisable(true);
						foreach(Transform DPs in t.Find("child/DpTable")) {
							DPs.Find("Num").GetComponent<UILabel>().text = "0";
						}
					} else {
						table.transform.Find(name+"/name/num").GetComponent<UILabel>().text = level.ToString();
						btn.setDisable(false);
						Dictionary<string,float> items = new Dictionary<string, float>();
            switch(name) {
              case "attack power":
                // Costs grow 5% per level. For attack power at level 10: red stone 3*1.629 shows 4
                // and meat 50*1.629 shows 81 after the int cast.
                items.Add("red stone",3*Mathf.Pow(1.05f,(float)level));
                items.Add("meat",50*Mathf.Pow(1.05f,(float)level));
                break;
              case "attack speed":
                items.Add("red stone",4*Mathf.Pow(1.05f,(float)level));
                items.Add("fur",80*Mathf.Pow(1.05f,(float)level));
                break;
              case "attack accuracy":
                items.Add("red stone",2*Mathf.Pow(1.05f,(float)level));
                // Wood for accuracy grows 10% per level, faster than the other materials.
                items.Add("wood",150*Mathf.Pow(1.10f,(float)level));
                break;
            }
						// Above level 20 crystals (goldnum) are also charged at 1.05^(level-20):
						// level 21 shows 1 and level 35 (1.05^15 ≈ 2.08) shows 2.
						if(level > 20) {
							items.Add("goldnum",Mathf.Pow(1.05f,(float)(level - 20)));
						}
						foreach(KeyValuePair<string,float> i in items) {
							// Each cost key must match a child of the row's DpTable;
							// trainingUpgrade later reads the cost back from these children.
							GameObject DpObj = table.transform.Find(name+"/child/DpTable/"+i.Key).gameObject;
							// The value is truncated to an int, and that displayed number is the
							// amount the upgrade handlers charge.
							DpObj.transform.Find("Num").GetComponent<UILabel>().text = ((int)i.Value).ToString();
						}
					}
          t.transform.Find("child").GetComponent<TweenScale>().PlayForward();
          t.transform.Find("name/arrow").GetComponent<TweenScale>().PlayForward();
        }
        break;
      case "healingBtn":
 					// Healing levels count penalties still to remove, and level 0 means there is
 					// nothing to heal.
 					Transform stat2 = healingTable.transform.parent.parent.parent.Find("stat");
        table = healingTable;
        table.transform.parent.parent.parent.gameObject.SetActive(true);
        foreach(Transform t in table.transform) {
          string name = t.gameObject.name;
          long level = GameManager.Instance.getGame(name);
					switch(name) {
						case "fatigue":
							// Shows 0.98^level, the same factor getCapacity applies for fatigue;
							// fatigue 5 shows "x 0.90".
							stat2.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(0.98f,(float)level).ToString("0.00");
							break;
						case "contamination":
							stat2.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(0.98f,(float)level).ToString("0.00");
							break;

					}
					NGUIBtn btn = table.transform.Find(name+"/child/Btn").GetComponent<NGUIBtn>();
					if(level == 0) {
						table.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "0";
						btn.setDisable(true);
						foreach(Transform DPs in t.Find("child/DpTable")) {
							DPs.Find("Num").GetComponent<UILabel>().text = "0";
						}
					} else {
						table.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "- "+level.ToString();
						btn.setDisable(false);
						Dictionary<string,float> items = new Dictionary<string, float>();
            switch(name) {
              case "fatigue":
                // Healing costs are flat and don't depend on the level.
                items.Add("wood",500);
                items.Add("fur",50);
                break;
              case "contamination":
                items.Add("wood",300);
                items.Add("meat",30);
                break;
            }
						foreach(KeyValuePair<string,float> i in items) {
							GameObject DpObj = table.transform.Find(name+"/child/DpTable/"+i.Key).gameObject;
							DpObj.transform.Find("Num").GetComponent<UILabel>().text = ((int)i.Value).ToString();
						}
					}
          t.transform.Find("child").GetComponent<TweenScale>().PlayForward();
          t.transform.Find("name/arrow").GetComponent<TweenScale>().PlayForward();
        }
        break;
    }

    // Kills any tween still running on the container so the slide below starts cleanly.
    if( HOTween.IsTweening(table.transform.parent.parent.parent) ) {
        Holoville.HOTween.HOTween.Kill(table.transform.parent.parent.parent);
    }

    // Snaps the container to 1350 before tweening it to 518, so the panel always slides in from
    // above.
    Vector3 pos = table.transform.parent.parent.parent.localPosition;
    pos.y = 1350;
    table.transform.parent.parent.parent.localPosition = pos;

    pos.y = 518;
    HOTween.To(table.transform.parent.parent.parent,0.5f,new TweenParms().Prop("localPosition",pos));
    // A tween of this transform to its own position changes nothing; it only waits 0.4 s before
    // repositioning the table and resetting the scroll panel to the top.
    HOTween.To(transform, 0.4f, new TweenParms().Prop("localPosition",transform.localPosition).OnComplete(
      ()=>{
        table.Reposition();
        UIPanel pan = table.transform.parent.GetComponent<UIPanel>();
        Vector3 pan_pos = pan.transform.localPosition;
        pan_pos.y = 0;
        pan.transform.localPosition = pan_pos;
        pan.clipOffset = new Vector2(0,0);
      }));
  }

  /// <summary>
  /// g is the close button, two levels below the sliding container; the container moves to 1350 and
  /// is deactivated. Unlike the supply panel, no rows are destroyed.
  /// </summary>
  private void closeView(GameObject g) {
    Vector3 pos = g.transform.parent.parent.localPosition;
    pos.y = 1350;
    HOTween.To(g.transform.parent.parent,0.5f,new TweenParms().Prop("localPosition",pos).OnComplete(()=>{
      g.transform.parent.parent.gameObject.SetActive(false);
    }));
  }

  /// <summary>
  /// The button sits under row/child, so the row name two parents up is the counter to raise.
  /// </summary>
  private void trainingUpgrade(GameObject obj) {
    Transform stat = trainingTable.transform.parent.parent.parent.Find("stat");
    string name = obj.transform.parent.parent.gameObject.name;

    // With temperature at 1 or below, nothing is spent and only the notifications are sent.
    if(GameManager.Instance.getGame("temperature") <= 1) {
      SpongeUtils.BroadcastAll("notify",GameManager.Instance.getString("builder just shivers"));
      SpongeUtils.BroadcastAll("notenoughMaterial");
      return;
    }

    Dictionary<string,float> removeItem = new Dictionary<string, float>();
    long crystals = 0;
    // Costs come from the DpTable labels written by OnBtnClick or by the previous upgrade. Every
    // row is checked before anything is spent, so a shortfall anywhere spends nothing.
    Transform dps = obj.transform.parent.Find("DpTable");
    foreach(Transform DP in dps) {
      string itemName = DP.gameObject.name;
      float storeNum = GameManager.Instance.getStore(itemName);
      // Crystals are compared with the goldnum game counter, not with the store.
      if(itemName == "goldnum") {
        storeNum = GameManager.Instance.getGame("goldnum");
      }
      float itemNum = float.Parse(DP.Find("Num").GetComponent<UILabel>().text);
      // When short, a material triggers a notification, while crystals open a yes/no popup that
      // offers the shop. Both paths return without spending.
      if(storeNum < itemNum) {
        if(itemName != "goldnum") {
          SpongeUtils.BroadcastAll("notify",GameManager.Instance.getString("not enough "+itemName));
          SpongeUtils.BroadcastAll("notenoughMaterial");
        } else {
          GameObject YesNoPopUp = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
          YesNoPopUp.name = "YesNoPopUp";
          YesNoPopUp.transform.parent = this.transform;
          YesNoPopUp.GetComponent<UIPanel>().depth = 24;
          YesNoPopUp.transform.localScale = Vector3.one;
          YesNoPopUp.transform.localPosition = Vector3.zero;
          UIPopup popscript = YesNoPopUp.GetComponent<UIPopup>();
          YesNoPopUp.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("not enough crystals. Do you want to buy crystals?");
          // Yes instantiates the shop popup under the main camera with MaterialFirst set to false.
          popscript.OnYesCallback = delegate(GameObject gg) {
            GameObject Shop_Popup = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Shop_Popup"));
            Shop_Popup.name = "Shop_Popup";
            Shop_Popup.transform.parent = Camera.main.transform;
            Shop_Popup.transform.localPosition = new Vector3(0,0,-20);
            Shop_Popup.transform.localScale = new Vector3(1,1,1);
            Shop_Popup.GetComponent<Shop>().MaterialFirst = false;
          };
          popscript.objectdestoy = true;
        }

        return;
      } else if (itemName != "goldnum") {
        // Stored as negative amounts so addStoreM subtracts them.
        removeItem.Add(itemName,-itemNum);
      } else {
        crystals = (long)itemNum;
      }
    }
    // crystals stays 0 unless a goldnum row was read, so levels up to 20 take no goldnum.
    GameManager.Instance.addGame("goldnum",-crystals);

    AudioClip cl = Resources.Load("Sounds/p_in",typeof(AudioClip)) as AudioClip;
    GameManager.Instance.Effect_sound(cl);
    GameManager.Instance.addStoreM(removeItem);
    // The level is incremented locally to match addGame, so the labels below show the new level.
    long level = GameManager.Instance.getGame(name);
    level++;
    GameManager.Instance.addGame(name,1);
    bool disable = false;
    // Reaching 50 locks the row at Max.
    if(level >= 50) {
      disable = true;
    }
		switch(name) {
			case "attack power":
				stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(1.04f,(float)level).ToString("0.00");
				break;
			case "attack speed":
				stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+(1/Mathf.Pow(0.98f,(float)level)).ToString("0.00");
				break;
			case "attack accuracy":
				stat.Find(name+"/Num").GetComponent<UILabel>().text = "+ "+(0.003f*level*100).ToString("0.0")+"%";
				break;
		}
    NGUIBtn btn = trainingTable.transform.Find(name+"/child/Btn").GetComponent<NGUIBtn>();
    if(disable) {
		  trainingTable.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "Max";
      btn.setDisable(true);
      foreach(Transform DPs in trainingTable.transform.Find(name+"/child/DpTable")) {
        DPs.Find("Num").GetComponent<UILabel>().text = "0";
      }
    } else {
		  trainingTable.transform.Find(name+"/name/num").GetComponent<UILabel>().text = level.ToString();
      btn.setDisable(false);

  		// Recomputes the next cost with the same formulas as OnBtnClick; the two must stay in
  		// step, because the next upgrade charges whatever is written here.
  		Dictionary<string,float> items = new Dictionary<string, float>();
      switch(name) {
        case "attack power":
          items.Add("red stone",3*Mathf.Pow(1.05f,(float)level));
          items.Add("meat",50*Mathf.Pow(1.05f,(float)level));
          break;
        case "attack speed":
          items.Add("red stone",4*Mathf.Pow(1.05f,(float)level));
          items.Add("fur",80*Mathf.Pow(1.05f,(float)level));
          break;
        case "attack accuracy":
          items.Add("red stone",2*Mathf.Pow(1.05f,(float)level));
          items.Add("wood",150*Mathf.Pow(1.10f,(float)level));
          break;
      }
  		if(level > 20) {
  			items.Add("goldnum",Mathf.Pow(1.05f,(float)(level - 20)));
  		}
  		foreach(KeyValuePair<string,float> i in items) {
  			GameObject DpObj = trainingTable.transform.Find(name+"/child/DpTable/"+i.Key).gameObject;
  			DpObj.transform.Find("Num").GetComponent<UILabel>().text = ((int)i.Value).ToString();
  		}
    }
  }

  /// <summary>
  /// Works like trainingUpgrade but lowers the counter by one, has no crystal cost and no upper
  /// cap, and disables the row at 0.
  /// </summary>
  private void healingUpgrade(GameObject obj) {
    Transform stat = healingTable.transform.parent.parent.parent.Find("stat");
    string name = obj.transform.parent.parent.gameObject.name;
    // Cold blocks healing the same way it blocks training.
    if(GameManager.Instance.getGame("temperature") <= 1) {
      SpongeUtils.BroadcastAll("notify",GameManager.Instance.getString("builder just shivers"));
      SpongeUtils.BroadcastAll("notenoughMaterial");
      return;
    }

    Dictionary<string,float> removeItem = new Dictionary<string, float>();
    Transform dps = obj.transform.parent.Find("DpTable");
    foreach(Transform DP in dps) {
      string itemName = DP.gameObject.name;
      float storeNum = GameManager.Instance.getStore(itemName);
      float itemNum = float.Parse(DP.Find("Num").GetComponent<UILabel>().text);
      // Any shortfall returns before removeItem is applied.
      if(storeNum < itemNum) {
          SpongeUtils.BroadcastAll("notify",GameManager.Instance.getString("not enough "+itemName));
          SpongeUtils.BroadcastAll("notenoughMaterial");
        return;
      } else {
        removeItem.Add(itemName,-itemNum);
      }
    }

    AudioClip cl = Resources.Load("Sounds/road",typeof(AudioClip)) as AudioClip;
    GameManager.Instance.Effect_sound(cl);
    GameManager.Instance.addStoreM(removeItem);
    long level = GameManager.Instance.getGame(name);
    // The local copy follows addGame so the labels below show the reduced level.
    level--;
    GameManager.Instance.addGame(name,-1);
		switch(name) {
			case "fatigue":
				stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(0.98f,(float)level).ToString("0.00");
				break;
			case "contamination":
				stat.Find(name+"/Num").GetComponent<UILabel>().text = "x "+Mathf.Pow(0.98f,(float)level).ToString("0.00");
				break;

		}
    NGUIBtn btn = healingTable.transform.Find(name+"/child/Btn").GetComponent<NGUIBtn>();
    // At 0 the row disables and its costs read 0, so the handler can't push the counter below zero
    // through this UI.
    if(level == 0) {
		  healingTable.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "0";
      btn.setDisable(true);
      foreach(Transform DPs in healingTable.transform.Find(name+"/child/DpTable")) {
        DPs.Find("Num").GetComponent<UILabel>().text = "0";
     	}
    } else {
		  healingTable.transform.Find(name+"/name/num").GetComponent<UILabel>().text = "- "+level.ToString();
      btn.setDisable(false);

  		Dictionary<string,float> items = new Dictionary<string, float>();
      switch(name) {
        case "fatigue":
          items.Add("wood",500);
          items.Add("fur",50);
          break;
        case "contamination":
          items.Add("wood",300);
          items.Add("meat",30);
          break;
      }

  		foreach(KeyValuePair<string,float> i in items) {
  			GameObject DpObj = healingTable.transform.Find(name+"/child/DpTable/"+i.Key).gameObject;
  			DpObj.transform.Find("Num").GetComponent<UILabel>().text = ((int)i.Value).ToString();
  		}
		}

	}

  /// <summary>
  /// Parameterless entry point that refreshes the supply rows without repositioning the table.
  /// </summary>
  void updateOutfittingforinapp() {
    updateOutfitting(false);
  }

  /// <summary>
  /// Does nothing unless the supply table is active. Rows are found by child name and reused, or
  /// instantiated from Prefabs/supply when missing. When make is true, the table is repositioned
  /// once the new rows exist.
  /// </summary>
  private void updateOutfitting(bool make = false) {
    if(!supplyTable.gameObject.activeInHierarchy) {
      return;
    }

    //write up armour
    string armor = "none";
    // Only the best armour held is shown, checked from gold down to leather.
    if(GameManager.Instance.getStore("gold armour") > 0) {
      armor = "gold";
    } else if (GameManager.Instance.getStore("s armour") > 0) {
      armor = "steel";
    } else if (GameManager.Instance.getStore("i armour") > 0) {
      armor = "iron";
    } else if (GameManager.Instance.getStore("l armour") > 0) {
      armor = "leather";
    }

    // The armour and water rows are display-only: their count, weight and availability controls
    // are hidden.
    Transform rowTrf = supplyTable.transform.Find("armour");
    GameObject supplyWrap;
    if(rowTrf == null) {
      supplyWrap = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/supply"));
      supplyWrap.transform.parent = supplyTable.transform;
      supplyWrap.transform.localScale = Vector3.one;
      supplyWrap.transform.localPosition = Vector3.zero;
      supplyWrap.name = "armour";
      supplyWrap.transform.Find("name").GetComponent<LocalText>().changeText("armour");
      supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = GameManager.Instance.getString(armor);
      supplyWrap.transform.Find("child/updown").gameObject.SetActive(false);
      supplyWrap.transform.Find("child/weight").gameObject.SetActive(false);
      supplyWrap.transform.Find("child/available").gameObject.SetActive(false);
      supplyWrap.transform.Find("child/available").gameObject.SetActive(false);
      supplyWrap.transform.Find("name/arrow").gameObject.SetActive(false);
    } else {
      supplyWrap = rowTrf.gameObject;
      supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = GameManager.Instance.getString(armor);
    }

    //write up water
    rowTrf = supplyTable.transform.Find("water");
    if(rowTrf == null) {
      supplyWrap = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/supply"));
      supplyWrap.transform.parent = supplyTable.transform;
      supplyWrap.transform.localScale = Vector3.one;
      supplyWrap.transform.localPosition = Vector3.zero;
      supplyWrap.name = "water";
      supplyWrap.transform.Find("name").GetComponent<LocalText>().changeText("water");
      // Water shows World.getMaxWater rather than an outfit count.
      supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = World.getMaxWater().ToString();
      supplyWrap.transform.Find("child/updown").gameObject.SetActive(false);
      supplyWrap.transform.Find("child/weight").gameObject.SetActive(false);
      supplyWrap.transform.Find("child/available").gameObject.SetActive(false);
      supplyWrap.transform.Find("name/arrow").gameObject.SetActive(false);
    } else {
      supplyWrap = rowTrf.gameObject;
      supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = World.getMaxWater().ToString();
    }

    // Free space is computed once, so every row's button state in this pass is judged against the
    // same value.
    float space = getFreeSpace();

    foreach(string i in carryable.Keys) {
      float outfit = GameManager.Instance.getOutfit(i);
      float store = GameManager.Instance.getStore(i);
      rowTrf = supplyTable.transform.Find(i);
      // A row is kept while the item is either stored or packed.
      if(store > 0 || outfit > 0) {
        if(rowTrf == null) {
          supplyWrap = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/supply"));
          supplyWrap.transform.parent = supplyTable.transform;
          supplyWrap.transform.localScale = Vector3.one;
          supplyWrap.transform.localPosition = Vector3.zero;
          supplyWrap.name = i;
          supplyWrap.transform.Find("name").GetComponent<LocalText>().changeText(i);
          supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = outfit.ToString();
          GameObject weight_go = supplyWrap.transform.Find("child/weight").gameObject;
          weight_go.transform.GetComponent<LocalText>().changeText(weight_go.name);
          weight_go.transform.Find("Num").GetComponent<UILabel>().text = getWeight(i).ToString();
          GameObject available_go = supplyWrap.transform.Find("child/available").gameObject;
          available_go.transform.GetComponent<LocalText>().changeText(available_go.name);
          // Available is the stored units not yet packed; for example store 8 and outfit 3 shows
          // 5.
          available_go.transform.Find("Num").GetComponent<UILabel>().text = (store - outfit).ToString();
        } else {
          supplyWrap = rowTrf.gameObject;
          supplyWrap.transform.Find("name/num").GetComponent<UILabel>().text = outfit.ToString();
          GameObject weight_go = supplyWrap.transform.Find("child/weight").gameObject;
          weight_go.transform.GetComponent<LocalText>().changeText(weight_go.name);
          weight_go.transform.Find("Num").GetComponent<UILabel>().text = getWeight(i).ToString();
          GameObject available_go = supplyWrap.transform.Find("child/available").gameObject;
          available_go.transform.GetComponent<LocalText>().changeText(available_go.name);
          available_go.transform.Find("Num").GetComponent<UILabel>().text = (store - outfit).ToString();
        }
        // Buttons send messages by name to this object, reaching increaseSupply, decreaseSupply
        // and the matching 10 variants.
        SpongeBtn btn1 = supplyWrap.transform.Find("child/updown/+").GetComponent<SpongeBtn>();
        btn1.target = this.gameObject;
        btn1.message = "increaseSupply";
        SpongeBtn btn2 = supplyWrap.transform.Find("child/updown/-").GetComponent<SpongeBtn>();
        btn2.target = this.gameObject;
        btn2.message = "decreaseSupply";

        // Plus is disabled when every stored unit is already packed or when one more unit would
        // exceed the free space.
        if(outfit >= store || getWeight(i) > space) {
          btn1.setDisable(true);
        } else {
          btn1.setDisable(false);
        }

        if(outfit == 0) {
          btn2.setDisable(true);
        } else {
          btn2.setDisable(false);
        }

        btn1 = supplyWrap.transform.Find("child/updown/10+").GetComponent<SpongeBtn>();
        btn1.target = this.gameObject;
        btn1.message = "increaseSupply10";
        btn2 = supplyWrap.transform.Find("child/updown/10-").GetComponent<SpongeBtn>();
        btn2.target = this.gameObject;
        btn2.message = "decreaseSupply10";

        // outfit+9 >= store means fewer than 10 units remain; for example store 15 and outfit 6
        // gives 15 >= 15, which disables +10 with 9 left.
        if(outfit+9 >= store || getWeight(i) * 10 > space) {
          btn1.setDisable(true);
        } else {
          btn1.setDisable(false);
        }

        if(outfit < 10) {
          btn2.setDisable(true);
        } else {
          btn2.setDisable(false);
        }
      } else if(store == 0 && rowTrf != null ) {
        GameObject.Destroy(rowTrf.gameObject);
      }
    }
    // A tween to the current position is only a 0.2 s delay, so Reposition runs after the newly
    // instantiated rows are in the table.
    HOTween.To(transform,0.2f,new TweenParms().Prop("localPosition",transform.localPosition).OnComplete(
      ()=>{
        if(make) {
          supplyTable.Reposition();
          UIPanel pan = supplyTable.transform.parent.GetComponent<UIPanel>();
          Vector3 pan_pos = pan.transform.localPosition;
          pan_pos.y = 0;
          pan.transform.localPosition = pan_pos;
          pan.clipOffset = new Vector2(0,0);
        }
      }
    ));

    // Packing cured meat for the first time records firstembark and removes the embark notice,
    // matching the check in Start.
    if(GameManager.Instance.getOutfit("cured meat") > 0) {
      if(!GameManager.Instance.game.ContainsKey("firstembark")) {
        GameManager.Instance.addGame("firstembark",1);
        Destroy(EmbarkBtn.transform.Find("notice").gameObject);
      }
      EmbarkBtn.setDisable(false);
    } else {
      EmbarkBtn.setDisable(true);
    }
    // Both numbers are floored, so 7.6 free of 40 shows "7/40".
    free.text = GameManager.Instance.getString("free")+"\n"+Math.Floor(getFreeSpace())+"/"+Math.Floor(getCapacity());
  }

  /// <summary>
  /// The button path is row/child/updown/+, so three parents up is the row, which is named after
  /// the item. Free space is checked again here before adding.
  /// </summary>
  private void increaseSupply(GameObject g) {
    //이 버튼을 누르면 조건을 검사하고 outfit을 하나 더 추가함.
    string name = g.transform.parent.parent.parent.name;
    if(getFreeSpace() >= getWeight(name)) {
      GameManager.Instance.addOutfit(name,1);
    }
    updateOutfitting(false);
  }

  /// <summary>
  /// Removes one unit only when at least one is packed; the rows are redrawn either way.
  /// </summary>
  private void decreaseSupply(GameObject g) {
    //이버튼을 누르면 조건을 검사하고 outfit을 하나 뺌.
    string name = g.transform.parent.parent.parent.name;
    float outfitnum = GameManager.Instance.getOutfit(name);
    if(outfitnum > 0) {
      GameManager.Instance.addOutfit(name,-1);
    }
    updateOutfitting(false);
  }

  /// <summary>
  /// Adds ten only if ten units' weight fits in the free space.
  /// </summary>
  private void increaseSupply10(GameObject g) {
    //이 버튼을 누르면 조건을 검사하고 outfit을 10개 더 추가함.
    string name = g.transform.parent.parent.parent.name;
    if(getFreeSpace() >= getWeight(name)*10) {
      GameManager.Instance.addOutfit(name,10);
    }
    updateOutfitting(false);
  }

  private void decreaseSupply10(GameObject g) {
    //이버튼을 누르면 조건을 검사하고 outfit을 10개 뺌.
    string name = g.transform.parent.parent.parent.name;
    float outfitnum = GameManager.Instance.getOutfit(name);
    // Needs at least ten packed, the same rule that disables the -10 button.
    if(outfitnum >= 10) {
      GameManager.Instance.addOutfit(name,-10);
    }
    updateOutfitting(false);
  }

  /// <summary>
  /// Packed items leave the store here, while the outfit itself is kept. The cool-button progress
  /// is broadcast for saving before the Map scene replaces this one.
  /// </summary>
  private void OnEmbarkClick(GameObject obj) {
    //담았던 store은 다 정리해버림
    foreach(string i in GameManager.Instance.outfit.Keys) {
      GameManager.Instance.addStore(i,-GameManager.Instance.getOutfit(i));
    }
    SpongeUtils.BroadcastAll("SaveCoolBtnProgress");
    SceneManager.LoadScene("Map");
  }

	/// <summary>
	/// Unlisted items weigh 1.
	/// </summary>
	public static float getWeight(string thing) {
		if(Weight.ContainsKey(thing)) {
			return Weight[thing];
		} else {
			return 1;
		}
	}

  //짐칸에 최대 넣을 수 있는 무게
  public static float getCapacity() {
    // Only the largest vehicle held counts. Example: a wagon with fatigue 5 and no bag gives
    // (10+30)*0.98^5 ≈ 36.2, and with the bought bag it gives 66.2.
    float capacity = DEFAULT_BAG_SPACE;
		long fatigue = GameManager.Instance.getGame("fatigue");
    if(GameManager.Instance.getStore("gold wagon") > 0) {
      capacity += 110;
    } else if(GameManager.Instance.getStore("convoy") > 0) {
      capacity += 60;
    } else if(GameManager.Instance.getStore("wagon") > 0) {
      capacity += 30;
    } else if(GameManager.Instance.getStore("rucksack") > 0) {
      capacity += 10;
    }
		// Fatigue scales the base and vehicle capacity but not the bag bonus added after it.
		capacity *= Mathf.Pow(0.98f,(float)fatigue);
    if(GameManager.Instance.getGame("buybag") > 0) {
      capacity += 30;
    }
    return capacity;
  }

  //현재 outfitting해서 담을 수 있는 남은 무게
  public static float getFreeSpace() {
    // Used weight is count times unit weight, so 5 cured meat and 20 bullets use 5 + 2 = 7.
    float space = 0;
    if (GameManager.Instance.outfit.Count > 0) {
      foreach(string key in GameManager.Instance.outfit.Keys) {
        float num = GameManager.Instance.getOutfit(key);
        space += num*getWeight(key);
      }
    }
    // The result can be negative when the outfit is overweight; Start relies on that to trim.
    return getCapacity()-space;
  }
}
