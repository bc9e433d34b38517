/*
 * A two-button confirmation popup. Clicking the YesButton and NoButton children raises Done and
 * Back, and setAlarmText writes the message into the Alarm Text label.
 */
using System;

using UnityEngine;

public class AlarmPopup : MonoBehaviour, IView {
    public AlarmPopup (){}

    public event Action Done;
    public event Action Back;
    
    /// <summary>
    /// The children are looked up by name when the popup starts, so the prefab must contain objects
    /// named YesButton and NoButton.
    /// </summary>
    void Start () {
        UIEventListener.Get(transform.Find("YesButton").gameObject).onClick += DoneButtonClick;
        UIEventListener.Get(transform.Find("NoButton").gameObject).onClick += BackButtonClick;
    }

    private void DoneButtonClick(GameObject go){
        if (Done !=null){
          Done();
        }
    }
    private void BackButtonClick(GameObject go){
        if (Back !=null){
            Back();
        }
    }

    public void setAlarmText(string textString){
        UILabel label = transform.Find("Alarm Text").GetComponent<UILabel>();
        label.text = textString;
    }
}
