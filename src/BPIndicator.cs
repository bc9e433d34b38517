/*
 * Floats a "+N BP" label in the NGUI camera's space over a world target, following it each frame
 * and clamping it so the whole label stays inside the UI view. Show sets the target and text, then
 * starts three tweens: the scale pops from a tenth to full size, then after one second grows to
 * double while the label fades out, and the object is deactivated when the growth ends. Start
 * caches the cameras and view corners that LateUpdate depends on.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Shows a little text near a target on screen saying how many battlepoints were received
/// </summary>
public class BPIndicator : MonoBehaviour
{
  private Camera mainCamera;
  private Camera uiCamera;
  private UILabel bpLabel;
  private Transform target;
  /// <summary>
  /// Last known target position, so the label holds its place once the target is destroyed.
  /// </summary>
  private Vector3 targetPosition;
  private Vector3 bottomLeft;
  private Vector3 topRight;

  void Awake()
  {
    bpLabel = GetComponentInChildren<UILabel>();
  }

  // Use this for initialization
  void Start()
  {
    mainCamera = Camera.main;
    uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
    bottomLeft = uiCamera.ViewportToWorldPoint(Vector3.zero);
    topRight = uiCamera.ViewportToWorldPoint(Vector3.one);
  }
  
  void LateUpdate()
  {
    if (target != null)
    {
      targetPosition = target.position;
    }

    // Check the point on screen and clamp it only if off screen.
    Vector3 screenVector = mainCamera.WorldToViewportPoint(targetPosition);
    Vector3 uiVector = uiCamera.ViewportToWorldPoint(screenVector);

    // Clamping by half-extents keeps the whole label on screen; with bottomLeft.x at -1 and
    // extents.x at 0.2, the centre can go no lower than -0.8.
    Bounds bpBounds = NGUIMath.CalculateAbsoluteWidgetBounds(bpLabel.transform);

    uiVector.x = Mathf.Clamp(uiVector.x,
        bottomLeft.x + bpBounds.extents.x,
        topRight.x - bpBounds.extents.x);
    uiVector.y = Mathf.Clamp(uiVector.y,
        bottomLeft.y + bpBounds.extents.y,
        topRight.y - bpBounds.extents.y);
    // Keeps the indicator's own depth rather than the projected one.
    uiVector.z = transform.position.z;

    transform.position = uiVector;
  }

  public void Show(Transform target, uint battlepoints, Vector3 uiScale)
  {
    this.target = target;
    targetPosition = target.position;

    // Only counts above one get the "s", so 1 gives "+1 BP".
    bpLabel.text = "+" + battlepoints + " BP" + (battlepoints > 1 ? "s" : string.Empty);
    bpLabel.alpha = 1.0f;

    transform.localScale = uiScale * 0.1f;

    HOTween.To(transform,
        0.5f,
        new TweenParms()
          .Prop("localScale", uiScale)
          .Ease(EaseType.EaseOutBounce)
          .AutoKill(true)
          .OnStart(TweenOnStart))
        ;

    HOTween.To(transform,
        1.5f,
        new TweenParms()
          .Prop("localScale", uiScale * 2.0f)
          .Ease(EaseType.Linear)
          .AutoKill(true)
          .Delay(1.0f)
          .OnComplete(HideOnComplete))
        ;

    HOTween.To(bpLabel,
        1.5f,
        new TweenParms()
          .Prop("alpha", 0.0f)
          .Ease(EaseType.Linear)
          .AutoKill(true)
          .Delay(1.0f))
        ;
  }

  void TweenOnStart() 
  {
    NGUITools.SetActive(gameObject, true);
  }

  void HideOnComplete()
  {
    NGUITools.SetActive(gameObject, false);
  }

}
