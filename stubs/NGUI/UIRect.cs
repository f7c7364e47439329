// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UITexture, UISprite, UIPanel), written for this
// project from the game's callers (not the library's code). They only hold the data the game writes.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha {
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

public class UILabel : UIWidget {
	public string text = "";
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
}

public class UITexture : UIWidget {
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UISprite : UIWidget {
	public string spriteName;
}

public class UIPanel : UIRect {
	public int depth;
	[SerializeField] float mAlpha = 1f;

	public override float alpha {
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}
