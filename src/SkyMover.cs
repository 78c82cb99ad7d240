using UnityEngine;

/// <summary>
/// Moves a pooled bullet (speedY above 0: it rises) or meteor (speedY below 0: it falls) of the
/// sky stage and puts it back in its pool (inactive) once it leaves the screen. With a scene set
/// (the meteors) it calls SpaceScene.collision when it reaches the player.
/// </summary>
public class SkyMover : MonoBehaviour {
	public float speedY;
	public SpaceScene scene;

	void Update () {
		Vector3 pos = transform.localPosition;
		pos.y += speedY * Time.deltaTime;
		transform.localPosition = pos;
		if (speedY > 0 ? pos.y > 700 : pos.y < -740) {
			gameObject.SetActive(false);
			return;
		}
		if (scene == null)
			return;
		Vector3 p = scene.player.localPosition;
		if (Mathf.Abs(p.x - pos.x) < 60 && Mathf.Abs(p.y - pos.y) < 60) {
			gameObject.SetActive(false);
			scene.collision();
		}
	}
}
