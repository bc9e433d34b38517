/*
 * Intro scene controller: a tap on the named button, or a 12-second timer started in Start, loads
 * the FirstMenu scene, whichever comes first.
 */
using UnityEngine;
using System.Collections;

public class Intro : MonoBehaviour
{
	void Start ()
	{
		UIEventListener.Get(transform.Find("/UI Root (2D)/Camera/Panel/tap").gameObject).onClick += TapButtonClick;
		StartCoroutine(LoadLevelDelayed(12.0f, "FirstMenu"));
	}
	
	IEnumerator LoadLevelDelayed(float delay, string level)
	{
		yield return new WaitForSeconds(delay);
		Application.LoadLevel(level);
	}
	
	void TapButtonClick(GameObject go)
	{
		Application.LoadLevel("FirstMenu");
	}
}
