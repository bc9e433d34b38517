/*
 * Stores a world position, target unit and success flag given at construction and returns them
 * unchanged through the ISelector methods; setColor does nothing.
 */
using UnityEngine;
using Games.Fighters;

public class AiSelector : ISelector
{
  Vector3 worldPos;
  BaseUnit targetUnit;
  bool wasSuccessful;

  public AiSelector (Vector3 worldPos, BaseUnit targetUnit, bool wasSuccessful) {
    this.worldPos = worldPos;
    this.targetUnit = targetUnit;
    this.wasSuccessful = wasSuccessful;
  }

  public Vector3 SelectionWorldPosition() {
    return worldPos;
  }
  
  public BaseUnit SelectionUnit() {
    return targetUnit;
  }
  
  public bool wasSelectionSuccessful() {
    return wasSuccessful;
  }
  
  public void setColor(bool valid)
  {
  }
}
