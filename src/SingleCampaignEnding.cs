/*
 * Plays the ending for player 0's nation by adding the German or US prefab as a child, then raises
 * Done after 18 seconds.
 */
using System;
using UnityEngine;

public class SingleCampaignEnding : MonoBehaviour, IView
{
	public event System.Action Done;
	
	public event System.Action Back;

	private MatchData matchData;

	public GameObject germanEnding;

	public GameObject usEnding;

	/// <summary>
	/// Seconds left before Done; Update subtracts each frame's time.
	/// </summary>
	private float animationTimer = 18f;

	private void Start()
	{
		this.matchData = (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
		Player player = this.matchData.GetPlayerById(0);
		if (player.data.nation.id == (int)Nation.GE) {
			NGUITools.AddChild(base.gameObject, this.germanEnding);
		} else if (player.data.nation.id == (int)Nation.US) {
			NGUITools.AddChild(base.gameObject, this.usEnding);
		}
	}

	/// <summary>
	/// Update stops once the timer reaches zero, so Done is raised once.
	/// </summary>
	private void Update()
	{
		this.animationTimer -= Time.deltaTime;
		if (this.animationTimer <= 0f) {
			this.enabled = false;
			this.Done();
		}
	}
}
