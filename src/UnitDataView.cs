using UnityEngine;

public class UnitDataView : MonoBehaviour
{
	private UILabel  damageHard;
	private UILabel  damageSoft;
	private UILabel  cooldown;
	public  UILabel  description;
	private UILabel  health;
	private UISprite image;
	private UILabel  namelabel;
	private UILabel  rof;
	private UILabel  speed;
	private UILabel  type;
	private UISprite powerSprite;
	
	private float damageCompare;
	private string powerSpriteName;
	
	private UILabel shortName;
	
	void Awake ()
	{	
		// Each child must exist under exactly these names. Note that the rate label is the child
		// called "Range Soft".
		damageHard  = transform.Find("Damage Hard").GetComponent<UILabel>();
		damageSoft  = transform.Find("Damage Soft").GetComponent<UILabel>();
		cooldown    = transform.Find("Deployment").GetComponent<UILabel>();
		description = transform.Find("Description").GetComponent<UILabel>();
		health      = transform.Find("Hitpoints").GetComponent<UILabel>();
		image       = transform.Find("Image").GetComponent<UISprite>();
		namelabel   = transform.Find("Name").GetComponent<UILabel>();
		rof         = transform.Find("Range Soft").GetComponent<UILabel>();
		speed       = transform.Find("Speed").GetComponent<UILabel>();
		type		= transform.Find("Type Name").GetComponent<UILabel>();
		shortName	= transform.Find("Short Name").GetComponent<UILabel>();
		powerSprite = transform.Find("PowerIcon").GetComponent<UISprite>();
	}
	
	private UnitDefinition definition;
	
	public UnitDefinition Definition {
		get {
			return definition;
		}
		
		set {
			definition = value;
			
			// localized text inside the Short Name label
			shortName.text = Localization.Localize("shortname" + definition.id);
			
			// format numbers inside the Damage Hard label
			damageHard.text = definition.damagevshardtarget.ToString();
			
			// format numbers inside the Damage Soft label
			damageSoft.text = definition.damagevssofttarget.ToString();
			
			// format numbers inside the Cooldown label
			cooldown.text = definition.cooldown.ToString() + " s";
			
			// localized text inside the Description label
			description.text = Localization.Localize("description" + definition.id);
			
			// format numbers inside the Health label
			health.text = definition.health.ToString() ;
			
			// sets the sprite of the Image component
			image.spriteName = definition.prefab;
			
			// localized text inside the Name label
			namelabel.text =  Localization.Localize("name" + definition.id);
			
			// localized rating inside the Rate label
			if(definition.rofrateoffirepersecond <= 0.30f)
				rof.text = Localization.Localize("unitcommanddisplay5");
			else if(definition.rofrateoffirepersecond > 0.30f && definition.rofrateoffirepersecond < 0.40)
				rof.text = Localization.Localize("unitcommanddisplay6");
			else if(definition.rofrateoffirepersecond >= 0.4)
				rof.text = Localization.Localize("unitcommanddisplay7");
			
			// Any nation other than GE or US leaves the previous icon in place.
			if(definition.nation == "GE")
				powerSprite.spriteName = "ge_icon";
			else if(definition.nation == "US")
				powerSprite.spriteName = "us_icon";
			
			// localized rating inside the Speed label
			
			if(definition.movement <= 0.10)
				speed.text = Localization.Localize("unitcommanddisplay12");
			else if(definition.movement > 0.10 && definition.movement <= 1.21)
				speed.text = Localization.Localize("unitcommanddisplay5");
			else if(definition.movement > 1.21 && definition.movement < 1.50)
				speed.text = Localization.Localize("unitcommanddisplay6");
			else if(definition.movement >= 1.50)
				speed.text = Localization.Localize("unitcommanddisplay7");
			
			// localized text inside the Unit Type label
			type.text = Localization.Localize("typename" + definition.id);
			
			image.MakePixelPerfect();
			// This setter runs every time Definition is assigned, but the halving does not compound:
			// MakePixelPerfect resets the scale first, so assigning twice still gives half the native size.
			image.transform.localPosition = new Vector3 (image.transform.localPosition.x ,image.transform.localPosition.y ,-0.5f );
			image.transform.localScale *= 0.5f;
		}
	}
	
}
