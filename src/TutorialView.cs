/*
 * Maps two buttons to the IView events: StepButton clicks raise Done and SkipButton clicks raise
 * Back, each only when a listener is subscribed.
 */
using System;
using UnityEngine;


public class TutorialView: MonoBehaviour, IView
{
	public event Action Done;
	public event Action Back;
	
	void Start()
	{
		UIEventListener.Get(transform.Find("StepButton").gameObject).onClick += DoneButtonClick;
		UIEventListener.Get(transform.Find("SkipButton").gameObject).onClick += BackButtonClick;
		
	}
	
	void DoneButtonClick(GameObject go) 
	{
		if (this.Done != null) 
		{
			this.Done();
		}		
	}
	
		void BackButtonClick(GameObject go) 
	{
		if (Back != null) 
		{
			Back();
		}
	}
	
}
