/*
 * Builds the single-battle picker. On start it parses the map list from JSON, hands it to the
 * shared MatchSetup, fills the side panel for each local player, then loads the BattleSelection
 * scene additively. Once that scene is in, it creates one numbered radio entry per map. Checking
 * an entry runs SelectMap, which stores the map in MatchSetup, refreshes date, name, opponent text
 * and portrait, moves the BattleSelection view and swaps between the done and store buttons. Done
 * and Back are raised for the owning flow, while the store button leaves for the Store scene, and
 * OnDestroy removes the added scene root and frees assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class SingleSelectBattle : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	
	public event System.Action Done;
	public event System.Action Back;
	
	public TextAsset mapDefinitionJson;
	public GameObject selectionPrefab;
	
	/// <summary>
	/// Kept in JSON order; that order gives each entry's displayed number and the one-based target
	/// passed to BattleSelection.
	/// </summary>
	private MapDefinition[] mapDefinitions;
	
	//states
	private byte okPressed;
	
	//ui references
	private UILabel characterName;
	private UILabel characterComment;
	private UISprite characterImage;
	
	private TweenPosition characterTween;
	private TweenAlpha characterAlpha;
	
	private UISprite sideIcon;
	
	private UILabel dayLabel;
	private UILabel monthLabel;
	
	private UILabel mapName;
	
	/// <summary>
	/// Nation code of the last player passed to SetupUI; SelectMap compares it with "GE" to pick
	/// the GE or US text keys and sprite suffix.
	/// </summary>
	private string selectedNation;
	
	/// <summary>
	/// Found only after the additive load finishes, so it is null until then; SelectMap checks it
	/// before moving the view or toggling buttons.
	/// </summary>
	private BattleSelection battleSelection;
		

	/// <summary>
	/// Order matters here: MatchSetup must be found and the map array filled before SetupUI and the
	/// coroutine run, since SetupMapSelection walks mapDefinitions and SelectMap writes to
	/// matchSetup.
	/// </summary>
	private void Start()
	{
		matchSetup = FindObjectOfType(typeof(MatchSetup)) as MatchSetup;
		
		// The asset must hold a JSON array of objects; each object becomes one MapDefinition.
		List<object> jsonDef = Json.Deserialize(mapDefinitionJson.text) as List<object>;
		
		mapDefinitions = new MapDefinition[jsonDef.Count];
		for(var i = 0; i < mapDefinitions.Length; i++)
		{
			mapDefinitions[i] = new MapDefinition(jsonDef[i] as Dictionary<string, object>);
		}
		
		matchSetup.MapDefinitions = mapDefinitions;
		
		foreach(LocalPlayerSetup player in matchSetup.localPlayers)
		{
			SetupUI(player);
		}
		
		StartCoroutine(LoadMap("BattleSelection"));
	}

	/// <summary>
	/// Besides dropping references, destroys the top-level root that LoadMap added, which is not a
	/// child of this view, then asks Unity to unload unused assets and run a collection.
	/// </summary>
	private void OnDestroy()
	{
		mapDefinitionJson = null;
		selectionPrefab = null;
		characterName = null;
		characterComment = null;
		characterImage = null;
		characterTween = null;
		characterAlpha = null;
		sideIcon = null;
		dayLabel = null;
		monthLabel = null;
		mapName = null;
		matchSetup = null;
		mapDefinitions = null;
		battleSelection = null;
		
		GameObject battleSelectionRoot = GameObject.Find("/BattleSelectionRoot");
		if(battleSelectionRoot != null)
		{
			Destroy(battleSelectionRoot);
		}
		battleSelectionRoot = null;
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	

	IEnumerator LoadMap(string levelName)
	{
		//load map scene additivly so we can unload it faster
		AsyncOperation asyncMapLoad = Application.LoadLevelAdditiveAsync (levelName);
		// Waits for the additive load to complete so the lookup below can find the new root.
		yield return asyncMapLoad;

		battleSelection = GameObject.Find("/BattleSelectionRoot/BattleSelection").GetComponent<BattleSelection>();
		
		// Runs after battleSelection is set so that selecting an entry can already move the view.
		SetupMapSelection();
		
		GameObject doorShutAnimation = this.transform.Find("Doors").gameObject;
		
		// Negative speed with time set to the clip length plays the door clip backwards from its
		// last frame, e.g. a 1.5 s clip runs from 1.5 s down to 0.
		doorShutAnimation.animation["SingleSelectBattleDoors"].speed = -1;
		doorShutAnimation.animation["SingleSelectBattleDoors"].time = doorShutAnimation.animation["SingleSelectBattleDoors"].length;
		doorShutAnimation.animation.Play("SingleSelectBattleDoors");
	}
	
	/// <summary>
	/// A map counts as unlocked if flagged free or if InAppPurchase reports a purchase; the
	/// purchase check takes no map, so one purchase unlocks every non-free map.
	/// </summary>
	private bool isPurchased(MapDefinition mapDefinition)
	{
		return mapDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private void SetupMapSelection()
	{
		UIDraggablePanel scrollPanel = this.transform.Find("BattleScrollPanel").GetComponent<UIDraggablePanel>();
		Transform mapList = this.transform.Find("BattleScrollPanel/List");
		// Captured by every entry's callback as the point from which alignment offsets are
		// measured.
		Vector3 scrollPanelOrigin = scrollPanel.transform.localPosition;
		
		// One-based counter: entry n shows label n and is named 10 + n.
		uint i = 0;
		foreach (MapDefinition mapDefinition in mapDefinitions)
		{
			i++;
			GameObject selectionObj = Object.Instantiate(selectionPrefab) as GameObject;
			selectionObj.transform.parent = mapList;
			selectionObj.transform.Reset();
			// Names run "11", "12" and so on; equal digit counts keep string order equal to
			// definition order for up to 89 maps.
			selectionObj.name = (10 + i).ToString();
			
			OnlineSelector selector = selectionObj.GetComponent<OnlineSelector>();
			// SelectMap separately shows the store button instead of done for maps that are not
			// purchased.
			selector.Locked = !isPurchased(mapDefinition);
			
			UICheckbox checkBox = selectionObj.GetComponent<UICheckbox>();
			// Sharing the list as radio root makes the entries mutually exclusive, so checking one
			// unchecks the rest.
			checkBox.radioButtonRoot = mapList;
			
			// Copied to a per-iteration local so each callback keeps its own map however the
			// foreach variable is scoped.
			MapDefinition cachedMapDefinition = mapDefinition;
			// Only the first entry (i == 1) starts checked, making the first map the initial radio
			// choice.
			checkBox.startsChecked = i == 1;
			
			checkBox.onStateChange += (state)=>{
				// The handler also runs when an entry is unchecked; testing isChecked lets only
				// the newly checked entry act.
				if(checkBox.isChecked)
				{
					SelectMap(cachedMapDefinition);
					
					//Align to map
					Vector3 pos = scrollPanelOrigin - checkBox.transform.localPosition;
					
					//Clamp to not drag beyond the content
					pos.x = Mathf.Max(pos.x, scrollPanel.panel.clipRange.z - scrollPanel.bounds.size.x);
					
					// pos.x is floored at clip width minus content width, e.g. 800 - 2000 = -1200,
					// so the panel springs at most that far left, easing there at strength 8.
					SpringPanel.Begin(scrollPanel.gameObject, pos, 8f);
				}
			};
			
			UILabel numberLabel = selectionObj.transform.Find("Label").GetComponent<UILabel>();
			numberLabel.text = i.ToString();
		}
		
		// Lays out the new children once all of them are added.
		mapList.GetComponent<UIGrid>().Reposition();
		
		
		// Done and store handlers are attached here, after the map entries exist, rather than in
		// SetupUI.
		UIEventListener.Get(this.transform.Find("Over/donebutton").gameObject).onClick += OnDoneButtonClick;
		UIEventListener.Get(this.transform.Find("Over/storebutton").gameObject).onClick += OnStoreButtonClick;
	}
	
	/// <summary>
	/// Called once per local player; each call overwrites the shared fields and adds another back
	/// handler, so with several players the last one's nation decides the view.
	/// </summary>
	private void SetupUI(LocalPlayerSetup player)
	{
		Transform overTransform = this.transform.Find("Over");
		Transform underTransform = this.transform.Find("Under");
		
		UIEventListener.Get(overTransform.Find("backbutton").gameObject).onClick += OnBackButtonClick;
		selectedNation = player.nation.nation;
		
		sideIcon = underTransform.Find("Icon").GetComponent<UISprite>();
		sideIcon.spriteName = player.nation.battleselectionicon;
		sideIcon.MakePixelPerfect();
		
		mapName = underTransform.Find("Map Name").GetComponent<UILabel>();
		// Left blank until SelectMap fills it for the chosen map.
		mapName.text = string.Empty;
		
		characterName = underTransform.Find("Side Character Name Text").GetComponent<UILabel>();
		characterComment = underTransform.Find("Side Character Text").GetComponent<UILabel>();
		characterImage = underTransform.Find("Side Character").GetComponent<UISprite>();
		characterTween = underTransform.Find("Side Character").GetComponent<TweenPosition>();
		characterAlpha = underTransform.Find("Side Character").GetComponent<TweenAlpha>();
		characterImage.MakePixelPerfect();
		
		dayLabel = underTransform.Find("Date/Day").GetComponent<UILabel>();
		monthLabel = underTransform.Find("Date/Month").GetComponent<UILabel>();
		
		characterName.text = string.Empty;
		characterComment.text = string.Empty;
		
		// Before any selection the portrait shows the first map's sprite for the player's side;
		// any nation other than "GE" gets the US variant.
		if(player.nation.nation == "GE")
		{
			characterImage.spriteName = "map1_ge";
			characterImage.MakePixelPerfect();
		}
		else
		{
			characterImage.spriteName = "map1_us";
			characterImage.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Hides the store button up front; if battleSelection is still null it stays hidden and the
	/// done button keeps its previous state.
	/// </summary>
	private void SelectMap(MapDefinition mapDefinition)
	{
		Transform doneButton = this.transform.Find("Over/donebutton");
		Transform storeButton = this.transform.Find("Over/storebutton");
		NGUITools.SetActive(storeButton.gameObject, false);
		matchSetup.Map = mapDefinition;
		bool purchased = isPurchased (mapDefinition);
		
		dayLabel.text = matchSetup.Map.day.ToString();
		monthLabel.text = matchSetup.Map.month.ToString();
		// Keys are built from the map id, e.g. id "map1" gives "map1name", "map1opponentnameGE"
		// and sprite "map1_ge".
		mapName.text = Localization.Localize(matchSetup.Map.map + "name");
		
		if(selectedNation == "GE")
		{
			characterName.text = Localization.Localize(matchSetup.Map.map + "opponentnameGE");
			// Maps that are not purchased replace the speech bubble with the shared
			// "selectbattle7" text.
			if(purchased)
				characterComment.text = Localization.Localize(matchSetup.Map.map + "speechbubbleGE");
			else
				characterComment.text = Localization.Localize("selectbattle7");
			characterImage.spriteName = matchSetup.Map.map + "_ge";
			characterImage.MakePixelPerfect();
		}
		else
		{
			characterName.text = Localization.Localize(matchSetup.Map.map + "opponentnameUS");
			if(purchased)
				characterComment.text = Localization.Localize(matchSetup.Map.map + "speechbubbleUS");
			else
				characterComment.text = Localization.Localize("selectbattle7");
			characterImage.spriteName = matchSetup.Map.map + "_us";
			characterImage.MakePixelPerfect();
		}
		
		// Reset before Play restarts both tweens from their start, so the portrait fades and
		// slides in on every selection.
		characterAlpha.Reset();
		characterAlpha.Play(true);
		
		characterTween.Reset();
		characterTween.Play(true);
		
		if(battleSelection != null)
		{
			// BattleSelection targets are one-based, so index 0 moves to target 1; an unknown id
			// (-1) skips the move but still updates the buttons.
			int index = GetMapIndexById(mapDefinition.map);
			if(index != -1)
			{
				battleSelection.MoveToTarget(index + 1);
			}
			NGUITools.SetActive(doneButton.gameObject, purchased);
			NGUITools.SetActive(storeButton.gameObject, !purchased);
		}
	}
	
	private void OnDoneButtonClick(GameObject go)
	{
		// Blocks Done while the map stored in MatchSetup has no id.
		if(string.IsNullOrEmpty(matchSetup.Map.map))
			return;
		
		if(Done != null)
			Done();
	}
	
	private void OnBackButtonClick(GameObject go)
	{
		if(Back != null)
			Back();
	}
	
	/// <summary>
	/// Leaves this scene entirely and raises neither Done nor Back.
	/// </summary>
	private void OnStoreButtonClick(GameObject go)
	{
		TransitionController.TransitionForward ();
		Application.LoadLevel ("Store");
	}
	
	/// <summary>
	/// Linear search by id; an unknown id yields a new default MapDefinition.
	/// </summary>
	public MapDefinition GetMapById(string id)
	{
		for(int i = 0; i < mapDefinitions.Length; i++)
		{
			MapDefinition map = mapDefinitions[i];
			if(map.map == id) return map;
		}
		
		return new MapDefinition();
	}
	
	/// <summary>
	/// Returns the array position for an id, or -1 when none matches; callers add 1 to get a
	/// BattleSelection target.
	/// </summary>
	public int GetMapIndexById(string id)
	{
		for(int i = 0; i < mapDefinitions.Length; i++)
		{
			MapDefinition map = mapDefinitions[i];
			if(map.map == id) return i;
		}
		
		return -1;
	}
}
