/*
 * Lets the player pick a side and a difficulty before a game. Start parses the nation definitions,
 * builds one poster checkbox per nation for each local player, and wires the easy and hard pair to
 * a PlayerPrefs flag. It publishes the nations to MatchSetup last. Picking a poster stores the
 * nation on the player, switches the music and enables Done, which raises its event only after
 * some pick.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class SingleSelectSides : MonoBehaviour, IView {
	private MatchSetup matchSetup;

	public event System.Action Done;
	public event System.Action Back;
	
	public TextAsset nationDefinitionJson;
	public GameObject nationPosterPrefab;
	
	/// <summary>
	/// Set by any poster selection; DoneButtonClick ignores clicks until it is true.
	/// </summary>
	private bool selectionDone = false;
	
	private NationDefinition[] nationDefinitions;
	
	private void Start()
	{
		matchSetup = FindObjectOfType(typeof(MatchSetup)) as MatchSetup;
		
		List<object> jsonDef = Json.Deserialize(nationDefinitionJson.text) as List<object>;
		
		nationDefinitions = new NationDefinition[jsonDef.Count];
		for(var i = 0; i < nationDefinitions.Length; i++)
		{
			nationDefinitions[i] = new NationDefinition(jsonDef[i] as Dictionary<string, object>);
		}
		
		foreach(LocalPlayerSetup player in matchSetup.localPlayers)
		{
			SetupUI(player);
		}
		
		var difficultySelector = transform.Find("Difficulty");
		var easyButton = difficultySelector.transform.Find("easybutton").GetComponent<UICheckbox>();
		easyButton.radioButtonRoot = difficultySelector;
		var hardButton = difficultySelector.transform.Find("hardbutton").GetComponent<UICheckbox>();
		hardButton.radioButtonRoot = difficultySelector;
		// Hard mode is stored as the mere presence of this key, with a separate key for single and
		// other game modes.
		string difficultyKey = matchSetup.gameMode == GameMode.Single ? "hardSingle" : "hardCampaign";
		
		// Cleared on entry, so every visit starts on easy unless hard is picked again.
		PlayerPrefs.DeleteKey(difficultyKey);
		
		// Easy removes the key rather than writing 0, so absence stays the only easy state.
		easyButton.onStateChange += (state) =>
		{
			if (state)
				PlayerPrefs.DeleteKey(difficultyKey);
		};
		
		hardButton.onStateChange += (state) =>
		{
			if (state)
				PlayerPrefs.SetInt(difficultyKey, 1);
		};
		
		
		
		matchSetup.NationDefinitions = nationDefinitions;
		
	}

	private void OnDestroy()
	{
		matchSetup = null;
		nationDefinitionJson = null;
		nationPosterPrefab = null;
		nationDefinitions = null;
	}
	
	private void SetupUI(LocalPlayerSetup player)
	{
		Transform nationList = base.transform.Find("NationScrollPanel/List");
		
		UISprite buttonBG = transform.Find("donebutton/Background").GetComponent<UISprite>();
		// Gray marks Done as inactive until a nation is chosen; the selection callback turns it
		// white.
		buttonBG.color = Color.gray;
		
		foreach (NationDefinition nation in nationDefinitions)
		{
			//Create UI Elements ...
			GameObject nationPosterObj = Object.Instantiate(nationPosterPrefab) as GameObject;
			nationPosterObj.transform.parent = nationList;
			nationPosterObj.transform.Reset();
			
			UICheckbox checkBox = nationPosterObj.GetComponent<UICheckbox>();
			// A shared radio root keeps one poster checked at a time.
			checkBox.radioButtonRoot = nationList;
			
			checkBox.isChecked = false;
			
			// Per-iteration copy so each callback assigns its own nation.
			NationDefinition cachedNation = nation;
			checkBox.onStateChange += (state)=>{
				if(state)
				{
					player.nation = cachedNation;
					selectionDone = true;
					buttonBG.color = Color.white;
					// Only "US" gets the allied track; every other nation plays the axis one.
					if (cachedNation.nation == "US")
					{
						MusicController.Play ("allied");
					}
					else
					{
						MusicController.Play ("axis");
					}
				}
			};
			
			UISprite icon = nationPosterObj.transform.Find("Background").GetComponent<UISprite>();
			icon.spriteName = nation.forceselectionicon;
		}
		
		nationList.GetComponent<UIGrid>().Reposition();
		
		UIEventListener.Get(transform.Find("donebutton").gameObject).onClick += DoneButtonClick;
		UIEventListener.Get(transform.Find("menubutton").gameObject).onClick += MenuButtonClick;
	}

	private void DoneButtonClick(GameObject go)
	{
		if(selectionDone && Done != null)
			Done();
	}
	
	private void MenuButtonClick(GameObject go)
	{
		if(Back != null)
			Back();
	}
}
