/*
 * Shows the store screen prefab under the UI panel and goes back to FirstMenu when that screen
 * raises Done; its Back event does nothing.
 */
using UnityEngine;

public class Store : MonoBehaviour {

    public GameObject statePrefab;

    private void Start() {
        GameObject panel = GameObject.Find("Anchor/Panel");

        GameObject state = NGUITools.AddChild(panel, statePrefab);
        IView startedState = (IView)state.GetComponent(typeof(IView));
        startedState.Done += delegate {
            TransitionController.TransitionBack();
            Application.LoadLevel("FirstMenu");
        };
        startedState.Back += delegate {
        };
    }

}
