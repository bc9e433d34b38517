/*
 * A trigger-collider component that raises OnEnter or OnExit with its id cast to UInt16 whenever a
 * collider carrying a BaseUnit enters or leaves. Colliders without a BaseUnit are ignored, and so
 * are events that have no subscribers.
 */
using System;
using UnityEngine;

[AddComponentMenu("Evtabex/Terrain/Terrain modifier")]
[RequireComponent (typeof(Collider))]
public sealed class TerrainModifier : MonoBehaviour
{
	
	public int terrainModifierId;
	
	
	// Declare events
	public event ModifierDelegate OnEnter;
	public event ModifierDelegate OnExit;
	
	
	void OnTriggerEnter(Collider collider)
	{
		// Get unit
		BaseUnit unit = collider.GetComponent<BaseUnit>();
		if (unit != null && OnEnter != null)
		{
			// Raise event
			OnEnter((UInt16)terrainModifierId, unit);
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		// Get unit
		BaseUnit unit = collider.GetComponent<BaseUnit>();
		if (unit != null && OnExit != null)
		{
			// Raise event
			OnExit((UInt16)terrainModifierId, unit);
		}
	}
	
	
	public delegate void ModifierDelegate(UInt16 modifierId, BaseUnit unit);
}
