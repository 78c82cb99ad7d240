/*
 * Registers the Title scene and the Intro scene; Intro is a single root carrying an Intro
 * component. BuildTitle makes a camera and a Title root holding a UIPanel and Splash. It then
 * builds the objects Splash refers to, either by setting its fields directly or by giving them the
 * names its paths look for. These include the title buttons, a settings popup with a table of
 * options and a coupon input, a remove-ads popup inside the settings, an error popup, and a
 * tutorial popup listing the perks. Almost every button sends its message to the Title object.
 */
using UnityEngine;

/// <summary>
/// The Title scene (the objects Splash's fields and Find paths name) and the Intro scene.
/// </summary>
public static class TitleBuilder {
	/// <summary>
	/// Each entry becomes a button in the settings, named after the language, that sends
	/// launguageSelect.
	/// </summary>
	static readonly string[] Languages = {"English", "Chinese", "French", "German", "Italian", "Japanese", "Korean", "Norwegian", "Polish", "Portuguese", "Russian", "Spanish", "Swedish", "Turkish", "Ukrainian", "Vietnamese", "Hungarian", "Indonesian"};

	public static void Register () {
		EngineHost.RegisterScene("Title", BuildTitle);
		EngineHost.RegisterScene("Intro", () => Build.Add<Intro>("Intro", null));
	}

	static void BuildTitle () {
		Build.Add<Camera>("Camera", null);
		GameObject title = Build.Obj("Title");
		title.AddComponent<UIPanel>();
		Splash splash = title.AddComponent<Splash>();

		splash.Mask_ani = Build.Add<UI2DSprite>("Mask_ani", title, false).gameObject;
		Build.Add<UI2DSprite>("round", splash.Mask_ani);
		splash.tilteImage = Build.Add<UI2DSprite>("titleImage", title);
		// The title image starts invisible and at half size.
		splash.tilteImage.alpha = 0;
		splash.tilteImage.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		// All nine buttons send the same BtnClick to Title.
		foreach (string name in new[] {"Play", "tutorial", "Settings", "shop", "achivement", "leaderboard", "MultiPlay", "World", "Space"})
			Build.Sponge(name, title, title, "BtnClick");
		// These Finds depend on the World and Space buttons created just above, so the loop must
		// run first.
		splash.World = title.transform.Find("World").gameObject;
		splash.Space = title.transform.Find("Space").gameObject;
		splash.DebugObject = Build.Label("DebugMark", title, "debug mode").gameObject;
		Build.Add<ADMobBanner>("banner", title);
		splash.loading = Build.Add<Loading>("Loading", title, false);

		splash.settingPopup = Build.Obj("settingPopup", title, false);
		GameObject child = Build.Obj("child", splash.settingPopup);
		splash.GoldNum = Build.Label("GoldNum", child);
		Build.Sponge("close", child, title, "settingInactive");
		// The options list is settingPopup/child/menu/SubPanel/Table.
		GameObject table = Build.Add<UITable>("Table", Build.Add<UIPanel>("SubPanel", Build.Obj("menu", child)).gameObject).gameObject;
		// Music and Effect both send OnClick; their icons are the sprites Splash switches between
		// SoundOn and SoundOff.
		splash.music2DSprite = Build.Add<UI2DSprite>("icon", Build.Sponge("Music", table, title, "OnClick").gameObject);
		splash.effect2DSprite = Build.Add<UI2DSprite>("icon", Build.Sponge("Effect", table, title, "OnClick").gameObject);
		splash.SoundOn = Resources.Load("Sprites/sound_on", typeof(Sprite)) as Sprite;
		splash.SoundOff = Resources.Load("Sprites/sound_off", typeof(Sprite)) as Sprite;
		splash.Launguagetext = Build.Label("Launguage", table);
		GameObject languages = Build.Obj("languages", table);
		foreach (string name in Languages)
			Build.Sponge(name, languages, title, "launguageSelect");
		// Remove ads and CPI send the same BtnClick as the title buttons.
		splash.remove_ad_btn = Build.Sponge("remove_ads", table, title, "BtnClick").gameObject;
		splash.CPI_btn = Build.Sponge("cpi", table, title, "BtnClick").gameObject;
		Build.Sponge("twitter", table, title, "twitterClick");
		splash.CouponTable = Build.Obj("Coupon", table);
		// Reachable with type Title/settingPopup/child/menu/SubPanel/Table/Coupon/code TEXT, but
		// only while the settings are shown.
		splash.codeInput = Build.Add<UIInput>("code", splash.CouponTable);
		Build.Sponge("ok", splash.CouponTable, title, "CouponClick");
		Build.Sponge("export", table, title, "saveClick");
		// Export and import both send saveClick.
		Build.Sponge("import", table, title, "saveClick");
		// The debug button's caption starts as Off.
		splash.DebugText = Build.Label("DebugText", Build.Sponge("Debug", table, title, "BtnClick").gameObject, "Off");

		// Opened from the settings' remove_ads button; it closes with its close button or with the settings.
		splash.remove_ad_popup = Build.Obj("remove_ad_popup", splash.settingPopup, false);
		splash.remove_ad_popup.AddComponent<UIPopup>();
		GameObject adChild = Build.Obj("Child", splash.remove_ad_popup);
		// Close targets the remove-ads popup itself, where UIPopup sits, with OnClose.
		Build.Button("close", adChild, splash.remove_ad_popup, "OnClose", "close");
		Build.Label("GoldNum", adChild);
		// Yes sends Remove_ad_yes to Title, and its cost label reads 100.
		Build.Label("costNum", Build.Obj("image", Build.Sponge("yes", adChild, title, "Remove_ad_yes").gameObject), "100");

		splash.errorPopup = Build.Obj("errorPopup", title, false);
		// errorPopup/Child/text holds the error message.
		Build.Label("text", Build.Obj("Child", splash.errorPopup));

		splash.tutorialpopup = Build.Obj("tutorialpopup", title, false);
		GameObject tchild = Build.Obj("child", splash.tutorialpopup);
		Build.Sponge("close", tchild, title, "tutorialInactive");
		GameObject ttable = Build.Add<UITable>("Table", Build.Add<UIPanel>("SubPanel", Build.Obj("menu", tchild)).gameObject).gameObject;
		GameObject perks = Build.Add<UITable>("child", Build.Obj("perks", ttable)).gameObject;
		// One empty label for each perk key, named after the perk.
		foreach (string perk in PathTap.Perks.Keys)
			Build.Label(perk, perks);
	}
}
