// Stand-in for UnityEngine's ParticleSystem (engine API), for running the game off-engine.
namespace UnityEngine
{
	// Playback state only; no particles are simulated or drawn.
	public sealed class ParticleSystem : Component
	{
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}
}
