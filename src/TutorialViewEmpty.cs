/*
 * Implements IView with Done and Back events that it never raises.
 */
using System;
using UnityEngine;


public class TutorialViewEmpty: MonoBehaviour, IView
{
	public event Action Done;
	public event Action Back;
	
	void Start()
	{
		
	}
	
	
}
