// Stand-in for NGUI 2.x widgets (UIWidget, UILabel, UIFont, UISprite and its kinds, UITexture): state only, nothing is drawn.
using System.Text;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	Transform mTrans;

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
}

// Every glyph is one unit wide, a unit being the label's scale (its font size in pixels).
public class UIFont
{
	public string WrapText(string text, float maxWidth, int maxLineCount)
	{
		var sb = new StringBuilder();
		int lines = 1, col = 0;
		foreach (char c in text ?? "") {
			bool wrap = c == '\n' || (maxWidth >= 1f && col >= (int)maxWidth);
			if (wrap) {
				if (maxLineCount > 0 && lines == maxLineCount) break;
				sb.Append('\n');
				lines++;
				col = 0;
				if (c == '\n') continue;
			}
			sb.Append(c);
			col++;
		}
		return sb.ToString();
	}
}

public class UILabel : UIWidget
{
	public UIFont font = new UIFont();
	public int lineWidth;
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public string processedText
	{
		get { return font.WrapText(mText, lineWidth > 0 ? lineWidth / cachedTransform.localScale.x : 0f, 0); }
	}

	// Width in glyphs of the longest line, and the number of lines.
	public Vector2 relativeSize
	{
		get {
			string[] lines = processedText.Split('\n');
			int width = 0;
			foreach (string l in lines) if (l.Length > width) width = l.Length;
			return new Vector2(width, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public string spriteName;
	[SerializeField] Type mType;

	public virtual Type type { get { return mType; } set { mType = value; } }
}

public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	public override Type type { get { return Type.Filled; } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
}
