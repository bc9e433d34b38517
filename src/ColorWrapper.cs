/*
 * Copies the public color onto the required UIWidget every frame, so it can be driven as a field.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class ColorWrapper : MonoBehaviour 
{
    UIWidget mWidget;
    public Color color = Color.white;
		
    void Awake () 
    {
      mWidget = GetComponent<UIWidget>();
    }

    void Update ()
    {
      mWidget.color = color;
    }
}
