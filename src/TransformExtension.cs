/*
 * Transform helpers: FindInChildren returns the first name match found by searching the transform
 * itself and its descendants, or null, and Reset restores local position, rotation and scale to
 * identity values.
 */
using UnityEngine;

public static class TransformExtension
{
	public static Transform FindInChildren(this Transform transform, string name)
	{
		foreach(Transform child in transform.GetComponentsInChildren<Transform>())
		{
			if (child.name == name)
				return child;
		}
		return null;
	}
	
	public static void Reset(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}
