// Stand-in for NGUI 2.x's NGUITools and NGUIMath, for running the game off-engine.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		return Attach(parent, new GameObject());
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Attach(parent, (GameObject)UnityEngine.Object.Instantiate(prefab));
	}

	// The child sits at the parent's origin, unrotated, at scale one, on the parent's layer.
	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Turning an object on also turns on its children when none of them is on (down the tree, by the same
	// rule); turning it off leaves the children's own states alone.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		go.SetActive(state);
		if (state) ActivateChildren(go.transform);
	}

	static void ActivateChildren(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActive(true);
			ActivateChildren(t.GetChild(i));
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The first active, enabled camera whose object is on the layer, else Camera.main.
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = (Camera)o;
			if (cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.layer == layer) return cam;
		}
		return Camera.main;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

public static class NGUIMath
{
	// World-space box around the enabled widgets on trans and under it.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return WidgetBounds(trans, null);
	}

	// The same box in the local space of space, an ancestor of the widgets (world space when null).
	internal static Bounds WidgetBounds(Transform trans, Transform space)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector2 size = w.relativeSize;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = new Vector3(((i & 1) == 0 ? -0.5f : 0.5f) * size.x, ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, 0f);
				p = ToSpace(w.transform, p, space);
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		if (!any) return new Bounds(ToSpace(trans, Vector3.zero, space), Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	// Point p of t's local space in space's local space, going up the parents.
	internal static Vector3 ToSpace(Transform t, Vector3 p, Transform space)
	{
		for (; t != null && t != space; t = t.parent)
			p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
		return p;
	}

	// World point in t's local space, coming down from the root.
	internal static Vector3 FromWorld(Transform t, Vector3 world)
	{
		if (t == null) return world;
		Vector3 p = FromWorld(t.parent, world);
		Vector3 s = t.localScale;
		p = Quaternion.Inverse(t.localRotation) * (p - t.localPosition);
		return new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
	}
}
