/*
 * Runs the side (nation) choice screen of a two-player duel. Start parses nation definitions from
 * JSON into MatchSetup, then builds for each local player a radio list of nation posters, a done
 * checkbox and a menu button. Picking a poster writes that nation to the player's setup and marks
 * the player as chosen. Both done checkboxes feed one shared counter, and Done is raised only when
 * that counter reaches 2 while both players have chosen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class DuelSelectSides : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	
	public TextAsset nationDefinitionJson;
	public GameObject nationPosterPrefab;
	
	private NationDefinition[] nationDefinitions;
	
	private UISprite player1ButtonBG;
	private UISprite player2ButtonBG;
	
	/// <summary>
	/// Set when a poster is picked; nothing here clears them.
	/// </summary>
	private bool player1SelectionDone = false;
	private bool player2SelectionDone = false;
	
	public event Action Done;
	public event Action Back;
	
	/// <summary>
	/// Count of ticked done boxes across both players; the byte is only decremented while above
	/// zero.
	/// </summary>
	private byte okPressed = 0;

	void Start()
	{
		okPressed = 0;
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		
		List<object> list = Json.Deserialize(nationDefinitionJson.text) as List<object>;
		nationDefinitions = new NationDefinition[list.Count];
		for (int i = 0; i < nationDefinitions.Length; i++) {
			nationDefinitions[i] = new NationDefinition(list[i] as Dictionary<string, object>);
		}
			
		matchSetup.NationDefinitions = nationDefinitions;
	
		foreach (LocalPlayerSetup player in matchSetup.localPlayers) {
			SetupUI(player);
		}
	}

	void OnDestroy()
	{
		matchSetup = null;
		nationDefinitionJson = null;
		nationPosterPrefab = null;
		nationDefinitions = null;
		player1ButtonBG = null;
		player2ButtonBG = null;
	}
	
	private void SetupUI(LocalPlayerSetup player)
	{
		Transform nationScrollList = transform.Find(player.uniqueId + "/NationScrollPanel/List");
		
		foreach (NationDefinition nationSetup in nationDefinitions) {
			GameObject box = (GameObject)Instantiate(nationPosterPrefab);
			box.transform.parent = nationScrollList;
			box.transform.Reset();
			
			UICheckbox checkBox = box.GetComponent<UICheckbox>();
			// Each player's list is its own radio group, so the two players choose independently.
			checkBox.radioButtonRoot = nationScrollList;
			checkBox.isChecked = false;
			NationDefinition nation = nationSetup;
			checkBox.onStateChange += delegate(bool state) {
				if (state) {
					// Only the ids "Player1" and "Player2" update a button background and a flag;
					// a player with any other id still gets its nation.
					if (player.uniqueId == "Player1") {
						player1ButtonBG.color = Color.white;
						player1SelectionDone = true;
					} else if (player.uniqueId == "Player2") {
						player2ButtonBG.color = Color.white;
						player2SelectionDone = true;
					}
					player.nation = nation;
				}
			};
			
			UISprite background = box.transform.Find("Background").GetComponent<UISprite>();
			background.spriteName = nationSetup.forceselectionicon;
		}
		
		nationScrollList.GetComponent<UIGrid>().Reposition();
		
		UICheckbox doneCheckBox = transform.Find(player.uniqueId + "/Checkbox").GetComponent<UICheckbox>();
		doneCheckBox.onStateChange += OnDoneButtonStateChange;
		// Both backgrounds are looked up and greyed on every call, so the second player's setup
		// greys the first one again. This happens inside Start, before any pick can be made.
		player1ButtonBG = transform.Find("Player1/Checkbox/Background").GetComponent<UISprite>();
		player1ButtonBG.color = Color.gray;
		player2ButtonBG = transform.Find("Player2/Checkbox/Background").GetComponent<UISprite>();
		player2ButtonBG.color = Color.gray;

		UIEventListener.Get(transform.Find(player.uniqueId + "/MenuButton").gameObject).onClick += MenuButtonClick;
	}
	
	private void OnDoneButtonStateChange(bool state)
	{
		if (state) {
			okPressed++;
		}
		else if (okPressed > 0) {
			okPressed--;
		}
		if (okPressed == 2) {
			// The choice check runs only when a done box changes. If both boxes are ticked before
			// nations are picked, nothing finishes, and a box must be toggled again after picking.
			if (player1SelectionDone && player2SelectionDone) {
				AllDone();
			}
		}
	}
	
	private void AllDone()
	{
		if (Done != null) {
			Done();
		}
	}

	private void MenuButtonClick(GameObject go)
	{
		if (Back != null) {
			Back();
		}
	}
}
