/*
 * Places the battle selection camera and a marker spot on per-map victory location objects, either
 * instantly or with a tween. Start picks the camera from the local player count and finds the
 * spot, so SetToTarget and MoveToTarget need Start to have run first.
 */
using UnityEngine;
using Holoville.HOTween;

// This script places the battle selection camera and spot on the victory locations of the maps.
[AddComponentMenu("Evtabex/Interaction/Battle Selection")]
public class BattleSelection : MonoBehaviour
{
	public GameObject singleplayerCamera;
	public GameObject multiplayerCamera;
	
	private MatchSetup matchSetup;
	
	private GameObject spot;
	
	private Transform currentCamera;
	
	/******
	 * MonoBehaviuor methods
	 */
	
	void Start()
	{
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));

		// Exactly one local player uses the single-player camera; zero players, or two or more,
		// use the multiplayer camera.
		if (matchSetup.localPlayers.Count == 1)
		{
			singleplayerCamera.SetActive(true);
			multiplayerCamera.SetActive(false);
			currentCamera = singleplayerCamera.transform;
		}
		else
		{
			singleplayerCamera.SetActive(false);
			multiplayerCamera.SetActive(true);
			currentCamera = multiplayerCamera.transform;
		}

		// bouncing spot.
		spot = GameObject.Find("static/VLSpot");
	}

	public void SetToTarget(int mapIndex)
	{
		// The object name is built from the index, so mapIndex 3 looks up
		// "static/victoryLocation3".
		GameObject target = GameObject.Find("static/victoryLocation" + mapIndex);
		currentCamera.position = target.transform.position;
		spot.transform.position = target.transform.position;
	}

	public void MoveToTarget(int mapIndex)
	{
		GameObject target = GameObject.Find("static/victoryLocation" + mapIndex);
		spot.transform.position = target.transform.position;

		// Kills any tween still moving the camera, so a second call during the one-second move
		// leaves only one tween writing its position.
		HOTween.Kill(currentCamera);
		HOTween.To(currentCamera, 
		           1f, 
		           new TweenParms().Prop("position", target.transform.position).Ease(EaseType.EaseInOutQuint).AutoKill(true));
	}

}
