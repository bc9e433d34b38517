// Stand-in for NGUI 2.x's widgets (UIWidget, UISprite, UIFilledSprite, UILabel, UITexture), for running the game off-engine.
using System;
using UnityEngine;

// Nothing is drawn: a widget holds its values. Its box is relativeSize, centred, in its own transform's space
// (so a sprite's size is its localScale and a label's is its text size times the font size in localScale).
public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	public virtual Vector2 relativeSize
	{
		get { return new Vector2(1f, 1f); }
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}

	// The sprite would take the pixel size of its atlas entry; atlases hold no sprites off-engine.
	public void MakePixelPerfect()
	{
	}
}

public class UIFilledSprite : UISprite
{
}

public class UILabel : UIWidget
{
	public string text = "";

	// Measured without a font: a glyph is half the font size wide and a line one font size high.
	// Colour tags ([rrggbb] and [-]) take no room.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = StripColors(text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = Math.Max(longest, l.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}

	static string StripColors(string s)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '[')
			{
				if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']')
				{
					i += 2;
					continue;
				}
				if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6))
				{
					i += 7;
					continue;
				}
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; i++)
			if (!Uri.IsHexDigit(s[i])) return false;
		return true;
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
