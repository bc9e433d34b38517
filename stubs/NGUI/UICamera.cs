// Stand-in for NGUI 2.x's UICamera, for running the game off-engine.
//
// Host-side finger (not NGUI API; call from host code between frames). A target receives input when it is
// active in the hierarchy, its collider (if any) is enabled, and the camera NGUITools.FindCameraForLayer
// gives for its layer carries an enabled UICamera with useTouch or useMouse on. Messages go by
// SendMessage(..., DontRequireReceiver) to the target's components; each call returns whether it was delivered.
//   bool UICamera.Tap(GameObject target)                  OnPress(true), OnPress(false), OnClick(), in this frame.
//   bool UICamera.Press(GameObject target, bool pressed)  OnPress(pressed). A release only needs input to be on.
//   bool UICamera.DragTo(GameObject target, Vector2 screenPos, int steps)
//       OnDrag steps times (screen pixels), running EngineHost.Frame() after each; each step covers the rest
//       of the way from the target's screen position (its camera's pixelRect) to screenPos, divided by the
//       steps left.
// A deploy from the HUD: Press(item, true); DragTo(item, spot, 10); Press(item, false).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public bool useMouse = true;
	public bool useTouch = true;

	public static bool Tap(GameObject target)
	{
		if (!Reaches(target)) return false;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public static bool Press(GameObject target, bool pressed)
	{
		if (pressed ? !Reaches(target) : !InputOn(target)) return false;
		target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public static bool DragTo(GameObject target, Vector2 screenPos, int steps)
	{
		if (steps < 1) steps = 1;
		for (int i = 0; i < steps; i++)
		{
			if (!InputOn(target)) return false;
			Camera cam = NGUITools.FindCameraForLayer(target.layer);
			Vector3 vp = cam.WorldToViewportPoint(target.transform.position);
			Rect r = cam.pixelRect;
			Vector2 now = new Vector2(r.x + vp.x * r.width, r.y + vp.y * r.height);
			target.SendMessage("OnDrag", (1f / (steps - i)) * (screenPos - now), SendMessageOptions.DontRequireReceiver);
			EngineHost.Frame();
		}
		return true;
	}

	static bool Reaches(GameObject target)
	{
		return InputOn(target) && target.activeInHierarchy && (target.collider == null || target.collider.enabled);
	}

	static bool InputOn(GameObject target)
	{
		if (target == null) return false;
		Camera cam = NGUITools.FindCameraForLayer(target.layer);
		UICamera ui = cam != null ? cam.GetComponent<UICamera>() : null;
		return ui != null && ui.enabled && (ui.useTouch || ui.useMouse);
	}
}
