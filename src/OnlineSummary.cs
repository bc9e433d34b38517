/*
 * Shows the end-of-match summary for an online game between players 0 and 1 from the scene's
 * MatchData. Start decides whether the local side won, fills the local player's column under
 * Player1 and the opponent's under Player2 with doubled battle points for the winner, and tags the
 * Everyplay recording with both scores. It updates the local player's saved statistics before the
 * battle point total across all nations is submitted to Play Game Services. It then asks the
 * Achievements component for newly unlocked achievements and lists them, with the units and
 * commands they unlock, when its Done event fires.
 */
using UnityEngine;
using System;
using MiniJSON;
using System.Collections.Generic;

public class OnlineSummary : MonoBehaviour, IView
{
	/// <summary>
	/// Raised by the menu button; Back is raised by the again button.
	/// </summary>
	public event Action Done;

    public event Action Back;
	public GameObject listItemPrefab;
	public GameObject achievementUnlockPrefab;
	public GameObject unitCommandUnlockPrefab;
	
	private MatchData matchData;
	
	private Achievements achievements;

    void Awake()
    {
    	// Sign-in is requested in Awake, before Start submits the score and asks for unlocked
    	// achievements.
    	if(!PlayGameServices.isSignedIn()){
			PlayGameServices.authenticate();
		}
    }

	// Use this for initialization
	void Start () {
		this.matchData = (MatchData) FindObjectOfType(typeof(MatchData));
		
		this.achievements = (Achievements) FindObjectOfType(typeof(Achievements));
		
		var player0 = matchData.GetPlayerById(0);
		var player1 = matchData.GetPlayerById(1);
		
		var player0BpScore = player0.summary.battlepoints;
		var player1BpScore = player1.summary.battlepoints;
		
		
		// A tie goes to player 0. If player 0 is remote, the local side wins only with strictly
		// more points, so its score comparison is mirrored.
		bool localWins = false;
		// A communication error counts as a loss for the local side, and every winner flag below
		// also requires no error, so neither side's points are doubled.
		if(matchData.communicationError){
			localWins = false;
		}else if(player0.isLocal){
			localWins = player0BpScore >= player1BpScore;
		}else{
			localWins = player0BpScore < player1BpScore;
		}
		
		// The local player always fills the Player1 column and the opponent Player2. Example:
		// local player 0 with 120 against 100 wins, so the columns show 240 and 100, and the same
		// doubled values go into the Everyplay metadata.
		if(player0.isLocal){
			this.SetupUI(player0,"Player1",localWins && !matchData.communicationError );
			this.SetupUI(player1,"Player2",!localWins && !matchData.communicationError );
		
			Everyplay.SetMetadata("localScore",player0.summary.battlepoints * (uint)(localWins && !matchData.communicationError ? 2 : 1));
			Everyplay.SetMetadata("opponentScore",player1.summary.battlepoints * (uint)(!localWins && !matchData.communicationError ? 2 : 1));
			
		}else{
			this.SetupUI(player1,"Player1",localWins && !matchData.communicationError );
			this.SetupUI(player0,"Player2",!localWins && !matchData.communicationError );
			
			Everyplay.SetMetadata("localScore", player1.summary.battlepoints * (uint)(localWins && !matchData.communicationError ? 2 : 1));
			Everyplay.SetMetadata("opponentScore", player0.summary.battlepoints * (uint)(!localWins && !matchData.communicationError ? 2 : 1));
			
		}
		
		
		var outcomeLabel = this.transform.Find("Outcome Label").GetComponent<UILabel>();
		// The label is hidden on a communication error; otherwise it reads Victory or Defeat from
		// localWins.
		NGUITools.SetActive(outcomeLabel.gameObject,!matchData.communicationError);
		if(localWins){
			outcomeLabel.text = "Victory";
		}else{
			outcomeLabel.text = "Defeat";
		}
		
		
		var menuButton = this.transform.Find("Footer/menubutton").gameObject;
		UIEventListener.Get(menuButton).onClick += this.MenuButtonClick;
		
		var againButton = this.transform.Find("Footer/againbutton").gameObject;
		UIEventListener.Get(againButton).onClick += this.AgainButtonClick;
		
		
		var shareButton = this.transform.Find("Footer/ShareButton").gameObject;
		// The share button is shown only while Everyplay is recording on a device that supports
		// recording.
		NGUITools.SetActive(shareButton.gameObject, Everyplay.IsRecordingSupported() && Everyplay.IsRecording());
		UIEventListener.Get(shareButton).onClick += this.EveryPlayButtonClick;
		
		// Statistics are saved before SubmitScoreToGameCenter reads them back, so the submitted
		// total already includes this match.
		this.SetStatistics(player0.isLocal ? player0 : player1, localWins && !matchData.communicationError);
		
		this.SubmitScoreToGameCenter();
		
		// Subscribing before the request means the result is handled even if Done is raised during
		// GetNewUnlockedAchievements.
		this.achievements.Done += HandleAchievementsDone;
		this.achievements.GetNewUnlockedAchievements();
	}
	
	/// <summary>
	/// Receives identifiers of newly unlocked achievements and skips those without a local
	/// definition. Each known achievement adds a row, followed by a row for every unit and command
	/// it unlocks, and the grid is laid out once at the end.
	/// </summary>
	void HandleAchievementsDone (List<string> obj)
	{
		var listView = this.transform.Find("UnlockScrollPanel/List");
		
		foreach(var it in obj){
			
			AchievementDefinition achievementDefinition;
			if(!this.achievements.GetAchievementDefinitionByIdentifier(it,out achievementDefinition)){
				continue;
			}
			
			var achievementUnlock = NGUITools.AddChild(listView.gameObject,achievementUnlockPrefab);
			TransformExtension.Reset(achievementUnlock.transform);
			
			
			
			var iconSprite = achievementUnlock.transform.Find("Icon").GetComponent<UISprite>();
			var nameLabel = achievementUnlock.transform.Find("Name").GetComponent<UILabel>();
			var description = achievementUnlock.transform.Find("Description").GetComponent<UILabel>();
			
			iconSprite.spriteName = "Achievement Icons/" + achievementDefinition.identifier;
			
			nameLabel.text = achievementDefinition.name; 
			description.text = achievementDefinition.description;
			
			iconSprite.MakePixelPerfect();
			iconSprite.transform.localPosition = new Vector3(0,0,-0.3f);
			
			foreach(short unitId in achievementDefinition.unlockunits){
				
				// Entries of -1 in the unlock list are skipped rather than looked up.
				if(unitId == -1){
					continue;
				}
				
				var unitDefinition = matchData.GetUnitDefinitionById((ushort)unitId).Value;
				
				var unitObject = NGUITools.AddChild(listView.gameObject,unitCommandUnlockPrefab);
				
				var unitIcon = unitObject.transform.Find("Icon").GetComponent<UISprite>();
				var unitName = unitObject.transform.Find("Name").GetComponent<UILabel>();
				var unitDescription = unitObject.transform.Find("Description").GetComponent<UILabel>();
				
				TransformExtension.Reset(unitObject.transform);
				unitIcon.spriteName = "Unit Icons/" + unitDefinition.prefab;
				unitName.text = unitDefinition.name; 
				unitDescription.text = unitDefinition.description;
				
				unitIcon.MakePixelPerfect();
				unitIcon.transform.localPosition = new Vector3(0,0,-0.3f);
				
			}
			
			foreach(short commandId in achievementDefinition.unlockcommands){
				
				if(commandId == -1){
					continue;
				}
				
				var commandDefinition = matchData.GetCommandDefinitionById((ushort)commandId).Value;
				
				var commandObject = NGUITools.AddChild(listView.gameObject,unitCommandUnlockPrefab);
				
				var commandIcon = commandObject.transform.Find("Icon").GetComponent<UISprite>();
				var commandName = commandObject.transform.Find("Name").GetComponent<UILabel>();
				var commandDescription = commandObject.transform.Find("Description").GetComponent<UILabel>();
				
				TransformExtension.Reset(commandObject.transform);
				
				commandIcon.spriteName = "Command Icons/" + commandDefinition.prefab;
				commandName.text = commandDefinition.name; 
				commandDescription.text = commandDefinition.description;
				
				commandIcon.MakePixelPerfect();
				commandIcon.transform.localPosition = new Vector3(0,0,-0.3f);
				
			}
		}
		
		listView.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Loads the saved statistics for the local player's nation, adds this match and saves them.
	/// battles always increases; wins and losses change only when there was no communication error,
	/// so a broken match counts as a battle without either.
	/// </summary>
	private void SetStatistics(Player localPlayer, bool winner){
		
		var nation = localPlayer.data.nation;
		
		var stat = new PlayerStatistics(nation);
		stat.load();
		
		++stat.battles;
		// Winner points are doubled: 150 earned as winner adds 300, as loser adds 150.
		stat.battlepoints += localPlayer.summary.battlepoints * (uint)(winner ? 2:1);
		if(!matchData.communicationError){
			if(winner){
				++stat.wins;
			}else{
				++stat.losses;
			}
		}
		stat.timeplayed += localPlayer.summary.playtime;
		
		foreach(var it in localPlayer.summary.unitsDestroyed){
			uint amount;
			// TryGetValue leaves amount at 0 for a missing key, so a new key starts at this
			// match's count; a stored 3 plus 2 from this match becomes 5.
			stat.unitsDestroyed.TryGetValue(it.Key, out amount);
			stat.unitsDestroyed[it.Key] = amount + it.Value;
		}
		
		foreach(var it in localPlayer.summary.unitsDeployed){
			uint amount;
			stat.unitsDeployed.TryGetValue(it.Key, out amount);
			stat.unitsDeployed[it.Key] = amount + it.Value;
		}
		
		foreach(var it in localPlayer.summary.commandsDeployed){
			uint amount;
			stat.commandsDeployed.TryGetValue(it.Key, out amount);
			stat.commandsDeployed[it.Key] = amount + it.Value;
		}
		
		stat.save();
	}
	
	
	/// <summary>
	/// Adds the saved battle points of every nation in MatchData into a long and submits the sum to
	/// Play Game Services as a leaderboard score under the fixed identifier passed as the first
	/// argument.
	/// </summary>
	void SubmitScoreToGameCenter(){
		
		long battlepoints = 0;
		for(int i=0;i<matchData.NationDefinitions.Length;++i){
			NationDefinition nation = matchData.NationDefinitions[i];
			
			var stat = new PlayerStatistics(nation);
			stat.load();
			
			battlepoints += stat.battlepoints;
		}
		
		
		
		PlayGameServices.submitScore("CgkI6qbAhOwWEAIQNQ", battlepoints);
			
			
	}
	
	/// <summary>
	/// Fills one column: the child named rootName holds the battle point and name labels, and the
	/// grid at SummaryScrollPanel/&lt;rootName&gt; List gets one row per destroyed unit type and
	/// one per deployed command type, then rows for victory locations and enemy lines crossed.
	/// </summary>
	private void SetupUI(Player player,string rootName,bool isWinner)
	{
		var root = this.transform.Find(rootName);
		var bpLabel = root.Find("BattlepointsLabel").GetComponent<UILabel>();
		// Winner doubling: 80 points show as 160.
		bpLabel.text = (player.summary.battlepoints * (uint)( isWinner ? 2 : 1 ) ).ToString();
		
		var nameLabel = root.Find("playerNameLabel").GetComponent<UILabel>();
		nameLabel.text = player.name;
		
		var listView =  this.transform.Find("SummaryScrollPanel/" + rootName + " List");

		foreach(var it in player.summary.unitsDestroyed){
			var unitDefinition = matchData.GetUnitDefinitionById(it.Key).Value;
		
			var listItem = NGUITools.AddChild(listView.gameObject,listItemPrefab);
			TransformExtension.Reset(listItem.transform);
			
			var sprite = listItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			sprite.spriteName = "Unit Icons/" + unitDefinition.prefab;
			sprite.MakePixelPerfect();
			
			var amount = listItem.transform.Find("Amount").GetComponent<UILabel>();
			amount.text = it.Value.ToString();
			var typeName = listItem.transform.Find("TypeName").GetComponent<UILabel>();
			// [FFFFFF] switches the NGUI label colour to white and [-] restores the previous
			// colour, so only the verb is drawn in white.
			typeName.text = unitDefinition.name + "[FFFFFF] destroyed [-]";
		}
		
		foreach(var it in player.summary.commandsDeployed){
			var commandDefinition = matchData.GetCommandDefinitionById(it.Key).Value;
			
			var listItem = NGUITools.AddChild(listView.gameObject,listItemPrefab);
			TransformExtension.Reset(listItem.transform);
			
			var sprite = listItem.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
			sprite.spriteName = "Command Icons/" + commandDefinition.prefab;
			sprite.MakePixelPerfect();
			var amount = listItem.transform.Find("Amount").GetComponent<UILabel>();
			amount.text = it.Value.ToString();
			var typeName = listItem.transform.Find("TypeName").GetComponent<UILabel>();
			typeName.text = commandDefinition.name + "[FFFFFF] deployed [-]";
		}
		
		var listItemVictoryLocations = NGUITools.AddChild(listView.gameObject,listItemPrefab);
		TransformExtension.Reset(listItemVictoryLocations.transform);
		var spriteFlag = listItemVictoryLocations.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		// Only GE and US set a sprite here; any other nation keeps the sprite that comes with
		// listItemPrefab.
		if(player.data.nation.id == (int)Nation.GE)
		{
			spriteFlag.spriteName = "ge_crossing_enemy_line";
		}else if(player.data.nation.id == (int)Nation.US){
			spriteFlag.spriteName = "us_crossing_enemy_line";
		}
		
		var victoryLocationsAmount = listItemVictoryLocations.transform.Find("Amount").GetComponent<UILabel>();
		victoryLocationsAmount.text = player.summary.victoryLocations.ToString();
		var victoryLocationsType = listItemVictoryLocations.transform.Find("TypeName").GetComponent<UILabel>();
		victoryLocationsType.text = "Victory locations[FFFFFF] captured [-]";
		
		var listItemEnemyLinesCrossed = NGUITools.AddChild(listView.gameObject,listItemPrefab);
		TransformExtension.Reset(listItemEnemyLinesCrossed.transform);
		var spriteEnemyLinesCrossed = listItemEnemyLinesCrossed.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
		if(player.data.nation.id == (int)Nation.GE)
		{
			spriteEnemyLinesCrossed.spriteName = "ge_crossing_enemy_line";
		}else if(player.data.nation.id == (int)Nation.US){
			spriteEnemyLinesCrossed.spriteName = "us_crossing_enemy_line";
		}
		var enemyLinesCrossedAmount = listItemEnemyLinesCrossed.transform.Find("Amount").GetComponent<UILabel>();
		enemyLinesCrossedAmount.text = player.summary.enemyLinesCrossed.ToString();
		var enemyLinesCrossedType = listItemEnemyLinesCrossed.transform.Find("TypeName").GetComponent<UILabel>();
		enemyLinesCrossedType.text = "Enemy line[FFFFFF] crossed [-]";
		
		listView.GetComponent<UIGrid>().Reposition();
	}
	
	private void MenuButtonClick(GameObject go)
	{
        if(Done != null){
            Done();
        }
	}
	
	private void AgainButtonClick(GameObject go)
	{
		
		
        if( Back != null){
            Back();
        }
	}

    /// <summary>
    /// Logs the share tap to Flurry, stops a running recording, then opens the Everyplay sharing
    /// dialog.
    /// </summary>
    private void EveryPlayButtonClick(GameObject go)
    {
        FlurryAndroid.logEvent("EveryPlayShare", false);
        if (Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }
        Everyplay.ShowSharingModal();
    }
}
