/*
 * QuickPlay variant that clears the Tutorial pref, then always uses map 0 and side 1.
 */
using MiniJSON;
using UnityEngine;

public class TutorialPlay : QuickPlay
{
	protected override void Start ()
	{
		PlayerPrefs.DeleteKey("Tutorial");
		base.Start ();
	}
	
	protected override int GetMap ()
	{
		return 0;
	}
	
	protected override int GetSide ()
	{
		return 1;
	}
}
