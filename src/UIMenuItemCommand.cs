/*
 * Menu entry for a command: Start builds the selector named by the command's selector string,
 * which is a location selector, a unit selector scoped by a layer mask, or a plain DragSelector
 * for any other value, then sets the icon, outline and cooldown sprites from the command and sizes
 * them. Deploying needs the entry inside the deployment area bounds and a successful selection;
 * the cooldown length comes from the command.
 */
using UnityEngine;

[AddComponentMenu("Evtabex/Interaction/Scroll Menu Item Command")]
[RequireComponent(typeof(BoxCollider))]

public class UIMenuItemCommand : UIMenuItem 
{
	public CommandDefinition commandDefinition;
	
	public GameObject unitSelectorPrefab;
	public GameObject locationSelectorPrefab;
	public AudioClip cooldownSound;
	
	GameController gameController;

	GameObject selectorGO;
	
	protected override void Start()
	{
		base.Start();
		
		gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

		if (commandDefinition.selector == "location")
		{
			selectorGO = Instantiate(locationSelectorPrefab) as GameObject;
			selectorGO.transform.parent = selectionIndicator.transform;
			selectorGO.transform.Reset();
			selector = selectorGO.GetComponent(typeof(ISelector)) as ISelector;
		}
		else if (commandDefinition.selector == "unit")
		{
			selectorGO = Instantiate(unitSelectorPrefab) as GameObject;
			selectorGO.transform.parent = selectionIndicator.transform;
			selectorGO.transform.Reset();
			
			// Create selector
			int mask = gameController.unitLayersMask;
			// With unit layers 0b1110 and own layer bit 0b0100, enemy-only commands XOR to 0b1010,
			// own-only commands AND to 0b0100, and a command allowing neither ends at 0.
			if (!commandDefinition.toenemyunit)
			{
				mask &= 1 << playerData.layer;
			}
			if (!commandDefinition.toownunit)
			{
				mask ^= 1 << playerData.layer;
			}
			
			UnitSelector selector = selectorGO.GetComponent<UnitSelector>();
			selector.scope = new UnitSelector.Scope(){
				playerLayer = playerData.layer,
				selectionLayerMask = mask, 
				radius = commandDefinition.radius,
				
				// Right now only instant commands have to be able to select moving targets.
				// this allows the gameobject defs to change stuff!
				ignoreModifiers = commandDefinition.instant,
				noStationary = commandDefinition.prefab == "charge" || 
							   commandDefinition.prefab == "fallback" || 
							   commandDefinition.prefab == "assault" ||
							   commandDefinition.prefab == "halt",
			};
			// this.selector is needed because the local UnitSelector variable shadows the
			// property.
			this.selector = selectorGO.GetComponent(typeof(ISelector)) as ISelector;
		}
		else
		{
			// Other selector values get a bare child object on this entry's layer carrying a
			// DragSelector.
			selectorGO = new GameObject();
			selectorGO.layer = this.gameObject.layer;
			selectorGO.transform.parent = this.transform;
			selectorGO.transform.Reset();
			selector = selectorGO.AddComponent<DragSelector>();
		}
		
		// Sprite names are the command's prefab fields under "Command Icons/".
		iconSprite.spriteName = "Command Icons/"+commandDefinition.prefab;
		outlineSprite.spriteName = "Command Icons/"+commandDefinition.prefabbackground;
		cooldownIcon.spriteName = "Command Icons/"+commandDefinition.prefabbackground;
		resizeSprite();
	}

	protected override void PlayCooldownSound()
	{
		AudioSource.PlayClipAtPoint(cooldownSound, Vector3.zero);
	}

	public override void ResetCooldown()
	{
		cooldownTimer = commandDefinition.cooldown;
	}

	public override float GetCoolDown()
	{
		return commandDefinition.cooldown;
	}
	
	public override void SetSelectorActive(bool state)
	{
		if (selectorGO != null)
		{
			NGUITools.SetActive(selectorGO, state);
		}
	}
	
	public override bool CanDeploy()
	{
		// Both tests must pass; the bounds are those captured in the base Start, tested against
		// this entry's world position.
		return deployementArea.Contains(transform.position) && selector.wasSelectionSuccessful();
	}

}
