/*
 * Builds the online pre-match screen where each local player picks up to ten units and commands
 * for their nation. Start parses the achievement, unit and command definitions from JSON, hands
 * the unit and command arrays to the scene's MatchSetup, creates two hidden detail views and wires
 * the buttons. It then waits for Play Game Services sign-in before fetching achievement metadata,
 * and only after that metadata is stored does SetupUI fill the list, because the lock checks read
 * it. Each entry's checkbox handler edits the player's units or commands list and refreshes the
 * count label and the Done button, which raises Done only once at least one item is picked.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;

public class OnlineSelectUnits : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	/// <summary>
	/// Raised by the Done button only while selectionDone is true; Back is raised by the Back
	/// button without any check.
	/// </summary>
	public event Action Done;
	public event Action Back;
	
	/// <summary>
	/// Each asset must hold a JSON array of objects; Start turns every element into one definition,
	/// keeping the array order.
	/// </summary>
	public TextAsset achievementDefinitionJson;
	public TextAsset unitDefinitionJson;
	public TextAsset commandDefinitionJson;
	
	/// <summary>
	/// Background of the Done button: grey while nothing is selected, white once the selection
	/// count is above zero.
	/// </summary>
	private UISprite buttonBG;
	
	public GameObject commandDataPrefab;
	public GameObject unitDataPrefab;
	public  GameObject selectionPrefab;
	
	
	
	AchievementDefinition[] achievementDefinitions;
	UnitDefinition[] unitDefinitions;
	CommandDefinition[] commandDefinitions;

	UnitDataView unitDataView;
	CommandDataView commandDataView;
	
	/// <summary>
	/// Holds selectionOk for the player whose count was last refreshed and gates DoneButtonClick.
	/// </summary>
	private bool selectionDone = false;

	/// <summary>
	/// Stays null until sign-in completes; isLocked reads it through GetAchievementByIdentifier, so
	/// SetupUI must not run before it is set.
	/// </summary>
	List<GPGAchievementMetadata> playServiceAchievements;
		
	void Start()
	{
		matchSetup = (MatchSetup)GameObject.FindObjectOfType(typeof(MatchSetup));
		
		// Each element is expected to be a Dictionary<string, object>; if the top-level JSON value
		// is not an array, the as-cast gives null and the Count access throws.
		var achievementArray = Json.Deserialize(achievementDefinitionJson.text) as List<object>;
			achievementDefinitions = new AchievementDefinition[achievementArray.Count];
	
		for(int i=0;i<achievementDefinitions.Length;i++){
		 achievementDefinitions[i] = new AchievementDefinition(achievementArray[i] as Dictionary<string, object>);
		}
		
		var unitArray = Json.Deserialize(unitDefinitionJson.text) as List<object>;
		unitDefinitions = new UnitDefinition[unitArray.Count];
		
		for(int i=0;i<unitDefinitions.Length;i++){
			unitDefinitions[i] = new UnitDefinition(unitArray[i] as Dictionary<string, object>);
		}
		
		var commandArray = Json.Deserialize(commandDefinitionJson.text) as List<object>;
		commandDefinitions = new CommandDefinition[commandArray.Count];
		
		for(int i=0;i<commandDefinitions.Length;i++){
			commandDefinitions[i] = new CommandDefinition(commandArray[i] as Dictionary<string, object>);
		}
		
		// MatchSetup receives the parsed unit and command arrays before any selection is made.
		matchSetup.UnitDefinitions = unitDefinitions;
		matchSetup.CommandDefinitions = commandDefinitions;
		
		this.buttonBG = transform.Find("Cover/DoneButton/Background").GetComponent<UISprite>();
			// Starts grey because no units or commands are selected yet.
			buttonBG.color = Color.gray;
			
		// Both detail views share one local position above the list and start hidden; each
		// checkbox handler shows one and hides the other.
		this.unitDataView = NGUITools.AddChild(this.gameObject,unitDataPrefab).GetComponent<UnitDataView>();
			this.unitDataView.transform.localPosition = new Vector3(0,305,-0.3f);
			NGUITools.SetActive(this.unitDataView.gameObject,false);
		this.commandDataView = NGUITools.AddChild(this.gameObject,commandDataPrefab).GetComponent<CommandDataView>();
			this.commandDataView.transform.localPosition = new Vector3(0,305,-0.3f);
			NGUITools.SetActive(this.commandDataView.gameObject,false);
			
			UIEventListener.Get(this.transform.Find("Cover/DoneButton").gameObject).onClick += new UIEventListener.VoidDelegate(DoneButtonClick);
	        UIEventListener.Get(this.transform.Find("Cover/BackButton").gameObject).onClick += new UIEventListener.VoidDelegate(BackButtonClick);			
			UIEventListener.Get(this.transform.Find("Cover/automaticbutton").gameObject).onClick += new UIEventListener.VoidDelegate(AutoSelectButtonClick);
			
			// When not signed in, the list is built from the authentication callback, so if
			// authentication never succeeds SetupUI is not called and the list stays empty.
			if(!PlayGameServices.isSignedIn()){
				GPGManager.authenticationSucceededEvent += HandlePlayerAuthenticated;
				PlayGameServices.authenticate();
			}else{
				playServiceAchievements = PlayGameServices.getAllAchievementMetadata();
				HandleAchievementsLoaded();
			}
			
	}
	
	
	private void HandlePlayerAuthenticated(string userId){
		// Unsubscribing first keeps a later sign-in event from rebuilding the list again.
		GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
		
		playServiceAchievements = PlayGameServices.getAllAchievementMetadata();
		
		HandleAchievementsLoaded();
	}
	
	private void HandleAchievementsLoaded(){
		// Every local player is set up against the same grid, and each SetupUI call clears it
		// before adding its own entries.
		foreach(var player in this.matchSetup.localPlayers){
			this.SetupUI(player);
		}
	}
	
	private System.Collections.IEnumerator checkBP(NationDefinition nation){
		
		// The battle points label is written only after this wait, at the end of the frame in
		// which SetupUI started the coroutine, from the statistics saved for that nation.
		yield return new WaitForEndOfFrame();
		
		var stat = new PlayerStatistics(nation);
		stat.load();
		var bpamount = transform.Find("Cover/BP Amount").GetComponent<UILabel>();
		bpamount.text = stat.battlepoints.ToString();
		
	}
	
	
	#region (de)selections
	private bool selectionOk(LocalPlayerSetup player){
		// At least one unit or command must be picked; for example 0 units and 1 command passes.
		return player.units.Count + player.commands.Count > 0;
	}
	
	private bool canSelect(LocalPlayerSetup player){
		// Units and commands share one limit of ten: 6 units plus 3 commands still allows one more
		// pick, 6 plus 4 does not.
		return player.units.Count + player.commands.Count < 10 ;
	}
	
	
	private void updateSelectionCount(Transform uiRoot, LocalPlayerSetup player){
		var uiLabel = uiRoot.Find("Cover/Selected Amount").GetComponent<UILabel>();
		// The two counts are added before the text is appended, so 3 units and 2 commands show "5
		// / 10".
		uiLabel.text = player.units.Count + player.commands.Count + " / 10";
		
		this.selectionDone = this.selectionOk(player);
		
		this.buttonBG.color = this.selectionDone ? Color.white : Color.grey;
	}
	
	private bool isPurchased(UnitDefinition unitDefinition){
		// An item is usable when it is marked free or the in-app purchase is owned; otherwise
		// SetupUI marks it locked whatever its achievement state.
		return unitDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private bool isPurchased(CommandDefinition commandDefinition){
		return commandDefinition.free || InAppPurchase.IsPurchased();	
	}
	
	#endregion
	#region lock states
	
	/// <summary>
	/// Only the first achievement whose unlockunits contains this id decides: the unit is locked
	/// unless that achievement's Play Game Services state is Unlocked. If no achievement lists the
	/// id, or the matching achievement has no metadata entry, the unit counts as unlocked. The id
	/// is compared as a short.
	/// </summary>
	private bool isLocked(UnitDefinition unitDefinition){
		foreach(AchievementDefinition achievement in this.achievementDefinitions){
			if(Array.IndexOf(achievement.unlockunits,(short)unitDefinition.id) != -1){
			
				GPGAchievementMetadata play;
				if(GetAchievementByIdentifier(achievement.identifier,out play)){
					return play.state != AchievementState.Unlocked;
				}
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same rule as the unit overload, using each achievement's unlockcommands list.
	/// </summary>
	private bool isLocked(CommandDefinition commandDefinition){
		foreach(AchievementDefinition achievement in this.achievementDefinitions){
			if(Array.IndexOf(achievement.unlockcommands,(short)commandDefinition.id) != -1){
				
				GPGAchievementMetadata play;
				if(GetAchievementByIdentifier(achievement.identifier,out play)){
					return play.state != AchievementState.Unlocked;
				}
				return false;
			}
		}
		return false;
	}
	
	#endregion
	
	/// <summary>
	/// Rebuilds the scrolling list for one player: old entries are destroyed, then one entry is
	/// added for each unit whose nation equals the player's and for each command available to that
	/// nation, units first. An entry is locked when an achievement gate applies or it is not
	/// purchased, and starts checked when the player already holds it.
	/// </summary>
	void SetupUI(LocalPlayerSetup player)
	{	
		
		var scrollPanel = this.transform.Find("UnitScrollPanel").GetComponent<UIDraggablePanel>();
		var grid = scrollPanel.transform.Find("List").GetComponent<UIGrid>();
		var stretch = scrollPanel.transform.Find("Background").GetComponent<UIStretch>();
		
		scrollPanel.ResetPosition();
		
		foreach(Transform child in grid.transform){
			GameObject.Destroy(child.gameObject);	
		}
		
		var tapAgain = this.transform.Find("TapAgainRoot/TapAgain").GetComponent<UIFollow>();
		// The tap-again hint stays hidden until an entry is first tapped.
		NGUITools.SetActive(tapAgain.gameObject,false );
		
		foreach(UnitDefinition unitDefinition in unitDefinitions)
		{
			
			if(unitDefinition.nation != player.nation.nation){
				continue;
			}
			
			var obj = NGUITools.AddChild(grid.gameObject,this.selectionPrefab);
			TransformExtension.Reset(obj.transform);
			
			var onlineSelector = obj.GetComponent<OnlineSelector>();
			onlineSelector.Locked = this.isLocked(unitDefinition) || !this.isPurchased(unitDefinition);
			
			var icon = obj.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
			this.resizeSprite(icon);
			
			var checkBox = obj.GetComponent<UICheckbox>();
			checkBox.startsChecked = player.units.Contains(unitDefinition);
			
			// The handler captures this local so each entry's closure refers to its own
			// definition.
			var cachedUnitDefinition = unitDefinition;
			checkBox.onStateChange += (state) => {
				
				// A tap only stands when the entry is unlocked, the ten-item limit is not reached
				// and the unit view is already showing this same unit. Otherwise the checkbox is
				// reset from startsChecked, which is then cleared. For an unselected entry this
				// means the first tap shows its details and a second tap selects it.
				if(onlineSelector.Locked || !this.canSelect(player) || !NGUITools.GetActive(this.unitDataView.gameObject) || this.unitDataView.Definition.id != cachedUnitDefinition.id){
					checkBox.isChecked = checkBox.startsChecked;
					checkBox.startsChecked = false;
				}
				
				// An unchecked result is a preview: the unit view shows this definition, the
				// command view is hidden, and the hint is placed on this icon unless the entry is
				// locked.
				if(!checkBox.isChecked){
					unitDataView.Definition = cachedUnitDefinition;
					NGUITools.SetActive(this.unitDataView.gameObject,true);
					NGUITools.SetActive(this.commandDataView.gameObject,false);
					NGUITools.SetActive(tapAgain.gameObject, !onlineSelector.Locked);
					
					
					
					// Locked entries replace the description with how to unlock them: the BP price
					// when the item is purchased but achievement-gated, or a purchase prompt
					// otherwise.
					if(onlineSelector.Locked){
						
						if(this.isPurchased(unitDefinition)){
							unitDataView.description.text = "To unlock gain " + cachedUnitDefinition.price + "BP's" ;
						}else{
							unitDataView.description.text = "Buy full game!";
						}
					}
					tapAgain.target = icon;
				}
				
				// state is the value the checkbox reported, while isChecked reflects any reset
				// above; both must be true for the unit to be added, and the Contains check keeps
				// it from being listed twice. Any other outcome removes it.
				if(state && checkBox.isChecked){
					NGUITools.SetActive(tapAgain.gameObject,false);
					if(!player.units.Contains(cachedUnitDefinition)){
						player.units.Add(cachedUnitDefinition);
					}
				}else{
					player.units.Remove(cachedUnitDefinition);
				}
				
				// Refreshes the count label, selectionDone and the Done button colour after every
				// tap.
				updateSelectionCount(transform,player);
				
			};
			
			
			var typeName = obj.transform.Find("TypeName").GetComponent<UILabel>();
			typeName.text = unitDefinition.typename;
			var shortName = obj.transform.Find("Short Name").GetComponent<UILabel>();
			shortName.text = unitDefinition.shortname;
		}
		
		foreach(CommandDefinition commandDefinition in commandDefinitions)
		{
			
			// Commands are filtered by available for the player's nation, whereas units must match
			// the nation exactly.
			if(!commandDefinition.available(player.nation.nation)){
				continue;
			}
			
			var obj = NGUITools.AddChild(grid.gameObject,this.selectionPrefab);
			TransformExtension.Reset(obj.transform);
			
			var onlineSelector = obj.GetComponent<OnlineSelector>();
			onlineSelector.Locked = this.isLocked(commandDefinition) || !this.isPurchased(commandDefinition);
			
			var icon = obj.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = "Command Icons/" + commandDefinition.prefab;
			this.resizeSprite(icon);
			
			var checkBox = obj.GetComponent<UICheckbox>();
			checkBox.startsChecked = player.commands.Contains(commandDefinition);
			
			var cachedCommandDefinition = commandDefinition;
			// Same tap-to-preview, tap-again-to-select rule as for units, applied to the command
			// view and the player's commands list.
			checkBox.onStateChange += (state) => {
				
				
				if(onlineSelector.Locked || !this.canSelect(player) || !NGUITools.GetActive(this.commandDataView.gameObject) ||this.commandDataView.Definition.id != cachedCommandDefinition.id){
					checkBox.isChecked = checkBox.startsChecked;
					checkBox.startsChecked = false;
				}
				
				if(!checkBox.isChecked){
					commandDataView.Definition = cachedCommandDefinition;
					NGUITools.SetActive(this.unitDataView.gameObject,false);
					NGUITools.SetActive(this.commandDataView.gameObject,true);
					
					NGUITools.SetActive(tapAgain.gameObject, !onlineSelector.Locked);
					if(onlineSelector.Locked){
						
						
						if(this.isPurchased(commandDefinition)){
							commandDataView.description.text = "To unlock gain " + cachedCommandDefinition.price + "BP's";
						}else{
							commandDataView.description.text = "Buy full game!";
						}
					}
					tapAgain.target = icon;
				}
				
				if(state && checkBox.isChecked){
					NGUITools.SetActive(tapAgain.gameObject,false);
					if(!player.commands.Contains(cachedCommandDefinition)){
						player.commands.Add(cachedCommandDefinition);
					}
				}else{
					player.commands.Remove(cachedCommandDefinition);
				}
				
				updateSelectionCount(transform,player);
			};
			
			var iconBG = obj.transform.Find("IconBG").GetComponent<UISprite>();
			iconBG.spriteName = commandDefinition.prefabbackground;
			this.resizeSprite(iconBG);
			iconBG.depth = 1;
			
			var typeName = obj.transform.Find("TypeName").GetComponent<UILabel>();
			typeName.text = commandDefinition.name;
			var shortName = obj.transform.Find("Short Name").GetComponent<UILabel>();
			// Commands show no short name.
			shortName.text = string.Empty;
		}
		
		grid.Reposition();
		
		// The list background gets a fixed 100 by 100 scale, and the panel is reset again after
		// the grid is repositioned.
		stretch.transform.localScale = new Vector3(100,100f,1);
		scrollPanel.ResetPosition();
		
		StartCoroutine(checkBP(player.nation));
	}
	
	/// <summary>
	/// Sets random unlocked, unchecked entries checked while canSelect holds for the player.
	/// Checked and locked entries are skipped, and the 1000-try cap ends the loop when too few
	/// eligible entries remain to reach ten.
	/// </summary>
	private void automaticSelection(LocalPlayerSetup player){
		var grid = this.transform.Find("UnitScrollPanel/List");
		UICheckbox[] checkBoxes = grid.GetComponentsInChildren<UICheckbox>();
		
		if(checkBoxes.Length == 0){
			return;
		}

		int loop = 0;
		while(this.canSelect(player) && loop++ < 1000){
			// Random.Range with integer bounds excludes the maximum, so every index from 0 to
			// Length - 1 can be drawn.
			UICheckbox checkbox = checkBoxes[UnityEngine.Random.Range(0,checkBoxes.Length)];
			
			OnlineSelector onlineSelector = checkbox.GetComponent<OnlineSelector>();
		
			if(checkbox.isChecked || onlineSelector.Locked){
				continue;
			}
			
			checkbox.isChecked = true;
		}
	}
	
	#region achievements
	
	
	
	/// <summary>
	/// Two steps: the game's identifier is looked up in achievementDefinitions, then that
	/// definition's googleidentifier is matched against the fetched Play Game Services metadata.
	/// Returns false with a null result when either lookup misses.
	/// </summary>
	public bool GetAchievementByIdentifier(String identifier, out GPGAchievementMetadata gpgAchievement){
		AchievementDefinition achievementDefinition;
		if(!this.GetAchievementDefinitionByIdentifier(identifier,out achievementDefinition)){
			gpgAchievement = null;
			return false;
		}
		
		foreach(var it in this.playServiceAchievements){
			if(it.achievementId == achievementDefinition.googleidentifier){
				gpgAchievement = it;
				return true;
			}
		}
		
		gpgAchievement = null;
		return false;
	}
	
	/// <summary>
	/// Linear search over the parsed definitions; on a miss the out value is a default-constructed
	/// AchievementDefinition and the result is false.
	/// </summary>
	public bool GetAchievementDefinitionByIdentifier(String identifier, out AchievementDefinition achievementDefinition){
		for (int i = 0; i < this.achievementDefinitions.Length; i++) {
			achievementDefinition = this.achievementDefinitions[i];
			if(achievementDefinition.identifier == identifier){
				return true;
			}
		}
		
		achievementDefinition = new AchievementDefinition();
		return false;
	}

	#endregion
	
	private void DoneButtonClick(GameObject go)
	{
        if(selectionDone && Done != null){
            Done();
        }
	}

    private void BackButtonClick(GameObject go)
    {
        if(Back != null){
            Back();
        }
    }

	
	private void AutoSelectButtonClick(GameObject go)
	{		
		// Runs the random fill for each local player, all drawing from the one list of entries.
		foreach(var player in this.matchSetup.localPlayers){
			this.automaticSelection(player);
		}
	}
	
	#region NGUI support
	/// <summary>
	/// MakePixelPerfect sets the sprite to its native pixel size; the scale is then changed
	/// uniformly by the smaller axis ratio, so the sprite fits inside its previous box while
	/// keeping its native aspect. Example: a previous scale of 100 by 100 and a native size of 200
	/// by 100 give ratios 1 for y and 0.5 for x, so the final scale is 100 by 50.
	/// </summary>
	protected void resizeSprite(UISprite sprite)
	{
		Vector3 oldScale = sprite.transform.localScale;
		sprite.MakePixelPerfect();
		sprite.transform.localScale *= Mathf.Min(oldScale.y/sprite.transform.localScale.y,oldScale.x/sprite.transform.localScale.x);
	}

	#endregion
}
