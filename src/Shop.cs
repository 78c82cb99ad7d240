using UnityEngine;

/// <summary>
/// The shop popup: a page of materials and a page of crystals. A purchase goes to the phone's
/// billing, whose answer reaches the scene as updateInAppGold; nothing is granted here.
/// </summary>
public class Shop : MonoBehaviour {
	public bool MaterialFirst = true;
	public GameObject materials;
	public GameObject crystals;

	void Start () {
		Init(MaterialFirst);
	}

	public void Init (bool materialFirst) {
		MaterialFirst = materialFirst;
		materials.SetActive(materialFirst);
		crystals.SetActive(!materialFirst);
	}

	void tab (GameObject g) {
		Init(g.name == "materialsTab");
	}

	void buy (GameObject g) {
		GameManager.Instance.ToMobileNative("purchase", g.name);
	}

	void close (GameObject g) {
		gameObject.SetActive(false);
	}
}
