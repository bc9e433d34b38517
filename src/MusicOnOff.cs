/*
 * Each click toggles the global music mute and restarts the menu music. The sprite is tinted red
 * when muted and white otherwise, both at 65% alpha.
 */
using UnityEngine;

public class MusicOnOff : MonoBehaviour {

	private UISprite sprite;
	// Use this for initialization
	void Start () {
		sprite = GetComponent <UISprite>();
		ShowState();
	}
	
	void OnClick(){
		MusicController.muted = !MusicController.muted;
		MusicController.Play("assaultwave");
		ShowState();
	}
	
	void ShowState() {
		sprite.color = MusicController.muted ? new Color (1,0,0,0.65f) : new Color (1,1,1,0.65f);
	}

}
