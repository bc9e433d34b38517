using UnityEngine;


public class UIPlayerHUD : MonoBehaviour, IGameCommander, IPlayerHUD {
	public event PlayerUnitDeployDelegate OnUnitDeploy;
	public event PlayerCommandDeployDelegate OnCommandDeploy;

	/// <summary>
	/// Gets the menu.
	/// </summary>
	/// <value>The menu.</value>
	public UIScrollMenu menu {
		get;
		private set;
	}
	/// <summary>
	/// Gets the deployement area.
	/// </summary>
	/// <value>The deployement area.</value>
	public UIDeployementArea deployementArea {
		get;
		private set;
	}
	/// <summary>
	/// Gets the battle points counter.
	/// </summary>
	/// <value>The battle points counter.</value>
	public UIFilledSprite battlePointsCounter {
		get;
		private set;
	}
	/// <summary>
	/// Gets the battle points label.
	/// </summary>
	/// <value>The battle points label.</value>
	public UILabel battlePointsLabel {
		get;
		private set;
	}
	/// <summary>
	/// Gets the deploy line.
	/// </summary>
	/// <value>The deploy line.</value>
	public UISprite deployLine {
		get;
		private set;
	}

	private UISprite glowEffect;
	private UISprite victoryLabel;

	///
	/// The player.
	/// 
	[HideInInspector]
	public Player player;
	private PlayerData playerData;
	private MatchData matchData;

	/// Has the layout of the current HUD to be flipped?
	public bool sideFlip;

	bool paused = false;

	/// <summary>
	/// Starts at uint.MaxValue so the first Update always differs from the real total and draws the
	/// bar and label once.
	/// </summary>
	uint lastBattlepoints = uint.MaxValue;
	/// <summary>
	/// A negative value means the victory threshold has not been crossed yet; it is set once and
	/// never reset, so the flash timing keeps counting even if points later drop below the
	/// threshold.
	/// </summary>
	float startTime = -1;

	void Start() {
		// Store local references
		playerData = player.data;
		matchData = (MatchData)FindObjectOfType(typeof(MatchData));

		// Find child game objects
		menu = GetComponentInChildren<UIScrollMenu>();
		deployementArea = GetComponentInChildren<UIDeployementArea>();
		Transform battlepointsTransform = transform.Find("BattlePoints");
		battlePointsCounter = battlepointsTransform.GetComponentInChildren<UIFilledSprite>();
		battlePointsLabel = battlepointsTransform.GetComponentInChildren<UILabel>();
		deployLine = transform.Find("DeployLine").GetComponent<UISprite>();
		glowEffect = transform.Find("BattlePoints/Glow Effect").GetComponent<UISprite>();
		victoryLabel = transform.Find("BattlePoints/Victory Text").GetComponent<UISprite>();

		// Reset victory label alpha
		victoryLabel.color = Color.clear;

		// Set nation icon to bar
		UISprite nationIcon = battlepointsTransform.Find("Side Icon Holder/Side Icon").GetComponent<UISprite>();
		nationIcon.spriteName = playerData.nation.scorebaricon;
		nationIcon.color = player.sideColor;	

		// Hud position and scale
		transform.localScale = sideFlip ?
			DirectionUtil.GetUIScale(DirectionUtil.GetOpposite(playerData.direction)) : 
			DirectionUtil.GetUIScale(playerData.direction);
		UIAnchor.Side side = sideFlip ?
			DirectionUtil.GetSide(DirectionUtil.GetOpposite(playerData.direction)) :
			DirectionUtil.GetSide(playerData.direction);

		// Only Bottom places the HUD below the centre; every other side puts it at +512.
		if (side == UIAnchor.Side.Bottom) {
			transform.localPosition = new Vector3(0, -512, 0);
		} else {
			transform.localPosition = new Vector3(0, 512, 0);
		}

		// pass along player data to menu
		menu.playerData = playerData;
		menu.matchData = matchData;
	}

	void OnPauseGame() {
		paused = true;
	}

	void OnResumeGame() {
		paused = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Update battle points counter and label
		if (player.summary.battlepoints != lastBattlepoints) {
			lastBattlepoints = player.summary.battlepoints;

			// Fill is the fraction of the map's target reached, e.g. 35 of 50 points gives 0.7; a
			// map target of zero would give infinity or NaN here.
			float battlepointsFillAmount = (float)player.summary.battlepoints / (float)matchData.CurrentMapDefinition.battlepoints;
			battlePointsCounter.fillAmount = battlepointsFillAmount;
			battlePointsLabel.text = "[B24B1B]" + player.summary.battlepoints + "[-] / [009618]" + matchData.CurrentMapDefinition.battlepoints + "[-]";
			
			// The glow sits at the fill edge: with the bar at x=100, width 400 and fill 0.5, it
			// lands at x=300.
			float battlepointsGlowX = Mathf.Lerp(
				battlePointsCounter.transform.localPosition.x,
				battlePointsCounter.transform.localPosition.x + battlePointsCounter.transform.localScale.x,
				battlepointsFillAmount
			);
			Vector3 battlepointsGlowPosition = glowEffect.transform.localPosition;
			battlepointsGlowPosition.x = battlepointsGlowX;
			glowEffect.transform.localPosition = battlepointsGlowPosition;

			Vector3 battlepointsLabelPosition = battlePointsLabel.transform.localPosition;
			// The label follows the glow but is clamped by half its scaled width on each side, so
			// it never overhangs either end of the bar.
			battlepointsLabelPosition.x = Mathf.Clamp(
				battlepointsGlowX,
				battlePointsCounter.transform.localPosition.x + battlePointsLabel.relativeSize.x * battlePointsLabel.transform.localScale.x * 0.5f,
				battlePointsCounter.transform.localPosition.x + battlePointsCounter.transform.localScale.x - battlePointsLabel.relativeSize.x * battlePointsLabel.transform.localScale.x * 0.5f
			);
			battlePointsLabel.transform.localPosition = battlepointsLabelPosition;
		}

		// Update victory label visibility
		if (player.summary.battlepoints > (float)matchData.CurrentMapDefinition.battlepoints * 0.7f) {
			// Remember when the threshold was first crossed
			if (startTime < 0) {
				startTime = Time.time;
			}

			// Unsigned subtraction; points past the map target count as the target, so it cannot
			// wrap to a huge value.
			uint diff = matchData.CurrentMapDefinition.battlepoints - System.Math.Min(player.summary.battlepoints, matchData.CurrentMapDefinition.battlepoints);
			// Progress is the remaining share of the last 30 percent: with a target of 100 and 85
			// points, diff is 15 and progress is 0.5.
			float progress = diff / ((float)matchData.CurrentMapDefinition.battlepoints * 0.3f);

			Color col = Color.white;
			// The sine's frequency rises as the player nears the target, so the label flashes
			// faster; the clamp hides the negative half of each wave.
			col.a = Mathf.Clamp01(Mathf.Sin((1 - progress) * Mathf.PI * 4 * (Time.time - startTime)));
			victoryLabel.color = col;
		}
	}

	public void DeployDrop(UIMenuItem uiMenuItem) {
		// Drops are ignored while paused, during cooldown, for items owned by another player, or
		// when the selector reports no valid selection.
		if (paused || uiMenuItem.cooldown || uiMenuItem.playerData.id != playerData.id || !uiMenuItem.selector.wasSelectionSuccessful()) {
			return;
		}

		if (uiMenuItem is UIMenuItemUnit) {
			UIMenuItemUnit unitMenuItem = uiMenuItem as UIMenuItemUnit;

			if (OnUnitDeploy != null) {
				OnUnitDeploy(playerData, unitMenuItem.unitDefinition, uiMenuItem.selector);
			}

			// Go over the existing menu items for a unit of this type and force the cooldown.
			System.Collections.Generic.List<UIMenuItemUnit> existingUnitItems = menu.getMenuItemUnitsByDefinitionId(unitMenuItem.unitDefinition.id);
			// Every copy of this unit type is reset, including the duplicates made when the
			// scrolling menu doubles its list.
			foreach (UIMenuItemUnit item in existingUnitItems) {
				item.ResetCooldown();
			}
		} else if (uiMenuItem is UIMenuItemCommand) {
			UIMenuItemCommand commandMenuItem = uiMenuItem as UIMenuItemCommand;

			if (OnCommandDeploy != null) {
				OnCommandDeploy(playerData, commandMenuItem.commandDefinition, uiMenuItem.selector);
			}

			// Go over the existing menu items for a command of this type and force the cooldown.
			System.Collections.Generic.List<UIMenuItemCommand> existingCommandItems = menu.getMenuItemCommandsByDefinitionId(commandMenuItem.commandDefinition.id);
			// Every copy of this command type is reset, including the duplicates made when the
			// scrolling menu doubles its list.
			foreach (UIMenuItemCommand item in existingCommandItems) {
				item.ResetCooldown();
			}
		}
	}

	/// <summary>
	/// Gets the game object.
	/// </summary>
	/// <value>The game object.</value>
	GameObject IPlayerHUD.gameObject {
		get { return gameObject; }
	}
}
