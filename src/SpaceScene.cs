/*
 * Runs a timed vertical shooter stage. Start reads and clears the stored power and speed values,
 * derives the player's move speed, fills pools of enemies, bullets, meteors and warning markers,
 * and then starts a looping one-second tween that spawns meteors, changes the background and ends
 * the stage. Update spawns enemies on a shrinking interval, steers the player toward a touch, and
 * handles Escape for pausing, giving up and leaving. A collision opens a paid revive popup until
 * three revives have been bought; after that it crashes, reports the score and reloads "Game".
 * Passing playSecs ticks runs endGame's chained tweens through the credits to "Title". The shared
 * done flag halts spawning and steering once either ending begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.SceneManagement;

public class SpaceScene : MonoBehaviour 
{
	public GameObject Pause;
	public GameObject revivePopup;

	public Shop Shop_Popup;

	public BoxCollider pauseBtn;
	public Transform player;
	public Transform EnemyLayer;
	public Transform MeteoLayer;
	public Transform BulletLayer;

	public Transform battle;

	public Transform HudT;

	public ScrollingScript BgLayer;
	public UILabel scoreNum = null;
	public UILabel Score = null;
	public UILabel MoveMeter = null;
	public LocalText Title;

	/// <summary>
	/// Object pools. An object is free while it is inactive, and the getInAcive* lookups hand out
	/// the first inactive entry.
	/// </summary>
	private List<GameObject> enemyList = new List<GameObject>();
	private List<GameObject> playerbulletList = new List<GameObject>();
	private List<GameObject> meteoList = new List<GameObject>();
	private List<GameObject> warningList = new List<GameObject>();

	/// <summary>
	/// Player speed in local units per second, recomputed in Start from the stored speed level.
	/// </summary>
	private int moveSpeed = 500;

	/// <summary>
	/// Set by crash and endGame. Update then skips spawning and steering, crash returns early, and
	/// collision stops opening the revive popup.
	/// </summary>
	public bool done = false;

	/// <summary>
	/// Count of completed one-second timer steps. It sets the background change points and the
	/// stage end, and raises enemy speed.
	/// </summary>
	private int altitude = 0;
	/// <summary>
	/// Number of timer steps before the stage ends. It is also the denominator for the background
	/// progress percent.
	/// </summary>
	private int playSecs = 240;
	private Tweener _timer;
	/// <summary>
	/// enemySpawnDelay counts down in Update, and enemySpawnInitialDelay is the current interval it
	/// is reset to after each wave.
	/// </summary>
	private float enemySpawnDelay = 2;
	private float enemySpawnInitialDelay = 2;

	private int spaceScore = 0;
	/// <summary>
	/// Revives bought this run. It picks the cost (5, 7 or 10), and at 3 a collision goes straight
	/// to crash.
	/// </summary>
	private int reviveNum = 0;

	void Awake()
	{
		AudioClip sky_bgm = Resources.Load ("Sounds/sky_bgm", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Bg_sound (sky_bgm);
	}

	/// <summary>
	/// Runs as a coroutine, so the yields between pool builds spread the instantiation over several
	/// frames.
	/// </summary>
	IEnumerator Start() 
	{
		if (GameManager.Instance.debugMode == true) {
			GameManager.Instance.setGame ("power", 1);
			GameManager.Instance.setGame ("speed", 0);
		}
		// The power value is copied into GameManager, and then both stored values are zeroed, so a
		// boost applies to this run only.
		GameManager.Instance.power = GameManager.Instance.getGame ("power");
		long speed = GameManager.Instance.getGame ("speed");
		GameManager.Instance.setGame ("power", 0);
		GameManager.Instance.setGame ("speed", 0);

		enemySpawnDelay = enemySpawnInitialDelay = 2f;
		// For example, speed 0 gives 1.2^1*300 = 360, and speed 2 gives 1.728*300, truncated to
		// 518.
		moveSpeed = (int) (Mathf.Pow( 1.2f, speed + 1) * 300);

		// The first entry is the "enemyship" object fetched from EnemyLayer, and the other 15 are
		// clones of it.
		for(int i = 0; i < 16; i++)
		{
			GameObject enenmy;
			if (enemyList.Count == 0) {
				enenmy = SpongeUtils.getChildGameObject (EnemyLayer, "enemyship", true);
			} else {
				enenmy = Instantiate (enemyList[0]) as GameObject;	
			}

			enenmy.name = "enemyship";
			// The transform.parent assignment keeps world placement, so the clone's local scale
			// and position are reset to match the layer.
			enenmy.transform.parent = EnemyLayer;
			enenmy.transform.localScale = Vector3.one;
			enenmy.transform.localPosition = Vector3.zero;
			enemyList.Add (enenmy);
		}

		yield return null;

		for(int i = 0; i < 16; i++)
		{
			GameObject playerbullet;
			if (playerbulletList.Count == 0) {
				playerbullet = SpongeUtils.getChildGameObject (BulletLayer, "playerbullet", true);
			} else {
				playerbullet = Instantiate (playerbulletList[0]) as GameObject;	
			}

			playerbullet.name = "playerbullet";
			playerbullet.transform.parent = BulletLayer;
			playerbullet.transform.localScale = Vector3.one;
			playerbullet.transform.localPosition = Vector3.zero;
			playerbulletList.Add (playerbullet);
		}

		yield return null;

		// Builds 10 meteors, each paired with a warning marker built the same way.
		for(int i = 0; i < 10; i++) 
		{
			GameObject Meteo;
			if (meteoList.Count == 0) {
				Meteo = SpongeUtils.getChildGameObject (MeteoLayer, "Meteo", true);
			} else {
				Meteo = Instantiate (meteoList[0]) as GameObject;	
			}

			Meteo.name = "Meteo";
			Meteo.transform.parent = MeteoLayer;
			Meteo.transform.localScale = Vector3.one;
			Meteo.transform.localPosition = Vector3.zero;
			meteoList.Add (Meteo);

			GameObject warning;
			if (warningList.Count == 0) {
				warning = SpongeUtils.getChildGameObject (MeteoLayer, "warning", true);
			} else {
				warning = Instantiate (warningList[0]) as GameObject;	
			}
			warning.name = "warning";
			warning.transform.parent = MeteoLayer;
			warning.transform.localScale = Vector3.one;
			warning.transform.localPosition = Vector3.zero;
			warningList.Add (warning);
		}	

		done = false;
		altitude = 0;
		MoveMeter.text = "0";
		setTitle ();

		// Shoot and addMeterScore are started by name so that crash can stop them with
		// StopCoroutine by name.
		StartCoroutine (startAscent ());
		StartCoroutine ("Shoot");

		BgLayer.stop = false;
		StartCoroutine ("addMeterScore");
	}

	public void addScore(int score) 
	{
		spaceScore += score;
		// The "#,##0" format adds group separators, so 12345 shows as "12,345".
		scoreNum.text = spaceScore.ToString("#,##0");

		// Storing "loadofsky" through addGame makes the achievement fire once: the ContainsKey
		// check fails on every later call.
		if (spaceScore > 4000 && !GameManager.Instance.game.ContainsKey ("loadofsky")) {
			GameManager.Instance.ToMobileNative ("achieve", "10");
			GameManager.Instance.addGame ("loadofsky", 1);
			GameManager.Instance.showAchievmentPopup ("killed many enemies riding the dragon.4000 score for sky dragon achieved.", true);
		}
	}

	IEnumerator startAscent()
	{
		yield return new WaitForSeconds (1);

		// The tween targets the transform's current localPosition, so nothing moves. With infinite
		// loops (-1), each one-second step acts as a timer tick for OnStepComplete.
		_timer = HOTween.To(transform, 1, new TweenParms()
			.Prop("localPosition", transform.localPosition)
			.Loops(-1)
			.OnStepComplete( () => {

				// The integer Random.Range excludes its maximum. With bgindex 0 the values are
				// -3..1, so only 1 spawns a meteor, one time in five. With bgindex 3 the values
				// are -3..4, and cases 1 to 4 each launch that many meteors in non-overlapping
				// delay windows.
				int creatingMeteo = Random.Range(-3, BgLayer.bgindex+2);
				switch(creatingMeteo)
				{
				case 1:
					Invoke("createMeteo", Random.Range(0, 0.5f));
					break;
				case 2:
					Invoke("createMeteo", Random.Range(0, 0.2f));
					Invoke("createMeteo", Random.Range(0.21f, 0.5f));
					break;
				case 3:
					Invoke("createMeteo", Random.Range(0, 0.2f));
					Invoke("createMeteo", Random.Range(0.21f, 0.4f));
					Invoke("createMeteo", Random.Range(0.41f, 0.6f));
					break;
				case 4:
					Invoke("createMeteo", Random.Range(0, 0.2f));
					Invoke("createMeteo", Random.Range(0.21f, 0.4f));
					Invoke("createMeteo", Random.Range(0.41f, 0.6f));
					Invoke("createMeteo", Random.Range(0.61f, 0.9f));
					break;
				}

				altitude++;
				// This is an integer percent of playSecs. With 240, altitudes 48, 49 and 50 all
				// give 20 (4800/240, 4900/240, 5000/240), so changeBg(1) runs on each of those
				// ticks.
				switch (altitude*100 / playSecs) 
				{
				case 20:
					BgLayer.changeBg (1);
					break;
				case 40:
					BgLayer.changeBg (2);
					break;
				case 60:
					BgLayer.changeBg (3);
					break;
				}

				// With playSecs 240, the stage ends on the 241st tick.
				if (altitude > playSecs) 
				{
					endGame ();
				}
			}));
	}

	/// <summary>
	/// Fires every 0.12 seconds by restarting itself by name. The bullet spawns 60 units above the
	/// player.
	/// </summary>
	IEnumerator Shoot()
	{
		yield return new WaitForSeconds (0.12f);

		GameObject playerbullet = getInAciveBullet ();
		playerbullet.SetActive (true); 
		Vector3 pos = player.localPosition;
		pos.y += 60;
		playerbullet.transform.localPosition = pos;

		StartCoroutine ("Shoot");
	}

	public void setTitle()
	{
		string _title = string.Empty;
		// A bgindex outside 0..3 leaves the title empty.
		switch (BgLayer.bgindex) 
		{
		case 0:
			_title = "Dragon Forest";
			break;
		case 1:
			_title = "Goblin Island";
			break;
		case 2:
			_title = "Ice Mountain";
			break;
		case 3:
			_title = "Ice Volcano";
			break;
		}
		Title.changeText (_title);
	}

	private void createEnemy()
	{
		GameObject enemy = getInAciveEnemy();
		if (enemy == null) {
			return;
		}

		Enemy enemyScript = enemy.GetComponent<Enemy>();
		// Random.Range(1, bgindex + 2) gives types 1 through bgindex+1, so later backgrounds add
		// enemy types.
		enemyScript.setEnemyType (Random.Range (1, BgLayer.bgindex + 2));

		// The extra speed grows with altitude and is capped at 700. For example, altitude 100 with
		// factor 3 adds 300, and altitude 200 with factor 4 would add 800, which clamps to 700.
		enemyScript.speed.y = BgLayer.speedY + 100 + Mathf.Clamp (altitude * Random.Range (1f, 6f), 0f, 700f);
		

		Vector3 pos = enemy.transform.localPosition;
		pos.y = 740;
		int loopCount = 0;
		// Half the time the spawn aims within -20..19 of the player's x, and otherwise anywhere in
		// -310..309, then clamps to ±310. After 11 attempts the last position is used even if it
		// is crowded.
		do 
		{
			if (Random.value < 0.5f) {
				pos.x = player.localPosition.x + Random.Range (-20, 20);
			} else {
				pos.x = Random.Range (-310, 310);	
			}

			if (pos.x < -310) {
				pos.x = -310;
			}
			if (pos.x > 310) {
				pos.x = 310;
			}
			loopCount++;
			if (loopCount > 10) {
				break;
			}
		} while(checkNearEnemy (pos) == true);


		enemy.transform.localPosition = pos;
		enemy.SetActive (true);
	}

	/// <summary>
	/// An enemy counts as near if it is active and within 200 units in x and 400 in y.
	/// </summary>
	private bool checkNearEnemy(Vector3 pos)
	{
		for (int i = 0; i < enemyList.Count; i++) {
			if (enemyList [i].activeInHierarchy == true) {
				if (Mathf.Abs (pos.x - enemyList [i].transform.localPosition.x) < 200) {
					if (Mathf.Abs (pos.y - enemyList [i].transform.localPosition.y) < 400) {
						return true;
					}
				}
			}
		}
		return false;
	}

	private void createMeteo()
	{
		GameObject Meteo = getInAciveMeteo ();
		if (Meteo == null) {
			return;
		}

		Vector3 pos = Meteo.transform.localPosition;
		pos.y = 1340;
		int loopCount = 0;
		// Same retry scheme as createEnemy, but the spawn aims near the player only 30% of the
		// time, with a ±40 spread and a ±320 range.
		do 
		{
			if (Random.value < 0.3f) {
				pos.x = player.localPosition.x + Random.Range (-40, 40);
			} else {
				pos.x = Random.Range (-320f, 320f);	
			}

			if (pos.x < -320) {
				pos.x = -320;
			}
			if (pos.x > 320) {
				pos.x = 320;
			}
			loopCount++;
			if (loopCount > 10) {
				break;
			}
		} while(CheckeNearMeteo(pos) == true);

		Meteo.transform.localPosition = pos;

		// The meteor is activated only after a warning is found. With all 10 warnings in use, it
		// stays inactive and free in the pool.
		GameObject warning = getInAciveWarning ();
		if (warning == null) {
			return;
		}
		warning.SetActive (true);
		UI2DSprite warning2DSprite = warning.GetComponent<UI2DSprite> ();
		warning2DSprite.alpha = 1;
		Vector3 newWaringPos = warning.transform.localPosition;
		newWaringPos.x = pos.x;
		// The meteor is already placed, so reusing pos here moves only the warning: the meteor's x
		// at y 550.
		pos.y = 550;
		warning.transform.localPosition = pos;

		// Fades the warning from alpha 1 to 0.2 over two seconds, and then deactivates it so it
		// returns to the pool.
		HOTween.To(warning2DSprite, 2.0f, new TweenParms()
			.Prop("alpha", 0.2f)
			.Ease(EaseType.Linear)
			.OnComplete( () => {
				warning.SetActive(false);

			}));

		Meteo.SetActive (true);
	}

	/// <summary>
	/// A meteor counts as near if it is active and within 100 units in x and 600 in y.
	/// </summary>
	private bool CheckeNearMeteo(Vector3 pos)
	{
		for (int i = 0; i < meteoList.Count; i++) {
			if (meteoList [i].activeInHierarchy == true) {
				if (Mathf.Abs (pos.x - meteoList [i].transform.localPosition.x) < 100) {
					if (Mathf.Abs (pos.y - meteoList [i].transform.localPosition.y) < 600) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public void collision()
	{
		// In debug mode collisions have no effect.
		if (GameManager.Instance.debugMode == false) 
		{
			if (reviveNum >= 3) {
				crash ();
			} else {
				if (done == false) {
					showRevivePopup ();
				}	
			}
		}
	}

	void crash()
	{
		// The done guard makes crash run once, even if it is reached from collision, Escape and
		// the give-up button.
		if(done == true) {
			return;
		}
		GameManager.Instance.ToMobileNative("leader4", spaceScore.ToString());

		StopCoroutine ("Shoot");
		StopCoroutine ("addMeterScore");

		SpongeUtils.getChildGameObject(player, "explosion", true).SetActive(true);
		AudioClip deathSound = Resources.Load ("Sounds/sky_pc_death", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Effect_sound (deathSound);

		// Zero-distance tweens here act as delays: 0.2 seconds before hiding the ship sprite, and
		// 3 seconds before unloading assets and loading "Game".
		HOTween.To(transform, 0.2f, new TweenParms()
			.Prop("localPosition", transform.localPosition)
			.OnComplete( () => {
				player.Find("Sprite").gameObject.SetActive(false);
			}));

		done = BgLayer.stop = true;
		// Killing the timer stops further meteor spawns, altitude increments and the endGame
		// trigger.
		HOTween.Kill(_timer);

		GameManager.Instance.activeModule = ActiveModule.Ship;
		GameManager.Instance.makeCooldown = true;

		HOTween.To(transform, 3, new TweenParms()
			.Prop("localPosition", transform.localPosition)
			.OnComplete( () => {
				Resources.UnloadUnusedAssets();
				System.GC.Collect() ;
				SceneManager.LoadScene("Game");
			}));
	}

	private void endGame()
	{
		// Stops Shoot and addMeterScore, and any other coroutine on this object.
		StopAllCoroutines ();

		done = BgLayer.stop = true;
		HOTween.Kill(_timer);

		GameManager.Instance.ToMobileNative("leader4", spaceScore.ToString());

		// A chain of tweens that each start the next on completion. Waiting 1 second, the player
		// is centred at 1.6 scale, a 3-second wait follows, then a 1-second fade, 8 seconds of
		// credits and 15 seconds of scrolling, and gotoTitle's 5-second wait, about 33 seconds in
		// all.
		HOTween.To(transform, 1, new TweenParms()
			.Prop("localPosition", transform.localPosition)
			.OnComplete( () => {
				AudioClip title_end_bgm = Resources.Load ("Sounds/title_end_bgm", typeof(AudioClip)) as AudioClip;
				GameManager.Instance.Bg_sound (title_end_bgm);

				Vector3 player_pos = player.transform.localPosition;
				// Only x and y are zeroed, so the player keeps its z.
				player_pos.x = player_pos.y = 0;

				Vector3 player_scale = Vector3.one;
				player_scale.x = player_scale.y = 1.6f;

				HOTween.To(player.transform, 2.5f, new TweenParms().Prop("localPosition", player_pos).Ease(EaseType.Linear));
				HOTween.To(player.transform, 2.5f, new TweenParms().Prop("localScale", player_scale).Ease(EaseType.Linear));


				Score.gameObject.SetActive(true);
				Score.text = string.Format(GameManager.Instance.getString("score for this game {0}"), spaceScore) ;

				HOTween.To(transform, 3, new TweenParms()
					.Prop("localPosition", transform.localPosition)
					.OnComplete( () => {
						HOTween.To(pauseBtn.transform.parent.GetComponent<UIPanel>(), 1, new TweenParms().Prop("alpha",0).Ease(EaseType.Linear));
						HOTween.To(BgLayer.GetComponent<UIPanel>(), 1, new TweenParms().Prop("alpha",0).Ease(EaseType.Linear)
							.OnComplete( () => {
								
								GameObject endingcredit = SpongeUtils.getChildGameObject(Score.transform, "endingcredit", false);
								Vector3 endingcreditPos = endingcredit.transform.localPosition;
								endingcreditPos.y = -600;
								HOTween.To(endingcredit.transform, 8, new TweenParms().Prop("localPosition",endingcreditPos).Ease(EaseType.Linear)
									.OnComplete( () => {
										
										endingcredit.transform.Find("story").GetComponent<UITable>().Reposition();
										Vector3 battlePos = battle.localPosition;
										battlePos.y += 1800;
										HOTween.To(battle, 15, new TweenParms().Prop("localPosition",battlePos).Ease(EaseType.Linear)
										   .OnComplete( gotoTitle));

									}));
							}));
					}));
			}));
	}

	private void gotoTitle()
	{
		HOTween.To(transform, 5, new TweenParms()
			.Prop("localPosition", transform.localPosition)
			.Ease(EaseType.Linear)
			.OnComplete( () => {
				GameManager.Instance.BgAudio.Stop();
				SceneManager.LoadScene("Title");
			}));
	}

	/// <summary>
	/// Adds one point every 0.1 seconds, about ten points per second of play.
	/// </summary>
	IEnumerator addMeterScore()
	{
		yield return new WaitForSeconds (0.1f);

		addScore (1);
		StartCoroutine ("addMeterScore");
	}

	void Update() 
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape with the revive popup open acts as giving up, and also closes the shop and
			// any "YesNoPopUp" left under the HUD.
			if (revivePopup.activeInHierarchy == true) {
				Time.timeScale = 1.0f;

				revivePopup.SetActive (false);
				crash ();

				if (Shop_Popup.gameObject.activeInHierarchy == true) {
					Shop_Popup.gameObject.SetActive (false);
				}

				Transform YesNoPopUp = HudT.Find ("YesNoPopUp");
				if (YesNoPopUp != null) {
					Destroy (YesNoPopUp.gameObject);
				}
			} else {
				if (Pause.activeInHierarchy == true) {
					Pause.SetActive (false);
					Time.timeScale = 1;
				} else {
					// The popup is found by name, so a second Escape destroys it and resumes time
					// and music instead of opening another.
					GameObject node = GameObject.Find ("gotoPreviousPopUp");

					if (node == null) {
						Time.timeScale = 0.0f;
						GameManager.Instance.BgAudio.Pause ();

						GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/YesNoPopUp"));
						obj.name = "gotoPreviousPopUp";
						// The prefab's local position is saved before reparenting under the camera
						// and then restored.
						Vector3 localPos = obj.transform.localPosition;

						obj.transform.parent = Camera.main.transform;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = localPos;

						UIPopup alert = obj.GetComponent<UIPopup> ();
						UILabel node_label = obj.transform.Find ("Child/Label").GetComponent<UILabel> ();
						node_label.text = GameManager.Instance.getString ("Do you want to go to the previous scene?");

						alert.OnYesCallback = delegate(GameObject g) {
							Time.timeScale = 1.0f;
							SceneManager.LoadScene("Game");
						};

						alert.OnCloseCallback = delegate(GameObject g) {
							Time.timeScale = 1.0f;
							GameManager.Instance.BgAudio.Play ();
						};
						alert.objectdestoy = true;
					} else {
						Time.timeScale = 1.0f;
						GameManager.Instance.BgAudio.Play ();
						Destroy (node);
					}
				}
			}
		} 
		else 
		{
			RaycastHit hit = new RaycastHit();
			// If a ray from this object toward -z hits any collider, the rest of the frame is
			// skipped, including the meter, spawning and steering.
			if (Physics.Raycast(transform.position, Vector3.back, out hit))
				return;

			if (done == true)
				return;

			MoveMeter.text = ((-1) * BgLayer.transform.localPosition.y).ToString ("#,##0");

			enemySpawnDelay -= Time.deltaTime;
			if (enemySpawnDelay <= 0) {
				// Each wave shrinks the interval by 0.8%. Starting at 2 seconds, it reaches the
				// 0.5 floor after about 173 waves.
				enemySpawnDelay = enemySpawnInitialDelay = Mathf.Clamp(enemySpawnInitialDelay * 0.992f, 0.5f, 5f);
				// The loop bound is re-rolled on every check. The inner Random.Range gives 2 or 3,
				// so each check uses a fresh value between 1 and bgindex+2.
				for (int i = 0; i < Random.Range (1, BgLayer.bgindex + Random.Range (2, 4)); i++) {
					createEnemy ();
				}
			}

			Vector3 ScreenPosition = Vector3.zero;
			// The first touch whose 2D raycast hits this object's collider sets the target.
			// Dividing by the camera's lossyScale.x turns world units into local units. A zero
			// vector means no touch this frame.
			for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) {
				RaycastHit2D hit2d = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.GetTouch (touchIndex).position), Vector2.zero);
				if (hit2d.collider != null && hit2d.transform.gameObject == gameObject) {
					ScreenPosition = Camera.main.ScreenToWorldPoint (Input.GetTouch (touchIndex).position) / Camera.main.transform.lossyScale.x;
					break;
				}
			}

			if (ScreenPosition != Vector3.zero) {
				// Touches on the pause button are ignored. The bounds are in world units, so the
				// target is scaled back before the check.
				if (pauseBtn.bounds.Contains (ScreenPosition * Camera.main.transform.lossyScale.x) == false) {
					// ClampMagnitude limits each step to moveSpeed*deltaTime. At 360 and 60 fps
					// that is 6 units per frame, and x is then held within ±335.
					Vector3 newPos = player.transform.localPosition + Vector3.ClampMagnitude (ScreenPosition - player.transform.localPosition, moveSpeed * Time.deltaTime);

					if (newPos.x > 335) {
						newPos.x = 335;
					}
					if (newPos.x < -335) {
						newPos.x = -335;
					}

					player.transform.localPosition = newPos;	
				}
			}
		}
	}

	/// <summary>
	/// Returns the first inactive pooled enemy, or null when all 16 are active.
	/// </summary>
	private GameObject getInAciveEnemy()
	{
		for (int i = 0; i < enemyList.Count; i++) 
		{
			if (enemyList [i].activeInHierarchy == false) {
				return enemyList [i];
			}
		}
		return null;
	}

	private GameObject getInAciveMeteo()
	{
		for (int i = 0; i < meteoList.Count; i++) 
		{
			if (meteoList [i].activeInHierarchy == false) {
				return meteoList [i];
			}
		}
		return null;
	}

	private GameObject getInAciveWarning()
	{
		for (int i = 0; i < warningList.Count; i++) 
		{
			if (warningList [i].activeInHierarchy == false) {
				return warningList [i];
			}
		}
		return null;
	}

	private GameObject getInAciveBullet() 
	{
		for (int i = 0; i < playerbulletList.Count; i++) 
		{
			if (playerbulletList [i].activeInHierarchy == false) {
				return playerbulletList [i];
			}
		}
		return null;
	}

	void OnApplicationPause(bool pause)
	{
		// Auto-pauses only when the game is running at normal speed, is not already paused and has
		// not ended.
		if(pause && Time.timeScale == 1 && Pause.activeInHierarchy == false && done == false)
		{
			pauseClick(null);
		}
	}

	private void pauseClick(GameObject obj) 
	{
		Pause.SetActive(true);
		Time.timeScale = 0;
		GameManager.Instance.BgAudio.Pause();
	}

	private void resumeClick(GameObject obj) 
	{
		Pause.SetActive(false);
		Time.timeScale = 1;
		GameManager.Instance.BgAudio.Play();
	}

	private void villageClick(GameObject obj)
	{
		// Time.timeScale is global and survives a scene load, so it is restored before leaving.
		Time.timeScale = 1;
		GameManager.Instance.BgAudio.Play();

		GameManager.Instance.activeModule = ActiveModule.Ship;
		GameManager.Instance.makeCooldown = true;

		Resources.UnloadUnusedAssets();
		System.GC.Collect() ;
		SceneManager.LoadScene("Game");
	}

	private void showRevivePopup()
	{
		// Freezes game time while the revive choice is shown, and slides the popup's Child from y
		// 900 to 0.
		Time.timeScale = 0.0f;
		revivePopup.SetActive (true);

		revivePopup.transform.Find ("Child").localPosition = new Vector3 (0, 900, 0);
		TweenPosition.Begin (revivePopup.transform.Find ("Child").gameObject, 0.5f, new Vector3 (0, 0, 0));

		// Costs are 5, 7 and 10 for the first three revives. collision calls crash instead once
		// reviveNum reaches 3.
		int cost = 0;
		switch(reviveNum)
		{
		case 0:
			cost = 5;
			break;
		case 1:			
			cost = 7;
			break;
		case 2:			
			cost = 10;
			break;
		}

		UILabel GoldNum = revivePopup.transform.Find ("Child/GoldNum").GetComponent<UILabel> ();
		GoldNum.text = GameManager.Instance.getGame ("goldnum").ToString ();

		UILabel costNum = revivePopup.transform.Find ("Child/revive/image/costNum").GetComponent<UILabel> ();
		costNum.text = cost.ToString ();
	}

	private void reviveBtnClick(GameObject g)
	{
		if (g.name == "give up") {
			Time.timeScale = 1.0f;
			revivePopup.SetActive (false);
			crash ();
		} else if (g.name == "revive") {
			UILabel costNum = revivePopup.transform.Find ("Child/revive/image/costNum").GetComponent<UILabel> ();
			// The price is read back from the cost label set by showRevivePopup, so that label
			// holds the amount charged.
			long requiredMoney = long.Parse(costNum.text);
			if (GameManager.Instance.getGame ("goldnum") >= requiredMoney) {
				Time.timeScale = 1.0f;
				// A revive only unfreezes time and counts the purchase. The stage carries on from
				// where it was.
				reviveNum++;
				GameManager.Instance.addGame ("goldnum", -requiredMoney);
				revivePopup.SetActive (false);

				AudioClip p_in = Resources.Load ("Sounds/p_in", typeof(AudioClip)) as AudioClip;
				GameManager.Instance.Effect_sound (p_in);
			} else {
				// Without enough gold, a yes/no prompt is placed under the HUD at depth 24, and
				// "yes" opens the shop.
				GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/YesNoPopUp"));
				obj.name = "YesNoPopUp";
				obj.transform.parent = HudT;
				obj.GetComponent<UIPanel> ().depth = 24;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;

				UIPopup alert = obj.GetComponent<UIPopup> ();
				UILabel node_label = obj.transform.Find ("Child/Label").GetComponent<UILabel> ();
				node_label.text = GameManager.Instance.getString ("not enough crystals. Do you want to buy crystals?");

				alert.OnYesCallback = delegate(GameObject gg) {
					Shop_Popup.gameObject.SetActive(true);
					Shop_Popup.MaterialFirst = false;
				};

				alert.objectdestoy = true;
			}
		}
	}

	void updateInAppGold(string result)
	{
		// Refreshes the gold count on the open revive popup after a purchase result of "ok".
		if (revivePopup.activeInHierarchy == true && result == "ok") {
			UILabel GoldNum = revivePopup.transform.Find ("Child/GoldNum").GetComponent<UILabel> ();
			GoldNum.text = GameManager.Instance.getGame ("goldnum").ToString ();
		}
	}
}
