/*
 * Runs the battle (map) choice screen of a two-player duel. Start parses the map list from JSON
 * into MatchSetup, wires each local player's deploy box, menu button and store button, and then
 * loads the BattleSelection scene additively. Once that scene is in, LoadMap builds one radio
 * entry per map in a scroll list. Ticking an entry calls SelectMap, which stores the map on
 * MatchSetup, refreshes both players' panels through UpdateUI and moves the loaded BattleSelection
 * to that map. okPressed is shared by both players' deploy boxes, and Done fires when it reaches 2
 * while a map with a non-empty id is set.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using System;

public class DuelSelectBattle : MonoBehaviour, IView
{
	private MatchSetup matchSetup;
	
	public TextAsset mapDefinitionJson;
	public GameObject selectionPrefab;
	
	/// <summary>
	/// Filled in Start from mapDefinitionJson in file order. The scroll entries, GetMapById and
	/// GetMapIndexById all rely on that order.
	/// </summary>
	private MapDefinition[] mapDefinitions;
	
	public event Action Done;
	public event Action Back;
	
	/// <summary>
	/// Number of ticked deploy boxes across both players, from 0 to 2. It is a byte, so every
	/// decrement is guarded by a &gt; 0 check that keeps it from wrapping to 255.
	/// </summary>
	private byte okPressed = 0;
	
	private TweenPosition player1CharacterTween;
	private TweenAlpha player1CharacterAlpha;
	
	private TweenPosition player2CharacterTween;
	private TweenAlpha player2CharacterAlpha;
	
	/// <summary>
	/// Null until the additive BattleSelection scene has loaded. While it is null, SelectMap skips
	/// moving it and also skips the purchase-based button step.
	/// </summary>
	private BattleSelection battleSelection;
	
	void Start()
	{
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		
		// The text is read as a JSON array of map objects, and the objects are kept in file order.
		List<object> list = Json.Deserialize(mapDefinitionJson.text) as List<object>;
		mapDefinitions = new MapDefinition[list.Count];
		for (int i = 0; i < mapDefinitions.Length; i++) {
			mapDefinitions[i] = new MapDefinition(list[i] as Dictionary<string, object>);
		}
		
		matchSetup.MapDefinitions = mapDefinitions;
		
		// SetupUI runs before any map is chosen, so its UpdateUI call sees whatever map MatchSetup
		// holds and hides the map details when that map's id is empty.
		foreach (LocalPlayerSetup player in matchSetup.localPlayers) {
			SetupUI(player);
		}
		
		player1CharacterTween = transform.Find("Player1/Under/Character").GetComponent<TweenPosition>();
		player1CharacterAlpha = transform.Find("Player1/Under/Character").GetComponent<TweenAlpha>();
 		player2CharacterTween = transform.Find("Player2/Under/Character").GetComponent<TweenPosition>();
		player2CharacterAlpha = transform.Find("Player2/Under/Character").GetComponent<TweenAlpha>();
		
		// Map entries are built only after the scene has loaded, so battleSelection is already set
		// before any entry can be selected.
		StartCoroutine(LoadMap("BattleSelection"));
	}

	void OnDestroy()
	{
		mapDefinitionJson = null;
		selectionPrefab = null;
		player1CharacterTween = null;
		player1CharacterAlpha = null;
		player2CharacterTween = null;
		player2CharacterAlpha = null;
		battleSelection = null;

		mapDefinitions = null;
		
		// The additively loaded scene's root is not under this object, so it is removed explicitly
		// by its absolute path before unused assets are unloaded and a garbage collection is
		// forced.
		GameObject battleSelectionRoot = GameObject.Find("/BattleSelectionRoot");
		if (battleSelectionRoot != null) {
			Destroy(battleSelectionRoot);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	private IEnumerator LoadMap(string levelName)
	{
		// Additive loading keeps this view alive while the BattleSelection scene's objects are
		// added alongside it.
		AsyncOperation asyncMapLoad = Application.LoadLevelAdditiveAsync(levelName);
		yield return asyncMapLoad;

		battleSelection = GameObject.Find("/BattleSelectionRoot/BattleSelection").GetComponent<BattleSelection>();
		
		SetupMapSelection();
		
		GameObject player1doorShutAnimation = transform.Find("Player1/Doors").gameObject;
		// Both door clips are set to run backwards from their last frame. This is the same motion
		// the deploy box's untick produces.
		player1doorShutAnimation.animation["DuelSelectBattleDoors"].speed = -1f;
		player1doorShutAnimation.animation["DuelSelectBattleDoors"].time = player1doorShutAnimation.animation["DuelSelectBattleDoors"].length;
		player1doorShutAnimation.animation.Play("DuelSelectBattleDoors");
		
		GameObject player2doorShutAnimation = transform.Find("Player2/Doors").gameObject;
		player2doorShutAnimation.animation["DuelSelectBattleDoors"].speed = -1f;
		player2doorShutAnimation.animation["DuelSelectBattleDoors"].time = player2doorShutAnimation.animation["DuelSelectBattleDoors"].length;
		player2doorShutAnimation.animation.Play("DuelSelectBattleDoors");
	}
	
	private bool isPurchased(MapDefinition mapDefinition)
	{
		// A map is open when it is flagged free or when InAppPurchase.IsPurchased() reports true.
		// Locked maps can still be selected, but SelectMap shows the store button in place of the
		// deploy box.
		return mapDefinition.free || InAppPurchase.IsPurchased();
	}
	
	private void SetupMapSelection()
	{
		UIDraggablePanel scrollPanel = transform.Find("BattleScrollPanel").GetComponent<UIDraggablePanel>();
		Transform scrollList = transform.Find("BattleScrollPanel/List");
		
		Vector3 scrollPanelOrigin = scrollPanel.transform.localPosition;
		
		// index is 1-based: it becomes the entry's label, and only the first map (index 1) starts
		// checked.
		uint index = 0;
		foreach (MapDefinition mapDefinition in mapDefinitions) {
			index++;
			GameObject map = (GameObject)Instantiate(selectionPrefab);
			map.transform.parent = scrollList;
			map.transform.Reset();
			// Entries are named 10 plus their index, so the first map is "11" and the ninth is
			// "19".
			map.name = (10+index).ToString();

			OnlineSelector onlSel = map.GetComponent<OnlineSelector>();
			onlSel.Locked = !isPurchased(mapDefinition);
			
			UICheckbox checkBox = map.GetComponent<UICheckbox>();
			// Sharing one radio root makes the map entries mutually exclusive.
			checkBox.radioButtonRoot = scrollList;
			// Copied into a local declared inside the loop so each delegate captures its own map.
			MapDefinition cachedMapDefinition = mapDefinition;
			checkBox.startsChecked = index == 1;
			checkBox.onStateChange += delegate(bool state) {
				// The handler also runs on unticks; only the entry that became checked selects its
				// map and scrolls the panel.
				if (checkBox.isChecked) {
					SelectMap(cachedMapDefinition);
					
					// Scrolls so the chosen entry sits at the panel's original position, but
					// clamps x so the end of the list does not pass the clip edge. With origin x
					// 0, entry x 500, clip width (clipRange.z) 400 and list width 800, target x is
					// max(-500, -400) = -400.
					Vector3 target = scrollPanelOrigin - checkBox.transform.localPosition;
					target.x = Mathf.Max(target.x, scrollPanel.panel.clipRange.z - scrollPanel.bounds.size.x);
					SpringPanel.Begin(scrollPanel.gameObject, target, 8f);
				}
			};
			
			UILabel label = map.transform.Find("Label").GetComponent<UILabel>();
			label.text = index.ToString();
		}
		
		// Lays out all the new entries in the grid once they have been added.
		scrollList.GetComponent<UIGrid>().Reposition();
	}
	
	private void SetupUI(LocalPlayerSetup player)
	{
		// Panel paths are built from the player's uniqueId, so the hierarchy needs a child named
		// after each local player, such as "Player1".
		Animation doorShutAnimation = transform.Find(player.uniqueId + "/Doors").animation;
		AnimationState doorShutAnimationState = doorShutAnimation["DuelSelectBattleDoors"];

		UICheckbox deployCheckBox = transform.Find(player.uniqueId + "/Over/Checkbox").GetComponent<UICheckbox>();				
		// Ticking plays the door clip forward. Unticking plays it backward only while at least one
		// box was counted. If the clip is mid-play, only its direction flips and it carries on
		// from the current frame.
		deployCheckBox.onStateChange += delegate(bool state) {
			if (state) {
				doorShutAnimationState.speed = 1;
				if (!doorShutAnimation.isPlaying) {
					doorShutAnimationState.time = 0;
				}
				doorShutAnimation.Play("DuelSelectBattleDoors");
			} else if (okPressed > 0) {
				doorShutAnimationState.speed = -1;
				if (!doorShutAnimation.isPlaying) {
					doorShutAnimationState.time = doorShutAnimationState.length;
				}
				doorShutAnimation.Play("DuelSelectBattleDoors");
			}
			// The counter is updated after the animation branch, so the untick test above sees the
			// count from before this change.
			if (state) {
				okPressed++;
			} else if (okPressed > 0) {
				okPressed--;
			}
			// Reaching 2 means both players have deployed, but AllDone still refuses while no map
			// id is set.
			if (okPressed == 2) {
				AllDone();
			}
		};
		
		UIEventListener.Get(transform.Find(player.uniqueId + "/Over/MenuButton").gameObject).onClick += MenuButtonClick;

		UIEventListener.Get(transform.Find(player.uniqueId + "/Over/storebutton").gameObject).onClick += StoreButtonClick;
		
		UISprite iconSprite = transform.Find(player.uniqueId + "/Under/Icon").GetComponent<UISprite>();
		// The icon comes from player.nation, so the nation must already be set when Start runs.
		iconSprite.spriteName = player.nation.battleselectionicon;
		iconSprite.MakePixelPerfect();
		
		UpdateUI(player);
	}
	
	private void UpdateUI(LocalPlayerSetup player)
	{
		// opponentIsUS is true when the other player's side is "US". It selects the GE variants of
		// the localisation keys and sprite names; otherwise the US variants are used.
		bool opponentIsUS = false;
		// Taken from the currently stored map; it decides between that map's speech text and the
		// locked-content text.
		bool purchased = isPurchased(matchSetup.Map);
		
		// Takes the first local player with a different uniqueId. With no such player, the US
		// variants stay in use.
		foreach (LocalPlayerSetup opponentSetup in matchSetup.localPlayers) {
			if (opponentSetup.uniqueId != player.uniqueId) {
				opponentIsUS = opponentSetup.nation.nation == "US";
				break;
			}
		}
		
		UILabel nameLabel = transform.Find(player.uniqueId + "/Under/Side Character Name Text").GetComponent<UILabel>();
		UILabel speechLabel = transform.Find(player.uniqueId + "/Under/Side Character Text").GetComponent<UILabel>();
		UISprite characterSprite = transform.Find(player.uniqueId + "/Under/Character").GetComponent<UISprite>();
		characterSprite.MakePixelPerfect();
		UILabel dayLabel = transform.Find(player.uniqueId + "/Under/Date/Day").GetComponent<UILabel>();
		UILabel monthLabel = transform.Find(player.uniqueId + "/Under/Date/Month").GetComponent<UILabel>();
		UILabel mapNameLabel = transform.Find(player.uniqueId + "/Under/Map Name").GetComponent<UILabel>();
		
		// An empty map id means no map is chosen yet, which hides every map detail on this
		// player's panel.
		bool enabled = !string.IsNullOrEmpty(matchSetup.Map.map);
		
		NGUITools.SetActive(nameLabel.gameObject, enabled);
		NGUITools.SetActive(speechLabel.gameObject, enabled);
		NGUITools.SetActive(characterSprite.gameObject, enabled);
		NGUITools.SetActive(dayLabel.gameObject, enabled);
		NGUITools.SetActive(monthLabel.gameObject, enabled);
		NGUITools.SetActive(mapNameLabel.gameObject, enabled);
		
		if (enabled) {
			// Keys are the map id plus a suffix, so map id "m" with a US opponent reads
			// "mopponentnameGE".
			nameLabel.text = Localization.Localize(matchSetup.Map.map + (opponentIsUS ? "opponentnameGE" : "opponentnameUS"));
			if (purchased) {
				speechLabel.text = Localization.Localize(matchSetup.Map.map + (opponentIsUS ? "speechbubbleGE" : "speechbubbleUS"));
			}
			else {
				speechLabel.text = Localization.Localize("selectbattle7");
			}
			characterSprite.spriteName = matchSetup.Map.map + (opponentIsUS ? "_ge" : "_us");
			// Called again after the sprite name changes, so the sprite takes the new image's
			// native size.
			characterSprite.MakePixelPerfect();
			dayLabel.text = matchSetup.Map.day.ToString();
			monthLabel.text = matchSetup.Map.month.ToString();
			mapNameLabel.text = Localization.Localize(matchSetup.Map.map + "name");
		}
	}
	
	private void SelectMap(MapDefinition mapDefinition)
	{
		Transform deployCheckBoxPlayer1 = transform.Find("Player1/Over/Checkbox");
		Transform storeButtonPlayer1 = transform.Find("Player1/Over/storebutton");
		Transform deployCheckBoxPlayer2 = transform.Find("Player2/Over/Checkbox");
		Transform storeButtonPlayer2 = transform.Find("Player2/Over/storebutton");
		
		// Both store buttons are hidden first. They only come back in the purchase step below,
		// which runs only once battleSelection is set.
		NGUITools.SetActive(storeButtonPlayer1.gameObject, false);
		NGUITools.SetActive(storeButtonPlayer2.gameObject, false);
		
		matchSetup.Map = mapDefinition;

		// Each character's fade and slide tweens are reset and replayed forward, so the characters
		// re-enter on every map change.
		player1CharacterAlpha.Reset();
		player1CharacterAlpha.Play(  true );
		
		player1CharacterTween.Reset();
		player1CharacterTween.Play(  true );
		
		player2CharacterAlpha.Reset();
		player2CharacterAlpha.Play(  true );
		
		player2CharacterTween.Reset();
		player2CharacterTween.Play(  true );
 			
		foreach (LocalPlayerSetup player in matchSetup.localPlayers) {
			UpdateUI(player);
		}
		
		// If both deploy boxes are already ticked, choosing a map finishes the screen straight
		// away.
		if (okPressed == 2) {
			AllDone();
		}
		
		if (battleSelection != null) {
			int index = GetMapIndexById(mapDefinition.map);
			if (index != -1) {
				// BattleSelection targets are one more than the map's array index, so the first
				// map is target 1.
				battleSelection.MoveToTarget(index + 1);
			}
			
			bool purchased = isPurchased(mapDefinition);
			// On a locked map, each player's deploy box is swapped for the store button.
			NGUITools.SetActive(deployCheckBoxPlayer1.gameObject, purchased);
			NGUITools.SetActive(storeButtonPlayer1.gameObject, !purchased);
			NGUITools.SetActive(deployCheckBoxPlayer2.gameObject, purchased);
			NGUITools.SetActive(storeButtonPlayer2.gameObject, !purchased);
		}
	}
	
	private void AllDone()
	{
		// Done is held back while no map id is set, even if both boxes are ticked.
		if (string.IsNullOrEmpty(matchSetup.Map.map)) {
			return;
		}
		if (Done != null) {
			Done();
		}
	}
	
	private void MenuButtonClick(GameObject go)
	{
		if (Back != null) {
			Back();
		}
	}
	
	private void StoreButtonClick(GameObject go)
	{
		// Loads the Store scene non-additively, replacing the current one.
		TransitionController.TransitionForward();
		Application.LoadLevel("Store");
	}

	public MapDefinition GetMapById(string id)
	{
		// Linear scan that returns the first map with a matching id; an unknown id yields the
		// type's default value.
		for (int i = 0; i < mapDefinitions.Length; i++)
		{
			MapDefinition map = mapDefinitions[i];
			if (map.map == id)
			{
				return map;
			}
		}
		return default(MapDefinition);
	}
	
	public int GetMapIndexById(string id)
	{
		// Same scan as GetMapById, but returns the array position, or -1 when no map matches.
		for (int i = 0; i < mapDefinitions.Length; i++)
		{
			MapDefinition map = mapDefinitions[i];
			if (map.map == id)
			{
				return i;
			}
		}
		return -1;
	}
}
