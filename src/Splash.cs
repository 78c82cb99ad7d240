/*
 * Drives the title screen. It plays the intro animation once per run, sends each button press by
 * object name to a scene, popup or platform call, and handles Escape by closing the topmost open
 * popup or offering to quit. Sound and language settings go into GameManager's stored game values,
 * and a language change reloads the Title scene. Coupon redemption, save export and save import
 * post to a remote API, and callbacks read the JSON "code" field; errors and notices share one
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class Splash : MonoBehaviour {
	public GameObject CPI_btn;
	public GameObject settingPopup;
	public GameObject tutorialpopup;
	public GameObject World, Space;

	public GameObject DebugObject;
	public GameObject Mask_ani;
	public GameObject errorPopup;
	public GameObject remove_ad_popup;
	public GameObject remove_ad_btn;
	public GameObject CouponTable;

	public Sprite SoundOn;
	public Sprite SoundOff;
	public UI2DSprite music2DSprite;
	public UI2DSprite effect2DSprite;

	public Loading loading;
	public UI2DSprite tilteImage;
	public UILabel DebugText;
	public UILabel Launguagetext;
	public UILabel GoldNum;
	public UIInput codeInput;

	/// <summary>
	/// Keys are SystemLanguage names and values are the labels shown for them in Settings. The
	/// current language must be one of these keys for the Settings lookup to succeed.
	/// </summary>
	Dictionary<string, string> supportlaunguage = new Dictionary<string, string>() {
		{"English","english"},
		{"Chinese","简体中文"},
		{"French","français"},
		{"German","deutsch"},
		{"Italian","italiano"},
		{"Japanese","日本語"},
		{"Korean","한국어"},
		{"Norwegian","norsk"},
		{"Polish","polski"},
		{"Portuguese","português"},
		{"Russian","русский"},
		{"Spanish","español"},
		{"Swedish","svenska"},
		{"Turkish","türkçe"},
		{"Ukrainian","українська"},
		{"Vietnamese","tiếng việt"},
		{"Hungarian","Magyar"},
		{"Indonesian","Bahasa Indonesia"}
	};

	// Use this for initialization
	void Awake () {
		// The mask is turned on here, before Start either animates it away or destroys it.
		Mask_ani.SetActive(true);
		if(GameManager.Instance.debugMode)
		{
			if(GameManager.Instance.debugMode)
				DebugText.text = "On";
			else
				DebugText.text = "Off";
			DebugObject.SetActive(true);
			World.SetActive(true);
			Space.SetActive(true);
		}
		else
		{
			DebugObject.SetActive(false);
			World.SetActive(false);
			Space.SetActive(false);
		}
	}
	void Start () {
		if(GameManager.Instance.Launguage == SystemLanguage.Korean)
			CPI_btn.SetActive(true);
		else
			CPI_btn.SetActive(false);
		// GameManager.title_ani persists across scene loads, so the full intro plays only on the
		// first Title visit of a run. Later visits jump to the final state and show an
		// interstitial instead.
		if(!GameManager.Instance.title_ani)
		{
			// The mask grows to 30x over 1.8s. The title fades in and bounces from 0.8s to 1.6s,
			// and the round sprite fades from 1.3s to 2.1s, when the mask destroys itself.
			HOTween.To(Mask_ani.transform,1.8f, new TweenParms().Prop("localScale", new Vector3(30,30,1)).Ease(EaseType.EaseInQuad));
			HOTween.To(tilteImage,0.8f, new TweenParms().Prop("alpha", 1).Ease(EaseType.Linear).Delay(0.8f));
			// The child named "round" must exist under the mask, or GetComponent is called on
			// null.
			UI2DSprite roundSprite = Mask_ani.transform.Find("round").GetComponent<UI2DSprite>();
			HOTween.To(roundSprite,0.8f, new TweenParms().Prop("alpha", 0).Delay(1.3f).OnComplete(()=>{Destroy(Mask_ani);}));
			HOTween.To(tilteImage.transform,0.8f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBounce).Delay(0.8f));
			GameManager.Instance.title_ani = true;
		}else{
			tilteImage.transform.localScale = Vector3.one;
			tilteImage.alpha = 1;
			Destroy(Mask_ani);
			GameManager.Instance.showInterstitial();
		}
		// The title music starts on both paths, after the intro choice.
		AudioClip audioClip =  Resources.Load("Sounds/title_end_bgm", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Bg_sound(audioClip);
	}

	void OnDisable()
	{
		// The instance is checked first because it may already be gone when the scene shuts down.
		if(GameManager.Instance!=null)
			GameManager.Instance.BgAudio.Stop();
	}

	/// <summary>
	/// The case is chosen by the clicked object's name, so renaming a button in the scene silently
	/// disconnects it.
	/// </summary>
	public void BtnClick (GameObject obj) {
		switch(obj.name)
		{
			case "Play":
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				// Without the stored "start" key the player is sent to Intro; once it exists, Play
				// goes straight to Game.
				if(!GameManager.Instance.game.ContainsKey("start"))
					loading.NextScene = "Intro";
				else
					loading.NextScene = "Game";
				// NextScene is set before the loading object is activated, so the value is in
				// place when it becomes active.
				loading.gameObject.SetActive(true);
				break;
			case "cpi":
				settingPopup.SetActive(false);
				GameObject CPIPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/CPIPopUp"));
				CPIPopUp.name = "CPIPopUp";
				// Setting transform.parent keeps the world position, so the prefab's local
				// position is saved first and restored after parenting.
				Vector3 popupPos = CPIPopUp.transform.localPosition;
				CPIPopUp.transform.parent = transform;
				CPIPopUp.transform.localScale = Vector3.one;
				CPIPopUp.transform.localPosition = popupPos;
				break;
			case "remove_ads":
				remove_ad_popup.SetActive(true);
				UILabel removeAdsGold = remove_ad_popup.transform.Find("Child/GoldNum").GetComponent<UILabel>();
				// The popup's gold label is refreshed each time it opens; updateInAppGold keeps it
				// current after purchases.
				removeAdsGold.text = GameManager.Instance.getGame("goldnum").ToString();
				break;
			case "World":
				UnityEngine.SceneManagement.SceneManager.LoadScene("Map");
				break;
			case "Space":
				UnityEngine.SceneManagement.SceneManager.LoadScene("Space");
				break;
			case "Debug":
				GameManager.Instance.debugMode = !GameManager.Instance.debugMode;
				if(GameManager.Instance.debugMode)
				{
					// Turning debug on also sets highstage to 20; turning it off leaves highstage
					// as it is.
					GameManager.Instance.highstage = 20;
					DebugText.text = "On";
				}
				else
					DebugText.text = "Off";
				break;
			case "Settings":
				settingPopup.SetActive(true);
				// The remove-ads button is hidden once the "removeadd" key has been stored.
				if(GameManager.Instance.game.ContainsKey("removeadd"))
					remove_ad_btn.SetActive(false);
				else
					remove_ad_btn.SetActive(true);
				GoldNum.text = GameManager.Instance.getGame("goldnum").ToString();
				// The scroll panel's clip offset and position are reset on every open, so the menu
				// always starts from the same scroll spot.
				UIPanel scroll = settingPopup.transform.Find("child/menu/SubPanel").GetComponent<UIPanel>();
				scroll.clipOffset = new Vector2(0, -344);
				scroll.transform.localPosition = Vector3.zero;
				if(GameManager.Instance.getGame("music") > 0)
				{
					music2DSprite.sprite2D = SoundOn;
				}
				else
				{
					music2DSprite.sprite2D = SoundOff;
				}
				if(GameManager.Instance.getGame("effect") > 0)
				{
					effect2DSprite.sprite2D = SoundOn;
				}
				else
				{
					effect2DSprite.sprite2D = SoundOff;
				}
				string ln = GameManager.Instance.Launguage.ToString();
				// Both here and in launguageSelect, the enum name "Hugarian" is mapped to the
				// "Hungarian" key so the language lookup can find it.
				if(ln == "Hugarian")
				{
					ln = "Hungarian";
				}
				Launguagetext.text = supportlaunguage[ln];
				// The table is repositioned after the labels change so the layout fits the new
				// text.
				scroll.transform.Find("Table").GetComponent<UITable>().Reposition();
				break;
			case "tutorial":
				tutorialpopup.SetActive(true);
				UIPanel tutorialscroll = tutorialpopup.transform.Find("child/menu/SubPanel").GetComponent<UIPanel>();
				tutorialscroll.clipOffset = new Vector2(0, -344);
				tutorialscroll.transform.localPosition = Vector3.zero;
				Transform perksTransform = tutorialscroll.transform.Find("Table/perks/child");
				// Each perk child's name is both the translation key and the key into
				// PathTap.Perks. The label shows the perk name in one color and its description in
				// white.
				foreach (Transform child in perksTransform) {
					child.GetComponent<UILabel>().text = string.Format("[db3311]{0} : \n[ffffff]{1}", GameManager.Instance.getString(child.gameObject.name), GameManager.Instance.getString(PathTap.Perks[child.gameObject.name]["desc"]));
				}
				// Tables nested under the perks are repositioned after their labels get new text.
				UITable[] perkTables = perksTransform.GetComponentsInChildren<UITable>();
				foreach(UITable item in perkTables)
				{
					item.Reposition();
				}
				break;
			case "shop":
				GameObject shop = (GameObject)Instantiate(Resources.Load("Prefabs/Shop_Popup"));
				shop.name = "Shop_Popup";
				shop.transform.parent = transform;
				shop.transform.localPosition = new Vector3(0,0,-20);
				shop.transform.localScale = new Vector3(1,1,1);
				break;
			case "achivement":
				GameManager.Instance.ToMobileNative("achievements", string.Empty);
				break;
			case "leaderboard":
				GameManager.Instance.ToMobileNative("leaderboards", string.Empty);
				break;
			case "MultiPlay":
				UnityEngine.SceneManagement.SceneManager.LoadScene("PvP");
				break;
		}
	}
	/// <summary>
	/// The price is parsed from the yes button's cost label. If enough gold is held, it is
	/// deducted, the "removeadd" flag is stored and Title reloads without ads. Otherwise a prompt
	/// offers the shop.
	/// </summary>
	void Remove_ad_yes (GameObject g) {
		long removeAdPrice = long.Parse(remove_ad_popup.transform.Find("Child/yes/image/costNum").GetComponent<UILabel>().text);
		if(GameManager.Instance.getGame("goldnum") >= removeAdPrice)
		{
			// Time scale is set back to 1 before the scene load, so Title does not start paused.
			Time.timeScale = 1;
			GameManager.Instance.addGame("goldnum", -removeAdPrice);
			GameManager.Instance.addGame("removeadd",1);
			remove_ad_popup.SetActive(false);
			AudioClip popAudioClip =  Resources.Load("Sounds/p_in", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(popAudioClip);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
		}
		else
		{
			GameObject YesNoPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
			YesNoPopUp.name = "YesNoPopUp";
			YesNoPopUp.transform.parent = transform;
			// Depth 24 makes this prompt draw over the remove-ads popup.
			YesNoPopUp.GetComponent<UIPanel>().depth = 24;
			YesNoPopUp.transform.localScale = Vector3.one;
			YesNoPopUp.transform.localPosition = Vector3.zero;
			UIPopup popupc = YesNoPopUp.GetComponent<UIPopup>();
			YesNoPopUp.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("not enough crystals. Do you want to buy crystals?");
			popupc.OnYesCallback = (gg) => {
				GameObject shop = (GameObject)Instantiate(Resources.Load("Prefabs/Shop_Popup"));
				shop.name = "Shop_Popup";
				shop.transform.parent = transform;
				shop.transform.localPosition = new Vector3(0,0,-20);
				shop.transform.localScale = new Vector3(1,1,1);
				// The shop opened from this prompt sets MaterialFirst to false, unlike the shop
				// opened from the "shop" button.
				shop.GetComponent<Shop>().MaterialFirst = false;
				return;
			};
			popupc.objectdestoy = true;
		}
	}

	void updateInAppGold (string result) {
		// Only an "ok" result refreshes the label, and only while the remove-ads popup is shown.
		if(remove_ad_popup.activeInHierarchy && result == "ok" ){
			remove_ad_popup.transform.Find("Child/GoldNum").GetComponent<UILabel>().text = GameManager.Instance.getGame("goldnum").ToString();
		}
	}


	void settingInactive ()
	{
		settingPopup.SetActive(false);
	}
	void tutorialInactive ()
	{
		tutorialpopup.SetActive(false);
	}
	void OnClick(GameObject g)
	{
		if(g.name == "Music")
		{
			// A value above 0 means on, and each click stores 0 or 1. BgAudio is muted to match,
			// so the change takes effect at once.
			if(GameManager.Instance.getGame("music") > 0)
			{
				GameManager.Instance.setGame("music",0);
				GameManager.Instance.BgAudio.mute = true;
				music2DSprite.sprite2D = SoundOff;
			}
			else
			{
				GameManager.Instance.setGame("music",1);
				GameManager.Instance.BgAudio.mute = false;
				music2DSprite.sprite2D = SoundOn;
			}
		}
		else if(g.name == "Effect")
		{
			
			if(GameManager.Instance.getGame("effect") > 0)
			{
				GameManager.Instance.setGame("effect",0);
				// Every effect source is muted or unmuted so that sounds already playing follow
				// the new setting.
				for (int i = 0; i < GameManager.Instance.EffectAudios.Length; i++) {
					GameManager.Instance.EffectAudios[i].mute = true;
				}
				effect2DSprite.sprite2D = SoundOff;
			}
			else
			{
				GameManager.Instance.setGame("effect",1);
				for (int i = 0; i < GameManager.Instance.EffectAudios.Length; i++) {
					GameManager.Instance.EffectAudios[i].mute = false;
				}
				effect2DSprite.sprite2D = SoundOn;
			}
		}
	}


	void Update () {
		// Escape closes one thing per press, in this priority: error popup, YesNoPopUp, CPIPopUp,
		// settings, tutorial, shop. With nothing open it creates the quit prompt, and pressing
		// Escape again while that prompt exists destroys it.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			GameObject quitPopup = GameObject.Find("quitPopUp");
			if(quitPopup == null)
			{
				if(errorPopup.activeInHierarchy)
				{
					errorPopup.SetActive(false);
				}
				else if(GameObject.Find("YesNoPopUp") != null)
				{
					Destroy(GameObject.Find("YesNoPopUp"));
				}
				else if(GameObject.Find("CPIPopUp") != null)
				{
					Destroy(GameObject.Find("CPIPopUp"));
				}
				else if(settingPopup.activeInHierarchy)
				{
					settingPopup.SetActive(false);
				}
				else if(tutorialpopup.activeInHierarchy)
				{
					tutorialpopup.SetActive(false);
				}
				else if (transform.Find("Shop_Popup") != null) {
					Destroy(transform.Find("Shop_Popup").gameObject);
				}
				else
				{
					GameObject YesNoPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
					YesNoPopUp.name = "quitPopUp";
					Vector3 popupPos = YesNoPopUp.transform.localPosition;
					// The quit prompt is parented to the main camera, keeping the prefab's local
					// position through the reparent.
					YesNoPopUp.transform.parent = Camera.main.transform;
					YesNoPopUp.transform.localScale = Vector3.one;
					YesNoPopUp.transform.localPosition = popupPos;
					UIPopup popupc = YesNoPopUp.GetComponent<UIPopup>();
					YesNoPopUp.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("Do you want to quit the game?");
					popupc.OnYesCallback = (g) => {
						Application.Quit();
						return;
					};
					popupc.objectdestoy = true;
				}
			}
			else
				Destroy(quitPopup);
		}
	}

	void launguageSelect(GameObject obj){
		// Enum values 0 through 41 are tried, and the first whose name matches the clicked
		// object's name is chosen. If none matches, the current language is kept and still saved.
		for(int i=0; i < 42; i++){
			SystemLanguage enumValue = (SystemLanguage)i;
			string enumName = enumValue.ToString();
			if(enumName == "Hugarian")
			{
				enumName = "Hungarian";
			}
			if(enumName == obj.transform.name){
				GameManager.Instance.Launguage = enumValue;
				break;
			}
		}
		// The language is stored as its enum integer, the strings are rebuilt and Title reloads so
		// every label uses the new language.
		GameManager.Instance.setGame("Launguage",(int)GameManager.Instance.Launguage);
		GameManager.Instance.lanuageInit();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
	}

	public void twitterClick (GameObject g) {
		// The "twitter" flag makes the one gold reward a one-time grant, while the link opens on
		// every click.
		if(!GameManager.Instance.game.ContainsKey("twitter"))
		{
			GameManager.Instance.addGame("goldnum",1);
			GameManager.Instance.addGame("twitter",1);
			AudioClip gold_sound =  Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(gold_sound);
		}
		// The link opened depends on the current language.
		if(GameManager.Instance.Launguage == SystemLanguage.Korean)
		{
			Application.OpenURL("http://community.example/cafe");
		}
		else if(GameManager.Instance.Launguage == SystemLanguage.Japanese)
		{
			Application.OpenURL("https://social.example/news");
		}
		else
		{
			Application.OpenURL("https://social.example/page");
		}
	}

	public void CouponClick (GameObject g) {
		// The code is read from the "code" input beside the clicked button. After trimming, codes
		// of five characters or fewer are ignored and nothing is shown.
		string couponCode = g.transform.parent.Find("code").GetComponent<UIInput>().value;
		couponCode = couponCode.Trim();
		if(couponCode.Length > 5)
		{
			Dictionary<string, object> post = new Dictionary<string, object>();
			post.Add("CouponCode",couponCode);
			// wwwRecieved handles the reply, and couponError shows the message if the request
			// fails.
			GameManager.Instance.POST("https://"+GameManager.Instance.PlayfabTitleId+".playfabapi.com/Client/RedeemCoupon",post,wwwRecieved,true,couponError);
		}
	}
	/// <summary>
	/// A reply with code 200 adds gold from the first granted item, plays the gold sound, refreshes
	/// the label and clears the input. Any other code shows the reply's "error" text.
	/// </summary>
	private void wwwRecieved(string text) {
		Dictionary<string, object> lresult = Json.Deserialize(text) as Dictionary<string, object>;
		int resultCode = (int)(long)lresult["code"];
		if(resultCode == 200)
		{
			Dictionary<string, object> data = lresult["data"] as Dictionary<string, object>;
			List<object> items = data["GrantedItems"] as List<object>;
			Dictionary<string, object> item = items[0] as Dictionary<string, object>;
			string goldcode = (string)item["ItemId"];
			// The granted item id carries the amount after its prefix. For example,
			// "seldarixfree_100" adds 100 gold. Only the first granted item is read.
			long goldnum =  long.Parse(goldcode.Replace("seldarixfree_",string.Empty));
			GameManager.Instance.addGame("goldnum",goldnum);
			AudioClip gold_sound =  Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(gold_sound);
			GoldNum.text = GameManager.Instance.getGame("goldnum").ToString();
			codeInput.value = string.Empty;
		}else {
			couponError((string)lresult["error"]);
		}
	}

	/// <summary>
	/// This is also the general message popup: export success and "no data" notices are shown
	/// through it.
	/// </summary>
	void couponError(string text)
	{
		errorPopup.SetActive(true);
		errorPopup.transform.Find("Child/text").GetComponent<UILabel>().text = text;
	}

	public void saveClick (GameObject g) {
		GameObject YesNoPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
		YesNoPopUp.name = "YesNoPopUp";
		Vector3 popupPos = YesNoPopUp.transform.localPosition;
		YesNoPopUp.transform.parent = Camera.main.transform;
		YesNoPopUp.transform.localScale = Vector3.one;
		YesNoPopUp.transform.localPosition = popupPos;
		UIPopup popupc = YesNoPopUp.GetComponent<UIPopup>();
		// Only "export" and "import" get a yes action; a popup opened by any other name only asks
		// for confirmation.
		if(g.name == "export")
		{
			YesNoPopUp.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("export")+"\r\n\r\n"+GameManager.Instance.getString("are you sure?");
			popupc.OnYesCallback = (gg) => {
				saveDataToServer();
				return;
			};
		}
		else if(g.name == "import")
		{
			Dictionary<string, object> post = new Dictionary<string, object>();
			YesNoPopUp.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("import")+"\r\n\r\n"+GameManager.Instance.getString("are you sure?");
			popupc.OnYesCallback = (gg) => {
				GameManager.Instance.POST("https://"+GameManager.Instance.PlayfabTitleId+".playfabapi.com/Client/GetUserData",post,wwwImportRecieved,true,null);
				return;
			};
		}
		popupc.objectdestoy = true;
	}

	/// <summary>
	/// Each save key is read with "{}" as its default, so a missing key uploads an empty JSON
	/// object, and all keys go in one "Data" map.
	/// </summary>
	void saveDataToServer () {
		Dictionary<string, object> post = new Dictionary<string, object>();
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("game",EncryptedPlayerPrefs.GetString("game","{}"));
		data.Add("stores",EncryptedPlayerPrefs.GetString("stores","{}"));
		data.Add("stolen",EncryptedPlayerPrefs.GetString("stolen","{}"));
		data.Add("buildings",EncryptedPlayerPrefs.GetString("buildings","{}")); //빌딩
		data.Add("perks",EncryptedPlayerPrefs.GetString("perks","{}"));
		data.Add("workers",EncryptedPlayerPrefs.GetString("workers","{}"));
		data.Add("character",EncryptedPlayerPrefs.GetString("character","{}"));
		data.Add("outfit",EncryptedPlayerPrefs.GetString("outfit","{}"));
		data.Add("pvpitems",EncryptedPlayerPrefs.GetString("pvpitems","{}"));
		post.Add("Data",data);
		GameManager.Instance.POST("https://"+GameManager.Instance.PlayfabTitleId+".playfabapi.com/Client/UpdateUserData",post,wwwExportRecieved,true,null);
	}

	void wwwExportRecieved(string text) {
		Dictionary<string, object> lresult = Json.Deserialize(text) as Dictionary<string, object>;
		int resultCode = (int)(long)lresult["code"];
		// The saved notice appears only on code 200; other codes show nothing.
		if(resultCode == 200)
		{
			couponError(GameManager.Instance.getString("save"));
		}
	}

	private void wwwImportRecieved(string text) {
		Dictionary<string, object> lresult = Json.Deserialize(text) as Dictionary<string, object>;
		int resultCode = (int)(long)lresult["code"];
		if(resultCode == 200)
		{
			Dictionary<string, object> data = lresult["data"] as Dictionary<string, object>;
			Dictionary<string, object> userData = data["Data"] as Dictionary<string, object>;
			// At most one stored entry counts as having no backup. Otherwise every entry except
			// keys containing "map" or "mask" is written back, the values are reloaded with
			// getInitValue(false) and Title restarts with the imported data.
			if(userData.Count > 1){
				foreach(KeyValuePair<string,object> d in userData){
					Dictionary<string, object> entry = d.Value as Dictionary<string, object>;
					if(d.Key.Contains("map")||d.Key.Contains("mask")){
						
					}
					else{
						EncryptedPlayerPrefs.SetString(d.Key,(string)entry["Value"]);
					}
				}
				GameManager.Instance.getInitValue(false);
				UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
			}else{
				couponError(GameManager.Instance.getString("no data"));
			}
		}
	}
	
}
