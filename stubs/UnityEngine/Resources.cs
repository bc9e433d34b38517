// Stand-in for UnityEngine's Resources (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	public sealed class Resources
	{
		// What the host registered under the path (EngineHost.RegisterResource), or null.
		public static Object Load(string path) { return EngineHost.LoadResource(path); }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}
	}
}
