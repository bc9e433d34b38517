/*
 * Keeps the camera aimed at the origin. Each frame it either orbits the stored position by
 * accumulated gyro rotation, clamped to 9 degrees either way, or holds that position. It then adds
 * a random jitter that decays while the shake intensity is positive. DoShake raises that
 * intensity, Reset rebases the orbit on the current pose, and Start fixes the viewport to a 3:4
 * aspect.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraShake : MonoBehaviour {

	public bool Shaking;
	
    private float shakeIntensity;
	private Vector3 originalPos;
	private Quaternion originalRot;

	private Quaternion mapRotation;
	private Vector3 euler;

	// Use this for initialization
	void Start () {
		Shaking = false;
		originalPos = transform.position;
		originalRot = transform.rotation;

		camera.aspect = 0.75f;

		float screenAspect = (float) Screen.height / (float) Screen.width;

		if(screenAspect > 4f / 3f) {
			// A height/width ratio of 2.0 gives a viewport height of 0.667 with a 0.167 bottom
			// offset.
			float newHeight = 4f / 3f / screenAspect;
			camera.rect = new Rect(0, (1 - newHeight)/ 2, 1f, newHeight);
		} else {
			camera.rect = new Rect(0, 0, 1f, 1f);
		}
	}

	public void Reset () {
		// mapRotation is the rotation from the stored start pose to the current one, so Update
		// applies gyro offsets relative to the new pose.
		mapRotation = transform.rotation * Quaternion.Inverse(originalRot);

		originalPos = transform.position;
		originalRot = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.gyro.enabled) {
			euler += Input.gyro.rotationRate * 5/8f;
			euler.y = ClampAngle(euler.y, -9f, 9f);
			euler.x = ClampAngle(euler.x, -9f, 9f);
			
			Quaternion gyroRotation = mapRotation * Quaternion.Euler(new Vector3(euler.x, 0, euler.y));
			Vector3 gyroPosition = gyroRotation * originalPos;
			
			transform.position = gyroPosition;
			transform.LookAt(Vector3.zero, originalRot * Vector3.up);
		} else {
			transform.position = originalPos;
		}
		
		if(shakeIntensity > 0) {
			transform.position = transform.position + Random.insideUnitSphere * shakeIntensity;
			
			transform.LookAt(Vector3.zero, originalRot * Vector3.up);
			
			transform.rotation = new Quaternion(
				transform.rotation.x + Random.Range(-shakeIntensity , shakeIntensity ) * .00125f,
				transform.rotation.y + Random.Range(-shakeIntensity , shakeIntensity ) * .00125f,
				transform.rotation.z + Random.Range(-shakeIntensity , shakeIntensity ) * .00125f,
				transform.rotation.w + Random.Range(-shakeIntensity , shakeIntensity ) * .00125f);
			
			// Intensity falls by 15 per second, so DoShake(10), which adds 5, shakes for about a
			// third of a second.
			shakeIntensity -= 15 * Time.deltaTime;
		} else if (Shaking) {
            Shaking = false;
            shakeIntensity = 0;
        }
	}

	/// <summary>
	/// Wraps the angle into the -360..360 range before clamping it to min..max.
	/// </summary>
	private float ClampAngle (float angle, float min, float max) {
		while(angle < -360)
			angle += 360;
		while(angle > 360)
			angle -= 360;

		return Mathf.Clamp (angle, min, max);
	}
	
	public void DoShake(float intensity) {
		shakeIntensity += intensity * 0.5f;
		
		Shaking = true;
	}

}
