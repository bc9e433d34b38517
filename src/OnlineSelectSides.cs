/*
 * Side selection for online play. Start parses nation definitions from JSON and builds, for each
 * local player, one poster per nation in a shared radio-group list. Checking a poster assigns that
 * nation to the player, and Done is raised only after some poster has been checked. The parsed
 * definitions are also handed to MatchSetup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class OnlineSelectSides : MonoBehaviour, IView {
	
	private MatchSetup matchSetup;
	
	public TextAsset nationDefinitionJson;
	public GameObject nationPosterPrefab;
	
	private UISprite buttonBG;
	private bool selectionDone;
	
	private NationDefinition[] nationDefinitions;		
	
	public event Action Done;
	public event Action Back;
	
	void Start () {
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		
		// The JSON root must be an array whose elements are objects; each element becomes one
		// NationDefinition, in order.
		List<object> nationDefinitionsJson =  Json.Deserialize(nationDefinitionJson.text) as List<object>;
		nationDefinitions = new NationDefinition[nationDefinitionsJson.Count];
        for(int i = 0; i < nationDefinitions.Length; i++) {
			nationDefinitions[i] = new NationDefinition(nationDefinitionsJson[i] as Dictionary<string, object>);
		}
		
		foreach(LocalPlayerSetup player in matchSetup.localPlayers) {
			SetupUI(player);
		}
		
		buttonBG = transform.Find ("DoneButton/Background").GetComponent<UISprite>();
		buttonBG.color = Color.gray;
		UIEventListener.Get(transform.Find("DoneButton").gameObject).onClick += DoneButtonClick;
		UIEventListener.Get(transform.Find("MenuButton").gameObject).onClick += MenuButtonClick;
		
		matchSetup.NationDefinitions = nationDefinitions;
	}
	
	private void SetupUI(LocalPlayerSetup player) {
		
		// Clears the player's previous units and commands before a new side is picked.
		player.units.Clear ();
		player.commands.Clear();
		
		Transform nationList = transform.Find("NationScrollPanel/List");
		
		foreach(NationDefinition nationDefinition in nationDefinitions) {
			GameObject instance = Instantiate(nationPosterPrefab) as GameObject;
			instance.transform.parent = nationList;
			instance.transform.Reset();
			
			UICheckbox checkbox = instance.GetComponent<UICheckbox>();
			// All posters share nationList as their radio root, so checking one unchecks the rest,
			// including posters built for other local players.
			checkbox.radioButtonRoot = nationList;
			
			checkbox.isChecked = false;
						
			// A local copy gives each delegate its own nation, whatever the compiler's rules for
			// capturing foreach variables. The delegate also captures the player this loop is
			// building for.
			NationDefinition nation = nationDefinition;
			checkbox.onStateChange += delegate(bool state)
			{
				if(state) {
					selectionDone = true;
					buttonBG.color = Color.white;
					player.nation = nation;
				}
			};

			UISprite posterImage = instance.transform.Find("Background").GetComponent<UISprite>();
			posterImage.spriteName = nationDefinition.forceselectionicon;
		}
		
		nationList.GetComponent<UIGrid>().Reposition();
	}
	
	private void DoneButtonClick(GameObject go) {
		// The Done button stays gray and does nothing until a nation has been checked.
		if(selectionDone && Done != null) {
			Done();
		}
	}
	
	private void MenuButtonClick(GameObject go) {
		if(Back != null) {
			Back();
		}
	}
}
