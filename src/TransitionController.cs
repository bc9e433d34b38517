/*
 * Keeps one persistent object that freezes the current screen into a render texture and plays a
 * menu transition animation over it. TransitionForward or TransitionBack starts a coroutine that
 * renders the cameras into the texture at end of frame and shows the transition UI. A level load
 * while that UI is active, or LoadingComplete, sets loadingComplete; Update then plays the
 * animation once, hides the UI when it stops and raises OnTransitionComplete. The static methods
 * go through instance, so they need an Awake to have run.
 */
using UnityEngine;
using System;
using System.Collections;

public class TransitionController : MonoBehaviour 
{
	static TransitionController instance;
	
	public GameObject menuTransitionPrefab;
	
	RenderTexture targetTexture;
	UITexture oldMenuSnapshot;
	bool startedPlaying;
	bool loadingComplete;
	public event Action OnTransitionComplete;
	
	GameObject menuTransition;
	
	void Awake()
	{
		// Any later copy destroys itself and returns, so instance keeps pointing at the first one,
		// which survives scene loads.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;

		DontDestroyOnLoad(gameObject);
	}
	// Use this for initialization
	void Start () 
	{
		Debug.Log("start");
		
		float ratio = (float) Screen.width / 
			(float) Screen.height;
		
		// The texture is square and at most 1024 pixels on a side, so a 768-pixel-tall screen
		// gives 768x768.
		int size = Mathf.Min(Screen.height, 1024);
		
		// Setup the target texture.
		targetTexture = new RenderTexture(size,size,16);
		targetTexture.generateMips = false;
		targetTexture.useMipMap = false;
		
		
		// Setup the UI
		menuTransition = NGUITools.AddChild( gameObject , menuTransitionPrefab );
		menuTransition.transform.localPosition = new Vector3(0,0,-5);

		oldMenuSnapshot = menuTransition.transform.Find("Camera/Panel/snapshotTexture").GetComponent<UITexture>();
		oldMenuSnapshot.mainTexture = targetTexture;
		oldMenuSnapshot.transform.localScale = new Vector3(1024 * ratio, 1024, 1);
		// Centres a screen-aspect window on the square texture: for ratio 1.5, x is -0.25 and the
		// width 1.5, so u runs from -0.25 to 1.25.
		oldMenuSnapshot.uvRect = new Rect( (1-ratio)/2, 0, ratio, 1);

		// disable ui.
		NGUITools.SetActive(menuTransition, false);
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		if (targetTexture != null)
		{
			targetTexture.Release();
		}
		targetTexture = null;
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	
	IEnumerator TakeAndShowSnapshot()
	{
		/******
		 * Grab everything that's on the screen right now and get it in the texture.
		 */

		startedPlaying = false;
		loadingComplete = false;

		// Wait for the frame to completely render.
		yield return new WaitForEndOfFrame();
				
		if ( ! targetTexture.IsCreated())
		{
			targetTexture.Create();
		}

		Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
		// Ascending depth renders cameras in their on-screen order, so higher-depth cameras draw
		// on top in the snapshot.
		Array.Sort(cameras, (a, b) => a.depth.CompareTo(b.depth));
		

		RenderTexture.active = targetTexture;
		GL.Clear(true, true, new Color(0,0,0,1));
		foreach (Camera camera in cameras)
		{
			camera.targetTexture = targetTexture;
			camera.Render();
			camera.targetTexture = null;
			// Returns the camera's aspect to being computed from the screen after it drew into the
			// square texture.
			camera.ResetAspect();
		}
		RenderTexture.active = null;

		NGUITools.SetActive(menuTransition, true);
	}
	
	void Update()
	{
		if (loadingComplete)
		{
			if (!startedPlaying)
			{
				startedPlaying = true;
				menuTransition.animation.Rewind();
				menuTransition.animation.Play();
			}
			else if (startedPlaying && !menuTransition.animation.isPlaying)
			{
				// Clearing the flag first stops the next Update from replaying the animation.
				loadingComplete = false;
				NGUITools.SetActive(menuTransition, false);
				if (OnTransitionComplete != null)
				{
					OnTransitionComplete();
				}
			}
			
		}
	}
	
	void OnLevelWasLoaded()
	{
		// A level load counts as loading complete only while the transition UI is showing.
		if (NGUITools.GetActive(menuTransition))
		{
			loadingComplete = true;
		}
	}
	
	public static void LoadingComplete()
	{
		instance.loadingComplete = true;
	}
	
	public static void TransitionForward()
	{
		instance.StartCoroutine(instance.TakeAndShowSnapshot());
	}
	public static void TransitionBack()
	{
		instance.StartCoroutine(instance.TakeAndShowSnapshot());
	}
	
	public static void Cleanup()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
		}
	}
}
