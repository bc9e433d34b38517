// Stand-in for NGUI 2.x's UIPanel, UIDraggablePanel and SpringPanel, for running the game off-engine.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Centre (x, y) and size (z, w) of the clip area in the panel's local space; a panel clips when both
	// sizes are set.
	public Vector4 clipRange;
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// Not transparent and, when clipped, inside the clip area.
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (!clipped) return true;
		Vector3 p = NGUIMath.FromWorld(transform, worldPos);
		return Math.Abs(p.x - clipRange.x) <= clipRange.z * 0.5f && Math.Abs(p.y - clipRange.y) <= clipRange.w * 0.5f;
	}

	internal bool clipped { get { return clipRange.z > 0f && clipRange.w > 0f; } }

	// Scrolls the content by moving the panel while its clip area stays where it is on screen.
	internal void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		clipRange.x -= relative.x;
		clipRange.y -= relative.y;
	}
}

// Scrolls the clipped UIPanel on the same object.
public class UIDraggablePanel : MonoBehaviour
{
	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	// Box around the content's widgets in the panel's local space.
	public Bounds bounds
	{
		get { return NGUIMath.WidgetBounds(transform, transform); }
	}

	// Scrolls so the content's top-left corner is at the clip area's top-left corner.
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null || !p.clipped) return;
		Bounds b = bounds;
		Vector4 cr = p.clipRange;
		p.MoveRelative(new Vector3(cr.x - (b.min.x + cr.z * 0.5f), cr.y - (b.max.y - cr.w * 0.5f), 0f));
	}

	// No scroll bars exist off-engine, so there is nothing to update.
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}

// Moves the object's local position towards target, closing the same share of the gap every second
// (1 - e^-strength per second), then disables itself; a UIPanel on it keeps its clip area in place on screen.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = before + (target - before) * (1f - (float)Math.Exp(-strength * Time.deltaTime));
		if ((target - after).magnitude < 0.001f)
		{
			after = target;
			enabled = false;
		}
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.MoveRelative(after - before);
		else transform.localPosition = after;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
