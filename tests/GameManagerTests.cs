using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of GameManager and of the shared buttons and popups that the scenes rest on.
/// </summary>
public class GameManagerTests {
	static GameManager Restart () {
		EngineHost.Reset();
		return GameManager.Instance;
	}

	[Fact]
	public void SaveSurvivesRestart () {
		TestGame.Fresh(("game", "{\"goldnum\":7,\"currentstage\":3,\"highstage\":5,\"Launguage\":23}"));
		GameManager gm = GameManager.Instance;
		Assert.Equal(3, gm.currentstage);
		Assert.Equal(5, gm.highstage);
		Assert.Equal(SystemLanguage.Korean, gm.Launguage);
		gm.addGame("goldnum", 3);
		gm.addStore("wood", 12);
		gm.addBuilding("hut", 2);
		gm.addPerk("scout");
		gm.addWoker("gatherer", 4);
		gm.addOutfit("torch", 2);
		gm.addPvpitems("rifle", 1, true);
		gm.addPvpitems("bullets", 5, false);

		GameManager again = Restart();
		Assert.NotSame(gm, again);
		Assert.Equal("GameManager", GameObject.Find("GameManager").name);
		Assert.Equal(10, again.getGame("goldnum"));
		Assert.Equal(12, again.getStore("wood"));
		Assert.Equal(2, again.getBuilding("hut"));
		Assert.True(again.perks.ContainsKey("scout"));
		Assert.Equal(4, again.workers["gatherer"]);
		Assert.Equal(2, again.getOutfit("torch"));
		Assert.Equal(1, again.getPvpitems("rifle"));
		// Without write the caller saves the pack itself; it did not, so the bullets are gone.
		Assert.Equal(0, again.getPvpitems("bullets"));
	}

	[Fact]
	public void NewSaveStartsWithSoundOnStageOneAndTheSystemLanguage () {
		TestGame.Fresh();
		GameManager gm = GameManager.Instance;
		Assert.Equal(1, gm.getGame("music"));
		Assert.Equal(1, gm.getGame("effect"));
		Assert.Equal(1, gm.currentstage);
		Assert.Equal(Application.systemLanguage, gm.Launguage);
		Assert.False(gm.game.ContainsKey("start"));
	}

	[Fact]
	public void ImportReloadsTheSave () {
		TestGame.Fresh();
		GameManager gm = GameManager.Instance;
		gm.addStore("wood", 1);
		EncryptedPlayerPrefs.SetString("stores", "{\"fur\":4}");
		gm.getInitValue(false);
		Assert.Equal(0, gm.getStore("wood"));
		Assert.Equal(4, gm.getStore("fur"));
		// Only the first load makes the sound sources.
		Assert.Equal(4, gm.GetComponentsInChildren<AudioSource>().Length);
	}

	[Fact]
	public void StoresNeverGoNegativeAndBatchesRound () {
		TestGame.Fresh(("stores", "{\"wood\":3}"));
		GameManager gm = GameManager.Instance;
		gm.addStore("wood", -5);
		Assert.Equal(0, gm.getStore("wood"));
		Assert.True(gm.stores.ContainsKey("wood"));
		gm.addStoreM(new Dictionary<string, float> { { "wood", 25.4f }, { "scales", 4.6f }, { "fur", -1f } });
		Assert.Equal(25, gm.getStore("wood"));
		Assert.Equal(5, gm.getStore("scales"));
		Assert.Equal(0, gm.getStore("fur"));
		Assert.Contains("\"scales\":5", EncryptedPlayerPrefs.GetString("stores", "{}"));
	}

	[Fact]
	public void PackItemsStopAtZero () {
		TestGame.Fresh(("outfit", "{\"torch\":2}"), ("pvpitems", "{\"rifle\":1}"));
		GameManager gm = GameManager.Instance;
		gm.addOutfit("torch", -2, false);
		Assert.Equal(0, gm.outfit["torch"]);
		Assert.Contains("\"torch\":2", EncryptedPlayerPrefs.GetString("outfit", "{}"));
		gm.addOutfit("cured meat", 10);
		Assert.Equal("{\"torch\":0,\"cured meat\":10}", EncryptedPlayerPrefs.GetString("outfit", "{}"));
		gm.addPvpitems("rifle", -3, true);
		Assert.Equal("{\"rifle\":0}", EncryptedPlayerPrefs.GetString("pvpitems", ""));
	}

	[Fact]
	public void GetStringUsesTheLanguageTableAndFallsBackToTheKey () {
		TestGame.Fresh(("game", "{\"Launguage\":23}"));
		Assert.Equal("the fire is dead.", GameManager.Instance.getString("the fire is dead."));
		string keep = EngineHost.ResourcesPath;
		string dir = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Languages"));
		File.WriteAllText(Path.Combine(dir, "Languages", "Korean.json"), "{\"wood\":\"나무\"}");
		try {
			EngineHost.ResourcesPath = dir;
			GameManager.Instance.lanuageInit();
			Assert.Equal("나무", GameManager.Instance.getString("wood"));
			Assert.Equal("fur", GameManager.Instance.getString("fur"));
		} finally {
			EngineHost.ResourcesPath = keep;
		}
	}

	[Fact]
	public void SoundsFollowTheSettings () {
		TestGame.Fresh(("game", "{\"music\":0,\"effect\":0}"));
		GameManager gm = GameManager.Instance;
		AudioClip clip = Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
		gm.Bg_sound(clip);
		Assert.True(gm.BgAudio.isPlaying && gm.BgAudio.mute);
		gm.Effect_sound(clip);
		Assert.DoesNotContain(gm.EffectAudios, a => a.isPlaying);
		gm.setGame("effect", 1);
		gm.Effect_sound(clip);
		gm.Effect_sound(clip);
		Assert.Equal(2, gm.EffectAudios.Count(a => a.isPlaying));
		gm.Effect_soundStop();
		Assert.DoesNotContain(gm.EffectAudios, a => a.isPlaying);
	}

	[Fact]
	public void TimerRunsOnGameTime () {
		TestGame.Fresh();
		int fired = 0;
		GameManager.Instance.TimerStart(60, () => fired++);
		EngineHost.Run(59);
		Assert.Equal(0, fired);
		Time.timeScale = 0;
		EngineHost.Run(5);
		Assert.Equal(0, fired);
		Time.timeScale = 1;
		EngineHost.Run(1.5f);
		Assert.Equal(1, fired);
		// The timer lives on GameManager, so a scene load does not cancel it.
		GameManager.Instance.TimerStart(1, () => fired++);
		EngineHost.Start("Intro");
		EngineHost.Run(1.5f);
		Assert.Equal(2, fired);
	}

	[Fact]
	public void WorkCycleBringsIncomeAndThievesSteal () {
		TestGame.Fresh(("workers", "{\"gatherer\":3,\"hunter\":2,\"idle\":5}"), ("stores", "{\"wood\":9,\"iron\":40}"));
		GameManager gm = GameManager.Instance;
		gm.updateVillageIncome();
		Assert.Equal(12, gm.getStore("wood"));
		Assert.Equal(2, gm.getStore("fur"));
		Assert.Equal(2, gm.getStore("meat"));
		Assert.Empty(gm.stolen);

		gm.setGame("thieves", 1);
		gm.updateVillageIncome();
		Assert.Equal(14, gm.getStore("wood"));
		Assert.Equal(39, gm.getStore("iron"));
		Assert.Equal(1f, gm.stolen["wood"]);
		Assert.Equal(1f, gm.stolen["iron"]);
		Assert.False(gm.stolen.ContainsKey("fur"));
		Assert.Equal(1, Restart().stolen["iron"]);
	}

	[Fact]
	public void PostErrorOnlyWithoutReply () {
		TestGame.Fresh();
		EngineHost.Redirects["playfabapi.com"] = "http://127.0.0.1:1";
		string done = null, error = null;
		GameManager.Instance.POST("https://t.playfabapi.com/Client/GetUserData", new Dictionary<string, object>(), s => done = s, true, s => error = s);
		EngineHost.Run(0.2f);
		Assert.Null(done);
		Assert.NotNull(error);
	}

	[Fact]
	public void NativeAnswersReachTheLiveScene () {
		TestGame.Fresh();
		GameManager.Instance.FromNative("noopponent");
		GameManager.Instance.ToMobileNative("achieve", "10");
		Assert.Contains("native: achieve 10", EngineHost.Printed);
		Receiver r = new GameObject("receiver").AddComponent<Receiver>();
		GameManager.Instance.ToMobileNative("purchase", "crystal_100");
		EngineHost.Frame();
		Assert.Equal("unpaid", r.got);

		// No opponent: the PvP scene plays its bot through readyFight.
		TestGame.Start("PvP");
		GameManager.Instance.ToMobileNative("MULTI", "");
		EngineHost.Frame();
		Assert.True(TestGame.Find("ReadyPopup").activeSelf);
		GameManager.Instance.FromNative("opposite|rival|goblin|3|4|20");
		Assert.Equal("rival", TestGame.Find("ReadyPopup/Child/other/name").GetComponent<UILabel>().text);
		Assert.Equal("3 wins, 4 loss", TestGame.Find("ReadyPopup/Child/other/history").GetComponent<UILabel>().text);
	}

	class Receiver : MonoBehaviour {
		public string got;
		void updateInAppGold (string result) { got = result; }
		void pressed (GameObject btn) { got = btn.name; }
	}

	[Fact]
	public void ButtonsSendUnlessDisabledAndCoolDown () {
		TestGame.Fresh();
		GameObject target = new GameObject("target");
		Receiver r = target.AddComponent<Receiver>();
		SpongeBtn sponge = Build.Sponge("b", target, target, "pressed");
		sponge.setDisable(true);
		EngineHost.Click(sponge.gameObject);
		Assert.Null(r.got);
		sponge.setDisable(false);
		EngineHost.Click(sponge.gameObject);
		Assert.Equal("b", r.got);

		CoolingBtn cool = Build.Add<CoolingBtn>("EmbarkBtn", target);
		cool.target = target;
		cool.message = "pressed";
		cool.cooltime = 10;
		EngineHost.Frame();
		EngineHost.Click(cool.gameObject);
		Assert.Equal("EmbarkBtn", r.got);
		r.got = null;
		EngineHost.Run(5);
		EngineHost.Click(cool.gameObject);
		Assert.Null(r.got);
		// The progress is kept through a scene load and taken up by the new button.
		SpongeUtils.BroadcastAll("SaveCoolBtnProgress");
		EngineHost.Start("Intro");
		GameObject t2 = new GameObject("target");
		r = t2.AddComponent<Receiver>();
		cool = Build.Add<CoolingBtn>("EmbarkBtn", t2);
		cool.target = t2;
		cool.message = "pressed";
		EngineHost.Run(4);
		EngineHost.Click(cool.gameObject);
		Assert.Null(r.got);
		EngineHost.Run(1.5f);
		EngineHost.Click(cool.gameObject);
		Assert.Equal("EmbarkBtn", r.got);
		r.got = null;
		cool.clearCooldown();
		EngineHost.Click(cool.gameObject);
		Assert.Equal("EmbarkBtn", r.got);
	}

	[Fact]
	public void PopupCallsBackAndDestroysItself () {
		TestGame.Fresh();
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
		GameObject got = null;
		popup.GetComponent<UIPopup>().OnYesCallback = g => got = g;
		popup.GetComponent<UIPopup>().objectdestoy = true;
		EngineHost.Click(popup.transform.Find("Child/yes").gameObject);
		EngineHost.Frame();
		Assert.Same(popup, got);
		Assert.True(popup == null);
	}
}
