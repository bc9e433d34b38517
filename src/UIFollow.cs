/*
 * Each frame moves this object onto the target widget's position, keeping its own z, while that
 * point is visible in the target's panel; otherwise it hides its sprite, or deactivates itself
 * when it has no sprite.
 */
using UnityEngine;

public class UIFollow : MonoBehaviour 
{
	
	public UIWidget target = null;
	UISprite sprite;
	
	void Start()
	{
		sprite = GetComponent<UISprite>();
	}
	
	void Update() 
	{
		if (target != null && target.panel.IsVisible(target.transform.position))
		{
			Vector3 pos = target.transform.position;
			
			pos.z = transform.position.z;
			
			transform.position = pos;
			
			if (sprite != null)
			{
				sprite.enabled = true;
			}
		}
		else if (sprite != null)
		{
			sprite.enabled = false;
		}
		else
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
