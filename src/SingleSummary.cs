/*
 * Shows the end-of-match summary for a two-player single-player game. Start reads both players
 * from the scene's MatchData, decides the outcome from battle points, and fills one summary grid
 * per player. After a campaign win it lists the map's unit and command unlocks and stores the map
 * as campaign progress. Footer buttons are chosen by game mode, the share button is active only
 * while Everyplay is recording, and newly unlocked achievements arrive through the Achievements
 * Done event and are appended to the same unlock list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingleSummary: MonoBehaviour, IView
{
	public event Action Done;
	public event Action Back;
	
	public GameObject listItemPrefab;
	public GameObject unitCommandUnlockPrefab;
	public GameObject achievementUnlockPrefab;
	
	private MatchData matchData;
	private Achievements achievements;

	/// <summary>
	/// Battle point totals copied from the player summaries in Start; winner is derived from them.
	/// </summary>
	private uint  player1BP;
	private uint  player2BP;
	
	/// <summary>
	/// True when player 1 has at least as many battle points as player 2, so a tie counts as a
	/// player 1 win.
	/// </summary>
	private bool winner;
	
	void Start()
	{
		matchData = (MatchData)FindObjectOfType(typeof(MatchData));
		achievements = (Achievements)FindObjectOfType(typeof(Achievements));
		
		Player player1 = matchData.GetPlayerById(0);
		Player player2 = matchData.GetPlayerById(1);

		player1BP = player1.summary.battlepoints;
		player2BP = player2.summary.battlepoints;

		// Must be set before SetupUI, which reads it for the outcome label. Example: 120 against
		// 120 gives true.
		winner = player1BP >= player2BP;
		
		// Each string names the child transform that holds that player's labels and grid.
		SetupUI(player1, "Player1");
		SetupUI(player2, "Player2");
		
		// EveryPlay Custom Data
		Everyplay.SetMetadata("localScore", player1.summary.battlepoints);
		Everyplay.SetMetadata("opponentScore", player2.summary.battlepoints);
		
		// Unlocks and campaign progress are recorded only after a campaign win. The stored value
		// is the current map's key, and Save writes prefs to disk immediately.
		if (matchData.gameMode == GameMode.SingleCampaign && winner) 
		{
			showUnlockElements(player1);
			
			PlayerPrefs.SetString("CampaignMap", matchData.CurrentMapDefinition.map);
			PlayerPrefs.Save();
		}
		
		GameObject doneButton = transform.Find("Footer/donebutton").gameObject;
		GameObject backButton = transform.Find("Footer/menubutton").gameObject;
		
		// Campaign uses the done button and hides the menu button, and Single does the reverse.
		// Any other mode hooks neither button and leaves both active.
		if (matchData.gameMode == GameMode.SingleCampaign) 
		{
			UIEventListener.Get(doneButton).onClick += DoneButtonClick;
			NGUITools.SetActive(backButton, false);

		}
		else if (matchData.gameMode == GameMode.Single)
		{
			UIEventListener.Get(backButton).onClick += MenuButtonClick;
			NGUITools.SetActive(doneButton, false);
		}
		
		
		// EveryPlay Sharing
		GameObject shareButton = transform.Find("Footer/ShareButton").gameObject;
		
		// Active only while a recording is in progress on a device that supports it; the click
		// handler is attached either way.
		NGUITools.SetActive(shareButton.gameObject, Everyplay.IsRecordingSupported() && Everyplay.IsRecording());
		
		UIEventListener.Get(shareButton).onClick += EveryPlayButtonClick;
		
		// Subscribing before the request means a result delivered during
		// GetNewUnlockedAchievements still reaches the handler.
		achievements.Done+= HandleAchievementsDone;
		achievements.GetNewUnlockedAchievements();
	}

	/// <summary>
	/// Adds one row per identifier that has a known definition, skipping the rest, then re-lays out
	/// the list, which may also hold the map unlock rows.
	/// </summary>
	void HandleAchievementsDone (List<string> identifiers)
	{
		Transform root = transform.Find("UnlockScrollPanel/List");
		foreach(var identifier in identifiers)
		{
			AchievementDefinition definition;
			if(!achievements.GetAchievementDefinitionByIdentifier(identifier, out definition)) continue;
			
			GameObject unlockView = NGUITools.AddChild(root.gameObject, achievementUnlockPrefab);
			unlockView.transform.Reset();
			
			UISprite icon = unlockView.transform.Find("Icon").GetComponent<UISprite>();
			UILabel nameLabel = unlockView.transform.Find("Name").GetComponent<UILabel>();
			UILabel description = unlockView.transform.Find("Description").GetComponent<UILabel>();
			
			// The icon sprite name is the identifier under the achievement icon folder.
			icon.spriteName = "Achievement Icons/" + definition.identifier;
			
			nameLabel.text = definition.name;
			
			description.text = definition.description;
			icon.MakePixelPerfect();
			// A fixed z of -0.3 sets the icon's depth relative to the rest of the row.
			icon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
		}

		root.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Each of these helpers overwrites one stored total from the given player's summary; winner is
	/// not recomputed.
	/// </summary>
	private void checkPlayer1BP(Player player ) {
		player1BP = player.summary.battlepoints;
	}
	
	private void checkPlayer2BP(Player player) {
		player2BP = player.summary.battlepoints;
	}
	
	/// <summary>
	/// Adds up to two rows, the map's unit unlock and command unlock for the player's nation; -1 in
	/// the map definition means no unlock. A nation other than GE or US adds nothing, though the
	/// grid is still repositioned.
	/// </summary>
	private void showUnlockElements(Player player) {
		Transform root = transform.Find("UnlockScrollPanel/List");
		
		if (player.data.nation.id == (int)Nation.GE) 
		{
			if(matchData.CurrentMapDefinition.unlockunitge != -1)
			{
				// The value, already checked against -1, is cast to ushort for the lookup; .Value
				// throws if no unit has that id.
				UnitDefinition unitDefinition = matchData.GetUnitDefinitionById((ushort)matchData.CurrentMapDefinition.unlockunitge).Value;
				GameObject unitUnlockView = NGUITools.AddChild(root.gameObject, unitCommandUnlockPrefab);
				
				UISprite unlockIcon = unitUnlockView.transform.Find("Icon").GetComponent<UISprite>();
				UILabel unlockName = unitUnlockView.transform.Find("Name").GetComponent<UILabel>();
                            
				UILabel unlockDescription = unitUnlockView.transform.Find("Description").GetComponent<UILabel>();
				unitUnlockView.transform.Reset();
			
				unlockIcon.spriteName = "Unit Icons/" + unitDefinition.prefab;
				// Unit keys are "name" and "description" followed by the id, e.g. id 7 reads
				// "name7"; command rows use the "commandname" and "commanddescription" prefixes
				// instead.
				unlockName.text = Localization.Localize("name" + unitDefinition.id);
				
				unlockDescription.text = Localization.Localize("description" + unitDefinition.id);
				unlockIcon.MakePixelPerfect();
				unlockIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
			}
			
			if(matchData.CurrentMapDefinition.unlockcommandge != -1)
			{
					
				CommandDefinition commandDefinition = matchData.GetCommandDefinitionById((ushort)matchData.CurrentMapDefinition.unlockcommandge).Value;
				
			    GameObject commandUnlockView = NGUITools.AddChild(root.gameObject, unitCommandUnlockPrefab);
				
				
				UISprite commandUnlockIcon = commandUnlockView.transform.Find("Icon").GetComponent<UISprite>();
				UILabel commandUnlockName = commandUnlockView.transform.Find("Name").GetComponent<UILabel>();
				UILabel commandUnlockDescription = commandUnlockView.transform.Find("Description").GetComponent<UILabel>();
				commandUnlockView.transform.Reset();
			
				
				commandUnlockIcon.spriteName = "Command Icons/" + commandDefinition.prefab;
				
				commandUnlockName.text = Localization.Localize("commandname"+commandDefinition.id);
				commandUnlockDescription.text = Localization.Localize("commanddescription"+ commandDefinition.id);
				commandUnlockIcon.MakePixelPerfect();
				commandUnlockIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
			}
		}
		else if (player.data.nation.id == (int)Nation.US) 
		{
			if(matchData.CurrentMapDefinition.unlockunitus != -1)
			{
			
				UnitDefinition unitDefinition = matchData.GetUnitDefinitionById((ushort)matchData.CurrentMapDefinition.unlockunitus).Value;
				GameObject unitUnlockView = NGUITools.AddChild(root.gameObject, unitCommandUnlockPrefab);
				
				
				UISprite unlockIcon = unitUnlockView.transform.Find("Icon").GetComponent<UISprite>();
				UILabel unlockName = unitUnlockView.transform.Find("Name").GetComponent<UILabel>();
                
				UILabel unlockDescription = unitUnlockView.transform.Find("Description").GetComponent<UILabel>();
				unitUnlockView.transform.Reset();	
			
				unlockIcon.spriteName = "Unit Icons/" + unitDefinition.prefab;
				unlockName.text = Localization.Localize("name" + unitDefinition.id);
				
				unlockDescription.text = Localization.Localize("description" + unitDefinition.id);
				unlockIcon.MakePixelPerfect();
				unlockIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
			}
			
			if(matchData.CurrentMapDefinition.unlockcommandus != -1)
			{
					
				CommandDefinition commandDefinition = matchData.GetCommandDefinitionById((ushort)matchData.CurrentMapDefinition.unlockcommandus).Value;
				
			    GameObject commandUnlockView = NGUITools.AddChild(root.gameObject, unitCommandUnlockPrefab);
				
				
				UISprite commandUnlockIcon = commandUnlockView.transform.Find("Icon").GetComponent<UISprite>();
				UILabel commandUnlockName = commandUnlockView.transform.Find("Name").GetComponent<UILabel>();
				UILabel commandUnlockDescription = commandUnlockView.transform.Find("Description").GetComponent<UILabel>();
				commandUnlockView.transform.Reset();
			
				
				commandUnlockIcon.spriteName = "Command Icons/" + commandDefinition.prefab;
				
				commandUnlockName.text = Localization.Localize("commandname"+commandDefinition.id);
				commandUnlockDescription.text = Localization.Localize("commanddescription"+ commandDefinition.id);
				commandUnlockIcon.MakePixelPerfect();
				commandUnlockIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
			}
		}
		
		root.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Fills the child named rootName with the player's battle points and a grid of rows: one per
	/// destroyed unit type, one per deployed command type, then a victory-locations row and an
	/// enemy-lines row.
	/// </summary>
	void SetupUI(Player player, string rootName) {
		Transform root = transform.Find(rootName);
		
		UILabel battlepointsLabel = root.Find("BattlepointsLabel").GetComponent<UILabel>();
		battlepointsLabel.text =  player.summary.battlepoints.ToString();
		
		
		
		// The outcome label sits on this view rather than the player root, so both calls write it
		// with the same winner-based text.
		UILabel gameOutcomeText = transform.Find("Outcome Label").GetComponent<UILabel>();
		
		if(winner == true)
			{
				gameOutcomeText.text = Localization.Localize("summary3");
			}
			else 
			{
				gameOutcomeText.text = Localization.Localize("summary4");
			}
		Transform grid = root.Find("SummaryGrid");
				
		// Keys are unit ids and values are the counts shown in Amount; each row's type text joins
		// the unit's typename entry and the summary8 entry with a space.
		foreach (KeyValuePair<ushort, uint> keyValuePair in player.summary.unitsDestroyed)
		{
			UnitDefinition unitDefinition = matchData.GetUnitDefinitionById(keyValuePair.Key).Value;
			GameObject summaryItem = NGUITools.AddChild(grid.gameObject, listItemPrefab);
			
			summaryItem.transform.Reset();
			
			UISprite icon = summaryItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
			icon.MakePixelPerfect();
			
			UILabel amountLabel = summaryItem.transform.Find("Amount").GetComponent<UILabel>();
			amountLabel.text = keyValuePair.Value.ToString();
			
			UILabel typenameLabel= summaryItem.transform.Find("TypeName").GetComponent<UILabel>();

			typenameLabel.text =Localization.Localize("typename" + unitDefinition.id)+ " " + Localization.Localize("summary8");
			
		}
		// Same row layout for deployed commands, keyed by command id and labelled with summary15.
		foreach (KeyValuePair<ushort, uint> keyValuePair in player.summary.commandsDeployed)
		{
			CommandDefinition commandDefinition = matchData.GetCommandDefinitionById(keyValuePair.Key).Value;
		
			GameObject summaryItem = NGUITools.AddChild(grid.gameObject, listItemPrefab);
				
			summaryItem.transform.Reset();
			
			UISprite icon = summaryItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
				
			icon.spriteName = "Command Icons/" + commandDefinition.prefab;
			
			icon.MakePixelPerfect();				
				
			UILabel amountLabel = summaryItem.transform.Find("Amount").GetComponent<UILabel>();
				
				
			amountLabel.text = keyValuePair.Value.ToString();
				
			UILabel typenameLabel= summaryItem.transform.Find("TypeName").GetComponent<UILabel>();

			typenameLabel.text =Localization.Localize("commandname" + commandDefinition.id)+ " " + Localization.Localize("summary15");
		}
		
		GameObject summaryItemLocations = NGUITools.AddChild(grid.gameObject, listItemPrefab);
				
		summaryItemLocations.transform.Reset();
		
		UISprite iconLocations = summaryItemLocations.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		// Both fixed rows use the nation's line-crossing icon; a nation other than GE or US keeps
		// the prefab's sprite.
		if(player.data.nation.id == (int)Nation.GE)
		{
			iconLocations.spriteName = "ge_crossing_enemy_line";
		} else if (player.data.nation.id == (int)Nation.US)
		{
			iconLocations.spriteName = "us_crossing_enemy_line";
		}
		
		UILabel amountLabelLocations =  summaryItemLocations.transform.Find("Amount").GetComponent<UILabel>();

	    amountLabelLocations.text = player.summary.victoryLocations.ToString();
		
		UILabel typenameLabelLocations= summaryItemLocations.transform.Find("TypeName").GetComponent<UILabel>();

		
		typenameLabelLocations.text = Localization.Localize("summary9");
		
		
		GameObject summaryItemLines = NGUITools.AddChild(grid.gameObject, listItemPrefab);
				
		summaryItemLines.transform.Reset();
		
		UISprite iconLines = summaryItemLines.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		if(player.data.nation.id == (int)Nation.GE)
		{
			iconLines.spriteName = "ge_crossing_enemy_line";
		} else if (player.data.nation.id == (int)Nation.US)
		{
			iconLines.spriteName = "us_crossing_enemy_line";
		}
		
		UILabel amountLabelLines =  summaryItemLines.transform.Find("Amount").GetComponent<UILabel>();
		amountLabelLines.text = player.summary.enemyLinesCrossed.ToString();
		
		UILabel typenameLabelLines= summaryItemLines.transform.Find("TypeName").GetComponent<UILabel>();
		typenameLabelLines.text =  Localization.Localize("summary10");
		
		// Lays out every row in the order it was added.
		grid.GetComponent<UIGrid>().Reposition();
		
	}
	
	void DoneButtonClick(GameObject go) 
	{
		if (this.Done != null) 
		{
			this.Done();
		}		
	}
	
	/// <summary>
	/// Raises Done, as the campaign done button does, so subscribers handle both clicks the same
	/// way; Back is never raised in this class.
	/// </summary>
	void MenuButtonClick(GameObject go) 
	{
		if (this.Done != null) 
		{ // back to menu
			this.Done();
		}		
	}
	
	/// <summary>
	/// Logs the share to Flurry, stops any active recording, then opens the Everyplay sharing
	/// dialog.
	/// </summary>
	void EveryPlayButtonClick(GameObject go) {
		FlurryAndroid.logEvent("EveryPlayShare", false);
		if (Everyplay.IsRecording()) 
		{
			Everyplay.StopRecording();
		}
		Everyplay.ShowSharingModal();
	}
}
