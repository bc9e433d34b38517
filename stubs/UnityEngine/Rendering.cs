// Stand-in for UnityEngine's Renderer, Material, textures and GL (engine API), for running the game off-engine.
namespace UnityEngine
{
	// Nothing is drawn: these keep the state the game sets.
	public class Renderer : Component
	{
		// Not copied when the object is instantiated, so every renderer gets its own material.
		sealed class Instance { public Material material; }

		Instance own = new Instance();

		// This renderer's own material, made on first use.
		public Material material
		{
			get
			{
				if (own.material == null) own.material = new Material();
				return own.material;
			}
		}
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class RenderTexture : Texture
	{
		static RenderTexture current;

		static RenderTexture()
		{
			EngineHost.Resetting += () => current = null;
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public bool generateMips { get; set; }
		public bool useMipMap { get; set; }

		public static RenderTexture active
		{
			get { return current; }
			set { current = value; }
		}

		// There is no GPU off-engine: no texture memory is ever created, so there is none to release.
		public bool Create() { return false; }

		public bool IsCreated() { return false; }

		public void Release() { }
	}

	public sealed class GL
	{
		// Nothing is drawn off-engine.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
