using UnityEngine;

/// <summary>
/// The sky behind the flight: it moves down by speedY a second until stop is set (how far it has
/// moved is the altitude meter). changeBg shows background number index (its children, in order)
/// and the scene's title for it.
/// </summary>
public class ScrollingScript : MonoBehaviour {
	public int bgindex;
	public float speedY;
	public bool stop;
	public SpaceScene scene;

	void Update () {
		if (stop)
			return;
		Vector3 pos = transform.localPosition;
		pos.y -= speedY * Time.deltaTime;
		transform.localPosition = pos;
	}

	public void changeBg (int index) {
		bgindex = index;
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(i == index);
		scene.setTitle();
	}
}
