/*
 * Each frame, places a target arrow and a name label from the grandparent's vertical position and
 * casts a ray from the game camera through the arrow's viewport point. It then picks the nearest
 * PlayerUnit-tagged collider within scope.radius*10 of the hit as the selected unit, provided that
 * unit passes the scope filters. The chosen unit gets a circle marker and a localized name. The
 * ISelector methods report the last unit and hit point, and setColor tints the sprites.
 */
using UnityEngine;
using Games.Fighters;

public class UnitSelector : MonoBehaviour, ISelector
{
  Transform target;
  Transform unitCircle;
  UnityEngine.Camera uiCamera;
  UnityEngine.Camera gameCamera;

  public UISprite targetSprite;
  public UISprite lineSprite;
  public UISprite unitSprite;
  
  public UILabel unitName;

  Vector3 lastTargetPosition;
  BaseUnit lastTarget;
  Vector3 lastTargetWorldPosition;

  public Scope scope = default(Scope);

  void Start ()
  {
    target = transform.Find("Target");
    unitName = transform.Find("Label").GetComponent<UILabel>();
    unitCircle = transform.Find("UnitCircle");
    
    uiCamera = NGUITools.FindCameraForLayer (gameObject.layer);
    gameCamera = NGUITools.FindCameraForLayer (scope.playerLayer);

    targetSprite = target.GetComponent<UISprite> ();
    lineSprite = transform.Find("Line").GetComponent<UISprite> ();
    unitSprite = unitCircle.GetComponent<UISprite> ();

    lastTargetPosition = target.position;
    lastTarget = null;
  }

  void Update ()
  {
    Vector3 arrowPos = target.localPosition;
    Vector3 labelPos = target.localPosition;

	  // The grandparent's local y maps linearly to the arrow's y offset, which also serves as its
	  // rotation in degrees; y 110 gives (110-100)*4.33 = 43.3. The label uses 115, so it sits
	  // 15*4.33 = 64.95 lower.
	  arrowPos.y = (transform.parent.parent.localPosition.y - 100) * 4.33f;
    labelPos.y = (transform.parent.parent.localPosition.y - 115) * 4.33f;

    target.localRotation = Quaternion.AngleAxis (arrowPos.y, Vector3.forward);
    target.localPosition = arrowPos;

    unitName.transform.localPosition = labelPos;

    lastTargetPosition = target.position;

    // Unit finding
    RaycastHit hit;

    // lastTargetWorldPosition updates only on a hit, so after a miss it keeps the previous point
    // while lastTarget is cleared.
    if (Physics.Raycast (gameCamera.ViewportPointToRay (SelectionViewportPosition ()), out hit)) {
      // We found the destination. Check all units.
      Collider[] colliders = Physics.OverlapSphere (hit.point, scope.radius * 10, scope.selectionLayerMask);
      lastTargetWorldPosition = hit.point;
      Collider closestUnitCollider = null;
      
      // Starting at infinity makes the first tagged collider the candidate; ties keep the earlier
      // collider because the comparison is strict.
      float distance = Mathf.Infinity;
      
      for (int i = 0; i < colliders.Length; i++) {
        Collider nextCollider = colliders[i];
        
        // Not a unit.
        if (!nextCollider.CompareTag ("PlayerUnit"))
          continue;

        float newDistance = Vector3.Distance (hit.point, nextCollider.transform.position);
        
        // Found a potential target.
        if (newDistance < distance) {
          distance = newDistance;
          closestUnitCollider = nextCollider;
        }
      }
      
      if (closestUnitCollider != null) {
        BaseUnit livingObject = closestUnitCollider.GetComponent<BaseUnit> ();
        // A unit counts as modified when it has its own modifier and sits on scope.playerLayer, or
        // has an enemy modifier and sits on another layer.
        bool modifiedByPlayer = livingObject.hasOwnModifier && livingObject.playerData.layer == scope.playerLayer ||
                                livingObject.hasEnemyModifier && livingObject.playerData.layer != scope.playerLayer;

        // Target was not alive or we aren't intersted in this kind of unit.
        if (!livingObject.alive || (!scope.ignoreModifiers && modifiedByPlayer) || (scope.noStationary && livingObject is StationaryUnit)) {
          lastTarget = null;
          unitName.text = string.Empty;
        } else {
          // Projects the unit into the game camera's viewport and back out through the UI camera
          // so the circle overlays it; z is zeroed before the UI projection.
          Vector3 viewportPoint = gameCamera.WorldToViewportPoint (livingObject.transform.position);
          viewportPoint.z = 0;

          unitCircle.position = uiCamera.ViewportToWorldPoint (viewportPoint);
          lastTarget = livingObject;
          unitName.text = "[ffbe00]" + Localization.Localize("typename" + livingObject.unitDefinition.id);
        }
      } else {
        lastTarget = null;
        unitName.text = string.Empty;
      }
    } else {
      lastTarget = null;
      unitName.text = string.Empty;
    }

    // The circle is shown only while a unit is selected.
    NGUITools.SetActive(unitCircle.gameObject, lastTarget != null);
  }
  
  public Vector3 SelectionViewportPosition ()
  {
    return uiCamera.WorldToViewportPoint (lastTargetPosition);
  }
  
  public Vector3 SelectionWorldPosition() {
    return lastTargetWorldPosition;
  }
  
  public BaseUnit SelectionUnit() {
    return lastTarget;
  }

  public bool wasSelectionSuccessful()
  {
    return lastTarget != null;
  }
  
  public void setColor(bool valid)
  {
    // Change target color.
    if (targetSprite != null) {
      Color newColor = valid ? Color.white : Color.red;
      newColor.a = .5f;
      targetSprite.color = newColor;

      // Coloring the target also clears the unit name label.
      unitName.text = string.Empty;
    }

    // Change line color.
    if (lineSprite != null) {
      Color newColor = valid ? Color.white : Color.red; 
      newColor.a = .5f;
      lineSprite.color = newColor;
    }
    
    // Change unit color.
    if (unitSprite != null) {
      Color newColor = valid ? Color.white : Color.red; 
      newColor.a = .5f;
      unitSprite.color = newColor;
    }
  }
  
  public struct Scope {
    public int playerLayer;
    public int selectionLayerMask;
    public float radius;
    public bool ignoreModifiers;
    public bool noStationary;
  }
}
