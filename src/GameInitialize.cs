/*
 * Boot scene component that sets English as the language, points each listed font's replacement at
 * itself, starts analytics and game services, and fixes the quality and sleep settings. It then
 * loads the Intro scene on its first frame.
 */
using UnityEngine;

public class GameInitialize : MonoBehaviour
{
	private bool loading;

	public UIFont Chinese;
	public UIFont ChineseStroke;

	public UIFont Stencil, StencilStroke;
	public UIFont ComicBigStroke, ComicSmallStroke;
	public UIFont MenloStroke;
	public UIFont TutorialHeaderStroke;
	public UIFont TutorialParagraphStroke;
	
	public UIFont Typewriter;
	public UIFont TypewriterStroke;
	
	void Start()
	{
		loading = false;

		Localization.instance.currentLanguage = "English";

		Stencil.replacement = Stencil;
		StencilStroke.replacement = StencilStroke;
		ComicBigStroke.replacement = ComicBigStroke;
		ComicSmallStroke.replacement = ComicSmallStroke;
		MenloStroke.replacement = MenloStroke;
		TutorialHeaderStroke.replacement = TutorialHeaderStroke;
		TutorialParagraphStroke.replacement = TutorialParagraphStroke;
		Typewriter.replacement = Typewriter;
		TypewriterStroke.replacement = TypewriterStroke;

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
		FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);

		QualitySettings.SetQualityLevel(1, true);
		if (Everyplay.IsSingleCoreDevice())
		{
			Everyplay.SetLowMemoryDevice(true);
		}
		
		// Debug logging follows the build type, so release builds run without it.
		PlayGameServices.enableDebugLog(Debug.isDebugBuild);
		
		PlayGameServices.init (
		"YOUR_CLIENT_ID.apps.googleusercontent.com",
		true,
		true,
		true
		);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	} 
	
	void Update () 
	{
		// The flag makes the Intro load request happen only once, on the first Update after Start.
		if (loading == false)
		{
			loading = true;
			Application.LoadLevel("Intro");
		}
	}
}
