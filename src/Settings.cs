/*
 * Shows a single settings view under the UI panel. Confirming it returns to the FirstMenu scene,
 * while its Back handler is empty.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    public GameObject statePrefab;

    void Start()
    {
        GameObject panel = GameObject.Find("Anchor/Panel");

        GameObject prefab = NGUITools.AddChild(panel, statePrefab);

        IView view = (IView)prefab.GetComponent(typeof(IView));

        view.Done += delegate()
        {
            Application.LoadLevel("FirstMenu");
        };

        view.Back += delegate()
        {
        };
    }
}
