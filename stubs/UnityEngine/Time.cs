// Stand-in for UnityEngine's Time (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static double exactTime;
		internal static int frameCount;

		public static float time { get { return (float)exactTime; } }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		// FixedUpdate runs once per frame, so the fixed step is the host's frame step.
		public static float fixedDeltaTime { get { return EngineHost.TimeStep; } }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step;
			exactTime += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}

		internal static void Clear()
		{
			exactTime = 0;
			frameCount = 0;
			deltaTime = smoothDeltaTime = 0f;
		}
	}
}
