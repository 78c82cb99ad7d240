// Stand-in for NGUI's widgets (UIWidget, UILabel, UI2DSprite): they keep the fields the game
// sets (color, alpha, size, text, sprite); nothing is drawn. A label's size follows its text.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize {
		get { return new Vector2(width, height); }
	}
}

public class UILabel : UIWidget {
	// Plain text metrics: a character is half the font size wide, a line is the font size high.
	const int FontSize = 16;
	[SerializeField] string mText = "";

	public string text {
		get { return mText; }
		set {
			mText = value ?? "";
			string[] lines = mText.Split('\n');
			int chars = 0;
			foreach (string line in lines)
				chars = Mathf.Max(chars, line.Length);
			width = chars * FontSize / 2;
			height = lines.Length * FontSize;
		}
	}
}

public class UI2DSprite : UIWidget {
	public Sprite sprite2D;

	// NGUI resets the scale so one unit is one pixel (there are no pixels here); the sprites are
	// blank placeholders, so the widget keeps its size.
	public void MakePixelPerfect () {
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}
