/*
 * Adds the help view to the panel at start. Finishing the view returns to the first menu with the
 * back transition, while its Back event opens the store.
 */
using UnityEngine;

public class Help : MonoBehaviour {

	public GameObject statePrefab;

	void Start () {
		GameObject panel = GameObject.Find("Anchor/Panel");
        GameObject state = NGUITools.AddChild(panel, statePrefab);
        IView view = (IView) state.GetComponent(typeof(IView));

        view.Done += delegate {
            TransitionController.TransitionBack();
            Application.LoadLevel("FirstMenu");
        };

        view.Back += delegate {
            TransitionController.TransitionForward();
            Application.LoadLevel("Store");
        };
	}

}
