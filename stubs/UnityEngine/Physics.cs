// Stand-in for UnityEngine's physics (Physics, colliders, CharacterController, Collision, LayerMask), for running the game off-engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionZ = 8 }

	[Flags]
	public enum CollisionFlags { None = 0, Below = 4 }

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	// Every collider is handled through its world bounding box (sphere colliders are spheres for rays).
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		internal virtual bool RayHit(Ray ray, out float distance, out Vector3 normal)
		{
			return Physics.RayBox(WorldBounds(), ray, out distance, out normal);
		}

		internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

		// The rigidbody this collider moves with: on its object or a parent.
		internal Rigidbody Body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// World length of a local vector laid at local point p.
		internal float WorldLength(Vector3 p, Vector3 v)
		{
			return (transform.TransformPoint(p + v) - transform.TransformPoint(p)).magnitude;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// The eight corners go through the transform, so rotation and every parent's scale count.
		internal override Bounds WorldBounds()
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
			return b;
		}
	}

	// Centred on its transform.
	public sealed class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get { return Math.Max(WorldLength(Vector3.zero, new Vector3(radius, 0, 0)), Math.Max(WorldLength(Vector3.zero, new Vector3(0, radius, 0)), WorldLength(Vector3.zero, new Vector3(0, 0, radius)))); }
		}

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius;
			return new Bounds(transform.position, new Vector3(r, r, r) * 2f);
		}

		internal override bool RayHit(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.position;
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction), k = Vector3.Dot(m, m) - r * r, disc = b * b - k;
			distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
			normal = Vector3.zero;
			// A ray starting inside the sphere does not hit it, as in Unity.
			if (disc < 0f || k <= 0f || distance < 0f) return false;
			normal = (ray.origin + ray.direction * distance - c).normalized;
			return true;
		}
	}

	// Wheels take no part in contacts, queries or ground support here.
	public sealed class WheelCollider : Collider
	{
	}

	// An upright capsule, handled as its bounding box.
	public class CharacterController : Collider
	{
		bool grounded;

		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }
		public bool isGrounded { get { return grounded; } }

		internal override Bounds WorldBounds()
		{
			float r = radius * Math.Max(WorldLength(center, Vector3.right), WorldLength(center, Vector3.forward));
			float h = Math.Max(height * 0.5f * WorldLength(center, Vector3.up), r);
			return new Bounds(transform.TransformPoint(center), new Vector3(r, h, r) * 2f);
		}

		// Moves by the whole motion (no sliding against walls), then stands on static ground that it
		// reached from above.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!Live) return CollisionFlags.None;
			Bounds before = WorldBounds();
			transform.position = transform.position + motion;
			float lift;
			grounded = Physics.Land(this, before, out lift) && motion.y <= 0f;
			if (lift > 0f) transform.position = transform.position + new Vector3(0, lift, 0);
			return grounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	public struct LayerMask
	{
		static string[] names = new string[32];

		static LayerMask()
		{
			EngineHost.Resetting += () => names = new string[32];
		}

		public static int NameToLayer(string layerName)
		{
			return layerName == null ? -1 : Array.IndexOf(names, layerName);
		}

		// Host side: names a user layer (8..31), as the project's tag manager would.
		public static void SetLayerName(int layer, string layerName)
		{
			names[layer] = layerName;
		}
	}

	public sealed class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		// Gap within which two boxes count as touching, and ground counts as just below.
		const float Skin = 0.01f;

		static HashSet<Pair> touching = new HashSet<Pair>();
		static List<Collider> grounds;
		static List<Bounds> groundBounds;
		static int groundsFrame, groundsObjects;

		static Physics()
		{
			EngineHost.Resetting += () => { touching = new HashSet<Pair>(); grounds = null; };
		}

		// Unity's default gravity.
		public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray, out hitInfo, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Cast(new Ray(origin, direction), out hitInfo, DefaultRaycastLayers);
		}

		// Nearest hit; triggers are hit too (Unity 4's default).
		static bool Cast(Ray ray, out RaycastHit hitInfo, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders())
			{
				float d;
				Vector3 n;
				if (((1 << c.gameObject.layer) & layerMask) == 0 || !c.RayHit(ray, out d, out n)) continue;
				if (found && d >= hitInfo.distance) continue;
				hitInfo.point = ray.origin + ray.direction * d;
				hitInfo.normal = n;
				hitInfo.distance = d;
				hitInfo.collider = c;
				found = true;
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, -1);
		}

		// Tests the colliders' bounding boxes, as Unity 4 documents for this call.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
				if (((1 << c.gameObject.layer) & layerMask) != 0 && SqrDistance(c.WorldBounds(), position) <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask)
		{
			foreach (Collider c in Colliders())
			{
				if (((1 << c.gameObject.layer) & layermask) == 0) continue;
				// The distance from the segment to the box is convex along the segment, so a
				// ternary search finds its minimum.
				Bounds b = c.WorldBounds();
				float lo = 0f, hi = 1f;
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (SqrDistance(b, Vector3.Lerp(start, end, m1)) <= SqrDistance(b, Vector3.Lerp(start, end, m2))) hi = m2;
					else lo = m1;
				}
				if (SqrDistance(b, Vector3.Lerp(start, end, (lo + hi) * 0.5f)) <= radius * radius) return true;
			}
			return false;
		}

		// Called by the engine loop once per frame after FixedUpdate: moves rigidbodies, then sends
		// trigger and collision messages.
		internal static void Simulate(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
				((Rigidbody)o).Step(dt);
			Contacts();
		}

		// Enabled colliders of active objects, wheels left out.
		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.Live && !(c is WheelCollider)) list.Add(c);
			}
			return list;
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static float SqrDistance(Bounds b, Vector3 p)
		{
			return (Vector3.Max(b.min, Vector3.Min(b.max, p)) - p).sqrMagnitude;
		}

		// Slab test; a ray starting inside the box does not hit it.
		internal static bool RayBox(Bounds b, Ray ray, out float distance, out Vector3 normal)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			float side = 0f;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float o = Axis(ray.origin, i), d = Axis(ray.direction, i), lo = Axis(b.min, i), hi = Axis(b.max, i);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d, s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > near) { near = t1; axis = i; side = s; }
				far = Math.Min(far, t2);
			}
			if (axis < 0 || near > far || near < 0f) return false;
			distance = near;
			normal = new Vector3(axis == 0 ? side : 0, axis == 1 ? side : 0, axis == 2 ? side : 0);
			return true;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			return alo.x <= bhi.x + Skin && blo.x <= ahi.x + Skin && alo.y <= bhi.y + Skin && blo.y <= ahi.y + Skin
				&& alo.z <= bhi.z + Skin && blo.z <= ahi.z + Skin;
		}

		static bool Within(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
				if (t == root) return true;
			return false;
		}

		// Static solid colliders (no rigidbody, not a controller) and their bounds, gathered again each
		// frame or when objects were created: static colliders moved within a frame count from the next.
		static void GatherGrounds()
		{
			if (grounds != null && groundsFrame == Time.frameCount && groundsObjects == EngineHost.gameObjects.Count) return;
			grounds = new List<Collider>();
			groundBounds = new List<Bounds>();
			foreach (Collider c in Colliders())
				if (!(c is CharacterController) && c.Body == null)
				{
					grounds.Add(c);
					groundBounds.Add(c.WorldBounds());
				}
			groundsFrame = Time.frameCount;
			groundsObjects = EngineHost.gameObjects.Count;
		}

		// Ground for a mover whose bounds were 'before' ahead of its move: the highest static solid
		// collider under it that it was above (or whose top was under its middle) and has now reached.
		// lift is how far up the mover must go to stand on it. Returns false when none is in reach.
		internal static bool Land(Collider mover, Bounds before, out float lift)
		{
			Bounds after = mover.WorldBounds();
			float top = float.NegativeInfinity;
			GatherGrounds();
			for (int i = 0; i < grounds.Count; i++)
			{
				Collider c = grounds[i];
				Vector3 lo = groundBounds[i].min, hi = groundBounds[i].max;
				if (after.max.x <= lo.x || after.min.x >= hi.x || after.max.z <= lo.z || after.min.z >= hi.z) continue;
				if (!c.Live || c.isTrigger || Within(c.transform, mover.transform)) continue;
				if (before.min.y < hi.y - Skin && before.center.y < hi.y) continue;
				if (after.min.y > hi.y + Skin) continue;
				top = Math.Max(top, hi.y);
			}
			lift = Math.Max(0f, top - after.min.y);
			return !float.IsNegativeInfinity(top);
		}

		// A collider stays out of all contacts while its rigidbody has detectCollisions off.
		static bool Detects(Rigidbody r) { return r == null || r.detectCollisions; }
		static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }

		static void Contacts()
		{
			List<Collider> cs = Colliders();
			int n = cs.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = cs[i].WorldBounds();
				bodies[i] = cs[i].Body;
			}
			HashSet<Pair> now = new HashSet<Pair>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider a = cs[i], b = cs[j];
					if (a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
					if (!Detects(bodies[i]) || !Detects(bodies[j])) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Unity: triggers need a rigidbody or character controller on one side, collisions
					// a non-kinematic rigidbody.
					if (trigger ? bodies[i] == null && bodies[j] == null && !(a is CharacterController) && !(b is CharacterController)
						: !Dynamic(bodies[i]) && !Dynamic(bodies[j])) continue;
					if (Overlap(bounds[i], bounds[j])) now.Add(new Pair(a, b, trigger));
				}
			// Pairs that ended because a side was destroyed or disabled end silently, as in Unity.
			foreach (Pair p in touching)
				if (!now.Contains(p) && p.a.Live && p.b.Live)
					p.Send(p.trigger ? "OnTriggerExit" : "OnCollisionExit");
			HashSet<Pair> before = touching;
			touching = now;
			foreach (Pair p in now)
			{
				if (!p.a.Live || !p.b.Live) continue;
				if (!before.Contains(p)) p.Send(p.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
				else if (!p.trigger) p.Send("OnCollisionStay");
			}
		}

		sealed class Pair
		{
			public readonly Collider a, b;
			public readonly bool trigger;

			public Pair(Collider a, Collider b, bool trigger) { this.a = a; this.b = b; this.trigger = trigger; }

			public override bool Equals(object o)
			{
				Pair p = o as Pair;
				return p != null && ((ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b)) || (ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a)));
			}

			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }

			public void Send(string message)
			{
				SendTo(a, b, message);
				SendTo(b, a, message);
			}

			// To the collider's object, and to its rigidbody's object when that is another one.
			void SendTo(Collider to, Collider other, string message)
			{
				if (to == null) return;
				object arg = trigger ? (object)other : new Collision(other);
				to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
				Rigidbody r = to.Body;
				if (r != null && r.gameObject != to.gameObject)
					r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
