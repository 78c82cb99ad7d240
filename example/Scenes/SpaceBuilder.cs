using UnityEngine;

/// <summary>
/// The Space scene (sky stage): the camera and SpaceScene's object, whose box takes the touches
/// (screen and local units are the same here: the playfield runs from -360 to 360 across and
/// -640 to 640 up), the pools' templates, the player, the HUD, the popups and the ending.
/// </summary>
public static class SpaceBuilder {
	public static void Register () {
		EngineHost.RegisterScene("Space", BuildSpace);
	}

	static void BuildSpace () {
		GameObject go = Build.Obj("Space", Build.Add<Camera>("Camera", null).gameObject);
		SpaceScene space = go.AddComponent<SpaceScene>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(720, 1280);

		space.BgLayer = Build.Add<ScrollingScript>("BgLayer", go);
		space.BgLayer.gameObject.AddComponent<UIPanel>();
		space.BgLayer.speedY = 200;
		space.BgLayer.stop = true;
		space.BgLayer.scene = space;
		foreach (string bg in new[] {"forest", "island", "mountain", "volcano"})
			Build.Add<UI2DSprite>(bg, space.BgLayer.gameObject, bg == "forest");

		// The pools' templates, inactive; the pools copy them.
		space.EnemyLayer = Build.Obj("EnemyLayer", go).transform;
		Build.Add<Enemy>("enemyship", space.EnemyLayer.gameObject, false).scene = space;
		space.MeteoLayer = Build.Obj("MeteoLayer", go).transform;
		SkyMover meteo = Build.Add<SkyMover>("Meteo", space.MeteoLayer.gameObject, false);
		meteo.speedY = -500;
		meteo.scene = space;
		Build.Add<UI2DSprite>("warning", space.MeteoLayer.gameObject, false);
		space.BulletLayer = Build.Obj("BulletLayer", go).transform;
		Build.Add<SkyMover>("playerbullet", space.BulletLayer.gameObject, false).speedY = 1200;

		space.player = Build.Obj("player", go).transform;
		space.player.localPosition = new Vector3(0, -400, 0);
		Build.Add<UI2DSprite>("Sprite", space.player.gameObject);
		ParticleSystem explosion = Build.Add<ParticleSystem>("explosion", space.player.gameObject, false);
		explosion.duration = 2;
		explosion.gameObject.AddComponent<CFX_AutoDestructShuriken>();

		GameObject hud = Build.Obj("HUD", go);
		hud.AddComponent<UIPanel>();
		space.HudT = hud.transform;
		space.scoreNum = Build.Label("scoreNum", hud, "0");
		space.MoveMeter = Build.Label("MoveMeter", hud, "0");
		space.Title = Build.Text("Title", hud, null);
		SpongeBtn pause = Build.Sponge("pause", hud, go, "pauseClick");
		pause.transform.localPosition = new Vector3(310, 590, 0);
		space.pauseBtn = pause.gameObject.AddComponent<BoxCollider>();
		space.pauseBtn.size = new Vector3(80, 80, 1);

		space.Pause = Build.Obj("Pause", hud, false);
		Build.Sponge("resume", space.Pause, go, "resumeClick");
		Build.Sponge("village", space.Pause, go, "villageClick");

		space.revivePopup = Build.Obj("revivePopup", hud, false);
		GameObject child = Build.Obj("Child", space.revivePopup);
		Build.Label("GoldNum", child);
		Build.Label("costNum", Build.Obj("image", Build.Sponge("revive", child, go, "reviveBtnClick").gameObject));
		Build.Sponge("give up", child, go, "reviveBtnClick");

		space.Shop_Popup = Prefabs.Shop(hud);

		// The ending: the score with the credits under it, and the battle picture rising from below.
		GameObject ending = Build.Obj("Ending", go);
		ending.AddComponent<UIPanel>();
		space.Score = Build.Label("Score", ending);
		GameObject credit = Build.Obj("endingcredit", space.Score.gameObject);
		credit.transform.localPosition = new Vector3(0, -1400, 0);
		UITable story = Build.Add<UITable>("story", credit);
		Build.Label("thanks", story.gameObject, "thanks for playing");
		space.Score.gameObject.SetActive(false);
		space.battle = Build.Add<UI2DSprite>("battle", ending).transform;
		space.battle.localPosition = new Vector3(0, -1800, 0);
	}
}
