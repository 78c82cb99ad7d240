/*
 * Drives the title scene through its buttons and popups. Each test starts from a fresh save and
 * reads results from the UI, from GameManager and from the lines the host printed for ads, native
 * calls and opened pages. The server-backed tests use PlayFab, which puts a state file in the temp
 * folder and redirects requests for playfabapi.com to a local server reading it. Reply gives that
 * server 0.2 s to answer. Tests that start the server stop it at the end.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The title screen (Splash) as the example builds it: every button and popup.
/// </summary>
public class TitleTests {
	static GameManager GM { get { return GameManager.Instance; } }

	static bool Shown (string path) {
		return GameObject.Find(path) != null;
	}

	/// <summary>The PlayFab stand-in on a new data file (state, or the stand-in's empty one), reached through the redirect.</summary>
	static string PlayFab (string state = null) {
		// A new file for each call. When no state is given, nothing is written here.
		string file = Path.Combine(Path.GetTempPath(), "playfab-" + Guid.NewGuid().ToString("N") + ".json");
		if (state != null)
			File.WriteAllText(file, state);
		EngineHost.Redirects["playfabapi.com"] = PlayFabServer.Start(file);
		return file;
	}

	static void Escape () {
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		// Two frames after the key, so a popup closed by it has gone before the next check.
		EngineHost.Frame();
	}

	/// <summary>Frames until the PlayFab reply has been handled.</summary>
	static void Reply () {
		EngineHost.Run(0.2f);
	}

	[Fact]
	public void FirstLoadPlaysTheIntroLaterLoadsSnapAndShowAnInterstitial () {
		TestGame.Fresh();
		TestGame.Start("Title");
		// The intro mask plays only on the first load and is gone after 2.5 s, leaving the title
		// image at full alpha and scale with the end music playing.
		Assert.True(Shown("Title/Mask_ani"));
		EngineHost.Run(2.5f);
		Assert.False(Shown("Title/Mask_ani"));
		UI2DSprite titleImage = TestGame.Find("Title/titleImage").GetComponent<UI2DSprite>();
		Assert.Equal(1f, titleImage.alpha);
		Assert.Equal(Vector3.one, titleImage.transform.localScale);
		Assert.Equal("Sounds/title_end_bgm", GM.BgAudio.clip.name);
		Assert.True(GM.BgAudio.isPlaying);
		Assert.Contains("ad: banner shown", EngineHost.Printed);
		Assert.DoesNotContain("ad: interstitial shown", EngineHost.Printed);
		// The second load skips the intro, hides the banner and shows an interstitial.
		TestGame.Start("Title");
		Assert.Contains("ad: banner hidden", EngineHost.Printed);
		Assert.False(Shown("Title/Mask_ani"));
		Assert.Equal(1f, TestGame.Find("Title/titleImage").GetComponent<UI2DSprite>().alpha);
		Assert.Contains("ad: interstitial shown", EngineHost.Printed);
	}

	[Fact]
	public void AfterRemoveAdsNoBannerAndNoInterstitial () {
		TestGame.Fresh(("game", "{\"removeadd\":1}"));
		TestGame.Start("Title");
		TestGame.Start("Title");
		// With removeadd set, no ad line is printed on either load.
		Assert.DoesNotContain(EngineHost.Printed, l => l.StartsWith("ad:"));
	}

	[Fact]
	public void PlayGoesThroughTheIntroOnceToTheGameWhateverTheCrystals () {
		TestGame.Fresh(("game", "{\"goldnum\":3001}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Play");
		EngineHost.Run(0.1f);
		Assert.Equal("Game", EngineHost.CurrentScene);
		// The first play marks start = 1. The second play, after an engine reset, still goes
		// straight to Game.
		Assert.Equal(1, GM.getGame("start"));
		EngineHost.Reset();
		TestGame.Start("Title");
		TestGame.Click("Title/Play");
		EngineHost.Run(0.1f);
		Assert.Equal("Game", EngineHost.CurrentScene);
	}

	[Fact]
	public void SettingsShowCrystalsSoundsAndLanguageAndToggleTheSounds () {
		TestGame.Fresh(("game", "{\"goldnum\":42,\"music\":0,\"Launguage\":10}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		Splash splash = TestGame.Find("Title").GetComponent<Splash>();
		Assert.Equal("42", TestGame.Text("settingPopup/child/GoldNum"));
		// Music 0 shows the off sprite. Effect, unset, shows on.
		Assert.Same(splash.SoundOff, splash.music2DSprite.sprite2D);
		Assert.Same(splash.SoundOn, splash.effect2DSprite.sprite2D);
		Assert.Equal("english", TestGame.Text("Table/Launguage"));
		// Each toggle flips the saved flag, mutes or unmutes its audio sources and swaps the
		// sprite.
		TestGame.Click("Table/Music");
		Assert.Equal(1, GM.getGame("music"));
		Assert.False(GM.BgAudio.mute);
		Assert.Same(splash.SoundOn, splash.music2DSprite.sprite2D);
		TestGame.Click("Table/Effect");
		Assert.Equal(0, GM.getGame("effect"));
		Assert.All(GM.EffectAudios, a => Assert.True(a.mute));
		Assert.Same(splash.SoundOff, splash.effect2DSprite.sprite2D);
	}

	[Fact]
	public void ALanguageButtonSavesItAndReloadsTheTitle () {
		TestGame.Fresh(("game", "{\"Launguage\":10}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		// The button saves the language, reloads Title and closes the settings popup. The reloaded
		// settings then show the new name.
		TestGame.Click("languages/Hungarian");
		Assert.Equal("Title", EngineHost.CurrentScene);
		Assert.False(Shown("settingPopup"));
		Assert.Equal(18, GM.getGame("Launguage"));
		TestGame.Click("Title/Settings");
		Assert.Equal("Magyar", TestGame.Text("Table/Launguage"));
	}

	[Fact]
	public void RemoveAdsPaysWithEnoughCrystalsElseOffersTheShop () {
		TestGame.Fresh(("game", "{\"goldnum\":150}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/remove_ads");
		Assert.Equal("150", TestGame.Text("remove_ad_popup/Child/GoldNum"));
		// Removing ads costs 100. 150 leaves 50, sets removeadd, and the button is hidden from
		// then on.
		Assert.Equal("100", TestGame.Text("remove_ad_popup/Child/yes/image/costNum"));
		TestGame.Click("remove_ad_popup/Child/yes");
		EngineHost.Run(0.1f);
		Assert.Equal(50, GM.getGame("goldnum"));
		Assert.Equal(1, GM.getGame("removeadd"));
		TestGame.Click("Title/Settings");
		Assert.False(Shown("Table/remove_ads"));

		TestGame.Fresh(("game", "{\"goldnum\":99}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/remove_ads");
		// 99 is short: nothing is taken, and a prompt with panel depth 24 offers the shop. Its yes
		// opens the shop with MaterialFirst off and closes the prompt.
		TestGame.Click("remove_ad_popup/Child/yes");
		Assert.Equal(99, GM.getGame("goldnum"));
		Assert.Equal("not enough crystals. Do you want to buy crystals?", TestGame.Text("Title/YesNoPopUp/Child/Label"));
		Assert.Equal(24, TestGame.Find("Title/YesNoPopUp").GetComponent<UIPanel>().depth);
		TestGame.Click("YesNoPopUp/Child/yes");
		Assert.False(TestGame.Find("Title/Shop_Popup").GetComponent<Shop>().MaterialFirst);
		Assert.False(Shown("YesNoPopUp"));
	}

	[Fact]
	public void TutorialFillsThePerkRows () {
		TestGame.Fresh();
		TestGame.Start("Title");
		TestGame.Click("Title/tutorial");
		Assert.Equal("[db3311]boxer : \n[ffffff]punches do more damage", TestGame.Text("perks/child/boxer"));
		Assert.Equal("[db3311]mind reading : \n[ffffff]can read enemy's attack", TestGame.Text("perks/child/mind reading"));
		TestGame.Click("tutorialpopup/child/close");
		Assert.False(Shown("tutorialpopup"));
	}

	[Fact]
	public void ShopAndCpiPopupsOpenCpiOnlyForKorean () {
		TestGame.Fresh(("game", "{\"Launguage\":10}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		// The cpi button is hidden for language 10 and shown for Korean. Pressing it closes the
		// settings and opens CPIPopUp.
		Assert.False(Shown("Table/cpi"));
		TestGame.Click("Title/shop");
		Assert.NotNull(TestGame.Find("Title/Shop_Popup").GetComponent<Shop>());
		TestGame.Fresh(("game", "{\"Launguage\":" + (int)SystemLanguage.Korean + "}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/cpi");
		Assert.False(Shown("settingPopup"));
		Assert.True(Shown("Title/CPIPopUp"));
	}

	[Fact]
	public void DebugShowsWorldAndSpacePhoneButtonsAndMultiPlay () {
		TestGame.Fresh();
		TestGame.Start("Title");
		Assert.False(Shown("Title/World"));
		TestGame.Click("Title/achivement");
		TestGame.Click("Title/leaderboard");
		// These two buttons only print their native calls.
		Assert.Contains("native: achievements ", EngineHost.Printed);
		Assert.Contains("native: leaderboards ", EngineHost.Printed);
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/Debug");
		// The debug toggle also sets the high stage to 20. World, Space and the debug mark show
		// only after Title is loaded again.
		Assert.True(GM.debugMode);
		Assert.Equal(20, GM.highstage);
		Assert.Equal("On", TestGame.Text("Debug/DebugText"));
		TestGame.Start("Title");
		Assert.True(Shown("Title/World") && Shown("Title/Space") && Shown("Title/DebugMark"));
		TestGame.Click("Title/MultiPlay");
		Assert.Equal("PvP", EngineHost.CurrentScene);
	}

	[Fact]
	public void EscapeClosesTheTopOverlayElseAsksToQuit () {
		TestGame.Fresh();
		TestGame.Start("Title");
		// The settings popup is opened last, so the first Escape closes it and leaves the
		// tutorial.
		TestGame.Click("Title/tutorial");
		TestGame.Click("Title/Settings");
		Escape();
		Assert.False(Shown("settingPopup"));
		Assert.True(Shown("tutorialpopup"));
		Escape();
		Assert.False(Shown("tutorialpopup"));
		// With no overlay left, Escape opens the quit prompt, the next one closes it and the one
		// after that opens it again.
		Escape();
		Assert.Equal("Do you want to quit the game?", TestGame.Text("Camera/quitPopUp/Child/Label"));
		Escape();
		Assert.False(Shown("quitPopUp"));
		Escape();
		TestGame.Click("quitPopUp/Child/yes");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void TwitterGivesOneCrystalOnceAndOpensTheLanguagesPage () {
		TestGame.Fresh(("game", "{\"goldnum\":5,\"Launguage\":" + (int)SystemLanguage.Japanese + "}"));
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/twitter");
		TestGame.Click("Table/twitter");
		// Two clicks give 5 → 6: the crystal is paid once. The page is opened on both clicks.
		Assert.Equal(6, GM.getGame("goldnum"));
		Assert.Equal(2, EngineHost.Printed.FindAll(l => l.Contains("https://social.example/news")).Count);
	}

	[Fact]
	public void CouponGoesToPlayFabGoodOnesPayOnceOthersShowTheError () {
		TestGame.Fresh(("game", "{\"goldnum\":5}"));
		PlayFab("{\"coupons\":{\"WELCOME100\":\"seldarixfree_100\"},\"redeemed\":[],\"data\":{}}");
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		UIInput code = TestGame.Find("Coupon/code").GetComponent<UIInput>();
		// A code with surrounding spaces brings no error popup, unlike NOSUCHCODE below.
		code.value = " ABCDE ";
		TestGame.Click("Coupon/ok");
		Reply();
		Assert.False(Shown("errorPopup"));
		code.value = "WELCOME100";
		TestGame.Click("Coupon/ok");
		Reply();
		// WELCOME100 is mapped to an item in the server state. It adds 100 crystals, updates the
		// label and clears the input.
		Assert.Equal(105, GM.getGame("goldnum"));
		Assert.Equal("105", TestGame.Text("settingPopup/child/GoldNum"));
		Assert.Equal("", code.value);
		code.value = "WELCOME100";
		TestGame.Click("Coupon/ok");
		Reply();
		Assert.Equal(105, GM.getGame("goldnum"));
		// The server keeps redeemed codes, so the second try shows the server's error text and
		// pays nothing.
		Assert.Equal("CouponAlreadyRedeemed", TestGame.Text("errorPopup/Child/text"));
		code.value = "NOSUCHCODE";
		TestGame.Click("Coupon/ok");
		Reply();
		Assert.Equal("CouponCodeNotFound", TestGame.Text("errorPopup/Child/text"));
		PlayFabServer.Stop();
	}

	[Fact]
	public void ExportSavesTheSectionsAndImportRestoresThemButMapAndMask () {
		TestGame.Fresh(("game", "{\"goldnum\":7}"), ("stores", "{\"wood\":3}"));
		string file = PlayFab();
		TestGame.Start("Title");
		TestGame.Click("Title/Settings");
		TestGame.Click("Table/import");
		// The server file is still empty of data here, so import reports "no data".
		TestGame.Click("Camera/YesNoPopUp/Child/yes");
		Reply();
		Assert.Equal("no data", TestGame.Text("errorPopup/Child/text"));
		Escape();
		TestGame.Click("Table/export");
		TestGame.Click("Camera/YesNoPopUp/Child/yes");
		Reply();
		Assert.Equal("save", TestGame.Text("errorPopup/Child/text"));
		// Export writes every section, stores included, into the server file.
		Assert.Contains("wood", File.ReadAllText(file));

		// Adds map1 and mask1 to the saved data. The Replace only matches the file's exact "data":
		// { layout.
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"data\": {", "\"data\": {\"map1\": \"[1]\", \"mask1\": \"[true]\","));
		GM.addGame("goldnum", 100);
		GM.addStore("wood", 10);
		TestGame.Click("Table/import");
		TestGame.Click("Camera/YesNoPopUp/Child/yes");
		Reply();
		Assert.Equal("Title", EngineHost.CurrentScene);
		Assert.False(Shown("settingPopup"));
		// Import reloads Title and overwrites the later local changes with the exported values (7
		// crystals, 3 wood), but writes no map1 or mask1 key.
		Assert.Equal(7, GM.getGame("goldnum"));
		Assert.Equal(3, GM.getStore("wood"));
		Assert.False(EncryptedPlayerPrefs.HasKey("map1") || EncryptedPlayerPrefs.HasKey("mask1"));
		PlayFabServer.Stop();
	}
}
