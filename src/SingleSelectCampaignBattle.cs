/*
 * Shows the next campaign battle without offering a choice. Start parses the map JSON into
 * MatchSetup, prepares the side panel and the hidden done and store buttons, then loads the
 * BattleSelection scene additively. When that scene is in, SetupMapSelection reads the last
 * campaign map id from PlayerPrefs and takes the following map as the next one. SelectMap stores
 * that map in MatchSetup and animates the BattleSelection view from last to next, and done or
 * store is shown depending on whether the next map is unlocked. OnDestroy removes the added scene
 * root and frees assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class SingleSelectCampaignBattle : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	
	public event System.Action Done;
	public event System.Action Back;
	
	public TextAsset mapDefinitionJson;
	
	/// <summary>
	/// JSON order defines campaign order: the next map is the entry after the saved one.
	/// </summary>
	private MapDefinition[] mapDefinitions;
	
	//states
	private byte okPressed;
	
	//ui references
	private UILabel characterName;
	private UILabel characterComment;
	private UISprite characterImage;
	
	private UISprite sideIcon;
	
	private UILabel dayLabel;
	private UILabel monthLabel;
	
	private UILabel mapName;

	/// <summary>
	/// Shows the next map's one-based position over a fixed total.
	/// </summary>
	private UILabel battleAmount;
	
	/// <summary>
	/// Hidden in SetupUI and shown only by SetupMapSelection after the scene load, so neither can
	/// be clicked before a map is stored.
	/// </summary>
	private GameObject doneButton;
	private GameObject storeButton;
	
	private string selectedNation;
	
	private BattleSelection battleSelection;
	

	/// <summary>
	/// mapDefinitions must be filled before the coroutine runs, since SetupMapSelection reads
	/// element 0 and so needs at least one map in the JSON.
	/// </summary>
	private void Start()
	{
		matchSetup = FindObjectOfType(typeof(MatchSetup)) as MatchSetup;
		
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
	/// Destroys the top-level root added by LoadMap, which is not a child of this view, then
	/// unloads unused assets and forces a collection.
	/// </summary>
	private void OnDestroy()
	{
		mapDefinitionJson = null;
		characterName = null;
		characterComment = null;
		characterImage = null;
		sideIcon = null;
		dayLabel = null;
		monthLabel = null;
		mapName = null;
		battleAmount = null;
		matchSetup = null;
		mapDefinitions = null;
		battleSelection = null;
		
		doneButton = null;
		storeButton = null;
		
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
		yield return asyncMapLoad;

		//Wait briefly so the additively loaded objects can be found
		yield return new WaitForSeconds(0.1f);

		battleSelection = GameObject.Find("/BattleSelectionRoot/BattleSelection").GetComponent<BattleSelection>();
		
		SetupMapSelection();
		
		GameObject doorShutAnimation = this.transform.Find("Doors").gameObject;
		
		// Plays the door clip backwards from its end, because speed is -1 and time starts at the
		// clip length.
		doorShutAnimation.animation["SingleSelectBattleDoors"].speed = -1;
		doorShutAnimation.animation["SingleSelectBattleDoors"].time = doorShutAnimation.animation["SingleSelectBattleDoors"].length;
		doorShutAnimation.animation.Play("SingleSelectBattleDoors");
	}
	
	/// <summary>
	/// Free maps are always open; other maps depend on one global purchase flag rather than a
	/// per-map check.
	/// </summary>
	private bool isPurchased(MapDefinition mapDefinition)
	{
		return mapDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private void SetupMapSelection()
	{
		// With no saved progress both point at the first map, so the view sits on target 1 and
		// that map is offered.
		MapDefinition lastMap = mapDefinitions[0];
		MapDefinition nextMap = mapDefinitions[0];

		if(PlayerPrefs.HasKey("CampaignMap"))
		{
			// The saved value is a map id, turned back into its position in the current list.
			int lastMapIndex = GetMapIndexById(PlayerPrefs.GetString("CampaignMap"));

			lastMap = mapDefinitions[lastMapIndex];
			// Next is clamped to the last index, e.g. with 16 maps a saved index 15 gives
			// clamp(16, 0, 15) = 15 and offers the final map again, while saved index 3 gives 4.
			nextMap = mapDefinitions[Mathf.Clamp(lastMapIndex + 1, 0, mapDefinitions.Length - 1)];
		}

		SelectMap(lastMap, nextMap);

		// The buttons follow the next map, since that is the one stored in MatchSetup.
		bool purchased = isPurchased(nextMap);

		NGUITools.SetActive(doneButton, purchased);
		NGUITools.SetActive(storeButton, !purchased);
	}
	
	/// <summary>
	/// Runs once per local player and overwrites the shared fields, so the last player's nation
	/// sets the texts; every call attaches its own button handlers.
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
		mapName.text = string.Empty;
		
		characterName = underTransform.Find("Side Character Name Text").GetComponent<UILabel>();
		characterComment = underTransform.Find("Side Character Text").GetComponent<UILabel>();
		characterImage = underTransform.Find("Side Character").GetComponent<UISprite>();
		characterImage.MakePixelPerfect();
		
		dayLabel = underTransform.Find("Date/Day").GetComponent<UILabel>();
		monthLabel = underTransform.Find("Date/Month").GetComponent<UILabel>();
		
		battleAmount = underTransform.FindChild("Battle Amount").GetComponent<UILabel>();
		
		characterName.text = string.Empty;
		characterComment.text = string.Empty;
		
		// Until SelectMap runs, the portrait shows the first map's sprite for the side; any nation
		// other than "GE" gets the US sprite.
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
		
		doneButton = this.transform.Find("Over/donebutton").gameObject;
		storeButton = this.transform.Find("Over/storebutton").gameObject;
		
		// Both start hidden; SetupMapSelection reveals one of them after the map is chosen.
		NGUITools.SetActive(doneButton, false);
		NGUITools.SetActive(storeButton, false);
		
		UIEventListener.Get(doneButton).onClick += OnDoneButtonClick;
		UIEventListener.Get(storeButton).onClick += OnStoreButtonClick;
	}
	
	/// <summary>
	/// lastMap only positions the view; everything shown and stored comes from nextMap.
	/// </summary>
	private void SelectMap(MapDefinition lastMap, MapDefinition nextMap)
	{
		matchSetup.Map = nextMap;
		bool purchased = isPurchased(matchSetup.Map);
		
		dayLabel.text = matchSetup.Map.day.ToString();
		monthLabel.text = matchSetup.Map.month.ToString();
		mapName.text = Localization.Localize(matchSetup.Map.map + "name");

		// One-based position of the next map, e.g. index 4 shows "5/16".
		battleAmount.text = (GetMapIndexById(nextMap.map) + 1) + "/16";
		
		if(selectedNation == "GE")
		{
			characterName.text = Localization.Localize(matchSetup.Map.map + "opponentnameGE");
			// Maps that are not purchased show the shared "selectbattle7" text instead of the
			// map's speech bubble.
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
		
		if(battleSelection != null)
		{
			// Jumps the view to the last battle first so MoveToTarget animates from there to the
			// next one; both targets are one-based.
			battleSelection.SetToTarget(GetMapIndexById(lastMap.map) + 1);
			battleSelection.MoveToTarget(GetMapIndexById(nextMap.map) + 1);
		}
	}
	
	private void OnDoneButtonClick(GameObject go)
	{
		// Refuses to continue while the stored map has no id.
		if(string.IsNullOrEmpty(matchSetup.Map.map))
			return;
		
		if(Done != null)
			Done();
	}
	
	private void OnStoreButtonClick(GameObject go)
	{
		TransitionController.TransitionForward ();
		Application.LoadLevel ("Store");
	}
	
	private void OnBackButtonClick(GameObject go)
	{
		if(Back != null)
			Back();
	}
	
	/// <summary>
	/// Returns a new default MapDefinition when no id matches.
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
	/// Returns -1 when no id matches; callers add 1 to form a one-based BattleSelection target.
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
