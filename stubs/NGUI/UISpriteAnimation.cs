// Stand-in for NGUI 2.x's UISpriteAnimation, for running the game off-engine.
using UnityEngine;

// It would loop the sprite through its atlas's frames named namePrefix...; atlases hold no sprites
// off-engine (see UIAtlas), so only the prefix is kept.
public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix { get; set; }
}
