// Stand-in for NGUI 2.x's UISpriteAnimation, for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

// Loops the UISprite on the same object through its atlas's sprites whose names start with namePrefix, in name order.
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	string mPrefix = "";
	List<string> mFrames = new List<string>();
	int mIndex;
	float mTime;

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix == value) return;
			mPrefix = value;
			Rebuild();
		}
	}

	void Start()
	{
		Rebuild();
	}

	void Update()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null || mFrames.Count < 2 || framesPerSecond <= 0) return;
		mTime += Time.deltaTime;
		float frame = 1f / framesPerSecond;
		while (mTime >= frame)
		{
			mTime -= frame;
			mIndex = (mIndex + 1) % mFrames.Count;
		}
		sprite.spriteName = mFrames[mIndex];
	}

	void Rebuild()
	{
		mFrames.Clear();
		mIndex = 0;
		mTime = 0f;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null || sprite.atlas == null) return;
		foreach (UIAtlas.Sprite s in sprite.atlas.spriteList)
			if (s != null && s.name != null && s.name.StartsWith(mPrefix ?? "", StringComparison.Ordinal)) mFrames.Add(s.name);
		mFrames.Sort(string.CompareOrdinal);
		if (mFrames.Count > 0) sprite.spriteName = mFrames[0];
	}
}
