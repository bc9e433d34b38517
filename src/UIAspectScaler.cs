using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UIAspectScaler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float ratio = (float) Screen.height / 
			(float) Screen.width;
		
		// Ratio compensation for ultra-tall displays
		
		if (ratio > 1.5f)
		{
			// To small
			float newRatio = 3f/2f / ratio;
			// Taller than 3:2 keeps a vertically centred 3:2 band. For example, ratio 2 gives
			// height 0.75 starting at 0.125.
			camera.rect = new Rect (0f, (1-newRatio)/2f, 1f, newRatio);
		}
		else
		{
			camera.rect = new Rect (0f, 0f, 1f, 1f);
		}
	}
}
