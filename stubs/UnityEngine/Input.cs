// Stand-in for UnityEngine's Input and Gyroscope (engine API), for running the game off-engine.
namespace UnityEngine
{
	public sealed class Input
	{
		static Gyroscope device = new Gyroscope();

		static Input()
		{
			EngineHost.Resetting += () => device = new Gyroscope();
		}

		public static Gyroscope gyro { get { return device; } }
	}

	// There is no sensor here: the rate of rotation reads zero.
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Vector3 rotationRate { get { return Vector3.zero; } }
	}
}
