/*
 * Drives the sky stage through the engine host. Each test calls Fly, which clears the save, writes
 * the given "game" JSON, seeds the random generator with 7 and starts the Space scene. The test
 * then pushes it with touches, frames, clicks and key presses. Results are read back from the
 * scene tree, from GameManager.Instance and from Time.timeScale. Active counts the pooled children
 * that are switched on, Printed counts host output lines by prefix, and Hit puts a free pooled
 * object on the player so that the next frame handles the collision.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sky stage (SpaceScene) as the example builds it: flight, enemies, meteors, revive, crash
/// and ending, then its rules.
/// </summary>
public class SpaceTests {
	/// <summary>
	/// These paths are looked up with GameObject.Find, so they resolve only while every object
	/// along them is active.
	/// </summary>
	const string Hud = "Camera/Space/HUD/";
	const string Revive = Hud + "revivePopup/Child/";
	static GameManager GM { get { return GameManager.Instance; } }
	/// <summary>
	/// Looked up again on every read, so after a scene reload it returns the new scene's component.
	/// </summary>
	static SpaceScene Space { get { return TestGame.Find("Camera/Space").GetComponent<SpaceScene>(); } }

	/// <summary>
	/// With the default "{}" the game section starts empty. The seed is set before Start, so spawn
	/// draws repeat from run to run.
	/// </summary>
	static void Fly (string game = "{}") {
		TestGame.Fresh(("game", game));
		Random.InitState(7);
		TestGame.Start("Space");
	}

	/// <summary>
	/// A Transform enumerates only its direct children, so nested objects are not counted. Inactive
	/// pool entries of the same name are skipped.
	/// </summary>
	static int Active (Transform layer, string name) {
		return layer.Cast<Transform>().Count(t => t.name == name && t.gameObject.activeSelf);
	}

	static int Printed (string line) {
		return EngineHost.Printed.Count(p => p.StartsWith(line));
	}

	/// <summary>A free enemy (or meteor) of its pool put on the player: the next frame it hits.</summary>
	static void Hit (string pool = "EnemyLayer", string name = "enemyship") {
		// First throws if no inactive entry with that name is left in the pool.
		GameObject enemy = Space.transform.Find(pool).Cast<Transform>().First(t => t.name == name && !t.gameObject.activeSelf).gameObject;
		enemy.transform.localPosition = Space.player.localPosition;
		enemy.SetActive(true);
		EngineHost.Frame();
	}

	[Fact]
	public void StartReadsTheBoostsBuildsThePoolsAndClimbs () {
		// The boosts are taken into GameManager at start and cleared from the save: power reads 3
		// while the saved power and speed sum to 0.
		Fly("{\"power\":3,\"speed\":1}");
		SpaceScene space = Space;
		Assert.Equal(3, GM.power);
		Assert.Equal(0, GM.getGame("power") + GM.getGame("speed"));
		// The pools are built in full at start, so these counts include inactive entries.
		Assert.Equal(16, space.EnemyLayer.childCount);
		Assert.Equal(16, space.BulletLayer.childCount);
		Assert.Equal(20, space.MeteoLayer.childCount);

		// Speed 1: 1.44 × 300 = 432 a second towards the touch.
		EngineHost.Touch(300, -400);
		int score = int.Parse(space.scoreNum.text);
		EngineHost.Run(0.5f);
		// The range is centred on 432 × 0.5 = 216.
		Assert.InRange(space.player.localPosition.x, 210f, 222f);
		EngineHost.Run(0.5f);
		EngineHost.Release();
		// About ten points over the second of flight, with six to eight player bullets alive.
		Assert.InRange(int.Parse(space.scoreNum.text) - score, 9, 11);
		Assert.InRange(Active(space.BulletLayer, "playerbullet"), 6, 8);

		GM.debugMode = true;
		// Each meteor comes with a warning at its x.
		int wave = 0, meteos = 0;
		var seen = new System.Collections.Generic.HashSet<Transform>();
		// 1500 frames. A meteor leaves the set when its object goes inactive, so a pooled object
		// is counted again when it is reused.
		for (int i = 0; i < 50 * 30; i++) {
			EngineHost.Frame();
			wave = System.Math.Max(wave, Active(space.EnemyLayer, "enemyship"));
			foreach (Transform m in space.MeteoLayer.Cast<Transform>().Where(t => t.name == "Meteo")) {
				if (!m.gameObject.activeSelf)
					seen.Remove(m);
				else if (seen.Add(m)) {
					meteos++;
					Assert.Contains(space.MeteoLayer.Cast<Transform>(), w => w.name == "warning" && w.gameObject.activeSelf && w.localPosition.x == m.localPosition.x);
				}
			}
		}
		Assert.True(meteos > 3);
		Assert.True(wave >= 2);
		// After the run the background has moved to index 1, with the island title and layer, and
		// has scrolled more than 9000 down.
		Assert.Equal(1, space.BgLayer.bgindex);
		Assert.Equal("Goblin Island", TestGame.Text(Hud + "Title"));
		Assert.NotNull(GameObject.Find("Camera/Space/BgLayer/island"));
		Assert.Null(GameObject.Find("Camera/Space/BgLayer/forest"));
		Assert.True(-space.BgLayer.transform.localPosition.y > 9000);
	}

	[Fact]
	public void AHitOpensTheRevivePopupThatPaysOrLeadsToTheShop () {
		// 12 crystals: the first revive costs 5 (12 → 7) and the second costs 7 (7 → 0). The
		// third, at 10, is short and leads to the prompt.
		Fly("{\"goldnum\":12}");
		Hit();
		// The game stands still while the popup is open.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("12", TestGame.Text(Revive + "GoldNum"));
		Assert.Equal("5", TestGame.Text(Revive + "revive/image/costNum"));
		TestGame.Click(Revive + "revive");
		Assert.Equal(7, GM.getGame("goldnum"));
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find(Hud + "revivePopup"));

		Hit();
		Assert.Equal("7", TestGame.Text(Revive + "revive/image/costNum"));
		TestGame.Click(Revive + "revive");
		Hit();
		Assert.Equal("10", TestGame.Text(Revive + "revive/image/costNum"));
		TestGame.Click(Revive + "revive");
		// With 0 crystals the revive click takes nothing, and the prompt's yes opens the crystal
		// shop.
		Assert.Equal(0, GM.getGame("goldnum"));
		TestGame.Click(Hud + "YesNoPopUp/Child/yes");
		Assert.NotNull(GameObject.Find(Hud + "Shop_Popup/Child/crystals"));

		// Escape on the popup gives up: the shop and the prompt close and the flight crashes.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.True(Space.done);
		Assert.Null(GameObject.Find(Hud + "revivePopup"));
		Assert.Null(GameObject.Find(Hud + "Shop_Popup"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void MeteorsHitTooAndTheFourthHitCrashesWithoutAPopup () {
		// 22 = 5 + 7 + 10, so three paid revives spend every crystal and the fourth hit ends the
		// flight without a popup.
		Fly("{\"goldnum\":22}");
		for (int i = 0; i < 3; i++) {
			Hit("MeteoLayer", "Meteo");
			TestGame.Click(Revive + "revive");
		}
		Hit("MeteoLayer", "Meteo");
		Assert.True(Space.done);
		Assert.Null(GameObject.Find(Hud + "revivePopup"));
		Assert.Equal(0, GM.getGame("goldnum"));
	}

	[Theory]
	[InlineData("{}", true)]
	[InlineData("{\"power\":1}", false)]
	public void ABulletTakesOnePlusThePowerBoostOffAnEnemy (string game, bool survives) {
		Fly(game);
		SpaceScene space = Space;
		// The player is moved away so that the enemy does not collide with it.
		space.player.localPosition = new Vector3(300, -400, 0);
		Enemy enemy = space.EnemyLayer.GetChild(0).GetComponent<Enemy>();
		enemy.setEnemyType(2);
		enemy.transform.localPosition = new Vector3(0, -200, 0);
		enemy.gameObject.SetActive(true);
		// The last of the 16 pooled bullets, placed 30 units below the enemy so that it hits in
		// one frame.
		GameObject bullet = space.BulletLayer.GetChild(15).gameObject;
		bullet.transform.localPosition = new Vector3(0, -230, 0);
		bullet.SetActive(true);
		int score = int.Parse(space.scoreNum.text);
		EngineHost.Frame();
		Assert.False(bullet.activeSelf);
		// Power 0 takes 1 off and the type 2 enemy stays. Power 1 takes 2 and it falls, adding
		// about 20 to the score.
		Assert.Equal(survives, enemy.gameObject.activeSelf);
		Assert.InRange(int.Parse(space.scoreNum.text) - score, survives ? 0 : 20, survives ? 1 : 21);
	}

	[Fact]
	public void ACrashExplodesPostsTheScoreAndGoesBackToTheVillage () {
		Fly();
		Hit();
		TestGame.Click(Revive + "give up");
		Assert.NotNull(GameObject.Find("Camera/Space/player/explosion"));
		// Giving up posts the score once, sets the village to open on the Ship tab and arms the
		// lift-off cooldown.
		Assert.Equal(1, Printed("native: leader4 "));
		Assert.Equal(ActiveModule.Ship, GM.activeModule);
		Assert.True(GM.makeCooldown);
		// The sprite is gone by 0.3 s. The explosion lasts past that, is gone 2 s later, and 1 s
		// after that the Game scene is loaded.
		EngineHost.Run(0.3f);
		Assert.Null(GameObject.Find("Camera/Space/player/Sprite"));
		Assert.NotNull(GameObject.Find("Camera/Space/player/explosion"));
		EngineHost.Run(2f);
		Assert.True(Space.player.Find("explosion") == null);
		Assert.Equal("Space", EngineHost.CurrentScene);
		EngineHost.Run(1f);
		Assert.Equal("Game", EngineHost.CurrentScene);
		// Back on the Ship tab, the lift-off cools down for a minute.
		Assert.False(GM.makeCooldown);
		TestGame.Click("LiftoffBtn");
		// At 59 s the click still does nothing. After the 60th second it lifts off.
		EngineHost.Run(59);
		TestGame.Click("LiftoffBtn");
		Assert.Equal("Game", EngineHost.CurrentScene);
		EngineHost.Run(1);
		TestGame.Click("LiftoffBtn");
		Assert.Equal("Space", EngineHost.CurrentScene);
	}

	[Fact]
	public void PastTheLastStepTheScoreAndCreditsLeadToTheTitle () {
		Fly();
		GM.debugMode = true;
		// 245 s in debug mode takes the flight past its last step to the ending.
		EngineHost.Run(245f);
		Assert.True(Space.done);
		Assert.StartsWith("score for this game ", TestGame.Text("Camera/Space/Ending/Score"));
		Assert.Equal(1, Printed("native: leader4 "));
		EngineHost.Run(20f);
		// The credits scroll up over the next 20 s, and 15 s later the scene is back at Title.
		Assert.True(Space.battle.localPosition.y > -1800);
		EngineHost.Run(15f);
		Assert.Equal("Title", EngineHost.CurrentScene);
	}

	[Fact]
	public void PauseEscapeAndTheAchievement () {
		Fly();
		TestGame.Click(Hud + "pause");
		Assert.Equal(0, Time.timeScale);
		TestGame.Click(Hud + "Pause/resume");
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find(Hud + "Pause"));

		// Escape without a popup open asks whether to go back and stops time. A second Escape
		// closes the question.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.Equal(0, Time.timeScale);
		Assert.StartsWith("Do you want", TestGame.Text("Camera/gotoPreviousPopUp/Child/Label"));
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.Frame();
		Assert.Null(GameObject.Find("gotoPreviousPopUp"));
		Assert.Equal(1, Time.timeScale);

		// An app pause opens the in-game pause panel.
		EngineHost.Pause(true);
		Assert.NotNull(GameObject.Find(Hud + "Pause"));
		Assert.Equal(0, Time.timeScale);

		Space.addScore(4000);
		Space.addScore(1);
		// After both calls the achievement has been posted once and loadofsky is set to 1.
		Assert.Equal(1, Printed("native: achieve 10"));
		Assert.Equal(1, GM.getGame("loadofsky"));

		// The village button from the pause panel returns to the Game scene on the Ship tab.
		TestGame.Click(Hud + "Pause/village");
		EngineHost.Frame();
		Assert.Equal("Game", EngineHost.CurrentScene);
		Assert.Equal(ActiveModule.Ship, GM.activeModule);
	}
}
