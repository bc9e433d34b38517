/*
 * Holds a locked flag whose setter shows or hides the child Lock icon to match.
 */
using UnityEngine;

public class OnlineSelector : MonoBehaviour
{
	private UISprite lockIcon;
	
	void Awake()
	{
		lockIcon = transform.Find("Lock").GetComponent<UISprite>();
	}
	
	private bool locked;
	
	public bool Locked {
		get {
			return locked;
		}
		
		set {
			locked = value;
            NGUITools.SetActive(lockIcon.gameObject, value);
		}
	}

}
