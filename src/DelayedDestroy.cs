/*
 * Destroys its game object delaySeconds after start, two by default.
 */
using UnityEngine;

public class DelayedDestroy : MonoBehaviour {

	public float delaySeconds = 2f;

	void Start() {
		Destroy(gameObject, delaySeconds);	
	}

}
