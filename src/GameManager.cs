using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GoogleMobileAds.Api;

/// <summary>
/// The one object that lives through every scene: the save (game counters, stores, buildings,
/// perks, workers, the packs), the language, the sounds, timers, web calls, ads and the phone's
/// native side. Each save section is JSON in EncryptedPlayerPrefs and is written back when it changes.
/// </summary>
public class GameManager : MonoBehaviour {
	static GameManager instance;

	public static GameManager Instance {
		get {
			if(instance == null) {
				GameObject go = new GameObject("GameManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GameManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The seconds of one work cycle are OutsideTap.workdelay; each worker of a job brings this
	/// much of each store per cycle.
	/// </summary>
	static Dictionary<string, Dictionary<string, long>> Income = new Dictionary<string, Dictionary<string, long>>() {
		{"gatherer", new Dictionary<string, long>() {{"wood", 1}}},
		{"hunter", new Dictionary<string, long>() {{"fur", 1}, {"meat", 1}}},
		{"trapper", new Dictionary<string, long>() {{"scales", 1}, {"teeth", 1}}}
	};

	const string BannerUnitId = "banner";
	const string InterstitialUnitId = "interstitial";

	public Dictionary<string, long> game;
	public Dictionary<string, long> stores;
	public Dictionary<string, long> workers;
	public Dictionary<string, long> outfit;
	public Dictionary<string, long> pvpitems;
	public Dictionary<string, long> perks;
	public Dictionary<string, float> stolen;
	Dictionary<string, long> buildings;
	public List<object> map;
	public List<object> mask;

	public ActiveModule activeModule = ActiveModule.None;
	public bool debugMode;
	public bool title_ani;
	public bool makeCooldown;
	public long highstage;
	public long currentstage;
	public long power;
	public string player_char_name;
	public string myname;
	public SystemLanguage Launguage;
	public string PlayfabTitleId = "title";

	public AudioSource BgAudio;
	public AudioSource[] EffectAudios;
	public BannerView bannerView;
	InterstitialAd interstitial;
	Dictionary<string, object> strings;

	void Awake () {
		instance = this;
		getInitValue(true);
	}

	/// <summary>
	/// Reads the save into memory. The first call also makes the sound sources and the ads; later
	/// calls (after a restore from the server) only reload the save.
	/// </summary>
	public void getInitValue (bool first) {
		game = loadLongs("game");
		stores = loadLongs("stores");
		buildings = loadLongs("buildings");
		perks = loadLongs("perks");
		workers = loadLongs("workers");
		outfit = loadLongs("outfit");
		pvpitems = loadLongs("pvpitems");
		stolen = new Dictionary<string, float>();
		foreach(KeyValuePair<string, long> kv in loadLongs("stolen"))
			stolen[kv.Key] = kv.Value;
		// Sounds are on until the player switches them off (Splash writes 0 or 1).
		if(!game.ContainsKey("music"))
			game["music"] = 1;
		if(!game.ContainsKey("effect"))
			game["effect"] = 1;
		currentstage = game.ContainsKey("currentstage") ? game["currentstage"] : 1;
		highstage = game.ContainsKey("highstage") ? game["highstage"] : 1;
		Launguage = game.ContainsKey("Launguage") ? (SystemLanguage)game["Launguage"] : Application.systemLanguage;
		lanuageInit();
		if(first) {
			BgAudio = gameObject.AddComponent<AudioSource>();
			BgAudio.loop = true;
			EffectAudios = new AudioSource[3];
			for(int i = 0; i < EffectAudios.Length; i++)
				EffectAudios[i] = gameObject.AddComponent<AudioSource>();
			if(!game.ContainsKey("removeadd")) {
				bannerView = new BannerView(BannerUnitId, AdSize.Banner, AdPosition.Bottom);
				bannerView.LoadAd(new AdRequest.Builder().Build());
				loadInterstitial();
			}
		}
		BgAudio.mute = getGame("music") == 0;
		foreach(AudioSource a in EffectAudios)
			a.mute = getGame("effect") == 0;
	}

	/// <summary>
	/// A section is a JSON object of numbers; a missing section is empty.
	/// </summary>
	Dictionary<string, long> loadLongs (string key) {
		Dictionary<string, long> d = new Dictionary<string, long>();
		Dictionary<string, object> o = Json.Deserialize(EncryptedPlayerPrefs.GetString(key, "{}")) as Dictionary<string, object>;
		foreach(KeyValuePair<string, object> kv in o)
			d[kv.Key] = (long)Math.Round(Convert.ToDouble(kv.Value));
		return d;
	}

	void save (string key, object section) {
		EncryptedPlayerPrefs.SetString(key, Json.Serialize(section));
	}

	static long get (Dictionary<string, long> d, string key) {
		long v;
		d.TryGetValue(key, out v);
		return v;
	}

	public long getGame (string key) {
		return get(game, key);
	}

	public void setGame (string key, long value) {
		game[key] = value;
		save("game", game);
	}

	public void addGame (string key, long value) {
		setGame(key, getGame(key) + value);
	}

	public long getStore (string key) {
		return get(stores, key);
	}

	public void addStore (string key, long value) {
		stores[key] = getStore(key) + value;
		save("stores", stores);
	}

	/// <summary>
	/// Adds many stores at once; fractions are rounded to whole units.
	/// </summary>
	public void addStoreM (Dictionary<string, float> list) {
		foreach(KeyValuePair<string, float> kv in list)
			stores[kv.Key] = getStore(kv.Key) + (long)Math.Round(kv.Value);
		save("stores", stores);
	}

	public long getBuilding (string key) {
		return get(buildings, key);
	}

	public void addBuilding (string key, long value) {
		buildings[key] = getBuilding(key) + value;
		save("buildings", buildings);
	}

	public long getOutfit (string key) {
		return get(outfit, key);
	}

	/// <summary>
	/// With write false the caller writes the pack itself after a batch of changes.
	/// </summary>
	public void addOutfit (string key, long value, bool write = true) {
		addPack(outfit, key, value);
		if(write)
			save("outfit", outfit);
	}

	public long getPvpitems (string key) {
		return get(pvpitems, key);
	}

	public void addPvpitems (string key, long value, bool write) {
		addPack(pvpitems, key, value);
		if(write)
			save("pvpitems", pvpitems);
	}

	static void addPack (Dictionary<string, long> pack, string key, long value) {
		// A used-up item stays at 0, so the supplies lists can remove its row.
		pack[key] = Math.Max(0, get(pack, key) + value);
	}

	public void addWoker (string key, long value) {
		workers[key] = get(workers, key) + value;
		save("workers", workers);
	}

	public void addPerk (string key) {
		perks[key] = 1;
		save("perks", perks);
	}

	/// <summary>
	/// One work cycle: every job brings its income, and while thieves are about, one unit of each
	/// store holding ten or more is stolen (the Thief event hands it back).
	/// </summary>
	public void updateVillageIncome () {
		Dictionary<string, float> income = new Dictionary<string, float>();
		foreach(KeyValuePair<string, long> job in workers) {
			if(!Income.ContainsKey(job.Key))
				continue;
			foreach(KeyValuePair<string, long> item in Income[job.Key]) {
				float have;
				income.TryGetValue(item.Key, out have);
				income[item.Key] = have + item.Value * job.Value;
			}
		}
		addStoreM(income);
		if(game.ContainsKey("thieves")) {
			foreach(string key in new List<string>(stores.Keys)) {
				if(stores[key] >= 10) {
					stores[key]--;
					float had;
					stolen.TryGetValue(key, out had);
					stolen[key] = had + 1;
				}
			}
			save("stores", stores);
			save("stolen", stolen);
		}
	}

	/// <summary>
	/// Loads the strings of the chosen language from Resources/Languages/NAME when such a table
	/// exists; English has none, its keys are its texts.
	/// </summary>
	public void lanuageInit () {
		TextAsset table = Resources.Load("Languages/" + Launguage.ToString(), typeof(TextAsset)) as TextAsset;
		strings = table != null ? Json.Deserialize(table.text) as Dictionary<string, object> : null;
	}

	public string getString (string key) {
		if(strings != null && key != null && strings.ContainsKey(key))
			return (string)strings[key];
		return key;
	}

	public void Bg_sound (AudioClip clip) {
		BgAudio.Stop();
		BgAudio.clip = clip;
		BgAudio.mute = getGame("music") == 0;
		BgAudio.Play();
	}

	/// <summary>
	/// Plays on the first free effect source (the first one when all are busy), unless effects
	/// are switched off.
	/// </summary>
	public void Effect_sound (AudioClip clip) {
		if(getGame("effect") == 0)
			return;
		AudioSource source = EffectAudios[0];
		foreach(AudioSource a in EffectAudios) {
			if(!a.isPlaying) {
				source = a;
				break;
			}
		}
		source.clip = clip;
		source.Play();
	}

	public void Effect_soundStop () {
		foreach(AudioSource a in EffectAudios)
			a.Stop();
	}

	/// <summary>
	/// Runs done after the given seconds of game time (it stops with Time.timeScale 0).
	/// </summary>
	public void TimerStart (float seconds, Action done) {
		StartCoroutine(timer(seconds, done));
	}

	IEnumerator timer (float seconds, Action done) {
		yield return new WaitForSeconds(seconds);
		done();
	}

	/// <summary>
	/// Sends body as JSON. The reply's body goes to done (error replies too, as the callers read
	/// "code" from it); error is called only when no reply came.
	/// </summary>
	public void POST (string url, Dictionary<string, object> body, Action<string> done, bool json, Action<string> error) {
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if(json)
			headers["Content-Type"] = "application/json";
		StartCoroutine(post(new WWW(url, Encoding.UTF8.GetBytes(Json.Serialize(body)), headers), done, error));
	}

	IEnumerator post (WWW www, Action<string> done, Action<string> error) {
		yield return www;
		if(www.error != null) {
			if(error != null)
				error(www.error);
		} else if(done != null) {
			done(www.text);
		}
	}

	void loadInterstitial () {
		interstitial = new InterstitialAd(InterstitialUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public void showInterstitial () {
		if(game.ContainsKey("removeadd") || interstitial == null || !interstitial.IsLoaded())
			return;
		interstitial.Show();
		loadInterstitial();
	}

	public void showAchievmentPopup (string text, bool translate) {
		Debug.Log("achievement: " + (translate ? getString(text) : text));
	}

	public void ToMobileNative (string command, string arg) {
		MobileNative.Send(command, arg);
	}

	/// <summary>
	/// Messages from the phone's native side: the match maker's answers and the opponent's moves go
	/// to the PvP scene, the billing's answers to whoever shows crystals.
	/// </summary>
	public void FromNative (string msg) {
		string[] s = msg.Split('|');
		if(s[0] == "purchase") {
			SpongeUtils.BroadcastAll("updateInAppGold", s[1]);
			return;
		}
		PvpScene pvp = FindObjectOfType<PvpScene>();
		if(pvp == null)
			return;
		switch(s[0]) {
			case "noopponent":
				pvp.SendMessage("AutoBotConnect");
				break;
			case "opposite":
				pvp.readyFight(msg);
				break;
			case "attack":
				pvp.pvpEenemyAttack(msg);
				break;
			case "pvphp":
				pvp.pvpSetHp(msg);
				break;
			case "leftroom":
				pvp.leftroom();
				break;
		}
	}
}
