/*
 * Store view that raises Done from its menu button for the owner to handle, and wires a restore
 * button as well.
 */
using System;
using UnityEngine;

public class OthersStore : MonoBehaviour, IView {
  public event Action Done;
  public event Action Back;

  void Start() {
    UIEventListener.Get(transform.Find("menubutton").gameObject).onClick += MenuButtonClick;
    UIEventListener.Get(transform.Find("restorebutton").gameObject).onClick += RestoreButtonClick;
  }

  void MenuButtonClick(GameObject go) {
    if (Done != null) {
      Done();
    }
  }

  void RestoreButtonClick(GameObject go) {
  }
}
