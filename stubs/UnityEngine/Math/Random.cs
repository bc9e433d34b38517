// Stand-in for UnityEngine's Random (engine API), for running the game off-engine.
namespace UnityEngine
{
	public sealed class Random
	{
		// Host side: replace with a seeded System.Random for repeatable runs.
		public static System.Random generator = new System.Random();

		public static float value { get { return Range(0f, 1f); } }

		public static float Range(float min, float max)
		{
			// inclusive of both ends
			return min + (max - min) * (float)(generator.Next(0, (1 << 24) + 1) / (double)(1 << 24));
		}

		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.x * v.x + v.y * v.y > 1f);
				return v;
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
