/*
 * Lets each local player pick up to ten units and commands for a single battle, then builds
 * matching picks for the bots. Start parses the unit and command JSON into definition arrays and
 * hands them to the shared MatchSetup. It then builds one tappable grid item per unit or command
 * the player's nation can use. Each item's state-change handler runs a tap-twice flow: the first
 * tap shows the details view, and a second tap on the same item adds it to the player's lists.
 * Pressing Done once a selection exists fills every bot's lists from the local players' picks,
 * then raises Done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingleBattleSelectUnits : MonoBehaviour, IView
{
	public event System.Action Done;
	
	public event System.Action Back;

	private MatchSetup matchSetup;

	public TextAsset unitDefinitionJson;

	public TextAsset commandDefinitionJson;

	public GameObject commandDataPrefab;

	public GameObject unitDataPrefab;

	public GameObject selectionPrefab;

	private UISprite buttonBG;

	private UnitDefinition[] unitDefinitions;

	private CommandDefinition[] commandDefinitions;

	private UnitDataView unitDataView;

	private CommandDataView commandDataView;

	/// <summary>
	/// Set by updateSelectionCount. One field serves all local players, so it reflects whichever
	/// player's selection changed last. DoneButtonClick does nothing while it is false.
	/// </summary>
	private bool selectionDone;

	/// <summary>
	/// True only in single-player mode when the hardSingle preference key exists. It chooses which
	/// substitution table SetupBotUI uses.
	/// </summary>
	private bool isHardDifficulty;

	private ushort[] enemyUnits;
	private ushort[] enemyCommands;

	/// <summary>
	/// Order matters here. Both definition arrays must be filled before SetupUI reads them.
	/// buttonBG must be found before any item handler calls updateSelectionCount. The data views
	/// are created after SetupUI, which works because the handlers read them only when an item is
	/// tapped.
	/// </summary>
	private void Start()
	{
		matchSetup = (MatchSetup)UnityEngine.Object.FindObjectOfType(typeof(MatchSetup));
		// Each JSON file must hold a top-level array of objects; each object becomes one
		// definition, in file order.
		List<object> unitList = MiniJSON.Json.Deserialize(this.unitDefinitionJson.text) as List<object>;
		this.unitDefinitions = new UnitDefinition[unitList.Count];
		for (int i = 0; i != this.unitDefinitions.Length; i++) {
			this.unitDefinitions[i] = new UnitDefinition(unitList[i] as Dictionary<string, object>);
		}
		
		List<object> commandList = MiniJSON.Json.Deserialize(this.commandDefinitionJson.text) as List<object>;
		this.commandDefinitions = new CommandDefinition[commandList.Count];
		for (int i = 0; i != this.commandDefinitions.Length; i++) {
			this.commandDefinitions[i] = new CommandDefinition(commandList[i] as Dictionary<string, object>);
		}
		this.matchSetup.UnitDefinitions = this.unitDefinitions;
		this.matchSetup.CommandDefinitions = this.commandDefinitions;
		this.buttonBG = base.transform.Find("Cover/DoneButton/Background").GetComponent<UISprite>();
		// Done starts greyed out because no player has a selection yet.
		this.buttonBG.color = Color.gray;
		this.isHardDifficulty = (this.matchSetup.gameMode == GameMode.Single && PlayerPrefs.HasKey("hardSingle"));
		foreach (LocalPlayerSetup player in this.matchSetup.localPlayers) {
			this.SetupUI(player);
		}
		// Both detail views share one spot above the list and start hidden; the handlers show at
		// most one of them at a time.
		this.unitDataView = NGUITools.AddChild(base.gameObject, this.unitDataPrefab).GetComponent<UnitDataView>();
		this.unitDataView.transform.localPosition = new Vector3(0f, 305f, -0.3f);
		NGUITools.SetActive(this.unitDataView.gameObject, false);
		this.commandDataView = NGUITools.AddChild(base.gameObject, this.commandDataPrefab).GetComponent<CommandDataView>();
		this.commandDataView.transform.localPosition = new Vector3(0f, 305f, -0.3f);
		NGUITools.SetActive(this.commandDataView.gameObject, false);
		UIEventListener.Get(base.transform.Find("Cover/DoneButton").gameObject).onClick += this.DoneButtonClick;
		UIEventListener.Get(base.transform.Find("Cover/BackButton").gameObject).onClick += this.BackButtonClick;
		UIEventListener.Get(base.transform.Find("Cover/automaticbutton").gameObject).onClick += this.AutoSelectButtonClick;
	}

	private void OnDestroy()
	{
		this.matchSetup = null;
		this.unitDefinitionJson = null;
		this.commandDefinitionJson = null;
		this.commandDataPrefab = null;
		this.unitDataPrefab = null;
		this.selectionPrefab = null;
		this.unitDefinitions = null;
		this.commandDefinitions = null;
		this.enemyUnits = null;
		this.enemyCommands = null;
	}

	/// <summary>
	/// A selection is valid once the player has picked at least one unit or command; units and
	/// commands count together.
	/// </summary>
	private bool selectionOk(LocalPlayerSetup player)
	{
		return player.units.Count + player.commands.Count > 0;
	}

	/// <summary>
	/// Caps the combined pick at 10. With 6 units and 4 commands chosen, 10 &lt; 10 is false, so
	/// the handlers refuse further checks.
	/// </summary>
	private bool canSelect(LocalPlayerSetup player)
	{
		return player.units.Count + player.commands.Count < 10;
	}

	/// <summary>
	/// Rewrites the counter, so 3 units plus 2 commands shows "5 / 10", and tints Done white or
	/// grey depending on selectionOk.
	/// </summary>
	private void updateSelectionCount(Transform uiRoot, LocalPlayerSetup player)
	{
		UILabel amountLabel = uiRoot.Find("Cover/Selected Amount").GetComponent<UILabel>();
		amountLabel.text = player.units.Count + player.commands.Count + " / 10";
		this.selectionDone = this.selectionOk(player);
		this.buttonBG.color = (this.selectionDone ? Color.white : Color.grey);
	}

	/// <summary>
	/// An item is usable if its definition is marked free or the in-app purchase is owned;
	/// otherwise its grid item is locked.
	/// </summary>
	private bool isPurchased(UnitDefinition unitDefinition)
	{
		return unitDefinition.free || InAppPurchase.IsPurchased();
	}

	private bool isPurchased(CommandDefinition commandDefinition)
	{
		return commandDefinition.free || InAppPurchase.IsPurchased();
	}

	/// <summary>
	/// Clears the player's previous picks, then adds grid items with units first. Units are
	/// included when their nation equals the player's, and commands when they are available to that
	/// nation. All items share one tap-again hint, which moves to whichever icon was tapped last.
	/// </summary>
	private void SetupUI(LocalPlayerSetup player)
	{
		player.units.Clear();
		player.commands.Clear();
		UIDraggablePanel panel = base.transform.Find("UnitScrollPanel").GetComponent<UIDraggablePanel>();
		UIGrid grid = panel.transform.Find("List").GetComponent<UIGrid>();
		UIStretch background = panel.transform.Find("Background").GetComponent<UIStretch>();
		panel.ResetPosition();
		UIFollow tapAgain = base.transform.Find("TapAgainRoot/TapAgain").GetComponent<UIFollow>();
		NGUITools.SetActive(tapAgain.gameObject, false);
		UnitDefinition[] definitions = this.unitDefinitions;
		for (int i = 0; i < definitions.Length; i++) {
			UnitDefinition unitDefinition = definitions[i];
			if (unitDefinition.nation == player.nation.nation) {
				GameObject item = NGUITools.AddChild(grid.gameObject, this.selectionPrefab);
				item.transform.Reset();
				OnlineSelector onlineSelector = item.GetComponent<OnlineSelector>();
				onlineSelector.Locked = !this.isPurchased(unitDefinition);
				UISprite icon = item.transform.Find("Icon").GetComponent<UISprite>();
				icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
				this.resizeSprite(icon);
				UICheckbox checkBox = item.GetComponent<UICheckbox>();
				checkBox.startsChecked = false;
				// Copied so each handler's closure keeps its own definition.
				UnitDefinition cachedUnitDefinition = unitDefinition;
				// The first if forces the box unchecked unless all of these hold: the item is
				// unlocked, the cap allows another pick, and the unit view is already showing this
				// same definition. So a first tap only shows details and the hint, and a second
				// tap on the same item keeps the box checked and adds the unit. Unchecking a
				// chosen item also redisplays its details and removes it.
				checkBox.onStateChange += delegate(bool state) {
					if (onlineSelector.Locked || !this.canSelect(player) || !NGUITools.GetActive(this.unitDataView.gameObject) || this.unitDataView.Definition.id != cachedUnitDefinition.id) {
						checkBox.isChecked = false;
					}
					if (!checkBox.isChecked) {
						this.unitDataView.Definition = cachedUnitDefinition;
						NGUITools.SetActive(this.unitDataView.gameObject, true);
						NGUITools.SetActive(this.commandDataView.gameObject, false);
						NGUITools.SetActive(tapAgain.gameObject, !onlineSelector.Locked);
						if (onlineSelector.Locked) {
							// Locked units show a localized notice in place of their description,
							// and no hint is shown for them.
							this.unitDataView.description.text = Localization.Localize("selectbattle7");
						}
						tapAgain.target = icon;
					}
					// Adds only when the tap turned the box on and the checks above let it stay
					// on; every other path removes the unit instead.
					if (state && checkBox.isChecked) {
						NGUITools.SetActive(tapAgain.gameObject, false);
						player.units.Add(cachedUnitDefinition);
					} else {
						player.units.Remove(cachedUnitDefinition);
					}
					this.updateSelectionCount(base.transform, player);
				};
				UILabel typeNameLabel = item.transform.Find("TypeName").GetComponent<UILabel>();
				typeNameLabel.text = Localization.Localize("typename" + unitDefinition.id);
				UILabel shortNameLabel = item.transform.Find("Short Name").GetComponent<UILabel>();
				shortNameLabel.text = Localization.Localize("shortname" + unitDefinition.id);
			}
		}
		CommandDefinition[] commandList = this.commandDefinitions;
		for (int j = 0; j < commandList.Length; j++) {
			CommandDefinition commandDefinition = commandList[j];
			if (commandDefinition.available(player.nation.nation)) {
				GameObject commandItem = NGUITools.AddChild(grid.gameObject, this.selectionPrefab);
				commandItem.transform.Reset();
				OnlineSelector commandSelector = commandItem.GetComponent<OnlineSelector>();
				commandSelector.Locked = !this.isPurchased(commandDefinition);
				UISprite commandIcon = commandItem.transform.Find("Icon").GetComponent<UISprite>();
				commandIcon.spriteName = "Command Icons/" + commandDefinition.prefab;
				this.resizeSprite(commandIcon);
				UICheckbox commandCheckBox = commandItem.GetComponent<UICheckbox>();
				commandCheckBox.startsChecked = false;
				CommandDefinition cachedCommandDefinition = commandDefinition;
				// Same tap-twice flow as the unit handler, checked against the command view
				// instead of the unit view.
				commandCheckBox.onStateChange += delegate(bool state) {
					if (commandSelector.Locked || !this.canSelect(player) || !NGUITools.GetActive(this.commandDataView.gameObject) || this.commandDataView.Definition.id != cachedCommandDefinition.id) {
						commandCheckBox.isChecked = false;
					}
					if (!commandCheckBox.isChecked) {
						this.commandDataView.Definition = cachedCommandDefinition;
						NGUITools.SetActive(this.unitDataView.gameObject, false);
						NGUITools.SetActive(this.commandDataView.gameObject, true);
						NGUITools.SetActive(tapAgain.gameObject, !commandSelector.Locked);
						if (commandSelector.Locked) {
							this.commandDataView.description.text = Localization.Localize("selectbattle7");
						}
						tapAgain.target = commandIcon;
					}
					if (state && commandCheckBox.isChecked) {
						NGUITools.SetActive(tapAgain.gameObject, false);
						player.commands.Add(cachedCommandDefinition);
					} else {
						player.commands.Remove(cachedCommandDefinition);
					}
					this.updateSelectionCount(base.transform, player);
				};
				UISprite iconBackground = commandItem.transform.Find("IconBG").GetComponent<UISprite>();
				// Commands fill an extra IconBG sprite named by the definition; unit items leave
				// it untouched.
				iconBackground.spriteName = commandDefinition.prefabbackground;
				this.resizeSprite(iconBackground);
				iconBackground.depth = 1;
				UILabel commandTypeLabel = commandItem.transform.Find("TypeName").GetComponent<UILabel>();
				commandTypeLabel.text = Localization.Localize("commandname" + commandDefinition.id);
				UILabel commandShortLabel = commandItem.transform.Find("Short Name").GetComponent<UILabel>();
				// Commands have no short name, so the label is blanked rather than keeping the
				// prefab's text.
				commandShortLabel.text = string.Empty;
			}
		}
		// Lays out all added items, then scrolls the panel back to its start.
		grid.Reposition();
		background.transform.localScale = new Vector3(100f, 100f, 1f);
		panel.ResetPosition();
	}

	/// <summary>
	/// Builds a bot's picks by mirroring the local players' choices item by item in the bot's
	/// nation. For each local unit the bot normally gets the unit with the same type name in its
	/// own nation. When the purchase is owned and a roll succeeds, it gets a substitute type from
	/// the hard or easy table instead. Commands are mirrored by id the same way. Every type name
	/// looked up must exist for the bot's nation and every id must exist, since .Value on a null
	/// result throws.
	/// </summary>
	private void SetupBotUI(LocalPlayerSetup bot)
	{
		bot.units.Clear();
		bot.commands.Clear();
		foreach(LocalPlayerSetup local in matchSetup.localPlayers)
		{
			// The outer loop over all definitions only repeats the inner pass, because
			// unitDefinition is overwritten before use. The count guard stops additions once the
			// bot has as many units as this local player: 3 picked units give 3 bot units on the
			// first pass and none after.
			foreach(UnitDefinition unitDefinition in this.unitDefinitions)
			{
				for (int j = 0; j != local.units.Count; j++)
				{
					UnitDefinition playerUnit = GetUnitDefinitionById(local.units[j].id).Value;
					if (bot.units.Count < local.units.Count)
					{
						UnitDefinition unitDefinitionToAdd = unitDefinition;
						if (isHardDifficulty)
						{
							// Random.Range with int bounds excludes the maximum, so this yields 1
							// to 99. Values above 30 are 69 of those 99, about a 70% chance of
							// substitution when the purchase is owned.
							int chancetoAddBetterUnit = UnityEngine.Random.Range(1, 100);
							if (chancetoAddBetterUnit > 30 && InAppPurchase.IsPurchased())
							{
								// Hard table: each listed player type is answered by a fixed other
								// type, for example Light tank becomes Tank; unlisted types are
								// copied unchanged.
								if (playerUnit.typename == "Tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Flame tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Medium tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Heavy tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Tank destroyer")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Heavy tank destroyer", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Antitank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Flamethrower", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}				
								else if (playerUnit.typename == "Machinegun")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("SP gun", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Heavy tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Anti-tank Gun", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "SP gun")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Tank destroyer", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Light tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName(playerUnit.typename, bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
							}
							else
							{
								unitDefinitionToAdd = GetUnitDefinitionByTypeName(playerUnit.typename, bot).Value;
								bot.units.Add(unitDefinitionToAdd);
							}
						}
						else
						{
							// Same roll as the hard branch, but the easy table swaps in a
							// different set of types.
							int chancetoAddBetterUnit = UnityEngine.Random.Range(1, 100);
							if (chancetoAddBetterUnit > 30 && InAppPurchase.IsPurchased())
							{
								if (playerUnit.typename == "Flamethrower")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Infantry", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Antitank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Heavy tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Flame tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Heavy tank destroyer")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Tank destroyer", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Super tank destroyer")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Heavy tank destroyer", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Super heavy tank")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Heavy tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Anti-tank Gun")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Armored car", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Machinegun")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Antitank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "SP gun")
								{

									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Machinegun", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else if (playerUnit.typename == "Anti-tank Gun")
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName("Light tank", bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
								else
								{
									unitDefinitionToAdd = GetUnitDefinitionByTypeName(playerUnit.typename, bot).Value;
									bot.units.Add(unitDefinitionToAdd);
								}
							}
							else
							{
								unitDefinitionToAdd = GetUnitDefinitionByTypeName(playerUnit.typename, bot).Value;
								bot.units.Add(unitDefinitionToAdd);
							}
						}
					}
				}
			}
		
			foreach(CommandDefinition commandDefinition in this.commandDefinitions)
			{
				for (int j = 0; j != local.commands.Count; j++)
				{
					// Looks the command up again by id. The command loop has the same
					// repeated-pass and count-guard shape as the unit loop.
					CommandDefinition playerCommand = GetCommandDefinitionById(local.commands[j].id).Value;
					if (bot.commands.Count < local.commands.Count)
					{
						CommandDefinition commandDefinitionToAdd = commandDefinition;
						if (isHardDifficulty)
						{
							// difficult AI
							int chancetoAddBetterCommand = UnityEngine.Random.Range(1, 100);
							if (chancetoAddBetterCommand > 30 && InAppPurchase.IsPurchased())
							{
								// Command substitutions are keyed by numeric id; ids not listed
								// are copied unchanged.
								if (playerCommand.id == 0)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(4).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else if (playerCommand.id == 1)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(6).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else if (playerCommand.id == 6)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(10).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}	
								else if (playerCommand.id == 8)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(5).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else if (playerCommand.id == 7)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(2).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else
								{
									commandDefinitionToAdd =GetCommandDefinitionById(playerCommand.id).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
							}			
							else
							{
								commandDefinitionToAdd = GetCommandDefinitionById(playerCommand.id).Value;
								bot.commands.Add(commandDefinitionToAdd);
							}	
						}
						else
						{
							// easy AI
							int chancetoAddBetterCommand = UnityEngine.Random.Range(1, 100);
							if (chancetoAddBetterCommand > 30 && InAppPurchase.IsPurchased())
							{
								if (playerCommand.id == 5)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(8).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else if (playerCommand.id == 6)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(1).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else if (playerCommand.id == 10)
								{
									commandDefinitionToAdd = GetCommandDefinitionById(6).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
								else 
								{
									commandDefinitionToAdd = GetCommandDefinitionById(playerCommand.id).Value;
									bot.commands.Add(commandDefinitionToAdd);
								}
							}
							else
							{
								commandDefinitionToAdd = GetCommandDefinitionById(playerCommand.id).Value;
								bot.commands.Add(commandDefinitionToAdd);
							}
						}
					}
				}
			}
		}	
	}

	/// <summary>
	/// Checks random boxes in the player's list until canSelect or hasSelectable turns false. A
	/// draw that hits a checked or locked box changes nothing, and the loop draws again.
	/// </summary>
	private void automaticSelection(LocalPlayerSetup player)
	{
		Transform list = base.transform.Find("UnitScrollPanel/List");
		UICheckbox[] checkBoxes = list.GetComponentsInChildren<UICheckbox>();
		while (this.canSelect(player) && this.hasSelectable(checkBoxes))
		{
			UICheckbox checkBox = checkBoxes[UnityEngine.Random.Range(0, checkBoxes.Length)];
			OnlineSelector selector = checkBox.GetComponent<OnlineSelector>();
			if (!checkBox.isChecked && !selector.Locked)
			{
				checkBox.isChecked = true;
			}
		}
	}

	/// <summary>
	/// True if any box is both unchecked and unlocked; false for an empty array.
	/// </summary>
	private bool hasSelectable(UICheckbox[] checkBoxes)
	{
		foreach (UICheckbox checkBox in checkBoxes)
		{
			if (!checkBox.isChecked && !checkBox.GetComponent<OnlineSelector>().Locked)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Bots are set up only here, after the local picks are final, so SetupBotUI reads the finished
	/// selections.
	/// </summary>
	private void DoneButtonClick(GameObject go)
	{
		if (this.selectionDone && this.Done != null)
		{	
			foreach(LocalPlayerSetup bot in matchSetup.localBots)
			{
				this.SetupBotUI(bot);
			}
			this.Done();
		}
	}

	private void BackButtonClick(GameObject go)
	{
		if (this.Back != null)
		{
			this.Back();
		}
	}

	/// <summary>
	/// Auto-fills every local player from the same shared scroll list.
	/// </summary>
	private void AutoSelectButtonClick(GameObject go)
	{
		foreach(LocalPlayerSetup player in matchSetup.localPlayers)
		{
			this.automaticSelection(player);
		}
	}
 
	/// <summary>
	/// Resets the sprite to its native aspect ratio while fitting it inside its previous size. With
	/// an old scale of 100x100 and a native size of 200x50, the ratios are 100/50=2 and
	/// 100/200=0.5. The smaller one wins, giving 100x25.
	/// </summary>
	protected void resizeSprite(UISprite sprite)
	{
		Vector3 localScale = sprite.transform.localScale;
		sprite.MakePixelPerfect();
		sprite.transform.localScale *= Mathf.Min(localScale.y / sprite.transform.localScale.y, localScale.x / sprite.transform.localScale.x);
	}
	
	/// <summary>
	/// Linear scan returning the first definition with this id, or null if none matches.
	/// </summary>
	public UnitDefinition? GetUnitDefinitionById(ushort id)
    {
        for (int i = 0; i < this.unitDefinitions.Length; i++)
        {
            UnitDefinition value = this.unitDefinitions[i];
            if (value.id == id)
            {
				return value;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first match of this type name whose nation is the given bot's, or null when none
	/// is.
	/// </summary>
	public UnitDefinition? GetUnitDefinitionByTypeName(String typename, LocalPlayerSetup bot)
    {
        for (int i = 0; i < this.unitDefinitions.Length; i++)
        {
            UnitDefinition value = this.unitDefinitions[i];
            if (value.typename == typename)
            {
				if (value.nation == bot.nation.nation)
				{
					return value;
				}
			}
		}
		return null;
	}

   	/// <summary>
   	/// Same first-match scan over the command definitions, returning null when no id matches.
   	/// </summary>
   	public CommandDefinition? GetCommandDefinitionById(ushort id)
   	{
      	 	for (int i = 0; i < this.commandDefinitions.Length; i++)
      	 	{
            		CommandDefinition value = this.commandDefinitions[i];
            		if (value.id == id)
            		{
				return value;
			}
		}
		return null;
	}

}
