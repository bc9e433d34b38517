/*
 * Loading screen that outlives the scene change and shows the chosen map's image, name and tip. In
 * online games these are hidden until LoadingComplete supplies the map from MatchData. After
 * LoadingComplete, Update waits five seconds, plays the "loadingview" animations, then waits three
 * more seconds before stopping the music, destroying the screen and raising OnAnimationComplete.
 */
using UnityEngine;
using System;

public class LoadingView : MonoBehaviour {

	public UIAtlas[] mapImageAtlases;
	private MatchSetup matchSetup;
	private UISprite mapImage;
	private UILabel mapName;
	private UILabel mapTip;
	private UISprite blackBackground;
	private MapDefinition[] mapDefinitions;
	private Animation[] animations;
	private bool startedPlaying;
	private bool loadingComplete;
	/// <summary>
	/// Countdown in seconds. Update only changes it after LoadingComplete has set loadingComplete.
	/// </summary>
	private float timer = 5f;
	
	public event Action OnAnimationComplete;
	
	void Awake() {
		// Keeps this screen alive across the level load so it can cover the transition until
		// Update destroys it.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
		loadingComplete = false;
		startedPlaying = false;
		
		animations = GetComponentsInChildren<Animation>();
		
		matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
		blackBackground = transform.Find ("Camera/Anchor/Background/blackbg").GetComponent<UISprite>();
		mapImage = transform.Find ("Camera/Anchor/Panel/Loading View/ImageHolder/MapImage").GetComponent<UISprite>();
		mapName = transform.Find ("Camera/Anchor/Panel/Loading View/MapName").GetComponent<UILabel>();
		mapTip = transform.Find ("Camera/Anchor/Panel/Loading View/MapNameTip").GetComponent<UILabel>();
		
		// An online map is not known yet, so its details stay hidden until LoadingComplete.
		if(matchSetup.gameMode == GameMode.Online) {
			NGUITools.SetActive(mapImage.gameObject, false);
			NGUITools.SetActive(mapName.gameObject, false);
			NGUITools.SetActive(mapTip.gameObject, false);
		} else {
			SetMapImage(matchSetup.Map.map);
			mapName.text = Localization.Localize(matchSetup.Map.map + "name");
			mapTip.text = Localization.Localize(matchSetup.Map.map + "maptip");
		} 
	}
	
	protected void playAnimations (string animationName) {
        for (int i = 0; i < animations.Length; i++) {
            // Plays the clip only on Animation components that have a clip with this name. The
            // others are left alone.
            if (animations[i][animationName] != null) {
                animations[i].Play(animationName);
            }
        }
    }
	
	/// <summary>
	/// Must be called after MatchData exists in the scene. It shows the map details even in online
	/// mode, removes the black background and starts the countdown in Update.
	/// </summary>
	public void LoadingComplete() {
		NGUITools.SetActive(mapImage.gameObject, true);
		NGUITools.SetActive(mapName.gameObject, true);
		NGUITools.SetActive(mapTip.gameObject, true);
		NGUITools.SetActive(blackBackground.gameObject, false);
		
		MatchData matchData = (MatchData)FindObjectOfType(typeof(MatchData));
		SetMapImage(matchData.CurrentMapDefinition.map);
		mapName.text = Localization.Localize(matchData.CurrentMapDefinition.map + "name");
		mapTip.text = Localization.Localize(matchData.CurrentMapDefinition.map + "maptip");
		loadingComplete = true;
	}
	
	/// <summary>
	/// The first atlas in mapImageAtlases that contains the sprite is used. If no atlas has it, the
	/// image is left unchanged.
	/// </summary>
	private void SetMapImage(string spriteName) {
		foreach(UIAtlas atlas in mapImageAtlases) {
			if(atlas.GetSprite(spriteName) != null) {
				mapImage.atlas = atlas;
				mapImage.spriteName = spriteName;
				return;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Timeline: timer starts at 5. On the first frame where it reaches 0 or below, the
		// animations play and the timer is reset to 0. When it then drops below -3, about 8
		// seconds after LoadingComplete, the screen is destroyed and the event is raised.
		if(loadingComplete){
			timer -= Time.deltaTime;
			if(!startedPlaying && timer <= 0){
				startedPlaying = true;
				playAnimations("loadingview");
				timer = 0;
			} else if (timer < -3) {
				MusicController.Stop();
				Destroy(gameObject);
				if(OnAnimationComplete != null) {
					OnAnimationComplete();
				}
			}	
		}
	}
}
