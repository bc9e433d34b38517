using UnityEngine;

public class CommandDataView : MonoBehaviour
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
	
	void Awake ()
	{
		// Each child must exist under exactly these names. A missing one throws here, and then
		// every Definition set fails.
		damageHard  = transform.Find("Damage Hard").GetComponent<UILabel>();
		damageSoft  = transform.Find("Damage Soft").GetComponent<UILabel>();
		cooldown    = transform.Find("Deployment").GetComponent<UILabel>();
		description = transform.Find("Description").GetComponent<UILabel>();
		health      = transform.Find("Health").GetComponent<UILabel>();
		image       = transform.Find("Image").GetComponent<UISprite>();
		namelabel   = transform.Find("Name").GetComponent<UILabel>();
		rof         = transform.Find("Rate").GetComponent<UILabel>();
		speed       = transform.Find("Speed").GetComponent<UILabel>();
	}
	
	private CommandDefinition definition;
	
	public CommandDefinition Definition {
		get {
			return definition;
		}
		
		set {
			definition = value;

			// These three strikes are matched by their display name. Their damage values are shown
			// as raw numbers, while every other command's values are treated as fractional bonuses
			// and shown as percentages.
			if( definition.name == "Arty Strike!" || definition.name == "Air Strike!" || definition.name == "Mortar!" ) {
				// format numbers inside the Damage Hard label
				damageHard.text = definition.damhard.ToString();
				
				// format numbers inside the Damage Soft label
				damageSoft.text = definition.damsoft.ToString();
				
				// format numbers inside the Cooldown label
				cooldown.text = definition.cooldown.ToString() + " s";
				
				// localized text inside the Description label
				description.text = Localization.Localize("commanddescription" + definition.id);
				
				// format numbers inside the Health label
				health.text = "+ " + (definition.health * 100).ToString() + "%";
				
				// sets the sprite of the Image component
				image.spriteName = "Command Icons/" + definition.prefab;
				
				// localized text inside the Name label
				namelabel.text =  Localization.Localize("commandname" + definition.id);
				
				// format numbers inside the Rate label
				rof.text = "+ " + (definition.rof * 100).ToString() + "%";
				
				// format numbers inside the Speed label
				speed.text = "+ " + (definition.mov * 100).ToString() + "%";
			} else {
				// format numbers inside the Damage Hard label
				if (definition.damhard > 0) {
	            	// A positive bonus gets a leading "+ ". For example, 0.25 shows "+ 25%", while
	            	// 0 or a negative value shows just the number, such as "-10%".
	            	damageHard.text = "+ " + (definition.damhard * 100).ToString() + "%";
					
					// format numbers inside the Damage Soft label
	            	damageSoft.text = (definition.damsoft > 0 ? "+ " : "") + (definition.damsoft * 100).ToString() + "%";
	        	} else {
	            	damageHard.text = (definition.damhard * 100).ToString() + "%";
					
					// format numbers inside the Damage Soft label
	            	damageSoft.text = (definition.damsoft > 0 ? "+ " : "") + (definition.damsoft * 100).ToString() + "%";
	        	}
	        	
				// format numbers inside the Cooldown label
				cooldown.text = definition.cooldown.ToString() + " s";
				
				// localized text inside the Description label
				description.text = Localization.Localize("commanddescription" + definition.id);
				
				// format numbers inside the Health label
				health.text = "+ " + (definition.health * 100).ToString() + "%";
				
				// sets the sprite of the Image component
				image.spriteName = "Command Icons/" + definition.prefab;
				
				// localized text inside the Name label
				namelabel.text =  Localization.Localize("commandname" + definition.id);
				
				// format numbers inside the Rate label
				rof.text = "+ " + (definition.rof * 100).ToString() + "%";
				
				// format numbers inside the Speed label
				speed.text = "+ " + (definition.mov * 100).ToString() + "%";
			}
			
			// This is run after the sprite name changes so the icon matches the new sprite's
			// native size.
			image.MakePixelPerfect();
		}
	}
}
