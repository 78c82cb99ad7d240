// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UI2DSprite): they keep the fields the game
// sets (color, alpha, depth, size, text, sprite); nothing is drawn. A label's size follows its text.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize {
		get { return new Vector2(width, height); }
	}

	// NGUI resets the scale so one unit is one pixel; there are no pixels here.
	public virtual void MakePixelPerfect () {
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public class UILabel : UIWidget {
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public string text {
		get { return mText; }
		set { mText = value ?? ""; Resize(); }
	}

	public int fontSize {
		get { return mFontSize; }
		set { mFontSize = value; Resize(); }
	}

	// Plain text metrics: a character is half the font size wide, a line is the font size high.
	void Resize () {
		string[] lines = mText.Split('\n');
		int chars = 0;
		foreach (string line in lines)
			chars = Mathf.Max(chars, line.Length);
		width = chars * mFontSize / 2;
		height = lines.Length * mFontSize;
	}
}

public class UI2DSprite : UIWidget {
	public Sprite sprite2D;

	// NGUI also sizes the widget to the sprite; a placeholder sprite without a size keeps it.
	public override void MakePixelPerfect () {
		base.MakePixelPerfect();
		if (sprite2D != null && sprite2D.rect.width > 0f) {
			width = (int)sprite2D.rect.width;
			height = (int)sprite2D.rect.height;
		}
	}
}
