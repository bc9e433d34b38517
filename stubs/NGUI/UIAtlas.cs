// Stand-in for NGUI 2.x's UIAtlas and UIFont, for running the game off-engine.
using System.Collections.Generic;
using UnityEngine;

// No texture: the atlas is its list of named sprites, which the host fills.
public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name;
		// Pixel rectangle in the atlas; its size is what MakePixelPerfect gives a sprite.
		public Rect outer;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		foreach (Sprite s in spriteList)
			if (s != null && s.name == name) return s;
		return null;
	}
}

// No glyphs: a font only keeps the font that replaces it.
public class UIFont : MonoBehaviour
{
	UIFont mReplacement;

	// A font set to replace itself has no replacement.
	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}
