// Stand-in for NGUI 2.x's UITweener, TweenPosition and TweenAlpha, for running the game off-engine.
using UnityEngine;

// Plays (linearly) while enabled: the factor runs from 0 to 1 over duration seconds (1 to 0 when played
// backwards), then the tweener disables itself.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float mFactor;
	float mDirection = 1f;

	protected void Update()
	{
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor);
		if (finished) enabled = false;
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction (shown at once).
	public void Reset()
	{
		mFactor = mDirection > 0f ? 0f : 1f;
		Sample(mFactor);
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}
}

// Fades the widget on this object, else the panel on it, else the first widget under it.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		float a = Mathf.Lerp(from, to, factor);
		UIWidget w = GetComponent<UIWidget>();
		UIPanel p = w == null ? GetComponent<UIPanel>() : null;
		if (w == null && p == null) w = GetComponentInChildren<UIWidget>();
		if (w != null) w.alpha = a;
		else if (p != null) p.alpha = a;
	}
}
