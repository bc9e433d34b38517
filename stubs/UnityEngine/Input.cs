// Stand-in for UnityEngine's Input and Gyroscope (engine API), for running the game off-engine.
namespace UnityEngine
{
	public sealed class Input
	{
		static readonly Gyroscope device = new Gyroscope();

		public static Gyroscope gyro { get { return device; } }
	}

	// There is no sensor here: it is never enabled and the rate of rotation reads zero.
	public class Gyroscope
	{
		public bool enabled { get { return false; } }
		public Vector3 rotationRate { get { return Vector3.zero; } }
	}
}
