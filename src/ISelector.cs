/*
 * Selection contract: a world position, a selected unit, a success flag and a valid or invalid
 * color switch.
 */
using UnityEngine;

public interface ISelector
{
	Vector3 SelectionWorldPosition();
	
	BaseUnit SelectionUnit();
	
	bool wasSelectionSuccessful();
	
	void setColor(bool valid);
}
