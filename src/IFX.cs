/*
 * Effect contract: a transform, plus Play at the current place or at a given position and
 * rotation.
 */
using UnityEngine;
public interface IFX
{
	Transform transform { get; }
	
	void Play();
	void Play(Vector3 position, Quaternion rotation);
}
