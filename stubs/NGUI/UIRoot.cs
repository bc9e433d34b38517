// Stand-in for NGUI 2.x's UIRoot, UIStretch and UIAnchor, for running the game off-engine.
using UnityEngine;

// The UI is laid out in units where the screen is manualHeight high: the root is scaled so that manualHeight
// units fill the 2 world units an orthographic UI camera of size 1 shows.
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	void Start()
	{
		Update();
	}

	void Update()
	{
		if (manualHeight > 0)
		{
			float s = 2f / manualHeight;
			transform.localScale = new Vector3(s, s, s);
		}
	}
}

// No member is used; a stretched object keeps the scale it is given.
public class UIStretch : MonoBehaviour
{
}

// Only the side names are used; an anchored object keeps the position it is given.
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		Top,
		Bottom,
	}
}
