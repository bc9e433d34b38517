// Stand-in for UnityEngine's Application (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	public sealed class Application
	{
		static string levelName = "";

		public static string loadedLevelName
		{
			get { return levelName; }
			internal set { levelName = value; }
		}

		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestAdditive(levelName); }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		// The engine saves PlayerPrefs on quit; the host runs the frames, so it decides when to stop.
		public static void Quit() { PlayerPrefs.Save(); }
	}
}
