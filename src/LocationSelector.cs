using UnityEngine;
using Games.Fighters;

public class LocationSelector : MonoBehaviour, ISelector
{
  Transform target;
  public UISprite targetSprite;
  public UISprite lineSprite;
  UnityEngine.Camera uiCamera;
  UnityEngine.Camera gameCamera;
  Vector3 lastTargetPosition;

  void Start ()
  {
    target = transform.Find("Target");
    targetSprite = target.GetComponent<UISprite> ();
    lineSprite = transform.Find("Line").GetComponent<UISprite> ();
    
    uiCamera = NGUITools.FindCameraForLayer (gameObject.layer);
    gameCamera = UnityEngine.Camera.main;

    // Set in Start so SelectionViewportPosition has a value before the first Update.
    lastTargetPosition = target.position;
  }

  void Update ()
  {
    Vector3 newPos = target.localPosition;
	  // Follows the grandparent's vertical local position: (y - 100) * 4.33. For example, y 110
	  // gives 43.3. The same number is also used as the rotation angle in degrees.
	  newPos.y = (transform.parent.parent.localPosition.y - 100) * 4.33f;

    target.localRotation = Quaternion.AngleAxis (newPos.y, Vector3.forward);
    target.localPosition = newPos;

    lastTargetPosition = target.position;
  }

  public Vector3 SelectionViewportPosition ()
  {
    return uiCamera.WorldToViewportPoint (lastTargetPosition);
  }

  public Vector3 SelectionWorldPosition() {
    RaycastHit hit;
    // On a miss, hit stays default and its point is the zero vector; wasSelectionSuccessful refuses
    // such a selection.
    Physics.Raycast(gameCamera.ViewportPointToRay(SelectionViewportPosition()), out hit);
    return hit.point;
  }

  public BaseUnit SelectionUnit() {
    return null;
  }

  public bool wasSelectionSuccessful()
  {
    RaycastHit hit;
    // Succeeds when the selection ray hits something. No overlap check is made.
    return Physics.Raycast(gameCamera.ViewportPointToRay(SelectionViewportPosition()), out hit);
  }
  
  public void setColor(bool valid)
  {
    // Change target color.
    if (targetSprite != null) {
      // White when valid is true, red otherwise, both at half opacity.
      Color newColor = valid ? Color.white : Color.red; 
      newColor.a = .5f;
      targetSprite.color = newColor;
    }

    // Change line color.
    if (lineSprite != null) {
      Color newColor = valid ? Color.white : Color.red; 
      newColor.a = .5f;
      lineSprite.color = newColor;
    }
  }
}
