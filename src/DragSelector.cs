/*
 * Each frame, casts a ray from the game camera through this object's viewport position, then tests
 * whether a capsule sized by scope fits at the hit point without touching colliders in
 * selectionLayerMask. That result and the hit point are what the ISelector methods report, and no
 * unit is ever selected.
 */
using UnityEngine;
using Games.Fighters;

public class DragSelector : MonoBehaviour, ISelector
{
  UnityEngine.Camera uiCamera;
  UnityEngine.Camera gameCamera;

  public Scope scope = default(Scope);

  Vector3 lastTargetPosition;
  Vector3 lastTargetWorldPosition;
  bool areaIsFree = false;

  void Start ()
  {
    uiCamera = NGUITools.FindCameraForLayer (gameObject.layer);
    gameCamera = NGUITools.FindCameraForLayer (scope.playerLayer);
  }

  void OnEnable ()
  {
    areaIsFree = false;
  }

  void Update ()
  {
    lastTargetPosition = transform.position;
    // Reset each frame so a missed ray reports failure, while lastTargetWorldPosition keeps the
    // previous hit.
    areaIsFree = false;

    RaycastHit hit;

    if (Physics.Raycast (gameCamera.ViewportPointToRay (SelectionViewportPosition ()), out hit)) {
      // Half of size.z along movementVector sets the capsule ends; size.z 4 puts them 2 either
      // side.
      Vector3 dir = scope.movementVector * scope.size.z / 2;

      Vector3 point1 = hit.point - dir;
      Vector3 point2 = hit.point + dir;

      // Move points up
      point1.y += scope.size.y / 2;
      point2.y += scope.size.y / 2;

      areaIsFree = !Physics.CheckCapsule (point1, point2, scope.size.x / 2, scope.selectionLayerMask);

      lastTargetWorldPosition = hit.point;
    }
  }

  public Vector3 SelectionViewportPosition ()
  {
    return uiCamera.WorldToViewportPoint (lastTargetPosition);
  }
  
  public Vector3 SelectionWorldPosition() {
    return lastTargetWorldPosition;
  }

  public BaseUnit SelectionUnit() {
    return null;
  }

  public bool wasSelectionSuccessful()
  {
    return areaIsFree;
  }
  
  public void setColor(bool valid)
  {
  }

  public struct Scope {
    public int playerLayer;
    public int selectionLayerMask;
    public Vector3 size;
    public Vector3 movementVector;
  }
}
