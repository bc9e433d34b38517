/*
 * Settings view whose only wired control, the done button, raises the Done event for its listener.
 */
using System;
using UnityEngine;

public class OthersSettings : MonoBehaviour, IView {
  public event Action Done;
  public event Action Back;

  void Start() {
    UIEventListener.Get(transform.Find("DoneButton").gameObject).onClick += DoneButtonClick;
  }

  void DoneButtonClick(GameObject go) {
    if (Done != null) {
      Done();
    }
  }
}
