/*
 * At start, letterboxes the camera on screens taller than 3:2 by shrinking its viewport height and
 * centring it vertically.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraAspectScaler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float screenAspect = (float) Screen.height / (float) Screen.width;
		Rect originalRect = camera.rect;

		if(screenAspect > 1.5f) {
			// For a 1920x1080 portrait screen, the aspect is 1.78, so the height becomes 0.84 and
			// the offset 0.08.
			float newHeight = 1.5f / screenAspect;
			camera.rect = new Rect(originalRect.x, originalRect.y + (1 - newHeight)/ 2, originalRect.width * 1f, originalRect.height * newHeight);
		} else {
			camera.rect = originalRect;
		}
	}
}
