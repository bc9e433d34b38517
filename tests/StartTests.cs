using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
	// As the program starts: the downloader scene (not on Android) goes to Init, which sets up and loads the Intro.
	[Fact]
	public void StartGoesThroughInitAndIntroToFirstMenuOnATap()
	{
		Localization.instance.currentLanguage = null;
		Load("Start");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Intro", 2f));
		EngineHost.Frame();
		Assert.Equal("English", Localization.instance.currentLanguage);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Tap("/UI Root (2D)/Camera/Panel/tap");
		EngineHost.Frame();
		Assert.Equal("FirstMenu", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(FirstMenu)));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void IntroMovesOnByItselfAfterTwelveSeconds()
	{
		Load("Intro");
		EngineHost.RunSeconds(11.5f);
		Assert.Equal("Intro", Application.loadedLevelName);
		EngineHost.RunSeconds(1f);
		Assert.Equal("FirstMenu", Application.loadedLevelName);
	}
}
