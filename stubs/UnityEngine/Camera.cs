// Stand-in for UnityEngine's Camera (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	// Projects like Unity's camera (looks along its transform's +Z, scale ignored; viewport (0,0) is
	// bottom-left, z is the distance along the view) but draws nothing.
	public sealed class Camera : Behaviour
	{
		float customAspect;
		bool hasAspect;
		Matrix4x4 customProjection;
		bool hasProjection;

		public float depth { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		// rect in pixels of the screen, or of the target texture while one is set.
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}

		public float aspect
		{
			get
			{
				if (hasAspect) return customAspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { customAspect = value; hasAspect = true; }
		}

		public void ResetAspect() { hasAspect = false; }

		// OpenGL-style projection, as Unity reports it.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (hasProjection) return customProjection;
				float n = nearClipPlane, f = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect);
					m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n);
					m.m23 = -(f + n) / (f - n);
					m.m33 = 1f;
				}
				else
				{
					float c = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
					m.m00 = c / aspect;
					m.m11 = c;
					m.m22 = -(f + n) / (f - n);
					m.m23 = -2f * f * n / (f - n);
					m.m32 = -1f;
				}
				return m;
			}
			set { customProjection = value; hasProjection = true; }
		}

		public void ResetProjectionMatrix() { hasProjection = false; }

		// The view always follows the transform here (no view matrix can be set), so there is
		// nothing to reset.
		public void ResetWorldToCameraMatrix() { }

		// Nothing is drawn off-engine.
		public void Render() { }

		// Camera space looks down -Z, as in Unity's worldToCameraMatrix.
		Matrix4x4 CameraToWorld
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1)); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = CameraToWorld.inverse.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			// Unproject the near and far points of the viewport position, then go along that line to
			// the asked distance.
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 a = inv.MultiplyPoint(new Vector3(x, y, -1f)), b = inv.MultiplyPoint(new Vector3(x, y, 1f));
			Vector3 v = a + (b - a) * ((-position.z - a.z) / (b.z - a.z));
			return CameraToWorld.MultiplyPoint3x4(v);
		}

		// From the near plane, through the viewport point (its z is ignored).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(a, b - a);
		}
	}
}
