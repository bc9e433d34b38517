/*
 * Scroll-menu entry that deploys one unit type. Start finds the match data and game controller,
 * labels the item from the unit definition, and builds a child object carrying a DragSelector.
 * That selector is scoped to the player's layer, the unit's size and a movement vector. Cooldown
 * length comes from the unit definition, and deployment needs both the item's position and the
 * selector's result.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Evtabex/Interaction/Scroll Menu Item Unit")]
public class UIMenuItemUnit : UIMenuItem {

    public UnitDefinition unitDefinition;
    public UILabel shortnameLabel;
    public AudioClip tankCooldownSound;
    public AudioClip infantryCooldownSound;

    private MatchData matchData;
    private GameController gameController;
    private GameObject selectorGO;

    protected override void Start() {
        base.Start();
        matchData = (MatchData) FindObjectOfType(typeof(MatchData));
        // Throws in Start if no object carries the GameController tag, because GetComponent is
        // then called on null.
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        shortnameLabel = transform.Find("Shortname Label").GetComponent<UILabel>();
        shortnameLabel.text = unitDefinition.shortname.ToString();

        // The selector child shares this item's layer and is parented under it, so it moves with
        // the item.
        selectorGO = new GameObject();
        selectorGO.layer = this.gameObject.layer;
        selectorGO.transform.parent = this.transform;
        selectorGO.transform.Reset();
        DragSelector dragSelector = selectorGO.AddComponent<DragSelector>();

        dragSelector.scope = new DragSelector.Scope() {
            playerLayer = playerData.layer,
            selectionLayerMask = gameController.unitLayersMask,
            size = gameController.GetUnitSizeByDefinitionId(unitDefinition.id),
            movementVector = DirectionUtil.GetVector(playerData.direction, matchData.mapDirection)
        };

        selector = dragSelector;

        iconSprite.spriteName = "Unit Icons/" + unitDefinition.prefab;
        cooldownIcon.spriteName = "Unit Icons/icon_whiteborders";

        resizeSprite();
    }

    protected override void PlayCooldownSound() {
        // Only the exact strings Infantry and Stationary pick the infantry clip; every other type,
        // including a differently cased one, plays the tank clip.
        if(unitDefinition.type == "Infantry" || unitDefinition.type == "Stationary") {
            AudioSource.PlayClipAtPoint(infantryCooldownSound, Vector3.zero);
        } else {
            AudioSource.PlayClipAtPoint(tankCooldownSound, Vector3.zero);
        }
    }

    public override void ResetCooldown() {
        cooldownTimer = unitDefinition.cooldown;
    }

    public override float GetCoolDown() {
        return unitDefinition.cooldown;
    }
	
	public override void SetSelectorActive(bool state) {
        // selectorGO is created only in Start, so calls made before Start do nothing.
        if(selectorGO != null) {
            NGUITools.SetActive(selectorGO, state);
        }
    }

	public override bool CanDeploy(){
		// Both checks must pass; because of short-circuiting, the selector is not queried when the
		// item is outside the deployment area.
		return this.deployementArea.Contains( transform.position ) && selector.wasSelectionSuccessful();
	}
}
