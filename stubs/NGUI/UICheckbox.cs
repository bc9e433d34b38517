// Stand-in for NGUI 2.x's UICheckbox, for running the game off-engine.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	// Checking a box unchecks the other boxes under this root that share it.
	public Transform radioButtonRoot;
	public bool startsChecked;
	public OnStateChange onStateChange;
	bool mChecked;
	bool mStarted;

	// Before Start the value is the starting state; after it, a change raises onStateChange.
	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { Set(value); }
	}

	// The starting state is applied as a change, so onStateChange hears it.
	void Start()
	{
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	// A click toggles the box; a radio box is only checked by it.
	void OnClick()
	{
		if (enabled && (radioButtonRoot == null || !isChecked))
			Set(!isChecked);
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;
		if (state && radioButtonRoot != null)
			UncheckGroup(radioButtonRoot);
		mChecked = state;
		if (onStateChange != null) onStateChange(state);
	}

	// Walks the root's hierarchy itself so inactive boxes of the group are unchecked too.
	void UncheckGroup(Transform t)
	{
		UICheckbox cb = t.GetComponent<UICheckbox>();
		if (cb != null && cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		for (int i = 0; i < t.childCount; i++)
			UncheckGroup(t.GetChild(i));
	}
}
