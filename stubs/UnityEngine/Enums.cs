// Stand-in for UnityEngine's SendMessageOptions and Space enums (engine API), for running the game off-engine.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		World
	}
}
