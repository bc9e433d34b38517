// Stand-in for the Flurry analytics Android plugin (FlurryAndroid), for running the game off-engine.
using System;
using System.Collections.Generic;

/// <summary>
/// Each call only writes a line to the console, unlike the real plugin: no session is opened and no
/// event reaches Flurry.
/// </summary>
public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool enableTestAds, bool enableLogging)
	{
		Console.WriteLine("Flurry: session started (" + apiKey + ")");
	}

	public static void setUserID(string userId)
	{
		Console.WriteLine("Flurry: user id " + userId);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Console.WriteLine("Flurry: event " + eventName + (isTimed ? " (timed)" : ""));
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		logEvent(eventName, parameters, false);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Console.WriteLine("Flurry: event " + eventName + (isTimed ? " (timed) " : " ") + Format(parameters));
	}

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Console.WriteLine("Flurry: end event " + eventName + " " + Format(parameters));
	}

	static string Format(Dictionary<string, string> parameters)
	{
		List<string> parts = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			parts.Add(pair.Key + "=" + pair.Value);
		return "{" + string.Join(", ", parts) + "}";
	}
}
