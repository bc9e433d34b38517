using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scroll menu that uses a cloneable drag icon,
/// used for creating selectable menus that drag visuals to a drop area,
/// this menu supports both unit and command drop items
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Evtabex/Interaction/Scroll Menu")]
public class UIScrollMenu : MonoBehaviour {
	///
	/// The unit slot prefab.
	/// 
	/// The prefab for a unit slot item.
	/// This item should contain a UIMenuSlot, and a UIMenuItemUnit on its "Icon" child.
	/// 
	public GameObject unitSlotPrefab;
	///
	/// The command slot prefab.
	/// 
	/// The prefab for a command slot item.
	/// This item should contain a UIMenuSlot, and a UIMenuItemCommand on its "Icon" child.
	/// 
	public GameObject commandSlotPrefab;
	///
	/// The height of a cell.
	/// 
	public float cellHeight = 200f;
	///
	/// The width of a cell.
	/// 
	public float cellWidth = 200f;
	///
	/// If set to <c>true</c> will hide inactive items..
	/// 
	public bool hideInactive = true;
	/// <summary>
	/// The arrangement.
	/// </summary>
	public Arrangement arrangement;
	/// <summary>
	/// The reposition now.
	/// </summary>
	public bool repositionNow = false;
	/// <summary>
	/// The m started.
	/// </summary>
	bool mStarted = false;
	/// <summary>
	/// The scroll offset.
	/// </summary>
	float scrollOffset = 0.0f;
	/// <summary>
	/// The match data.
	/// </summary>
	[HideInInspector]
	public MatchData matchData;
	/// <summary>
	/// The player data.
	/// </summary>
	[HideInInspector]
	public PlayerData playerData;
	/// <summary>
	/// The coordinate scale.
	/// </summary>
	[HideInInspector]
	public Vector2 coordinateScale;
	private bool userControlled = false;
	private bool scrollingEnabled = true;

	/// <summary>
	/// Called when [drag].
	/// </summary>
	/// <param name="delta">The delta.</param>
	void OnDrag(Vector2 delta) {
		// The drag delta arrives in screen pixels and is scaled into menu-local units before it
		// moves the offset.
		delta.Scale(coordinateScale);
		Drag(delta);
	}

	/// <summary>
	/// Called when [press].
	/// </summary>
	/// <param name="isDown">if set to <c>true</c> [is down].</param>
	void OnPress(bool isDown) {
		Press(isDown);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// Find pixel ratio
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		UIRoot ur = NGUITools.FindInParents<UIRoot>(gameObject);
		// This ratio converts screen pixels into UIRoot virtual units, so the collider and the
		// scrolling test use the same units as cellWidth.
		float ratio = ur.manualHeight / cam.pixelRect.height;

		// Set up our collider
		BoxCollider thisBoxCollider = GetComponent<BoxCollider>();
		// The collider is raised by half a cell so that it covers items placed at y =
		// cellHeight/2.
		thisBoxCollider.center = new Vector3(0, cellHeight * 0.5f, 0);
		// The collider spans the full screen width in UI units, so drags anywhere along the strip
		// reach this menu.
		thisBoxCollider.size = new Vector3(Screen.width * ratio, cellHeight, 0);
		
		// Find potential drag scale
		Matrix4x4 localToScreenMatrix = transform.root.worldToLocalMatrix * transform.localToWorldMatrix;
		coordinateScale = new Vector2(
			localToScreenMatrix.m00 * ratio,
			localToScreenMatrix.m11 * ratio
		);

		// Find out how many items we're going to use
		int numItems = playerData.selectedUnits.Length + playerData.selectedCommands.Length;

		// If we're using more items then are on screen, we want to enable scrolling,
		// if not, then let's just stretch and fill out to the screen.
		scrollingEnabled = (Screen.width * ratio < numItems * cellWidth);

		// If scrolling is enabled let's double the list
		int maxIterations = scrollingEnabled ? 2 : 1;

		// With scrolling on, every item is created twice so the wrap in Reposition can jump by
		// half the children without leaving a visible gap.
		for (int i = 0; i < maxIterations; i++) {
			// First, instantiate some items for the units
			foreach (UnitDefinition unit in playerData.selectedUnits) {
				GameObject item = NGUITools.AddChild(gameObject, unitSlotPrefab);
				item.transform.localScale = Vector3.one;
				item.transform.localRotation = Quaternion.identity;

				UIMenuSlot slot = item.GetComponent<UIMenuSlot>();
				slot.setIconLabel(Localization.Localize("typename" + unit.id));
				GameObject dragIcon = item.transform.Find("Icon").gameObject;
				UIMenuItemUnit uiMenuItem = dragIcon.GetComponent<UIMenuItemUnit>();
				uiMenuItem.playerData = playerData;
				uiMenuItem.unitDefinition = unit;
			}

			// Repeat the same for all commands
			foreach (CommandDefinition command in playerData.selectedCommands) {
				GameObject item = NGUITools.AddChild(gameObject, commandSlotPrefab);
				item.transform.localScale = Vector3.one;
				item.transform.localRotation = Quaternion.identity;
				
				UIMenuSlot slot = item.GetComponent<UIMenuSlot>();
				slot.setIconLabel(Localization.Localize("commandname" + command.id));
				GameObject dragIcon = item.transform.Find("Icon").gameObject;
				UIMenuItemCommand uiMenuItem = dragIcon.GetComponent<UIMenuItemCommand>();
				uiMenuItem.playerData = playerData;
				uiMenuItem.commandDefinition = command;
			}
		}

		// Since we have extra icons, lets move one half to the other side of the screen.
		if (scrollingEnabled) {
			// Shifts the strip left by half a cell at start so the doubled list is not aligned to
			// an item edge.
			scrollOffset -= (cellWidth * 0.5f);
		}

		mStarted = true;
		Reposition();
	}
	
	// Snap every once in a while if possible
	void Update () {
		float absScrollOffset = (scrollOffset > 0 ? scrollOffset : -scrollOffset);
		// Only the non-scrolling layout snaps back to centre, and never while the user is holding
		// the strip.
		if (!scrollingEnabled && !userControlled && absScrollOffset > 1f) {
			// The step is 30 percent of the remaining offset, capped at 40 units: an offset of 200
			// moves 40 units, an offset of 10 moves 3.
			float snapSpeed = Mathf.Min(absScrollOffset * 0.3f, 40);
			scrollOffset += (scrollOffset > 0 ? -snapSpeed : snapSpeed);
			Reposition();
		}
	}
	/// <summary>
	/// Laters the update.
	/// </summary>
	void LateUpdate() {
		// Handle the reposition delay
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}
	/// <summary>
	/// Presses the specified is down.
	/// </summary>
	/// <param name="isDown">if set to <c>true</c> [is down].</param>
	public void Press(bool isDown) {
		userControlled = isDown;
	}
	/// <summary>
	/// Drags the specified delta.
	/// </summary>
	/// <param name="delta">The delta.</param>
	public void Drag(Vector2 delta) {
		if (scrollingEnabled) {
			scrollOffset += delta.x;
			// The move is deferred to LateUpdate, so several drag events in one frame cause a
			// single reposition.
			repositionNow = true;
		}
	}
	/// <summary>
	/// Reposition this instance.
	/// </summary>
	public void Reposition() {
		// Calls made before Start has built the items are deferred until the first LateUpdate
		// after Start.
		if (!mStarted) {
			repositionNow = true;
			return;
		}

		// Cache the transform
		Transform thisTrans = transform;

		// Calculate positional increment
		int halfwayIncrement = (int)(thisTrans.childCount * cellWidth * 0.5f);

		// Apply offsets
		Vector3 offset;
		if (scrollingEnabled) {
			// The offset is kept in the range from -halfwayIncrement to 0; jumping by exactly one
			// copy makes the wrap look seamless.
			if (scrollOffset > 0) {
				scrollOffset -= halfwayIncrement;
			} else if (scrollOffset < -halfwayIncrement) {
				scrollOffset += halfwayIncrement;
			}
			offset = (arrangement == Arrangement.Horizontal) ?
				new Vector3((int)scrollOffset - (halfwayIncrement - cellWidth) * 0.5f, 0, 0) :
				new Vector3(0, (int)scrollOffset - (halfwayIncrement - cellHeight) * 0.5f, 0);
		} else {
			// Without scrolling, the row is centred on the origin: 4 children of width 200 start
			// at -400 + 100 = -300.
			offset = arrangement == Arrangement.Horizontal ?
				new Vector3((int)scrollOffset - halfwayIncrement + cellWidth * 0.5f, 0, 0) :
				new Vector3(0, (int)scrollOffset - halfwayIncrement + cellHeight * 0.5f, 0);
		}

		// Loop through all of our children
		Vector3 pos = new Vector3();
		for (int i = 0; i < thisTrans.childCount; ++i) {
			Transform t = thisTrans.GetChild(i);
			GameObject child = t.gameObject;

			// First, scrap any inactive items, we don't care for them
			if (!NGUITools.GetActive(child) && hideInactive) {
				// Skipped children still use their own index i, so hidden items leave a gap
				// instead of closing it up.
				continue;
			}

			// Calculate the position for the child
            if (arrangement == Arrangement.Horizontal) {
				pos.Set(cellWidth * i, cellHeight * 0.5f, t.localPosition.z);
			} else {
				pos.Set(0, cellHeight * i, t.localPosition.z);
			}

			// Add the offset
			pos = pos + offset;

			// Apply the position
			t.localPosition = pos;
		}

		// Refresh scroll bars parent scroll bar if needed
		UIDraggablePanel dragPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (dragPanel != null) {
			dragPanel.UpdateScrollbars(true);
		}
	}

	/// <summary>
	/// Gets the menu item units by definition id.
	/// </summary>
	/// <returns>The menu item units by definition id.</returns>
	/// <param name="id">Identifier.</param>
	public List<UIMenuItemUnit> getMenuItemUnitsByDefinitionId(ushort id) {
		UIMenuItemUnit[] itemsInMenu = GetComponentsInChildren<UIMenuItemUnit>();
		List<UIMenuItemUnit> matchingItems = new List<UIMenuItemUnit>();
		foreach (UIMenuItemUnit item in itemsInMenu) {
			if (item.unitDefinition.id == id) {
				matchingItems.Add(item);
			}
		}
		return matchingItems;
	}

	/// <summary>
	/// Gets the menu item commands by definition identifier.
	/// </summary>
	/// <returns>The menu item commands by definition identifier.</returns>
	/// <param name="id">The identifier.</param>
	public List<UIMenuItemCommand> getMenuItemCommandsByDefinitionId(ushort id) {
		UIMenuItemCommand[] itemsInMenu = GetComponentsInChildren<UIMenuItemCommand>();
		List<UIMenuItemCommand> matchingItems = new List<UIMenuItemCommand>();
		foreach (UIMenuItemCommand item in itemsInMenu) {
			if (item.commandDefinition.id == id) {
				matchingItems.Add(item);
			}
		}
		return matchingItems;
	}

	/// <summary>
	/// Defines possible arrangements.
	/// </summary>
	public enum Arrangement {
		/// <summary>
		/// The horizontal.
		/// </summary>
		Horizontal,
		/// <summary>
		/// The vertical.
		/// </summary>
		Vertical,
	}
}
