using UnityEngine;

/// <summary>
/// A pooled enemy ship of the sky stage. It falls by speed.y, loses 1 + the flight's power boost
/// hit points for each bullet it touches and gives the score of its type when shot down, and
/// calls SpaceScene.collision when it reaches the player. It goes back to the pool (inactive)
/// when shot down, on a hit or below the screen.
/// </summary>
public class Enemy : MonoBehaviour {
	public Vector2 speed;
	public SpaceScene scene;
	int type = 1;
	int hp = 1;

	// Type n has n hit points and gives n × 10 points.
	public void setEnemyType (int t) {
		type = hp = t;
	}

	void Update () {
		Vector3 pos = transform.localPosition;
		pos.y -= speed.y * Time.deltaTime;
		transform.localPosition = pos;
		if (pos.y < -740) {
			gameObject.SetActive(false);
			return;
		}
		foreach (Transform bullet in scene.BulletLayer) {
			if (bullet.gameObject.activeSelf && Mathf.Abs(bullet.localPosition.x - pos.x) < 50 && Mathf.Abs(bullet.localPosition.y - pos.y) < 60) {
				bullet.gameObject.SetActive(false);
				hp -= 1 + (int)GameManager.Instance.power;
				if (hp <= 0) {
					scene.addScore(type * 10);
					gameObject.SetActive(false);
					return;
				}
			}
		}
		Vector3 p = scene.player.localPosition;
		if (Mathf.Abs(p.x - pos.x) < 60 && Mathf.Abs(p.y - pos.y) < 60) {
			gameObject.SetActive(false);
			scene.collision();
		}
	}
}
