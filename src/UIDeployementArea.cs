using UnityEngine;

// This component passes presses and drags on its collider to the scroll menu beside it.

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Evtabex/Interaction/Deployement Area")]
public class UIDeployementArea : MonoBehaviour 
{
	private UIScrollMenu scrollMenu;
	
	public UnityEngine.Camera uiCamera;

	private UIRoot mRoot;

	public float areaHeight = 200;

	void Start()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}

		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);

		// Converts screen pixels to UIRoot units. For example, manualHeight 768 on a camera 1536
		// pixels high gives 0.5.
		float pixelToUIScale = mRoot.manualHeight / uiCamera.pixelRect.height;
		
		BoxCollider collider = GetComponent<BoxCollider>();
		// Offsets the collider upward by half its height so it grows up from the object's origin.
		collider.center = new Vector3(0,areaHeight*0.5f,0);

		// Size is specified in pixel values 
		collider.size = new Vector3(Screen.width * pixelToUIScale, areaHeight, 1);
		
		// Requires a UIScrollMenu somewhere under this object's parent.
		scrollMenu = transform.parent.GetComponentInChildren<UIScrollMenu>();
	}
	
	void OnPress(bool pressed)
	{
		// Pass the press into the menu.
		scrollMenu.Press(pressed);
	}
	
	void OnDrag(Vector2 delta)
	{
		// Pass the drag into the menu.
		delta.Scale(scrollMenu.coordinateScale);
		scrollMenu.Drag(delta);
	}
}
