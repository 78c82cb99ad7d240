using UnityEngine;

/// <summary>
/// The shared prefabs: the yes/no popup, the shop and the CPI popup.
/// </summary>
public static class Prefabs {
	public static void Register () {
		EngineHost.RegisterPrefab("Prefabs/YesNoPopUp", () => Popup("YesNoPopUp", true));
		EngineHost.RegisterPrefab("Prefabs/CPIPopUp", () => Popup("CPIPopUp", false));
		EngineHost.RegisterPrefab("Prefabs/Shop_Popup", ShopPopup);
	}

	/// <summary>A hidden copy of the shop prefab under parent, as the Space and PvP scenes hold it.</summary>
	public static Shop Shop (GameObject parent) {
		GameObject shop = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Shop_Popup"));
		shop.name = "Shop_Popup";
		shop.transform.parent = parent.transform;
		shop.SetActive(false);
		return shop.GetComponent<Shop>();
	}

	/// <summary>
	/// Popup / Child / Label, Child / yes (only with a yes button), Child / close.
	/// </summary>
	static GameObject Popup (string name, bool yes) {
		GameObject root = Build.Obj(name);
		root.AddComponent<UIPanel>();
		UIPopup popup = root.AddComponent<UIPopup>();
		popup.objectdestoy = !yes;
		GameObject child = Build.Obj("Child", root);
		Build.Label("Label", child, yes ? "" : "try our other game!");
		if (yes)
			Build.Button("yes", child, root, "OnYes", "yes");
		Build.Button("close", child, root, "OnClose", yes ? "no" : "close");
		return root;
	}

	/// <summary>
	/// Shop_Popup / Child / Title, the two tab buttons, the two pages of products and close. A
	/// product button's name is its product id.
	/// </summary>
	static GameObject ShopPopup () {
		GameObject root = Build.Obj("Shop_Popup");
		root.AddComponent<UIPanel>();
		Shop shop = root.AddComponent<Shop>();
		GameObject child = Build.Obj("Child", root);
		Build.Label("Title", child, "shop");
		Build.Button("materialsTab", child, root, "tab", "materials");
		Build.Button("crystalsTab", child, root, "tab", "crystals");
		shop.materials = Page(child, root, "materials", "wood_1000", "fur_500", "meat_500");
		shop.crystals = Page(child, root, "crystals", "crystal_100", "crystal_500", "crystal_1200");
		Build.Button("close", child, root, "close", "close");
		return root;
	}

	static GameObject Page (GameObject parent, GameObject shop, string name, params string[] products) {
		GameObject page = Build.Obj(name, parent);
		foreach (string id in products)
			Build.Button(id, page, shop, "buy", id.Replace('_', ' '));
		return page;
	}
}
