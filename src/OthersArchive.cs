/*
 * Shows the player's archive of achievements and of the units and commands those achievements
 * unlock. It does this by matching three JSON definition assets against achievement metadata read
 * from Google Play Game Services. Start parses the definitions and wires the buttons, then either
 * reads the achievements at once or waits for sign-in; the list held in playServiceAchievements is
 * what allows ShowState to run. Filter buttons change state, and the setter restarts ShowState,
 * which clears the list, waits for the end of the frame and rebuilds it through ShowAchievements,
 * ShowUnits, ShowCommands or all three. Navigation buttons raise Done or Back for the owner of
 * this view, or load the main menu scene.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;
using System.Collections;

public class OthersArchive : MonoBehaviour, IView 
{
		public event Action Done;
		public event Action Back;
		
		/// <summary>
		/// Each asset must hold a JSON array of objects, and Start turns each element into one
		/// definition; a top level that is not an array makes the cast return null, and Start then
		/// fails on Count.
		/// </summary>
		public TextAsset achievementDefinitionJson;
		public TextAsset unitDefinitionJson;
		public TextAsset commandDefinitionJson;
		
		/// <summary>
		/// Filled once in Start and afterwards only searched by the three GetXDefinition lookups.
		/// </summary>
		private AchievementDefinition[] achievementDefinitions;
		private UnitDefinition[] unitDefinitions;
		private CommandDefinition[] commandDefinitions;
		
		private UILabel nameLabel;
		private UILabel commandsLabel;
		private UILabel unitsLabel;
		private UILabel achievementsLabel;
		private UILabel titleLabel;
		private UILabel totalNumberLabel;
		
		private UIDraggablePanel archivePanel;
		private UIGrid archiveList;
		private UIStretch archiveListBackground;
		
		/// <summary>
		/// Null until the player is signed in and the metadata has been read; while it is null,
		/// changing state only records the filter.
		/// </summary>
		List<GPGAchievementMetadata> playServiceAchievements;
		
		/// <summary>
		/// Units and commands share one row prefab, which must contain Name, Price, Icon
		/// Holder/Icon and Icon Holder/Lock children; the achievement prefab needs Name,
		/// Description and Achievement Holder/Image.
		/// </summary>
		public GameObject listUnitCommandPrefab;
		public GameObject listAchievementPrefab;
		
		public enum State : byte
		{
				Achievements,
				Units,
				Commands,
				All
				
		}
		
		/// <summary>
		/// Written directly in Start so that the first build is not started through the setter.
		/// </summary>
		private State _state;
		public State state 
		{
				get { return _state; }
				// Setting the same value again does nothing, so pressing the current filter button
				// never rebuilds the list. Before sign-in only the filter is kept; the list is built
				// with it once the achievements are known.
				private set {
						if (_state == value)
								return;
			
						_state = value;
						if (playServiceAchievements != null)
								StartCoroutine(ShowState());
				}
		}
	
		
		
		void Start()
		{
				List<object> definitionJson = Json.Deserialize(achievementDefinitionJson.text) as List<object>;
				achievementDefinitions = new AchievementDefinition[definitionJson.Count];
				for (int i = 0; i < achievementDefinitions.Length; i++) {
						achievementDefinitions[i] = new AchievementDefinition(definitionJson[i] as Dictionary<string,object>);
				}
		
				List<object> unitJson = Json.Deserialize(unitDefinitionJson.text) as List<object>;
				unitDefinitions = new UnitDefinition[unitJson.Count];
				for (int i = 0; i < unitDefinitions.Length; i++) {
						unitDefinitions[i] = new UnitDefinition(unitJson[i] as Dictionary<string,object>);
				}
		
				List<object> commandJson = Json.Deserialize(commandDefinitionJson.text) as List<object>;
				commandDefinitions = new CommandDefinition[commandJson.Count];
				for (int i = 0; i < commandDefinitions.Length; i++) {
						commandDefinitions[i] = new CommandDefinition(commandJson[i] as Dictionary<string,object>);
				}
		
				UIEventListener.Get(this.transform.Find("menubutton").gameObject).onClick += MenuButtonClick;
				UIEventListener.Get(this.transform.Find("backbutton").gameObject).onClick += BackButtonClick;
				UIEventListener.Get(this.transform.Find("rankingsbutton").gameObject).onClick += RankingsButtonClick;
				UIEventListener.Get(this.transform.Find("statisticsbutton").gameObject).onClick += StatisticsButtonClick;
				UIEventListener.Get(this.transform.Find("sort all button").gameObject).onClick += ShowAllButtonClick;
				UIEventListener.Get(this.transform.Find("sort units button").gameObject).onClick += ShowUnitsButtonClick;
				UIEventListener.Get(this.transform.Find("sort commands button").gameObject).onClick += ShowCommandsButtonClick;
				UIEventListener.Get(this.transform.Find("sort achievements button").gameObject).onClick += ShowAchievementsButtonClick;
				
				this.nameLabel = this.transform.Find("Player Name").GetComponent<UILabel>();
				
				
				this.commandsLabel = this.transform.Find("Player Commands Number").GetComponent<UILabel>();
				this.unitsLabel = this.transform.Find("Player Units Number").GetComponent<UILabel>();
				this.achievementsLabel = this.transform.Find("Player Achievement Number").GetComponent<UILabel>();
				
				this.titleLabel = this.transform.Find("listtitle").GetComponent<UILabel>();
				this.totalNumberLabel = this.transform.Find("Total Amount Number").GetComponent<UILabel>();
				
				this.archivePanel = this.transform.Find("ArchivePanel").GetComponent<UIDraggablePanel>();
				this.archiveList = this.archivePanel.transform.Find("List").GetComponent<UIGrid>();
				this.archiveListBackground = this.archivePanel.transform.Find("Background").GetComponent<UIStretch>();
		
				// Only the filter is set here; the list is built once the achievements are known,
				// below or after sign-in.
				_state = State.All;
		
				// When the player is not signed in, the handler is attached before authenticate is
				// called, so a success reported during that call is still caught.
				if (!PlayGameServices.isSignedIn()) {
						GPGManager.authenticationSucceededEvent += HandlePlayerAuthenticated;
						PlayGameServices.authenticate();
				} else {
						nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
						playServiceAchievements = PlayGameServices.getAllAchievementMetadata();
						StartCoroutine(ShowState());
				}
		}
		
		/// <summary>
		/// Removing a handler that was never attached, or was already removed, does nothing, so
		/// this works whichever sign-in branch ran in Start.
		/// </summary>
		void OnDestroy()
		{
				GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
		}
	
		/// <summary>
		/// Detaches itself first, so a later authentication success does not start a second rebuild
		/// of the list.
		/// </summary>
		void HandlePlayerAuthenticated(string userId) {
				GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
		
				nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
				playServiceAchievements = PlayGameServices.getAllAchievementMetadata();
				
				StartCoroutine(ShowState());
		}
		
		
		/// <summary>
		/// Adds one row per achievement in the metadata and counts the unlocked ones, where an
		/// achievement counts as unlocked when its metadata state is 0. Each metadata id needs a
		/// definition with the same googleidentifier, or .Value throws InvalidOperationException.
		/// </summary>
		private void ShowAchievements()
		{
				uint achievementsTotal = 0;
				uint achievementsUnlocked = 0;
				
				achievementsTotal = (uint)playServiceAchievements.Count;
				
				foreach (GPGAchievementMetadata googleAchievement in playServiceAchievements) {
						AchievementDefinition achievementDefinition = GetAchievementDefinitionByIdentifier(googleAchievement.achievementId).Value;
				
						bool completed = googleAchievement.state == 0;
						
						if (completed) {
								achievementsUnlocked++;
						}
						
						GameObject itemGameObject = NGUITools.AddChild(archiveList.gameObject, listAchievementPrefab);
						
						UILabel nameLabel = itemGameObject.transform.Find("Name").GetComponent<UILabel>();
						nameLabel.text = achievementDefinition.name;
						
						UILabel descriptionLabel = itemGameObject.transform.Find("Description").GetComponent<UILabel>();
						descriptionLabel.text = achievementDefinition.description;
						// A locked row shows its description, and an unlocked row shows its icon
						// instead; only unlocked rows get a tap handler that swaps the two.
						NGUITools.SetActive(descriptionLabel.gameObject, !completed);
						
						UISprite iconSprite = itemGameObject.transform.Find("Achievement Holder/Image").GetComponent<UISprite>();
						iconSprite.spriteName = "Achievement Icons/" + achievementDefinition.identifier;
						resizeSprite(iconSprite);
						
						NGUITools.SetActive(iconSprite.gameObject, completed);
						
						//unlocked achievement
						if (completed) {
								// The lambda captures this row's own label and sprite, so a tap
								// toggles only that row: an active description is hidden and the
								// icon shown, and the next tap reverses it.
								UIEventListener.Get(itemGameObject).onClick += (GameObject achGO) => {
				
				
										bool isFrontState = NGUITools.GetActive(descriptionLabel.gameObject);
										NGUITools.SetActive(descriptionLabel.gameObject, !isFrontState);
										NGUITools.SetActive(iconSprite.gameObject, isFrontState);
								};
						}
				}   
				
				
				// Written to both this category's counter and the shared total; for example, 3
				// unlocked out of 10 gives "3/10".
				achievementsLabel.text = achievementsUnlocked.ToString() + "/" + achievementsTotal.ToString();
				totalNumberLabel.text = achievementsUnlocked.ToString() + "/" + achievementsTotal.ToString();
				
		}
		
		/// <summary>
		/// The rows and counts come from CreateUnitIcons, which receives the running totals by ref
		/// so that they add up over every achievement.
		/// </summary>
		private void ShowUnits()
		{
				uint unitsTotal = 0;
				uint unitsUnlocked = 0;
				
				//go through saved achievements
				foreach (GPGAchievementMetadata googleAchievement in playServiceAchievements) {
						AchievementDefinition achievementDefinition = GetAchievementDefinitionByIdentifier(googleAchievement.achievementId).Value;
				
						bool completed = googleAchievement.state == 0;
						
						CreateUnitIcons(achievementDefinition, completed, ref unitsTotal, ref unitsUnlocked);
				}
				
				unitsLabel.text = unitsUnlocked.ToString() + "/" + unitsTotal.ToString();
				totalNumberLabel.text = unitsUnlocked.ToString() + "/" + unitsTotal.ToString();
		}
		
		
		/// <summary>
		/// Creates the unit icons.
		/// Also calculates the total unit count and unlocked amount
		/// </summary>
		private void CreateUnitIcons(AchievementDefinition achievementDefinition, bool completed, ref uint unitsTotal, ref uint unitsUnlocked)
		{
				// An id of -1 means no unit and is neither counted nor shown. For example,
				// unlockunits [4, -1] on a completed achievement adds 1 to unitsTotal and to
				// unitsUnlocked and creates one row; on a locked achievement it adds 1 to
				// unitsTotal only, and the lock sprite is shown.
				foreach (short unlockUnitId in achievementDefinition.unlockunits) {
						
						//achievement did not unlock any unit
						if (unlockUnitId == -1)
								continue;
								
						unitsTotal++;
						
						if (completed)
								unitsUnlocked++;
						
						
						// The short id is cast to ushort to match the definition ids; an id with
						// no definition makes .Value throw InvalidOperationException.
						UnitDefinition unitDefinition = GetUnitDefinitionById((ushort)unlockUnitId).Value;
						
						
						GameObject itemGameObject = NGUITools.AddChild(archiveList.gameObject, listUnitCommandPrefab);
						
						UILabel nameLabel = itemGameObject.transform.Find("Name").GetComponent<UILabel>();
						nameLabel.text = unitDefinition.name;
						
						UISprite iconSprite = itemGameObject.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
						iconSprite.spriteName = "Unit Icons/" + unitDefinition.prefab;
						resizeSprite(iconSprite);
						
						UISprite lockSprite = itemGameObject.transform.Find("Icon Holder/Lock").GetComponent<UISprite>();
						NGUITools.SetActive(lockSprite.gameObject, !completed);
						
						// The shared prefab's Price label is filled with the description of the
						// unlocking achievement.
						UILabel descriptionLabel = itemGameObject.transform.Find("Price").GetComponent<UILabel>();
						descriptionLabel.text = achievementDefinition.description;
						NGUITools.SetActive(lockSprite.gameObject, !completed);
				}
		}
		
		
		/// <summary>
		/// Works the same way as ShowUnits, adding up the totals through CreateCommandIcons over
		/// every achievement.
		/// </summary>
		private void ShowCommands()
		{
				uint commandsTotal = 0;
				uint commandsUnlocked = 0;
		
				//go through saved achievements
				foreach (GPGAchievementMetadata googleAchievement in playServiceAchievements) {
						AchievementDefinition achievementDefinition = GetAchievementDefinitionByIdentifier(googleAchievement.achievementId).Value;
						
						
						bool completed = googleAchievement.state == 0;
						
						
						CreateCommandIcons(achievementDefinition, completed, ref commandsTotal, ref commandsUnlocked);
				}
				
				commandsLabel.text = commandsUnlocked.ToString() + "/" + commandsTotal.ToString();
				totalNumberLabel.text = commandsUnlocked.ToString() + "/" + commandsTotal.ToString();
				
		}
		
		/// <summary>
		/// Creates the Command icons
		/// Also calculates the total Command count and unlocked amount
		/// </summary>
		private void CreateCommandIcons(AchievementDefinition achievementDefinition, bool completed, ref uint commandsTotal, ref uint commandsUnlocked)
		{
				// Here too -1 means no command; every other id is counted, looked up and given a
				// row whose lock stays visible while the achievement is locked, with the sprite
				// taken from "Command Icons/" plus the definition's prefab.
				foreach (short unlockCommandId in achievementDefinition.unlockcommands) {
						if (unlockCommandId == -1)
								continue;
								
						commandsTotal++;
						if (completed)
								commandsUnlocked++;
								
						CommandDefinition commandDefinition = GetCommandDefinitionById((ushort)unlockCommandId).Value;
						
						
						
						GameObject itemGameObject = NGUITools.AddChild(archiveList.gameObject, listUnitCommandPrefab);
						
						UILabel nameLabel = itemGameObject.transform.Find("Name").GetComponent<UILabel>();
						nameLabel.text = commandDefinition.name;
						
						UISprite iconSprite = itemGameObject.transform.Find("Icon Holder/Icon").GetComponent<UISprite>();
						iconSprite.spriteName = "Command Icons/" + commandDefinition.prefab;
						resizeSprite(iconSprite);
						
						UISprite lockSprite = itemGameObject.transform.Find("Icon Holder/Lock").GetComponent<UISprite>();
						NGUITools.SetActive(lockSprite.gameObject, !completed);
						
						UILabel descriptionLabel = itemGameObject.transform.Find("Price").GetComponent<UILabel>();
						descriptionLabel.text = achievementDefinition.description;
						NGUITools.SetActive(lockSprite.gameObject, !completed);
				}
		}
		
		
		/// <summary>
		/// Appends achievements, then units, then commands into the same cleared list. Each step
		/// updates its own counter, and the shared total, which would otherwise show only the
		/// commands, is replaced with "-".
		/// </summary>
		private void ShowAll()
		{
				ShowAchievements();
				ShowUnits();
				ShowCommands();
				
				totalNumberLabel.text = "-";
		}
		
		/// <summary>
		/// Makes the sprite pixel perfect to get its native aspect, then scales it uniformly to fit
		/// inside the old box. For example, an old scale of (100, 50) and a native size of (200,
		/// 200) give ratios of 50/200 = 0.25 and 100/200 = 0.5; the smaller ratio is used, so the
		/// result is (50, 50).
		/// </summary>
		protected void resizeSprite(UISprite sprite)
		{
				//We need to know the old scale of these sprites
				Vector3 oldScale = sprite.transform.localScale;
			
				//Make sprite pixel perfect so it has correct scale ratio
				sprite.MakePixelPerfect();
			
				//Use our scaling by width or height independently
				sprite.transform.localScale *= Mathf.Min(oldScale.y / sprite.transform.localScale.y,
						oldScale.x / sprite.transform.localScale.x);
		}
		
		/// <summary>
		/// Searches linearly and returns the first definition whose googleidentifier equals the
		/// given id, or null when none matches; the other two lookups work the same way by numeric
		/// id.
		/// </summary>
		public AchievementDefinition? GetAchievementDefinitionByIdentifier(string googleIdentifier)
		{
				for (int i = 0; i < achievementDefinitions.Length; i++) {
						AchievementDefinition ach = achievementDefinitions [i];
				
						if (ach.googleidentifier == googleIdentifier) {
								return ach;
						}
				}
		
				return null;
		}
		
		public UnitDefinition? GetUnitDefinitionById(UInt16 id)
		{
				for (int i = 0; i < unitDefinitions.Length; i++) {
						UnitDefinition ud = unitDefinitions [i];
				
						if (ud.id == id) {
								return ud;
						}
				}
		
				return null;
		}
		
		public CommandDefinition? GetCommandDefinitionById(UInt16 id)
		{
				for (int i = 0; i < commandDefinitions.Length; i++) {
						CommandDefinition cd = commandDefinitions [i];
				
						if (cd.id == id) {
								return cd;
						}
				}
		
				return null;
		}
		
		/// <summary>
		/// Each of these button handlers raises its event only when a handler is attached, because
		/// raising a null event would throw.
		/// </summary>
		void BackButtonClick(GameObject go)
		{
				if (Back != null) {
						Back();
				}
		}
		
		void StatisticsButtonClick(GameObject go)
		{
				if (Back != null) {
						Back();
				}
		}
		
		void RankingsButtonClick(GameObject go)
		{
				if (Done != null) {
						Done();
				}
		}
		
		/// <summary>
		/// Leaves the view directly instead of through an event: it runs the back transition and
		/// loads the scene named FirstMenu.
		/// </summary>
		void MenuButtonClick(GameObject go)
		{
				TransitionController.TransitionBack();
				Application.LoadLevel("FirstMenu");
		}
		
		/// <summary>
		/// These handlers only set the filter; the state setter decides whether a rebuild starts.
		/// </summary>
		void ShowAllButtonClick(GameObject go)
		{
				this.state = State.All;
		}
		
		void ShowUnitsButtonClick(GameObject go)
		{
				this.state = State.Units;
		}
		
		void ShowCommandsButtonClick(GameObject go)
		{
				this.state = State.Commands;
		}
		
		void ShowAchievementsButtonClick(GameObject go)
		{
				this.state = State.Achievements;
		}
		
		/// <summary>
		/// The rebuild runs as a coroutine because Destroy removes the old rows only at the end of
		/// the frame, and waiting until then keeps the old rows out of Reposition's layout.
		/// </summary>
		IEnumerator ShowState()
		{
				archivePanel.ResetPosition();
			
				foreach (Transform child in archiveList.transform) {
						GameObject.Destroy(child.gameObject);
				}
			
				yield return new WaitForEndOfFrame();
			
				// A state value outside the four cases builds nothing and leaves the title
				// unchanged.
				if (_state == State.Achievements) {
						ShowAchievements();
						titleLabel.text = "ACHIEVEMENTS";
				} else if (_state == State.Units) {
						ShowUnits();
						titleLabel.text = "UNITS";
				} else if (_state == State.Commands) {
						ShowCommands();
						titleLabel.text = "COMMANDS";
				} else if (_state == State.All) {
						ShowAll();
						titleLabel.text = "ALL";
				}
		
				// Sets the background to a fixed scale, then the grid lays out the new rows and
				// the panel scrolls back to its start.
				archiveListBackground.transform.localScale = new Vector3(100, 100, 1);
				archiveList.Reposition();
				archivePanel.ResetPosition();
		}
}
