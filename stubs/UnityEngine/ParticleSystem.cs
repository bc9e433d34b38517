// Stand-in for UnityEngine's ParticleSystem (engine API), for running the game off-engine.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float time { get; set; }

		// No particles are simulated or drawn off-engine.
		public void Play() { }
	}
}
