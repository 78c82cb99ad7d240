using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an event scene by scene: onLoad, reward, notification, text and buttons, until "end".
/// Costs and rewards use the stores, or the pack when payFromOutfit is set.
/// </summary>
public class EventPopup : MonoBehaviour {
	public EventParam currentEvent;
	public string currentScene;
	public bool payFromOutfit;
	public GameObject combatTarget;
	public UILabel title;
	public UILabel text;
	public GameObject buttons;

	public void startEvent (EventParam e) {
		currentEvent = e;
		gameObject.SetActive(true);
		title.text = GameManager.Instance.getString(e.title);
		loadScene("start");
	}

	public void loadScene (string name) {
		if (name == "end") {
			endEvent();
			return;
		}
		currentScene = name;
		scenesParam s = currentEvent.scenes[name];
		if (s.onLoad != null)
			s.onLoad();
		give(s.reward);
		tell(s.notification);
		text.text = s.text == null ? "" : string.Join("\n", System.Array.ConvertAll(s.text, GameManager.Instance.getString));
		SpongeUtils.DestroyAllChild(buttons.transform);
		if (s.combat && combatTarget != null) {
			combatTarget.SendMessage("startCombat", s);
			return;
		}
		showButtons(s);
	}

	/// <summary>
	/// A button for each choice of the scene, disabled while it is not available; a click runs choose.
	/// </summary>
	public void showButtons (scenesParam s) {
		foreach (KeyValuePair<string, Buttons> b in s.buttons) {
			GameObject go = new GameObject(b.Key);
			go.transform.parent = buttons.transform;
			go.AddComponent<UILabel>().text = GameManager.Instance.getString(b.Key);
			NGUIBtn btn = go.AddComponent<NGUIBtn>();
			btn.target = gameObject;
			btn.message = "choose";
			btn.setDisable(b.Value.available != null && !b.Value.available());
		}
	}

	public void endEvent () {
		SpongeUtils.DestroyAllChild(buttons.transform);
		currentEvent = null;
		gameObject.SetActive(false);
	}

	void choose (GameObject g) {
		Buttons b = currentEvent.scenes[currentScene].buttons[g.name];
		if (b.cost != null) {
			foreach (KeyValuePair<string, long> c in b.cost) {
				if ((payFromOutfit ? GameManager.Instance.getOutfit(c.Key) : GameManager.Instance.getStore(c.Key)) < c.Value) {
					tell("not enough " + c.Key);
					return;
				}
			}
			foreach (KeyValuePair<string, long> c in b.cost) {
				if (payFromOutfit)
					GameManager.Instance.addOutfit(c.Key, -c.Value);
				else
					GameManager.Instance.addStore(c.Key, -c.Value);
			}
		}
		give(b.reward);
		tell(b.notification);
		if (b.onChoose != null)
			b.onChoose();
		if (b.nextScene != null) {
			// nextScene holds cumulative odds in order: the first bound at or above the draw wins.
			float r = Random.value;
			foreach (KeyValuePair<string, float> n in b.nextScene) {
				if (r <= n.Value) {
					loadScene(n.Key);
					return;
				}
			}
		}
	}

	void give (Dictionary<string, float> reward) {
		if (reward == null)
			return;
		if (!payFromOutfit) {
			GameManager.Instance.addStoreM(reward);
			return;
		}
		foreach (KeyValuePair<string, float> r in reward)
			GameManager.Instance.addOutfit(r.Key, (long)r.Value);
	}

	void tell (string msg) {
		if (msg != null)
			SpongeUtils.BroadcastAll("notify", GameManager.Instance.getString(msg));
	}
}
