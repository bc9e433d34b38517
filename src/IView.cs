/*
 * View contract with two parameterless events, Done and Back.
 */
using System;
using UnityEngine;

public interface IView
{
	event Action Done;
	
	event Action Back;
}
