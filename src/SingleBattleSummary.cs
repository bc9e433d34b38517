/*
 * Shows the end-of-battle results for players 0 and 1. The screen lists each side's battle points,
 * units destroyed, commands deployed, victory locations and enemy lines crossed, plus a win or
 * loss heading. Start reads both players from the scene's MatchData, fills each side through
 * SetupUI, and passes the scores to Everyplay as metadata. The menu button raises Done for buyers
 * and otherwise opens the store scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingleBattleSummary : MonoBehaviour, IView
{
	public event System.Action Done;
	
	public event System.Action Back;

	public GameObject listItemPrefab;

	public GameObject achievementUnlockPrefab;

	public GameObject unitCommandUnlockPrefab;

	private MatchData matchData;

	private uint player1BP;

	private uint player2BP;

	private bool winner;

	private void Awake()
	{
	}

	private void Start()
	{
		this.matchData = (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
		Player player1 = this.matchData.GetPlayerById(0);
		Player player2 = this.matchData.GetPlayerById(1);
		this.player1BP = player1.summary.battlepoints;
		this.player2BP = player2.summary.battlepoints;
		// Ties count as a win for player 1: 120 against 120 gives true and the summary3 heading.
		this.winner = (this.player1BP >= this.player2BP);
		this.SetupUI(player1, "Player1", this.winner);
		this.SetupUI(player2, "Player2", this.winner);
		Everyplay.SetMetadata("localScore", player1.summary.battlepoints);
		Everyplay.SetMetadata("opponentScore", player2.summary.battlepoints);
		UILabel outcomeLabel = base.transform.Find("Outcome Label").GetComponent<UILabel>();
		// The heading is hidden after a communication error, though its text is still set below.
		NGUITools.SetActive(outcomeLabel.gameObject, !this.matchData.communicationError);
		if (this.winner) {
			outcomeLabel.text = Localization.Localize("summary3");
		} else {
			outcomeLabel.text = Localization.Localize("summary4");
		}
		UIEventListener.Get(base.transform.Find("Footer/menubutton").gameObject).onClick += this.MenuButtonClick;
		GameObject shareButton = base.transform.Find("Footer/ShareButton").gameObject;
		// Sharing is offered only while a recording is in progress.
		NGUITools.SetActive(shareButton.gameObject, Everyplay.IsRecordingSupported() && Everyplay.IsRecording());
		UIEventListener.Get(shareButton).onClick += this.EveryPlayButtonClick;
	}

	/// <summary>
	/// Each side has its own root (Player1 or Player2) and its own list under SummaryScrollPanel,
	/// both found by name. Rows come in this order: one per destroyed unit type, one per deployed
	/// command type, then locations, then lines.
	/// </summary>
	private void SetupUI(Player player, string rootName, bool isWinner)
	{
		Transform playerRoot = base.transform.Find(rootName);
		UILabel battlepointsLabel = playerRoot.Find("BattlepointsLabel").GetComponent<UILabel>();
		battlepointsLabel.text = player.summary.battlepoints.ToString();

		Transform list = base.transform.Find("SummaryScrollPanel/" + rootName + " List");
		foreach (KeyValuePair<ushort, uint> unitEntry in player.summary.unitsDestroyed) {
			// Every key must exist in MatchData's definitions, since .Value throws on a null
			// result.
			UnitDefinition unitDefinition = this.matchData.GetUnitDefinitionById(unitEntry.Key).Value;
			GameObject item = NGUITools.AddChild(list.gameObject, this.listItemPrefab);
			item.transform.Reset();
			UISprite icon = item.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
			icon.MakePixelPerfect();
			UILabel amount = item.transform.Find("Amount").GetComponent<UILabel>();
			amount.text = unitEntry.Value.ToString();
			UILabel typeName = item.transform.Find("TypeName").GetComponent<UILabel>();
			typeName.text = Localization.Localize("typename" + unitDefinition.id) + " " + Localization.Localize("summary8");
		}
		foreach (KeyValuePair<ushort, uint> commandEntry in player.summary.commandsDeployed) {
			CommandDefinition commandDefinition = this.matchData.GetCommandDefinitionById(commandEntry.Key).Value;
			GameObject commandItem = NGUITools.AddChild(list.gameObject, this.listItemPrefab);
			commandItem.transform.Reset();
			UISprite commandIcon = commandItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			commandIcon.spriteName = "Command Icons/" + commandDefinition.prefab;
			commandIcon.MakePixelPerfect();
			UILabel commandAmount = commandItem.transform.Find("Amount").GetComponent<UILabel>();
			commandAmount.text = commandEntry.Value.ToString();
			UILabel commandTypeName = commandItem.transform.Find("TypeName").GetComponent<UILabel>();
			commandTypeName.text = Localization.Localize("commandname" + commandDefinition.id) + " " + Localization.Localize("summary15");
		}
		GameObject locationsItem = NGUITools.AddChild(list.gameObject, this.listItemPrefab);
		locationsItem.transform.Reset();
		UISprite locationsIcon = locationsItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		// Only GE and US set an icon; other nations keep the prefab's sprite. Both of these rows
		// use the same crossing icon.
		if (player.data.nation.id == (int)Nation.GE) {
			locationsIcon.spriteName = "ge_crossing_enemy_line";
		} else if (player.data.nation.id == (int)Nation.US) {
			locationsIcon.spriteName = "us_crossing_enemy_line";
		}
		UILabel locationsAmount = locationsItem.transform.Find("Amount").GetComponent<UILabel>();
		locationsAmount.text = player.summary.victoryLocations.ToString();
		UILabel locationsTypeName = locationsItem.transform.Find("TypeName").GetComponent<UILabel>();
		locationsTypeName.text = Localization.Localize("summary9");
		GameObject linesItem = NGUITools.AddChild(list.gameObject, this.listItemPrefab);
		linesItem.transform.Reset();
		UISprite linesIcon = linesItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		if (player.data.nation.id == (int)Nation.GE) {
			linesIcon.spriteName = "ge_crossing_enemy_line";
		} else if (player.data.nation.id == (int)Nation.US) {
			linesIcon.spriteName = "us_crossing_enemy_line";
		}
		UILabel linesAmount = linesItem.transform.Find("Amount").GetComponent<UILabel>();
		linesAmount.text = player.summary.enemyLinesCrossed.ToString();
		UILabel linesTypeName = linesItem.transform.Find("TypeName").GetComponent<UILabel>();
		linesTypeName.text = Localization.Localize("summary10");
		// Lays out the rows once all of them are added.
		list.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Buyers return through Done; everyone else goes to the Store scene instead, and Done is not
	/// raised.
	/// </summary>
	private void MenuButtonClick(GameObject go)
	{
		if (InAppPurchase.IsPurchased()) {
			this.Done();
			return;
		}
		TransitionController.TransitionForward();
		Application.LoadLevel("Store");
	}

	private void EveryPlayButtonClick(GameObject go)
	{
		// Logs the share tap, then stops any running recording before opening Everyplay's sharing
		// dialog.
		FlurryAndroid.logEvent("EveryPlayShare", false);
		if (Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
		}
		Everyplay.ShowSharingModal();
	}
}
