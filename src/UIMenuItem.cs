/*
 * Base behaviour for a draggable scroll menu entry. Pressing an entry that is not cooling down
 * lifts it, enlarges its sprite and shows its outline; dragging then reparents it to the player
 * HUD and moves it by the scaled delta, while a cooling entry passes drags to the scroll menu.
 * Release snaps it back into its slot and calls the HUD's DeployDrop if CanDeploy holds. Update
 * counts cooldownTimer down, whose sign drives the cooldown property, and tints indicators by
 * CanDeploy while detached; subclasses supply the cooldown length, sound, selector and deploy
 * test.
 */
using UnityEngine;
using Holoville.HOTween;

[AddComponentMenu("Evtabex/Interaction/Scroll Menu Item")]
[RequireComponent(typeof(BoxCollider))]

public abstract class UIMenuItem : MonoBehaviour 
{
	[HideInInspector]
	public PlayerData playerData;

	protected UIPlayerHUD playerHUD;

	protected UIScrollMenu scrollMenu;

	protected Bounds deployementArea;

	protected UIMenuSlot slot;

	protected UISprite deployLine;

	bool _detached;

	protected float cooldownTimer;

	bool _cooldown;

	public ISelector selector
	{
		get;
		protected set;
	}

	protected Transform spriteHolderTransform;
	protected UISprite iconSprite;
	protected UISprite outlineSprite;
	protected UISprite arrows;
	protected UISprite circle;
	protected GameObject cooldownGO;
	protected UISprite cooldownIcon;

	protected GameObject selectionIndicator;

	/// <summary>
	/// Captured from the prefab in Start; restored whenever cooldown flips and used as the far end
	/// of the final flash.
	/// </summary>
	Color cooldownIconColor;	

	protected abstract void PlayCooldownSound();

	protected virtual void Start()
	{
		playerHUD = NGUITools.FindInParents<UIPlayerHUD>(gameObject);
		scrollMenu = playerHUD.menu;
		deployementArea = playerHUD.deployementArea.collider.bounds;
		deployLine = playerHUD.deployLine;
		deployLine.color = Color.clear;

		spriteHolderTransform = transform.Find("Sprite");
		iconSprite = spriteHolderTransform.Find("Icon Sprite").GetComponent<UISprite>();
		outlineSprite = spriteHolderTransform.Find("Outline Sprite").GetComponent<UISprite>();
		selectionIndicator = transform.Find("Selection Indicator").gameObject;
		arrows = selectionIndicator.transform.Find("Arrows").GetComponent<UISprite>();
		circle = selectionIndicator.transform.Find("Circle").GetComponent<UISprite>();
		
		cooldownGO = spriteHolderTransform.Find("cooldownGO/Cooldown Sprite").gameObject;
		cooldownIcon = spriteHolderTransform.Find("cooldownGO/Cooldown Sprite").GetComponent<UISprite>();
		cooldownIconColor = cooldownIcon.color;
		
		NGUITools.SetActive(cooldownGO, false);

		slot = transform.parent.GetComponent<UIMenuSlot>();
		detached = false;

		slot.setArrowVisibility(false);

		NGUITools.SetActive(outlineSprite.gameObject, false);
	}

	/// <summary>
	/// Set by the OnPauseGame and OnResumeGame messages; while set Update returns early, so the
	/// cooldown timer freezes.
	/// </summary>
	bool paused = false;

	private void OnPauseGame()
	{
		paused = true;
	}

	private void OnResumeGame()
	{
		paused = false;
	}

	protected virtual void Update()
	{
		if (paused)
		{
			// The game's paused, so dont update.
			return;
		}

		// Update the cooldown animation.
		cooldownTimer -= Time.deltaTime;
		
		// The timer keeps falling below zero after it runs out; only ResetCooldown in a subclass
		// raises it again, and its default 0 means no cooldown.
		cooldown = (cooldownTimer > 0);
		
		if (cooldown)
		{
			float old = cooldownIcon.fillAmount;
			float value = cooldownTimer / GetCoolDown();
			
			// Skips fill writes that change by 0.01 or less.
			if (Mathf.Abs(old - value) > 0.01f)
			{
				cooldownIcon.fillAmount = value;
			}
			
			// In the last 10% of the cooldown the icon flashes between white and its original
			// tint.
			if (cooldownIcon.fillAmount <= 0.1f)
			{
				cooldownIcon.color = Color.Lerp(Color.white, cooldownIconColor, Mathf.Clamp01(Mathf.Sin((1-value) * Mathf.PI * 3 *  Time.time)));
			}
		}
		
		// Change the color of the indicators depending on the target.
		if (detached)
		{
			Color col = CanDeploy() ? Color.white : Color.red;
			outlineSprite.color = col;
			deployLine.color = col;
			col.a = 0.5f;
			arrows.color = col;
			circle.color = col;
			
			selector.setColor(CanDeploy());
		}
	}
	
	void OnPress(bool pressed)
	{
		// Jumps any running scale tween to its end, so the new tween starts from a settled scale.
		HOTween.Complete(spriteHolderTransform);

		if (!pressed)
		{
			// Read before the entry is moved back into its slot, because CanDeploy tests the
			// entry's current position.
			bool canDeploy = CanDeploy();
			deployLine.color = Color.clear;
			iconSprite.depth =1;
			outlineSprite.depth = 0;
			transform.parent = slot.transform;
			transform.localPosition = Vector3.zero;
			detached = false;
			// Fits the icon into a menu cell: a 100x80 cell with a 50x50 icon scale gives
			// min(80/50, 100/50) = 1.6.
			float size = Mathf.Min(scrollMenu.cellHeight / iconSprite.transform.localScale.y, scrollMenu.cellWidth  / iconSprite.transform.localScale.x);
			slot.setArrowVisibility(false);
			NGUITools.SetActive(outlineSprite.gameObject, false);
			
			// Scale it back to normal size - OnDrag end.
			HOTween.To(spriteHolderTransform, 
			                     0.5f, 
			                     new TweenParms().Prop("localScale", new Vector3(size, size, 1), false).Ease(EaseType.EaseOutBounce).AutoKill(true));
			

			if (canDeploy)
			{
				// Notify that the selection drop happened within the drop zone.
				playerHUD.DeployDrop(this);
			}
		}
		else if (!cooldown)
		{
			iconSprite.depth = 999;
			outlineSprite.depth = 998;
			outlineSprite.color = Color.white;
			transform.localPosition = new Vector3(0,25,0);
			slot.setArrowVisibility(true);
			NGUITools.SetActive(outlineSprite.gameObject, true);
			
			// blow it up - OnDrag start.
			HOTween.To(spriteHolderTransform, 
			                     1f, 
			                     new TweenParms().Prop("localScale", new Vector3(1, 1, 1), false).Ease(EaseType.EaseOutElastic).AutoKill(true));
			
		}

		scrollMenu.Press(pressed);
	}
	
	void OnDrag(Vector2 delta)
	{
		
		delta.Scale(scrollMenu.coordinateScale);
		
		if (cooldown)
		{
			scrollMenu.Drag(delta);
		}
		else
		{
			if (!detached)
			{
				// On the first uncooled drag the entry leaves its slot for the HUD and ends the
				// menu's press, so later deltas move only the entry.
				transform.parent = playerHUD.transform;

				scrollMenu.Press(false);
				
				detached = true;
			}
			
			Vector3 pos = transform.localPosition;
			pos += (Vector3) delta;
			transform.localPosition = pos;
		}
	}

	protected void resizeSprite()
	{
		iconSprite.MakePixelPerfect();
		outlineSprite.MakePixelPerfect();
		cooldownIcon.MakePixelPerfect();

		float size = 1;
		if (!detached)
		{
			size = Mathf.Min(scrollMenu.cellHeight / iconSprite.transform.localScale.y, scrollMenu.cellWidth  / iconSprite.transform.localScale.x);
		}
		spriteHolderTransform.localScale = new Vector3(size, size, 1);

		BoxCollider collider = GetComponent<BoxCollider>();
		// The collider is stretched downward from the sprite: a 60-unit-high icon moves the centre
		// down 30 and makes the box 120 high.
		Vector3 colliderSize = iconSprite.transform.localScale * size;
		// The sprite's position is modified on drag, so we just want to make sure we resize the collider from the other end.
		Vector3 center = collider.center;
		center.y -= colliderSize.y * 0.5f;
		collider.center = center;
		colliderSize.y *= 2;
		collider.size = colliderSize;

		NGUITools.SetActive(selectionIndicator, _detached);
		
		SetSelectorActive(_detached);
	}

	public abstract void ResetCooldown();

	public abstract float GetCoolDown();
	
	/// <summary>
	/// The setter acts only on a real change, so setting the current value does not touch the
	/// indicator or selector.
	/// </summary>
	bool detached
	{
		get
		{
			return _detached;
		}
		set
		{
			if (_detached == value)
				return;
			
			_detached = value;
			NGUITools.SetActive(selectionIndicator, _detached);
			
			SetSelectorActive(_detached);
			
			if (_detached)
			{
				slot.setArrowVisibility(false);
			}
		}
	}
	
	public bool cooldown
	{
		get
		{
			return _cooldown;
		}
		private set
		{
			if (_cooldown == value)
				return;
			
			_cooldown = value;
			
			NGUITools.SetActive(cooldownGO, _cooldown);

			// A cooling icon is dimmed to 27% grey with full alpha.
			Color col = value ? 0.27f * Color.white: Color.white;
			col.a = 1;
			
			iconSprite.color = col;
			cooldownIcon.color = cooldownIconColor;
			
			if (outlineSprite.gameObject.activeInHierarchy)
			{				
				// Arrows change only while the entry is lifted with its outline showing.
				slot.setArrowVisibility(!_cooldown);
			}
			
			// The sound plays only when a cooldown ends, since the setter ignores unchanged
			// values.
			if (!value)
			{
				PlayCooldownSound();
			}
			
		}
		
	}

	public abstract void SetSelectorActive(bool state);

	public abstract bool CanDeploy();
	
}
