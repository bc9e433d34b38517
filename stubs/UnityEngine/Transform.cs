// Stand-in for UnityEngine's Transform (engine API), for running the game off-engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
			localRotation = Quaternion.identity;
			localScale = Vector3.one;
		}

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; }
		public Vector3 localScale { get; set; }

		// Setting keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if ((object)value == parentTransform) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				EngineHost.ChangeActivity(this, delegate
				{
					AttachTo(value);
					position = p;
					rotation = r;
					Vector3 ps = value == null ? Vector3.one : value.lossyScale;
					localScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
				});
			}
		}

		static float Divide(float a, float b) { return b == 0f ? a : a / b; }

		// Moves this transform under p without touching its local values.
		internal void AttachTo(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p == null) return;
			p.children.Add(this);
			if (root.owner.isAsset)
				foreach (GameObject go in EngineHost.Subtree(owner)) EngineHost.gameObjects.Remove(go);
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		internal Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			Vector3 s = localScale;
			return new Vector3(Divide(v.x, s.x), Divide(v.y, s.y), Divide(v.z, s.z));
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentTransform == null ? m : parentTransform.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		/// <summary>
		/// The relativeTo argument is ignored, so the move always runs along world axes, unlike
		/// Unity, where Space.Self moves along this transform's own axes.
		/// </summary>
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += translation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		// Relative "a/b/c" below this transform (inactive children too), or absolute "/root/a" from a scene root.
		public Transform Find(string name)
		{
			string[] parts = name.Split('/');
			int i = 0;
			Transform t = this;
			if (name.StartsWith("/"))
			{
				t = FindRoot(parts.Length > 1 ? parts[1] : "");
				i = 2;
			}
			for (; t != null && i < parts.Length; i++)
			{
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.owner.name == parts[i]) { next = child; break; }
				t = next;
			}
			return t;
		}

		static Transform FindRoot(string name)
		{
			Transform inactive = null;
			foreach (GameObject go in EngineHost.gameObjects)
			{
				if (go.transform.parentTransform != null || go.name != name) continue;
				if (go.activeInHierarchy) return go.transform;
				if (inactive == null) inactive = go.transform;
			}
			return inactive;
		}

		public Transform FindChild(string name) { return Find(name); }

		public Transform GetChild(int index) { return children[index]; }

		public int childCount { get { return children.Count; } }

		// Direct children in order; a copy, so the loop body may reparent or destroy.
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
