/*
 * Shows a help screen where each topic button replaces the text of one scrollable label and sets a
 * heading label. Start finds the panel, label and background under this object, wires six buttons
 * and shows the welcome text. The menu button raises Done for the owner of the view. The tutorial
 * button logs an analytics event, removes leftover match objects and loads the tutorial scene. All
 * topic handlers follow the same order: reset the scroll, set the text, reset the background
 * scale, reset the scroll again and set the heading.
 */
using UnityEngine;
using System;

public class OthersHelp : MonoBehaviour, IView  
{
		/// <summary>
		/// helpText is the scrolling body under HelpScrollPanel, and insLabel is the heading naming
		/// the topic shown.
		/// </summary>
		UILabel helpText;
		UILabel insLabel;
		/// <summary>
		/// The panel and its stretched background are reset whenever the text changes, so the
		/// scroll area follows the new text length.
		/// </summary>
		UIDraggablePanel helpScrollPanel;
		UIStretch helpBack;

		public event Action Done;
		public event Action Back;
	
		void Start() {
				// Each child is found by a fixed name; a missing child makes Find return null, and
				// the next member access throws, which stops Start before any text is set.
				UIEventListener.Get(this.transform.Find("menubutton").gameObject).onClick += MenuButtonClick;
				UIEventListener.Get(this.transform.Find("tutorialbutton").gameObject).onClick += TutorialButtonClick;
				
				UIEventListener.Get(this.transform.Find("welcomebutton").gameObject).onClick += WelcomeButtonClick;
				UIEventListener.Get(this.transform.Find("gameplaybutton").gameObject).onClick += GameplayButtonClick;
				UIEventListener.Get(this.transform.Find("shoppingbutton").gameObject).onClick += ShoppingButtonClick;
				UIEventListener.Get(this.transform.Find("rankingsbutton").gameObject).onClick += RankingsButtonClick;
				// The Background is looked up under the panel, while the help text is found by its
				// path from this object.
				helpScrollPanel = this.transform.Find("HelpScrollPanel").GetComponent<UIDraggablePanel>();
				helpBack = helpScrollPanel.transform.Find("Background").GetComponent<UIStretch>();
				helpText = this.transform.Find("HelpScrollPanel/Help Text").GetComponent<UILabel>();
		
				// This is the same text the Welcome button restores, so opening the screen and
				// pressing Welcome show the same thing.
				helpText.text = "\n\n" +
						"Tap 'Play Tutorial' button below to play the tutorial battle.\n" +
						" \n" +
						"MAIN MENU \n" +
						" \n" +
						"Start: goes to battle and campaign selection screen \n" +
						" \n" +
						"Help: this page \n" +
						" \n" +
						"Rankings: check your rankings against other players \n" +
						" \n" +
						"Store: check upcoming add-ons to Assault Wave \n" +
						" \n" +
						"Other games: check other available games \n" +
						" \n" +
						"Login to Game Center: login to enable achievements \n" +
						" \n" +
						"GAME MENU \n" +
						" \n" +
						"Choose what kind of game you want to play. \n" +
						" \n" +
						"SINGLE PLAYER \n" +
						" \n" +
						"Quick Play: randomly determined battle \n" +
						" \n" +
						"Resume Campaign: resumes the current ongoing Campaign \n" +
						" \n" +
						"New Campaign: start a new Campaign. Replaces any ongoing Campaign. \n" +
						" \n" +
						"Single Battle: choose a side and a single battle \n" +
						" \n" +
						"PLAYER VS PLAYER \n" +
						" \n" +
						"On Device Duel: play 1 vs 1 battle on same device \n" +
						" \n" +
						"Online Duel: connect to Game Center and play 1 vs 1 Online battle. Gain Battle Points for certain nation (e.g. US or Germany) to unlock their Units. Commands are unlocked for all available Nations.\n" +
						" \n" +
						"Battle Points from all battles you have played are calculated together (e.g. you have won 1 times and gained 70 BP's, and have been defeated once and gained 20 BP's = your total score is 90 BP's).\n" +
						" \n" +
						"To see all unlockable content, go to: Main Menu > Rankings > Achievements to check how many Battle Points are needed for each unlockable Unit and Command.\n" +
						" \n" +
						"In Select Units & Command screen, before any online battle, tap any Unit or Command that shows a lock icon: you'll see how many Battle Points you need to gain to unlock it.\n" +
						" \n" +
						" \n" +
						" \n";
		
				// Starts on the Welcome heading to match the text just set.
				insLabel = this.transform.Find("Instruction Label").GetComponent<UILabel>();
				insLabel.text = "Welcome";
		}
	
	
		/// <summary>
		/// Destroys the first MatchData, the first MatchSetup and the first object tagged
		/// Communication, skipping any that is absent. FindGameObjectWithTag returns one object, so
		/// only one tagged object is removed per call. It is called only from TutorialButtonClick,
		/// right before the tutorial scene is loaded.
		/// </summary>
		private void Cleanup()
		{
				MatchData matchData = (MatchData)FindObjectOfType(typeof(MatchData));
				if (matchData != null)
						Destroy(matchData.gameObject);
		
		
				MatchSetup matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
				if (matchSetup != null)
						Destroy(matchSetup.gameObject);
		
		   
				GameObject commObject = GameObject.FindGameObjectWithTag("Communication");
				if (commObject != null)
						GameObject.Destroy(commObject);
		}
	
		/// <summary>
		/// Raises Done only when a handler is attached; this handler does not change scene itself.
		/// </summary>
		void MenuButtonClick(GameObject go)
		{
				if (Done != null) {
						Done();
				}
		}
		
		void TutorialButtonClick(GameObject go)
		{
				// The event is logged and the match objects are removed while this scene is still
				// loaded; LoadLevel comes last.
				FlurryAndroid.logEvent("HelpTutorial", false);
			
				Cleanup();
				Application.LoadLevel("TutorialPlay");
		}
		
		/// <summary>
		/// Restores the opening text and the Welcome heading after another topic has been shown.
		/// </summary>
		void WelcomeButtonClick(GameObject go)
		{	 
		   
				// The first reset moves the panel back to its start before the new text replaces
				// the old.
				helpScrollPanel.ResetPosition();
				helpText.text =
				"\n\n" +
				"Tap 'Play Tutorial' button below to play the tutorial battle.\n" +
						" \n" +
						"MAIN MENU \n" +
						" \n" +
						"Start: goes to battle and campaign selection screen \n" +
						" \n" +
						"Help: this page \n" +
						" \n" +
						"Rankings: check your rankings against other players \n" +
						" \n" +
						"Store: check upcoming add-ons to Assault Wave \n" +
						" \n" +
						"Other games: check other available games \n" +
						" \n" +
						"Login to Game Center: login to enable achievements \n" +
						" \n" +
						"GAME MENU \n" +
						" \n" +
						"Choose what kind of game you want to play. \n" +
						" \n" +
						"SINGLE PLAYER \n" +
						" \n" +
						"Quick Play: randomly determined battle \n" +
						" \n" +
						"Resume Campaign: resumes the current ongoing Campaign \n" +
						" \n" +
						"New Campaign: start a new Campaign. Replaces any ongoing Campaign. \n" +
						" \n" +
						"Single Battle: choose a side and a single battle \n" +
						" \n" +
						"PLAYER VS PLAYER \n" +
						" \n" +
						"On Device Duel: play 1 vs 1 battle on same device \n" +
						" \n" +
						"Online Duel: connect to Game Center and play 1 vs 1 Online battle. Gain Battle Points for certain nation (e.g. US or Germany) to unlock their Units. Commands are unlocked for all available Nations.\n" +
						" \n" +
						"Battle Points from all battles you have played are calculated together (e.g. you have won 1 times and gained 70 BP's, and have been defeated once and gained 20 BP's = your total score is 90 BP's).\n" +
						" \n" +
						"To see all unlockable content, go to: Main Menu > Rankings > Achievements to check how many Battle Points are needed for each unlockable Unit and Command.\n" +
						" \n" +
						"In Select Units & Command screen, before any online battle, tap any Unit or Command that shows a lock icon: you'll see how many Battle Points you need to gain to unlock it.\n" +
						" \n" +
						" \n" +
						" \n";
		 
				// The background gets a fixed scale, and the panel is then reset again so its
				// position is computed with the new text in place.
				helpBack.transform.localScale = new Vector3(100,100,1);
				helpScrollPanel.ResetPosition();
						
				insLabel.text = "Welcome";
		}
		
		
		
		/// <summary>
		/// Shows the command reference under the heading Commands, using the same steps as the
		/// welcome topic.
		/// </summary>
		void GameplayButtonClick(GameObject go)
		{
				helpScrollPanel.ResetPosition();
				helpText.text =
				"\n\n" +
				"COMMANDS\n" +
				"\n" +
				"Issue Commands to your on or enemy units to affect the battle. Note that you cant issue more than one Command at a time to any unit, with the exception of direct attacks against targets (Mortar, Artillery Strike and Air Strike). If an enemy has issued a Command to his Unit, you are able to issue your own Command to that same Unit.\n" +
						"\n" +
						"The different commands and their effects are:\n" +
						"\n" +
						"* Charge *\n" +
						"\n" +
						"Target: Own Unit\n" +
						"\n" +
						"Increases the movement speed of the selected Unit temporarily.\n" +
						"\n" +
						"Tips: Use to capture Victory Locations fast, or to bring a Unit faster to the frontline. Unit does not move if it is engaged in a battle.\n" +
						"\n" +
						"* Halt *\n" +
						"\n" +
						"Target: Own or Enemy Unit\n" +
						"\n" +
						"Stop the movement of own or enemy unit temporarily.\n" +
						"\n" +
						"Tips: E.g. use to prevent an enemy from conquering a Victory Location, or slow down a powerful unit to gain time to destroy other frontline units.\n" +
						"\n" +
						"* First Aid *\n" +
						"\n" +
						"Target: Own Unit\n" +
						"\n" +
						"Description: Heals the selected Unit, if it has lost health.\n" +
						"\n" +
						"Tips: Heal the Unit that you need most in the current battle situation; e.g sometimes an infantry is of more value to you than a tank destroyer.\n" +
						"\n" +
						"* Mortar *\n" +
						"\n" +
						"Target: Area\n" +
						"\n" +
						"Description: Moderate damage to all Units (including your own) within the target area for a short duration.\n" +
						"\n" +
						"Tips: Especially good against soft targets like infantry. Dont fire too close to your own Units.\n" +
						"\n" +
						"* Artillery Strike *\n" +
						"\n" +
						"Target: Area\n" +
						"\n" +
						"Description: Great deal of damage to all Units (including your own) within the target area for a short duration.\n" +
						"\n" +
						"Tips: Especially good against soft targets like infantry. Use couple of times to determine the area effect, dont fire too close to your own Units.\n" +
						"\n" +
						"* Rapid Fire *\n" +
						"\n" +
						"Target: Own Unit\n" +
						"\n" +
						"Description: Increased the firing speed and damage of your own selected Unit temporarily.\n" +
						"\n" +
						"Tips: Issue to a unit that is already engaged in a battle.\n" +
						"\n" +
						"* Fall Back *\n" +
						"\n" +
						"Target: Own or Enemy Unit\n" +
						"\n" +
						"Description: Forces the selected Unit to move to opposite direction.\n" +
						"\n" +
						"Tips: E.g. use to prevent an enemy from conquering a Victory Location, to slow down a powerful unit to gain time to destroy other frontline units, or to withdraw your solitary surviving unit to regroup with reinforcements.\n" +
						"\n" +
						"* Air Strike *\n" +
						"\n" +
						"Target: Enemy Unit\n" +
						"\n" +
						"Description: Massive damage to the selected enemy Unit.\n" +
						"\n" +
						"Tips: Target the strongest enemy Unit.\n" +
						"\n" +
						"* Sabotage *\n" +
						"\n" +
						"Target: Enemy Unit\n" +
						"\n" +
						"Description: Prevent single enemy Unit from firing for a short duration.\n" +
						"\n" +
						"Tips: Target a Unit that is firing at you already.\n" +
						"\n" +
						"* Assault *\n" +
						"\n" +
						"Target: Own Unit\n" +
						"\n" +
						"A single own unit moves and fires at the same time\n" +
						"\n" +
						"Tips:  Use to move forwards to capture Victory Location while under enemy fire.\n" +
						"\n" +
						"* Clear *\n" +
						"\n" +
						"Target: Own or Enemy Unit\n" +
						"\n" +
						"Clears any command previously added to a single unit (own or enemy)\n" +
						"\n" +
						"Tips:  Use to clear a negative Command an enemy has placed on your unit, or a boost that enemy has placed on his own unit.\n" +
						"\n" +
						"* Cover fire *\n" +
						"\n" +
						"Target: Own Unit\n" +
						"\n" +
						"Own unit changes target after each shot. Rate of fire increased, damage against target decreased.\n" +
						"\n" +
						"Tips: Use when it's possible to engage several enemy units at once.\n" +
						"\n" +
						"\n" +
						"\n";
				
				// The background scale and second reset are the same as in the other topics, so
				// switching topics always starts at the top of the new text.
				helpBack.transform.localScale = new Vector3(100,100,1);
				helpScrollPanel.ResetPosition();
						
				insLabel.text = "Commands";
		}
		
		/// <summary>
		/// Shows the collectables text under the heading Collectables, using the same reset, text,
		/// scale and heading steps.
		/// </summary>
		void ShoppingButtonClick(GameObject go)
		{
				helpScrollPanel.ResetPosition();
				helpText.text =
				"\n\n" +
				"COLLECTABLES \n" +
				"\n" +
				"* Rapid Fire *\n" +
						"\n" +
						"Description: When collected, Unit gains a temporary increase in firing speed and damage.\n" +
						"\n" +
						"Tips: Plan which Unit will collect the Rapid Fire, and preferably just before entering combat.\n" +
						"\n" +
						"* First Aid *\n" +
						"\n" +
						"Description: When collected, Unit is healed (if damaged).\n" +
						"\n" +
						"Tips: Even when your Unit does not need healing, it might be wise to collect and deny the enemy an access to First Aid.\n" +
						"\n" +
						"* Charge *\n" +
						"\n" +
						"Description: When collected, Unit temporarily moves faster. If Unit is engaged in combat, it does not move.\n" +
						"\n" +
						"Tips: If you deploy a fast and a slow Unit, try to reach the Charge Command to keep up the speed with the fast Unit in order to move in unison.\n" +
						" \n" +
						" \n" +
						" \n" +
						"";
				
				// The background gets the same fixed scale, and the panel is reset again after the
				// shorter text is in place.
				helpBack.transform.localScale = new Vector3(100,100,1);
				helpScrollPanel.ResetPosition();
						
				insLabel.text = "Collectables";
		}
		
		/// <summary>
		/// Shows the tactical tips text under the heading Tips; unlike the other topics, this text
		/// starts without two blank lines.
		/// </summary>
		void RankingsButtonClick(GameObject go)
		{
				helpScrollPanel.ResetPosition();
				helpText.text =
				"TACTICAL TIPS\n" +
				"\n" +
				"* Terrain *\n" +
						"\n" +
						"Use terrain for advantage: Forest, ruins and bocage give you protection against incoming fire. On the roads the Units move faster.\n" +
						"\n" +
						"* Infantry vs Tank Destroyers *\n" +
						"\n" +
						"Infantry units are very effective against Tank Destroyers.\n" +
						"\n" +
						"* Units do not go through other Units *\n" +
						"\n" +
						"Unit's won't move through other Units. If you e.g. issue a Fall Back command to enemy Unit, any and all Units moving along the same path are stalled. This way you can create nice groups to target with area Commands like Arty Strike or Mortar.\n" +
						"\n" +
						"* Decoy Unit *\n" +
						"\n" +
						"It's sometimes wise to deploy a Unit that draws fire (e.g. Armored Car) from Tanks and Tank Destroyers, and to have your own Tanks and Tank Destroyers firing at the enemy at same time.\n" +
						" \n" +
						" \n" +
						" \n";
				
				// Ends with the same background scale and second reset as every other topic.
				helpBack.transform.localScale = new Vector3(100,100,1);
				helpScrollPanel.ResetPosition();
						
				insLabel.text = "Tips";
		}
}
