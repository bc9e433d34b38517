// Stand-in for UnityEngine's GUI and Gizmos (engine API), for running the game off-engine.
namespace UnityEngine
{
	// Immediate-mode GUI draws nothing here and gets no input, so no button is ever pressed.
	public class GUI
	{
		public static void Label(Rect position, string text) { }

		public static bool Button(Rect position, string text) { return false; }
	}

	// Editor drawing: nothing is drawn off-engine.
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawSphere(Vector3 center, float radius) { }

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
