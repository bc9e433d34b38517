/*
 * Shows and hides a slot's arrow with half-second bouncing scale tweens and sets the text of the
 * arrow's icon label. Awake looks up the child Arrow and its Icon Label, so those must exist
 * before the other methods run.
 */
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class UIMenuSlot : MonoBehaviour {

    private GameObject arrow;
    private UILabel iconLabel;

    private void Awake() {
        arrow = transform.Find("Arrow").gameObject;
        iconLabel = arrow.transform.Find("Icon Label").GetComponent<UILabel>();
    }

    public void setArrowVisibility(bool visible) {
        // Killing running tweens first keeps a quick show and hide from both driving localScale.
        HOTween.Kill(arrow.transform);
        if(visible) {
            HOTween.To (arrow.transform, 0.5f, new TweenParms()
                .Prop("localScale", new Vector3(1f, 1f, 1f))  //in this case because local transform -> 0-1 scale
                .Ease(EaseType.EaseOutBounce)//easetypecan be also ready curve
                .AutoKill(true)
                .OnStart(TweenOnStart));
        } else {
            // The arrow is switched off only when the shrink completes, so the shrink stays
            // visible.
            HOTween.To (arrow.transform, 0.5f, new TweenParms()
                .Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f))  //in this case because local transform -> 0-1 scale
                .Ease(EaseType.EaseOutBounce)//easetypecan be also ready curve
                .AutoKill(true)
                .OnStart(TweenOnStart)
                .OnComplete(HideOnComplete));
        }
    }

    /// <summary>
    /// Runs at the start of both tweens, so showing again after a hide reactivates the arrow.
    /// </summary>
    private void TweenOnStart() {
        NGUITools.SetActive(arrow, true);
    }

    private void HideOnComplete() {
        NGUITools.SetActive(arrow, false);
    }

    public void setIconLabel(string text) {
        iconLabel.text = text;
    }
}
