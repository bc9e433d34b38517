// Stand-in for UnityEngine's Vector4 (engine API), for running the game off-engine.
namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;
	}
}
