using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FlipCamera : MonoBehaviour {

	void Awake()
	{
		// Compensate for aspect ratio
		float ratio = (float) Screen.height / 
			(float) Screen.width;
		
		Rect originalRect = camera.rect;
		
		// Taller than 3:2 shrinks the viewport height so the drawn area stays 3:2. For example, a
		// ratio of 2 keeps 0.75 of the height, anchored at the rect's y.
		if (ratio > 1.5f)
		{
			// To small
			float newRatio = 3f/2f / ratio;
			camera.rect = new Rect (originalRect.x, originalRect.y, 1f * originalRect.width, newRatio * originalRect.height);
		}
		else
		{
			camera.rect = originalRect;
		}
		
		// Set after the viewport, so the projection takes the viewport's aspect.
		camera.ResetWorldToCameraMatrix();
		camera.ResetProjectionMatrix();
		// Scaling both x and y by -1 in the projection turns the image upside down and mirrors it.
		camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale( new Vector3( -1, -1, 1 ) );
	}
}
