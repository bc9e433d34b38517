// Stand-in for NGUI 2.x's UIAtlas and UIFont, for running the game off-engine.
using System.Collections.Generic;
using UnityEngine;

// No art off-engine: the atlas is its list of named blank sprites, which the host fills.
public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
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
