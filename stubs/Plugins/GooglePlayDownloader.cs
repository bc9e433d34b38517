// Stand-in for the Google Play OBB downloader plugin (GooglePlayDownloader), for running the game off-engine.
using System;

// This machine is not an Android device: there is no expansion storage and no OBB to fetch.
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
		Console.WriteLine("GooglePlayDownloader: FetchOBB needs an Android device");
	}
}
