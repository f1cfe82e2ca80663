// Stand-in for NGUI: the widgets (UIWidget, UILabel, UISprite, UITexture); no rendering, only the values the game sets and reads.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	// Blank placeholder art has no pixel size of its own, so the widget keeps its size.
	public void MakePixelPerfect () {
	}
}

public class UILabel : UIWidget {
	public string text = "";
	public Font trueTypeFont;
	public int fontSize = 16;
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget {
	public Texture mainTexture;
	public Rect uvRect = new Rect(0, 0, 1, 1);
}
