/*
 * Builds the pre-battle briefing for a single-player match. It parses unit and command definitions
 * from two JSON text assets, hands them to the scene's MatchSetup, and fills the map name, date
 * and image. For each local player it picks own and enemy rosters by nation and difficulty,
 * creates one radio-grouped selectable item per unit and command, and fills that player's unit and
 * command lists. Bots then get the enemy roster in a second list that stays hidden until the enemy
 * toggle shows it. Selecting an item shows its definition in one of two detail views, and the
 * footer buttons raise Done or Back.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;


public class SingleSelectUnits: MonoBehaviour, IView
{
	public event Action Done;
	public event Action Back;

	/// <summary>
	/// Located in Start with FindObjectOfType, which returns the first active MatchSetup; its Map
	/// supplies the name, date, image and every roster used below.
	/// </summary>
	private MatchSetup matchSetup;

	public TextAsset unitDefinitionJson;
	public TextAsset commandDefinitionJson;
	public GameObject commandDataPrefab;
	public GameObject unitDataPrefab;
	public GameObject selectionPrefab;
	
	/// <summary>
	/// Filled in Start, then searched linearly by the two lookup methods.
	/// </summary>
	private UnitDefinition[] unitDefinitions;
	private CommandDefinition[] commandDefinitions;
	
	// UI Elements
	UILabel mapName;
	UILabel timeLabel;
	UILabel scenarioText;

	UISprite mapImage;
	bool viewEnemy;
	
	/// <summary>
	/// Roster id arrays assigned in SetupUI from the map; SetupBotUI reads the enemy pair, so
	/// SetupUI must have run first.
	/// </summary>
	ushort[] playerUnits;
	ushort[] playerCommands;
	ushort[] enemyUnits;
	ushort[] enemyCommands;
	
	/// <summary>
	/// Detail panels created once in Start; each checkbox handler activates one of them and hides
	/// the other.
	/// </summary>
	UnitDataView unitDataView;
	CommandDataView commandDataView;
	
	void Start() 
	{
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		
		// Each JSON must be a top-level array of objects; each object is passed as a string-keyed
		// dictionary to the definition constructor, keeping the file's order.
		List<object> unitDefinitionsData = Json.Deserialize(unitDefinitionJson.text) as List<object>;
		unitDefinitions = new UnitDefinition[unitDefinitionsData.Count];
		for (int i = 0; i < unitDefinitions.Length; ++i)
		{
			unitDefinitions[i] = new UnitDefinition(unitDefinitionsData[i] as Dictionary<string, object>);
		}
		
		List<object> commandDefinitionsData = Json.Deserialize(commandDefinitionJson.text) as List<object>;
		commandDefinitions = new CommandDefinition[commandDefinitionsData.Count];
		for (int i = 0; i < commandDefinitions.Length; ++i)
		{
			commandDefinitions[i] = new CommandDefinition(commandDefinitionsData[i] as Dictionary<string, object>);
		}

		// MatchSetup receives references to these same arrays, not copies.
		matchSetup.UnitDefinitions = unitDefinitions;
		matchSetup.CommandDefinitions = commandDefinitions;
		
		// Both detail views start hidden until an item is checked.
		unitDataView = NGUITools.AddChild(gameObject,  unitDataPrefab).GetComponent<UnitDataView>();
		NGUITools.SetActive(unitDataView.gameObject, false);
		
		commandDataView = NGUITools.AddChild(gameObject,  commandDataPrefab).GetComponent<CommandDataView>();
		NGUITools.SetActive(commandDataView.gameObject, false);
		
		mapName = transform.Find("Map Name").GetComponent<UILabel>();
		// The localization key is the map key followed by "name", so map key "x" looks up "xname".
		mapName.text = Localization.Localize(matchSetup.Map.map + "name");

		timeLabel = transform.Find("Map Date").GetComponent<UILabel>();
		timeLabel.text = matchSetup.Map.day.ToString() + " / " + matchSetup.Map.month + " / " + matchSetup.Map.year;		
	    	
		mapImage = transform.Find("Map Image").GetComponent<UISprite>();
		mapImage.spriteName = matchSetup.Map.map;

		// Players are set up before bots because SetupUI assigns enemyUnits and enemyCommands,
		// which SetupBotUI then reads.
		foreach (LocalPlayerSetup localPlayer in matchSetup.localPlayers)
		{
			SetupUI(localPlayer);
		}
		
		foreach (LocalPlayerSetup localBot in matchSetup.localBots)
		{
			SetupBotUI(localBot);
		}	
	}

	void OnDestroy()
	{
		matchSetup = null;

		unitDefinitionJson = null;
		commandDefinitionJson = null;
		commandDataPrefab = null;
		unitDataPrefab = null;
		selectionPrefab = null;
		
		unitDefinitions = null;
		commandDefinitions = null;
		
		// UI Elements
		mapName = null;
		timeLabel = null;
		scenarioText = null;

		mapImage = null;
		
		playerUnits = null;
		playerCommands = null;
		enemyUnits = null;
		enemyCommands = null;
		
		unitDataView = null;
		commandDataView = null;
	}
	
	
	/// <summary>
	/// Fills a bot's unit and command lists from the enemy roster and builds matching items in
	/// EnemyUnitList. Clearing first means a repeated call replaces the lists rather than appending
	/// to them.
	/// </summary>
	void SetupBotUI(LocalPlayerSetup bot) {
		bot.units.Clear();
		bot.commands.Clear();
		
		Transform group = transform.Find("EnemyUnitList");

		for (int i = 0; i < enemyUnits.Length; ++i)
		{
			GameObject summaryItem = NGUITools.AddChild(group.gameObject, selectionPrefab);
			summaryItem.transform.Reset();

			UICheckbox checkbox = summaryItem.GetComponent<UICheckbox>();
			checkbox.radioButtonRoot = group;
			// No enemy item starts checked, so showing the enemy list leaves the detail views as
			// they were.
			checkbox.isChecked = false;

			// .Value throws InvalidOperationException when no definition has this id. The
			// definition is a struct copied into this iteration's local, so each handler below
			// captures its own entry.
			UnitDefinition unitDefinition = GetUnitDefinitionById(enemyUnits[i]).Value;
			bot.units.Add(unitDefinition);
			// Fires on both checking and unchecking; only the newly checked item updates the view,
			// so the radio item being unchecked changes nothing.
			checkbox.onStateChange += (state) => {
				if(state)
				{
					unitDataView.Definition = unitDefinition;
					NGUITools.SetActive(unitDataView.gameObject, true);
					NGUITools.SetActive(commandDataView.gameObject, false);
				}
			};

			UISprite sprite = summaryItem.transform.Find("Icon").GetComponent<UISprite>();
			sprite.spriteName = "Unit Icons/"+unitDefinition.prefab;
			resizeSprite(sprite);

			UILabel nameLabel = summaryItem.transform.Find("Short Name").GetComponent<UILabel>();
			// Unit labels use "shortname" followed by the numeric id, e.g. id 12 gives
			// "shortname12".
			nameLabel.text = Localization.Localize("shortname"+unitDefinition.id);
		}
		
		for (int i = 0; i < enemyCommands.Length; ++i)
		{
			GameObject summaryItem = NGUITools.AddChild(group.gameObject, selectionPrefab);
			summaryItem.transform.Reset();

			UICheckbox checkbox = summaryItem.GetComponent<UICheckbox>();
			checkbox.radioButtonRoot = group;
			
			CommandDefinition commandDefinition = GetCommandDefinitionById(enemyCommands[i]).Value;
			bot.commands.Add(commandDefinition);
			
			checkbox.onStateChange += (state) => {
				if(state)
				{
					commandDataView.Definition = commandDefinition;
					NGUITools.SetActive(unitDataView.gameObject, false);
					NGUITools.SetActive(commandDataView.gameObject, true);
				}
			};

			UISprite sprite = summaryItem.transform.Find("Icon").GetComponent<UISprite>();
			// Command items reuse the unit item prefab: Icon shows the command art, while Selected
			// and IconBG both use the background name, the first with the atlas folder prefix and
			// the second without.
			sprite.spriteName = "Command Icons/" + commandDefinition.prefab;
			resizeSprite(sprite);
						
			UISprite selectedSprite = summaryItem.transform.Find("Selected").GetComponent<UISprite>();
			selectedSprite.spriteName = "Command Icons/" + commandDefinition.prefabbackground;
			resizeSprite(selectedSprite);

			// Prefab Background
			UISprite spriteBG = summaryItem.transform.Find("IconBG").GetComponent<UISprite>();
			spriteBG.spriteName = commandDefinition.prefabbackground;
			resizeSprite(spriteBG);
			// Depth 1 sets the background's draw order among the item's widgets.
			spriteBG.depth = 1;

			UILabel nameLabel = summaryItem.transform.Find("Short Name").GetComponent<UILabel>();
			// Command items show no short name.
			nameLabel.text = string.Empty;
		}
		
		// Reposition lays out the new children in the order they were added, before the list is
		// hidden.
		group.GetComponent<UIGrid>().Reposition();
		NGUITools.SetActive(group.gameObject, false);
	}

	/// <summary>
	/// Chooses rosters by the player's nation, builds one selectable item per own unit and command,
	/// fills the player's lists and hooks the footer buttons.
	/// </summary>
	void SetupUI(LocalPlayerSetup player)
	{
		player.units.Clear();
		player.commands.Clear();
		
		Transform group = transform.Find("OwnUnitList");
		scenarioText = transform.Find("Map Description").GetComponent<UILabel>(); 


        // && binds tighter than ||, so hard mode means Single with a hardSingle key, or
        // SingleCampaign with a hardCampaign key. Only the key's presence counts, not its stored
        // value.
        bool isHardMode = matchSetup.gameMode == GameMode.Single && PlayerPrefs.HasKey("hardSingle") 
            || matchSetup.gameMode == GameMode.SingleCampaign && PlayerPrefs.HasKey("hardCampaign");

		// Any nation code other than "GE" takes the US branch, whose enemies come from the GE
		// rosters.
		if (player.nation.nation == "GE")
		{
			scenarioText.text   = Localization.Localize(matchSetup.Map.map + "BriefingtextGE");
			
			playerUnits = matchSetup.Map.unitsge;
			playerCommands = matchSetup.Map.commandsge;

		    if (isHardMode)
		    {
		        enemyUnits = matchSetup.Map.enemyhardus;
		        enemyCommands = matchSetup.Map.enemycommandshardus;
		    }
		    else
		    {
                enemyUnits = matchSetup.Map.enemyus;
                enemyCommands = matchSetup.Map.enemycommandsus;
		    }
		}
		else
		{
			scenarioText.text =Localization.Localize(matchSetup.Map.map + "BriefingtextUS");
			playerUnits = matchSetup.Map.unitsus;
			playerCommands = matchSetup.Map.commandsus;

            if (isHardMode)
            {
                enemyUnits = matchSetup.Map.enemyhardge;
                enemyCommands = matchSetup.Map.enemycommandshardge;
            }
            else
            {
                enemyUnits = matchSetup.Map.enemyge;
                enemyCommands = matchSetup.Map.enemycommandsge;
            }

		}
		

		for (int i = 0; i < playerUnits.Length; ++i)
		{
			GameObject summaryItem = NGUITools.AddChild(group.gameObject, selectionPrefab);
			summaryItem.transform.Reset();

			UICheckbox checkbox = summaryItem.GetComponent<UICheckbox>();
			checkbox.radioButtonRoot = group;
			// Only the first unit item starts checked, which gives the radio group a single
			// initial selection.
			checkbox.startsChecked = i == 0;

			UnitDefinition unitDefinition = GetUnitDefinitionById(playerUnits[i]).Value;
			player.units.Add(unitDefinition);
			checkbox.onStateChange += (state) => {
				if(state)
				{
					unitDataView.Definition = unitDefinition;
					NGUITools.SetActive(unitDataView.gameObject, true);
					NGUITools.SetActive(commandDataView.gameObject, false);
				}
			};

			UISprite sprite = summaryItem.transform.Find("Icon").GetComponent<UISprite>();
			sprite.spriteName = "Unit Icons/"+unitDefinition.prefab;
			resizeSprite(sprite);

			UILabel nameLabel = summaryItem.transform.Find("Short Name").GetComponent<UILabel>();
			nameLabel.text = Localization.Localize("shortname"+unitDefinition.id);
		}
		
		for (int i = 0; i < playerCommands.Length; ++i)
		{
			GameObject summaryItem = NGUITools.AddChild(group.gameObject, selectionPrefab);
			summaryItem.transform.Reset();

			UICheckbox checkbox = summaryItem.GetComponent<UICheckbox>();
			checkbox.radioButtonRoot = group;
			
			CommandDefinition commandDefinition = GetCommandDefinitionById(playerCommands[i]).Value;
			player.commands.Add(commandDefinition);
			
			checkbox.onStateChange += (state) => {
				if(state)
				{
					commandDataView.Definition = commandDefinition;
					NGUITools.SetActive(unitDataView.gameObject, false);
					NGUITools.SetActive(commandDataView.gameObject, true);
				}
			};

			UISprite sprite = summaryItem.transform.Find("Icon").GetComponent<UISprite>();
			sprite.spriteName = "Command Icons/" +commandDefinition.prefab;
			resizeSprite(sprite);
			
			UISprite selectedSprite = summaryItem.transform.Find("Selected").GetComponent<UISprite>();
			selectedSprite.spriteName = "Command Icons/" + commandDefinition.prefabbackground;
			resizeSprite(selectedSprite);


			// Prefab Background
			UISprite spriteBG = summaryItem.transform.Find("IconBG").GetComponent<UISprite>();
			spriteBG.spriteName = commandDefinition.prefabbackground;
		    resizeSprite(spriteBG);
			spriteBG.depth = 1;

			UILabel nameLabel = summaryItem.transform.Find("Short Name").GetComponent<UILabel>();
			nameLabel.text = string.Empty;
		}
		
		group.GetComponent<UIGrid>().Reposition();
				
		UIEventListener.Get(transform.Find("donebutton").gameObject).onClick += DoneButtonClick;
		UIEventListener.Get(transform.Find("backbutton").gameObject).onClick += BackButtonClick;
		
		UIEventListener.Get(transform.Find("lookenemybutton").gameObject).onClick += LookEnemyButtonClick;
		
		// The toggle label starts on the campaignbriefing4 key; LookEnemyButtonClick alternates it
		// with campaignbriefing5 as the visible list changes.
		UILabel enemyButtonText = transform.Find("lookenemybutton/Label").GetComponent<UILabel>();
		enemyButtonText.text = Localization.Localize("campaignbriefing4");
	}
	
	void DoneButtonClick(GameObject go) 
	{
		if (this.Done != null) 
		{
			this.Done();
		}		
	}
	
	void BackButtonClick(GameObject go) 
	{
		if (Back != null) 
		{
			Back();
		}
	}
	
	/// <summary>
	/// Flips viewEnemy, which starts false, and keeps exactly one of the two lists active,
	/// switching the label key to match the new state.
	/// </summary>
	void LookEnemyButtonClick(GameObject go) 
	{
		
		UILabel enemyButtonText = transform.Find("lookenemybutton/Label").GetComponent<UILabel>();
		
		Transform group = transform.Find("OwnUnitList");
		Transform groupEnemy = transform.Find("EnemyUnitList");
		
		
		if(viewEnemy == false)
		{
			enemyButtonText.text = Localization.Localize("campaignbriefing5");
			 viewEnemy = true;
			NGUITools.SetActive(groupEnemy.gameObject, true);
			NGUITools.SetActive(group.gameObject, false);
			
			
		}
		else
		{
			enemyButtonText.text = Localization.Localize("campaignbriefing4");
			 viewEnemy = false;
			NGUITools.SetActive(groupEnemy.gameObject, false);
			NGUITools.SetActive(group.gameObject, true);
		}
		
	}
	
	/// <summary>
	/// Scales a sprite to its atlas pixel size, then scales it uniformly to fit inside its previous
	/// scale, keeping aspect ratio. Example: previous 100×50, pixel-perfect 200×200 gives ratios
	/// 0.25 (y) and 0.5 (x); the minimum, 0.25, yields 50×50.
	/// </summary>
	protected void resizeSprite(UISprite sprite)
	{
		Vector3 localScale = sprite.transform.localScale;
		sprite.MakePixelPerfect();
		sprite.transform.localScale *= Mathf.Min(localScale.y / sprite.transform.localScale.y, localScale.x / sprite.transform.localScale.x);
	}
	
	/// <summary>
	/// Linear search that returns the first definition with a matching id, or null if there is
	/// none; callers here unwrap the result with .Value.
	/// </summary>
	public UnitDefinition? GetUnitDefinitionById(ushort id)
	{
		for(int i = 0; i < unitDefinitions.Length; ++i)
		{
			UnitDefinition unitDefinition = unitDefinitions[i];
			if(unitDefinition.id == id)
			{
				return unitDefinition;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same first-match linear search, over the command definitions.
	/// </summary>
	public CommandDefinition? GetCommandDefinitionById(ushort id)
	{
		for(int i = 0; i < commandDefinitions.Length; ++i)
		{
			CommandDefinition commandDefinition = commandDefinitions[i];
			if(commandDefinition.id == id)
			{
				return commandDefinition;
			}
		}
		
		return null;
	}
}
