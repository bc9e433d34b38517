// Stand-in for UnityEngine's Renderer, Material, textures and GL (engine API), for running the game off-engine.
namespace UnityEngine
{
	// Nothing is drawn: these keep the state the game sets.
	public class Renderer : Component
	{
		// Not copied when the object is instantiated, so every renderer gets its own material.
		sealed class Instance { public Material material; }

		Material shared;
		Instance own = new Instance();

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; own.material = null; }
		}

		// As in Unity, the first use makes a copy of the shared material for this renderer alone.
		public Material material
		{
			get
			{
				if (own.material == null)
				{
					own.material = shared != null ? new Material(shared) : new Material();
					shared = own.material;
				}
				return own.material;
			}
			set { shared = own.material = value; }
		}
	}

	public class Material : Object
	{
		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}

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
		bool created;

		static RenderTexture()
		{
			EngineHost.Resetting += () => current = null;
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; private set; }
		public bool generateMips { get; set; }
		public bool useMipMap { get; set; }

		public static RenderTexture active
		{
			get { return current; }
			set { current = value; }
		}

		public bool Create()
		{
			created = true;
			return true;
		}

		public bool IsCreated() { return created; }

		public void Release() { created = false; }
	}

	public sealed class GL
	{
		// Nothing is drawn off-engine.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
