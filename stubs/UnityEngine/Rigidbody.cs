// Stand-in for UnityEngine's Rigidbody (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	// Plain integration: gravity, forces and torques change the velocities, Physics.Simulate moves the
	// transform, and static ground below stops a fall. Bodies do not push each other. Turning slows by
	// Unity's default angular drag, and by friction while resting on the ground.
	public sealed class Rigidbody : Component
	{
		// Unity's defaults: Rigidbody.angularDrag and the default material's friction.
		const float AngularDrag = 0.05f;
		const float Friction = 0.6f;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		// Local offset from the transform's origin.
		public Vector3 centerOfMass { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : force;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForce(force, ForceMode.Force);
			Vector3 arm = position - (transform.position + transform.rotation * centerOfMass);
			AddTorque(Vector3.Cross(arm, force), ForceMode.Force);
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			AddTorque(transform.rotation * torque, mode);
		}

		// Inertia is that of a solid box the size of the collider's bounds, about the world axes.
		void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			if (mode == ForceMode.Force)
			{
				Collider c = collider;
				Vector3 s = c != null ? c.WorldBounds().size : Vector3.zero;
				Vector3 inertia = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
				torque = new Vector3(torque.x / Math.Max(inertia.x, mass), torque.y / Math.Max(inertia.y, mass), torque.z / Math.Max(inertia.z, mass)) * Time.fixedDeltaTime;
			}
			angularVelocity += torque;
		}

		internal void Step(float dt)
		{
			if (isKinematic) return;
			Vector3 v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			Collider c = collider;
			bool solid = c != null && c.Live && !c.isTrigger;
			Bounds before = solid ? c.WorldBounds() : new Bounds();
			transform.position = transform.position + v * dt;
			float lift;
			if (solid && Physics.Land(c, before, out lift))
			{
				// Resting on the ground: no falling into it and no tipping over. Friction at the corners of
				// its footprint (weight times Friction, at half the diagonal) slows its turning, down to a
				// stop; the inertia is AddTorque's.
				transform.position = transform.position + new Vector3(0, lift, 0);
				if (v.y < 0f) v.y = 0f;
				float reach = (float)Math.Sqrt(before.size.x * before.size.x + before.size.z * before.size.z) * 0.5f;
				float stop = Friction * -Physics.gravity.y * reach / Math.Max(reach * reach / 3f, 1f) * dt;
				float spin = angularVelocity.y;
				angularVelocity = new Vector3(0, Math.Sign(spin) * Math.Max(Math.Abs(spin) - stop, 0f), 0);
			}
			velocity = v;
			// Unity's damping per step.
			Vector3 w = angularVelocity * (1f / (1f + dt * AngularDrag));
			angularVelocity = w;
			float speed = w.magnitude;
			if (speed > 1e-6f)
				transform.rotation = Quaternion.AngleAxis(speed * dt * (180f / (float)Math.PI), w / speed) * transform.rotation;
		}
	}
}
