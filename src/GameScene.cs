using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The Game scene: shows the panel of the active module (Path after the map, Ship after the sky,
/// else Room), switches it on tab clicks, shows notices, runs the work cycle and now and then starts
/// an available event.
/// </summary>
public class GameScene : MonoBehaviour {
	public GameObject panels;
	public GameObject tabs;
	public UILabel notice;
	public EventPopup eventPopup;
	List<EventParam> events = new List<EventParam>();

	void Start () {
		if (GameManager.Instance.activeModule != ActiveModule.Path && GameManager.Instance.activeModule != ActiveModule.Ship)
			GameManager.Instance.activeModule = ActiveModule.Room;
		showPanel();
		openPath();
		tabs.transform.Find("Ship").gameObject.SetActive(GameManager.Instance.game.ContainsKey("spaceShip"));
		EventsOustide outside = new EventsOustide();
		events.AddRange(new EventsRoom().Room);
		events.AddRange(outside.Outside);
		events.AddRange(outside.Global);
		Invoke("startEvent", UnityEngine.Random.Range(30f, 60f));
		// Each cycle of OutsideTap.workdelay brings the village's income while this scene is open.
		HOTween.To(transform, OutsideTap.workdelay, new TweenParms().Prop("localPosition", transform.localPosition).Loops(-1).OnStepComplete(() => GameManager.Instance.updateVillageIncome()));
	}

	void OnTabClick (GameObject tab) {
		GameManager.Instance.activeModule = (ActiveModule)Enum.Parse(typeof(ActiveModule), tab.name);
		showPanel();
	}

	void showPanel () {
		foreach (Transform p in panels.transform)
			p.gameObject.SetActive(p.name == GameManager.Instance.activeModule.ToString());
	}

	/// <summary>
	/// Starts a random event whose isAvailable holds, unless one is open, and plans the next try.
	/// </summary>
	public void startEvent () {
		Invoke("startEvent", UnityEngine.Random.Range(30f, 60f));
		List<EventParam> available = events.FindAll(e => e.isAvailable());
		if (!eventPopup.gameObject.activeSelf && available.Count > 0)
			eventPopup.startEvent(available[UnityEngine.Random.Range(0, available.Count)]);
	}

	void notify (string msg) {
		notice.text = msg;
	}

	void openPath () {
		tabs.transform.Find("Path").gameObject.SetActive(GameManager.Instance.getStore("compass") > 0 || GameManager.Instance.activeModule == ActiveModule.Path);
	}
}
