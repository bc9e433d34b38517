// Stand-in for the Everyplay plugin (gameplay video recording), for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

// Recording state only: no video is captured off-device.
public static class Everyplay
{
	static bool recording;
	static bool paused;

	// Host-readable: the metadata set for the recording.
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();

	static Everyplay()
	{
		EngineHost.Resetting += ResetState;
	}

	static void ResetState()
	{
		recording = false;
		paused = false;
		Metadata.Clear();
	}

	// Reported supported so that the game's recording paths run, though nothing is captured.
	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static bool IsSingleCoreDevice()
	{
		return Environment.ProcessorCount == 1;
	}

	// No video is captured, so there is no recorder memory to tune.
	public static void SetLowMemoryDevice(bool state)
	{
	}

	public static bool IsRecording()
	{
		return recording;
	}

	public static bool IsPaused()
	{
		return paused;
	}

	public static void StartRecording()
	{
		recording = true;
		paused = false;
		Console.WriteLine("Everyplay: recording started");
	}

	public static void StopRecording()
	{
		if (recording)
			Console.WriteLine("Everyplay: recording stopped");
		recording = false;
		paused = false;
	}

	public static void PauseRecording()
	{
		if (recording)
			paused = true;
	}

	public static void ResumeRecording()
	{
		paused = false;
	}

	public static void SetMetadata(string key, object val)
	{
		Metadata[key] = val;
	}

	public static void SetMetadata(Dictionary<string, object> dict)
	{
		foreach (KeyValuePair<string, object> pair in dict)
			Metadata[pair.Key] = pair.Value;
	}

	public static void Show()
	{
		Console.WriteLine("Everyplay: Show");
	}

	public static void ShowSharingModal()
	{
		Console.WriteLine("Everyplay: ShowSharingModal");
	}
}
