/*
 * Runs the unit and command choice screen of a two-player duel. Start parses unit and command
 * definitions from two JSON files into MatchSetup. SetupUI then builds, for each local player, a
 * scroll list of the units matching that player's nation and the commands available to it, plus a
 * preview pane, a tap-again marker, a done checkbox and an automatic fill button. Entries use two
 * taps: the first previews an entry, and a second tap on the previewed entry adds it to the
 * player's lists, up to 10 in all. Done is raised through the shared okPressed counter once both
 * done boxes are ticked and both players have at least one pick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class DuelSelectUnits : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	
	public TextAsset unitDefinitionJson;
	public TextAsset commandDefinitionJson;
	public GameObject commandDataPrefab;
	public GameObject unitDataPrefab;
	public GameObject selectionPrefab;
	
	private bool player1SelectionDone = false;
	private bool player2SelectionDone = false;

	private UnitDefinition[] unitDefinitions;
	private CommandDefinition[] commandDefinitions;
	
	/// <summary>
	/// Shared count of ticked done boxes, from 0 to 2; the byte is decremented only while above
	/// zero.
	/// </summary>
	private byte okPressed = 0;
	
	public event Action Done;
	public event Action Back;
	
	void Start()
	{
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		
		List<object> unitsList = Json.Deserialize(unitDefinitionJson.text) as List<object>;
		unitDefinitions = new UnitDefinition[unitsList.Count];
		for (int i = 0; i < unitDefinitions.Length; i++) {
			unitDefinitions[i] = new UnitDefinition(unitsList[i] as Dictionary<string, object>);
		}
		
		List<object> commandsList = Json.Deserialize(commandDefinitionJson.text) as List<object>;
		commandDefinitions = new CommandDefinition[commandsList.Count];
		for (int i = 0; i < commandDefinitions.Length; i++) {
			commandDefinitions[i] = new CommandDefinition(commandsList[i] as Dictionary<string, object>);
		}
		
		matchSetup.UnitDefinitions = unitDefinitions;
		matchSetup.CommandDefinitions = commandDefinitions;
		
		foreach (LocalPlayerSetup player in matchSetup.localPlayers) {
			SetupUI(player);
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
	}
	
	private bool selectionOk(LocalPlayerSetup player)
	{
		// Ready means at least one unit or command in total; for example, 0 units and 1 command is
		// enough.
		return player.units.Count + player.commands.Count > 0;
	}
	
	private bool canSelect(LocalPlayerSetup player)
	{
		// Caps the combined total at 10: with 6 units and 4 commands nothing more can be added,
		// though ticked entries can still be removed.
		return player.units.Count + player.commands.Count < 10;
	}
	
	private void updateSelectionCount(Transform uiRoot, LocalPlayerSetup player)
	{
		UILabel selectedAmountLabel = uiRoot.Find("Cover/Selected Amount").GetComponent<UILabel>();
		selectedAmountLabel.text = (player.units.Count + player.commands.Count) + " / 10";
	}
	
	private bool isPurchased(UnitDefinition unitDefinition)
	{
		return unitDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private bool isPurchased(CommandDefinition commandDefinition)
	{
		return commandDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private void SetupUI(LocalPlayerSetup player)
	{
		// The lists are emptied so each setup starts with no picks, matching the unticked entries
		// built below.
		player.units.Clear();
		player.commands.Clear();
 		
		Transform uiRoot = transform.Find(player.uniqueId);
		Transform scrollList = uiRoot.Find("UnitScrollPanel/List");
		Transform dataViewRoot = uiRoot.Find("DataViewRoot");
		
		Animation doorShutAnimation = uiRoot.Find("Doors").animation;
		AnimationState doorShutAnimationState = doorShutAnimation["doorshut"];

		UISprite buttonBG = uiRoot.Find("Cover/Checkbox/Background").GetComponent<UISprite>();
		buttonBG.color = Color.gray;
		
		// The door clip is rewound from its last frame at setup, the same motion as unticking the
		// done box.
		doorShutAnimationState.speed = -1;
		doorShutAnimationState.time = doorShutAnimationState.length;
		doorShutAnimation.Play("doorshut");
		
		// Each player gets one unit preview and one command preview, both hidden until an entry is
		// tapped; the tap handlers show only one of them at a time.
		UnitDataView unitDataView = NGUITools.AddChild(dataViewRoot.gameObject, unitDataPrefab).GetComponent<UnitDataView>();
		unitDataView.transform.localPosition = new Vector3(0, 0, -0.1f);
		NGUITools.SetActive(unitDataView.gameObject, false);
		
		CommandDataView commandDataView = NGUITools.AddChild(dataViewRoot.gameObject, commandDataPrefab).GetComponent<CommandDataView>();
		commandDataView.transform.localPosition = new Vector3(0, 0, -0.1f);
		NGUITools.SetActive(commandDataView.gameObject, false);
		
		UIFollow tapAgain = uiRoot.Find("TapAgainRoot/TapAgain").GetComponent<UIFollow>();
		NGUITools.SetActive(tapAgain.gameObject, false);
		
		foreach (UnitDefinition unitDefinition in unitDefinitions) {
			// Units are matched to the player's nation by exact string equality.
			if (unitDefinition.nation != player.nation.nation) {
				continue;
			}
			
			GameObject unit = NGUITools.AddChild(scrollList.gameObject, selectionPrefab);
			unit.transform.Reset();
			
			OnlineSelector onlSel = unit.GetComponent<OnlineSelector>();
			onlSel.Locked = !isPurchased(unitDefinition);
			
			UISprite icon = unit.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = "Unit Icons/" + unitDefinition.prefab;
			resizeSprite(icon);
			
			UICheckbox checkBox = unit.GetComponent<UICheckbox>();
			checkBox.startsChecked = false;
			UnitDefinition cachedUnitDefinition = unitDefinition;
			checkBox.onStateChange += delegate(bool state) {
				// A tick is cancelled unless the entry is unlocked, the total is below 10 and the
				// unit preview already shows this unit, so a first tap only previews. For example,
				// tapping a new unit unticks it and shows its data with the tap-again marker on
				// its icon; tapping it again keeps the tick and adds it.
				if (onlSel.Locked || !canSelect(player) || !NGUITools.GetActive(unitDataView.gameObject) || unitDataView.Definition.id != cachedUnitDefinition.id) {
					checkBox.isChecked = false;
				}
				if (!checkBox.isChecked) {
					unitDataView.Definition = cachedUnitDefinition;
					NGUITools.SetActive(unitDataView.gameObject, true);
					NGUITools.SetActive(commandDataView.gameObject, false);
					NGUITools.SetActive(tapAgain.gameObject, !onlSel.Locked);
					if (onlSel.Locked) {
						// Locked entries show the locked-content text in place of their
						// description and get no tap-again marker.
						unitDataView.description.text = Localization.Localize("selectbattle7");
					}
					tapAgain.target = icon;
				}
				
				if (state && checkBox.isChecked) {
					NGUITools.SetActive(tapAgain.gameObject, false);
					
					player.units.Add(cachedUnitDefinition);
					if (selectionOk(player)) {
						buttonBG.color = Color.white;
						if (player.uniqueId == "Player1") {
							player1SelectionDone = true;
						} else if (player.uniqueId == "Player2") {
							player2SelectionDone = true;
						}
					}
				} else {
					// Unticks and cancelled ticks both land here. Remove takes out one matching
					// entry, and does nothing when the definition is not in the list.
					player.units.Remove(cachedUnitDefinition);
					if (!selectionOk(player)) {
						buttonBG.color = Color.gray;
						if (player.uniqueId == "Player1") {
							player1SelectionDone = false;
						} else if (player.uniqueId == "Player2") {
							player2SelectionDone = false;
						}
					}
				}
				
				// The count label is refreshed after every tap, including cancelled ones.
				updateSelectionCount(uiRoot, player);
			};
			
			UILabel typeNameLabel = unit.transform.Find("TypeName").GetComponent<UILabel>();
			typeNameLabel.text = Localization.Localize("typename" + unitDefinition.id);
			
			UILabel shortNameLabel = unit.transform.Find("Short Name").GetComponent<UILabel>();
			shortNameLabel.text = Localization.Localize("shortname" + unitDefinition.id);
		}
		
		foreach (CommandDefinition commandDefinition in commandDefinitions) {
			// Commands use their own availability test against the nation rather than string
			// equality.
			if (!commandDefinition.available(player.nation.nation)) {
				continue;
			}
			
			GameObject command = NGUITools.AddChild(scrollList.gameObject, selectionPrefab);
			command.transform.Reset();

			OnlineSelector onlSel = command.GetComponent<OnlineSelector>();
			onlSel.Locked = !isPurchased(commandDefinition);
			
			UISprite icon = command.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = "Command Icons/" + commandDefinition.prefab;
			resizeSprite(icon);
			
			UICheckbox checkBox = command.GetComponent<UICheckbox>();
			checkBox.startsChecked = false;
			CommandDefinition cachedCommandDefinition = commandDefinition;
			checkBox.onStateChange += delegate(bool state) {
				// Same two-tap rule as for units, checked against the command preview.
				if (onlSel.Locked || !canSelect(player) || !NGUITools.GetActive(commandDataView.gameObject) || commandDataView.Definition.id != cachedCommandDefinition.id) {
					checkBox.isChecked = false;
				}
				if (!checkBox.isChecked) {
					commandDataView.Definition = cachedCommandDefinition;
					NGUITools.SetActive(unitDataView.gameObject, false);
					NGUITools.SetActive(commandDataView.gameObject, true);
					NGUITools.SetActive(tapAgain.gameObject, !onlSel.Locked);
					if (onlSel.Locked) {
						commandDataView.description.text = Localization.Localize("selectbattle7");
					}
					tapAgain.target = icon;
				}
				
				if (state && checkBox.isChecked) {
					NGUITools.SetActive(tapAgain.gameObject, false);
					
					player.commands.Add(cachedCommandDefinition);
					if (selectionOk(player)) {
						buttonBG.color = Color.white;
						if (player.uniqueId == "Player1") {
							player1SelectionDone = true;
						} else if (player.uniqueId == "Player2") {
							player2SelectionDone = true;
						}
					}
				} else {
					player.commands.Remove(cachedCommandDefinition);
					if (!selectionOk(player)) {
						buttonBG.color = Color.gray;
						if (player.uniqueId == "Player1") {
							player1SelectionDone = false;
						} else if (player.uniqueId == "Player2") {
							player2SelectionDone = false;
						}
					}
				}
				
				updateSelectionCount(uiRoot, player);
			};
			
			UISprite iconBg = command.transform.Find("IconBG").GetComponent<UISprite>();
			iconBg.spriteName = commandDefinition.prefabbackground;
			resizeSprite(iconBg);
			iconBg.depth = 1;
			
			UILabel typeNameLabel = command.transform.Find("TypeName").GetComponent<UILabel>();
			typeNameLabel.text = Localization.Localize("commandname" + commandDefinition.id);
			
			UILabel shortNameLabel = command.transform.Find("Short Name").GetComponent<UILabel>();
			shortNameLabel.text = "";
		}
		
		scrollList.GetComponent<UIGrid>().Reposition();
		
		UICheckbox doneCheckBox = uiRoot.Find("Cover/Checkbox").GetComponent<UICheckbox>();
		// Two handlers are attached: the shared counter first, then this player's door animation.
		doneCheckBox.onStateChange += OnDoneButtonStateChange;
		doneCheckBox.onStateChange += delegate(bool state) {
			if (state) {
				// The doors move only when the player has at least one pick, but the tick is
				// counted either way.
				if (selectionOk(player)) {
					doorShutAnimationState.speed = 1;
					if (!doorShutAnimation.isPlaying) {
						doorShutAnimationState.time = 0;
					}
					doorShutAnimation.Play("doorshut");
				}
			}
			else {
				if (selectionOk(player)) {
					doorShutAnimationState.speed = -1;
					if (!doorShutAnimation.isPlaying) {
						doorShutAnimationState.time = doorShutAnimationState.length;
					}
					doorShutAnimation.Play("doorshut");
				}
			}
		};
		
		UIEventListener.Get(transform.Find(player.uniqueId + "/Cover/BackButton").gameObject).onClick += BackButtonClick;
		
		// This button fills only its own player's list.
		UIEventListener.Get(transform.Find(player.uniqueId + "/Cover/Automatic Selection Button").gameObject).onClick += delegate(GameObject obj) {
			automaticSelection(player);
		};
	}
	
	private void automaticSelection(LocalPlayerSetup player)
	{
		Transform uiRoot = transform.Find(player.uniqueId);
		Transform scrollList = uiRoot.Find("UnitScrollPanel/List");
		
		UICheckbox[] cbs = scrollList.GetComponentsInChildren<UICheckbox>();

		// Random entries are ticked through the same handlers used by taps until the count reaches
		// 10 or no unlocked entry is left unticked.
		while (canSelect(player) && Array.Exists(cbs, delegate(UICheckbox c) { return !c.isChecked && !c.GetComponent<OnlineSelector>().Locked; })) {
			// Draws an index uniformly. Already ticked entries are skipped, and locked ones only
			// move the preview. A tick sticks only on the entry currently shown in its preview, so
			// a drawn entry is added only if it was the last one previewed; otherwise the draw
			// just moves the preview to it.
			UICheckbox cb = cbs[UnityEngine.Random.Range(0, cbs.Length)];
			if (cb.isChecked) {
				continue;
			}
			
			cb.isChecked = true;
		}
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
			// Done needs both done boxes ticked and both players holding at least one pick at the
			// moment of the latest toggle.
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

	private void BackButtonClick(GameObject go)
	{
		if (Back != null) {
			Back();
		}
	}
	
	private void AutomaticSelectionButtonClick(GameObject go)
	{
        // Fills every local player's list in turn, unlike the per-player button wired in SetupUI.
        foreach (LocalPlayerSetup player in matchSetup.localPlayers) {
			automaticSelection(player);
		}
	}
	
	protected void resizeSprite(UISprite sprite)
	{
		// Sets the sprite to its native proportions, then scales it uniformly to fit inside its
		// previous size. An old size of 64x64 with a 128x64 image gives ratios 1 and 0.5, so the
		// sprite ends at 64x32.
		Vector3 localScale = sprite.transform.localScale;
		sprite.MakePixelPerfect();
		sprite.transform.localScale *= Mathf.Min(localScale.y / sprite.transform.localScale.y, localScale.x / sprite.transform.localScale.x);
	}
}
