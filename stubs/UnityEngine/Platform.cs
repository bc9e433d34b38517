// Stand-in for UnityEngine's Screen, SleepTimeout, SystemInfo, QualitySettings and RuntimePlatform (engine API), for running the game off-engine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		LinuxPlayer,
		Android
	}

	// Size set by EngineHost.Reset.
	public sealed class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static int sleepTimeout { get; set; }

		static Screen()
		{
			width = 1024;
			height = 768;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		// Stable per machine: a hash of the machine name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public sealed class QualitySettings
	{
		// Nothing is rendered off-engine, so there is no quality to set.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
}
