/*
 * Lets code reach a HUD implementation through its Unity gameObject.
 */
using UnityEngine;

public interface IPlayerHUD
{
	GameObject gameObject { get; }
}
