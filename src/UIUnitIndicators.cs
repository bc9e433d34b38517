/*
 * Keeps a unit's overhead indicators (command icons, health bar, cover marker, side icon and short
 * name) in step with game state. Awake caches the child widgets by path. Start tints the side icon
 * and name with sideColor, so that field must be assigned before Start runs. The public setters
 * then update single widgets on demand.
 */
using UnityEngine;

public class UIUnitIndicators : MonoBehaviour {

	private UISprite ownCommandSprite;
	private UISprite enemyCommandSprite;
	private UISprite cover;
	private UIFilledSprite healthSprite;
	private UISprite powerSprite;
	private UISprite sideSprite;
	private UILabel shortName;
	
	private float damageCompare;
	
	private string powerSpriteName;
	
	/// <summary>
	/// The side color.
	/// </summary>
	[HideInInspector]
	public Color sideColor;
	
	
	void Awake() {
		ownCommandSprite = transform.Find("Own command").GetComponent<UISprite>();
		enemyCommandSprite = transform.Find("Enemy command").GetComponent<UISprite>();
		healthSprite = transform.Find("Health").GetComponent<UIFilledSprite>();
		shortName = transform.Find("Short Name").GetComponent<UILabel>();
		cover = transform.Find("Cover indicator").GetComponent<UISprite>();
		sideSprite = transform.Find("Sideholder/Side").GetComponent<UISprite>();
	}
	
	void Start () {
		sideSprite.color = sideColor;
		sideSprite.MakePixelPerfect();
		
		// set short name color
		shortName.color = sideColor;
	}
	
	public void setOwnCommandIndicator(string indicator) {
		if (indicator == ownCommandSprite.spriteName) {
			return;
		}
		
		// The sprite is shown only for a non-empty indicator while this object is itself active;
		// an empty indicator hides it.
		NGUITools.SetActive(ownCommandSprite.gameObject, indicator != string.Empty && NGUITools.GetActive(this.gameObject));
		ownCommandSprite.spriteName = "Command Icons/" + indicator;
		ownCommandSprite.MakePixelPerfect();
	}
	
	public void setEnemyCommandIndicator(string indicator) {
		if (indicator == enemyCommandSprite.spriteName) {
			return;
		}
		
		NGUITools.SetActive(enemyCommandSprite.gameObject, indicator != string.Empty && NGUITools.GetActive(this.gameObject));
		enemyCommandSprite.spriteName = "Command Icons/" + indicator;
		enemyCommandSprite.MakePixelPerfect();
	}
	
	public void setHealthIndicator(float health, float maxHealth) {
		// Fill is the health fraction, so 30 of 120 gives 0.25.
		healthSprite.fillAmount = health / maxHealth;
	}

	public void setCoverIndicator(bool visible) {
		// The cover marker is toggled only when its current state differs from the wanted one, so
		// repeated calls with the same value do nothing.
		if (cover.gameObject.activeInHierarchy != (visible && this.gameObject.activeInHierarchy)) {
			NGUITools.SetActive(cover.gameObject, visible && this.gameObject.activeInHierarchy);
		}
	}

	public void setSideIcon(string name) {
		this.sideSprite.spriteName = name;
	}

	public void setShortName(string name) {
		this.shortName.text = name;
	}
}
