/*
 * Builds the end-of-match summary screen from the two players in the scene's MatchData. Start
 * fills two containers, one per player's point of view, each with both players' battlepoints and a
 * list of item rows. It also sets the outcome labels, tags the Everyplay recording with both
 * scores, shows the share button only while a recording runs, and wires the Done buttons. SetupUI
 * adds the rows under a grid and repositions the grid once at the end. Done is raised only for
 * purchased users; everyone else is sent to the Store scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanreLio;

public class DuelSummary : MonoBehaviour, IView {
	
	public GameObject listItemPrefab;
	private MatchData matchData;
	private uint player1BP; 
	private uint player2BP;
	/// <summary>
	/// Set once in Start from the battlepoint comparison, and read by both outcome-label methods so
	/// that the two containers always show opposite results.
	/// </summary>
	private bool player1Wins;
	
	public event Action Done;
	public event Action Back;
	
	void Start() {
		matchData = (MatchData)FindObjectOfType(typeof(MatchData));
		
		Player player1 = matchData.GetPlayerById(0);
		Player player2 = matchData.GetPlayerById(1);
		
		player1BP = player1.summary.battlepoints;
		player2BP = player2.summary.battlepoints;
		
		// The >= makes a tie a win for player 1: with 120 against 120 battlepoints this is true,
		// so container 1 shows the "summary3" text and container 2 shows "summary4".
		player1Wins = (player1BP >= player2BP);
		
		// Each container lists both players. Here player1 goes in the "Player1" slot and player2
		// in the "Player2" slot of the first container.
		SetupUI(player1, "Player1Container", "Player1");
		SetupUI(player2, "Player1Container", "Player2");
		setPlayer1WinnerText("Player1Container");
		
		
		// The second container swaps the slots, so player2 fills its "Player1" slot and player1
		// fills its "Player2" slot.
		SetupUI(player2, "Player2Container", "Player1");
		SetupUI(player1, "Player2Container", "Player2");
		setPlayer2WinnerText("Player2Container"); 
       
		
		// Attaches both battlepoint totals to the current Everyplay session so the shared video
		// carries the scores.
		Everyplay.SetMetadata("localScore", player1.summary.battlepoints);
		Everyplay.SetMetadata("opponentScore", player2.summary.battlepoints);
		
		GameObject shareButton = transform.Find("ShareButton").gameObject;
		// The share button is shown only when the device supports recording and a recording is in
		// progress, because sharing works on that recording.
		NGUITools.SetActive(shareButton.gameObject, Everyplay.IsRecordingSupported() && Everyplay.IsRecording());
		UIEventListener.Get(shareButton).onClick += EveryPlayButtonClick;
		
		Achievements achievementHolder = (Achievements)FindObjectOfType(typeof(Achievements));
		achievementHolder.GetNewUnlockedAchievements();
		
		// Both containers' Done buttons use the same handler, so either one ends the summary.
		GameObject doneButton1 = transform.Find("Player1Container/Donebutton").gameObject;
		GameObject doneButton2 = transform.Find("Player2Container/Donebutton").gameObject;
		UIEventListener.Get(doneButton1).onClick += DoneButtonClick;
		UIEventListener.Get(doneButton2).onClick += DoneButtonClick;
	}
	
	private void setPlayer1WinnerText(string rootName) {
		
		Transform root = transform.Find(rootName);
		UILabel playerWinnerLabel =  root.Find ("Outcome Label").GetComponent<UILabel>();
		// Container 1 gets "summary3" when player 1 won or tied and "summary4" otherwise.
		// setPlayer2WinnerText reverses this.
		if(player1Wins) {
			playerWinnerLabel.text = Localization.Localize ("summary3");
		} else {
			playerWinnerLabel.text = Localization.Localize ("summary4");
		}
	}
	
	/// <summary>
	/// Mirror of setPlayer1WinnerText for the second container: the same player1Wins flag picks
	/// the opposite text.
	/// </summary>
	private void setPlayer2WinnerText(string rootName) {
		
		Transform root = transform.Find(rootName);
		UILabel playerWinnerLabel =  root.Find ("Outcome Label").GetComponent<UILabel>();
		if(player1Wins) {
			playerWinnerLabel.text = Localization.Localize ("summary4");
		} else {
			playerWinnerLabel.text = Localization.Localize ("summary3");
		}
	}
	
	/// <summary>
	/// Fills one player slot of a container. It sets the battlepoints label, then adds rows to that
	/// slot's summary grid in this order: one per destroyed unit type, one per deployed command
	/// type, then a victory-locations row and an enemy-lines-crossed row.
	/// </summary>
	private void SetupUI(Player player, string rootName, string playerName) {
		
		Transform root = transform.Find(rootName);
		
		// Battlepoints
		UILabel battlepointsLabel = root.Find(playerName + "/BattlepointsLabel").GetComponent<UILabel>();
		battlepointsLabel.text = player.summary.battlepoints.ToString();
		
		// Summary
		Transform grid = root.Find("ListScrollPanel/" + playerName + " SummaryGrid");
		
		

		// Each entry maps a unit definition id to a count. For example, a pair (7, 3) becomes one
		// row showing the icon of definition 7's prefab and the amount "3".
		foreach (KeyValuePair<ushort, uint> pair in player.summary.unitsDestroyed) {
			UnitDefinition unitDefinition = matchData.GetUnitDefinitionById(pair.Key).Value;
			
			// AddChild parents the new row under the grid. Reset puts its transform back to
			// default so the grid's layout places it.
			GameObject summaryItem = NGUITools.AddChild(grid.gameObject, listItemPrefab);
			summaryItem.transform.Reset();
			
			UISprite icon = summaryItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			// The icon sprite name is the definition's prefab name under the "Unit Icons/" prefix,
			// so the atlas needs a sprite with that exact name.
			icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
			icon.MakePixelPerfect();
			
			UILabel amountLabel = summaryItem.transform.Find("Amount").GetComponent<UILabel>();
			amountLabel.text = pair.Value.ToString();
			
			UILabel typeNameLabel = summaryItem.transform.Find("TypeName").GetComponent<UILabel>();
			typeNameLabel.text = Localization.Localize("typename" + unitDefinition.id) + " " + Localization.Localize ("summary8");
		}
		

		
		// Same row layout as the unit loop, but for commands, using the "Command Icons/" prefix
		// and the "summary15" suffix.
		foreach (KeyValuePair<ushort, uint> pair in player.summary.commandsDeployed) {
			CommandDefinition commandDefinition = matchData.GetCommandDefinitionById(pair.Key).Value;
			
			GameObject summaryItem = NGUITools.AddChild(grid.gameObject, listItemPrefab);
			summaryItem.transform.Reset();
			
			UISprite icon = summaryItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			icon.spriteName = "Command Icons/" + commandDefinition.prefab;
			icon.MakePixelPerfect();
			
			UILabel amountLabel = summaryItem.transform.Find("Amount").GetComponent<UILabel>();
			amountLabel.text = pair.Value.ToString();
			
			UILabel typeNameLabel = summaryItem.transform.Find("TypeName").GetComponent<UILabel>();
			typeNameLabel.text = Localization.Localize("commandname" + commandDefinition.id) + " " + Localization.Localize("summary15");
		}
		
		GameObject victoryLocations = NGUITools.AddChild(grid.gameObject, listItemPrefab);
		victoryLocations.transform.Reset();
		UISprite victoryLocationIcon = victoryLocations.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		// A nation id that is neither GE nor US leaves the sprite the prefab already had.
		if(player.data.nation.id == (int)Nation.GE) {
			victoryLocationIcon.spriteName = "ge_crossing_enemy_line";
		} else if(player.data.nation.id == (int)Nation.US){
			victoryLocationIcon.spriteName = "us_crossing_enemy_line";
		}
		
		
		UILabel victoryAmountLabel = victoryLocations.transform.Find("Amount").GetComponent<UILabel>();
		victoryAmountLabel.text = player.summary.victoryLocations.ToString();
		
		UILabel victoryNameLabel = victoryLocations.transform.Find("TypeName").GetComponent<UILabel>();
		victoryNameLabel.text = Localization.Localize("summary9");
		
		

		GameObject enemyLinesCrossed = NGUITools.AddChild(grid.gameObject, listItemPrefab);
		enemyLinesCrossed.transform.Reset();
		UISprite enemyLineIcon = enemyLinesCrossed.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		if(player.data.nation.id == (int)Nation.GE) {
			enemyLineIcon.spriteName = "ge_crossing_enemy_line";
		} else if(player.data.nation.id == (int)Nation.US){
			enemyLineIcon.spriteName = "us_crossing_enemy_line";
		}
		
		UILabel enemyCrossedAmountLabel = enemyLinesCrossed.transform.Find("Amount").GetComponent<UILabel>();
		enemyCrossedAmountLabel.text = player.summary.enemyLinesCrossed.ToString();
		
		UILabel enemyCrossedNameLabel = enemyLinesCrossed.transform.Find("TypeName").GetComponent<UILabel>();
		enemyCrossedNameLabel.text = Localization.Localize("summary10");
		
		// Repositions only once, after every row has been added, so the grid lays them all out in
		// one pass.
		grid.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Does nothing unless something listens to Done. Users who have not purchased never get Done
	/// and go to the Store scene instead.
	/// </summary>
	private void DoneButtonClick(GameObject go) {
		if(Done != null) {
			if(InAppPurchase.IsPurchased()) {
				Done();
			} else {
				TransitionController.TransitionForward();
				Application.LoadLevel("Store");
			}
		}
	}
	
	private void EveryPlayButtonClick(GameObject go) {
		FlurryAndroid.logEvent("EveryPlayShare", false);
		// The recording is stopped before the sharing modal opens, so the modal shares the
		// finished recording.
		if(Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
		}
		Everyplay.ShowSharingModal();
	}
}
