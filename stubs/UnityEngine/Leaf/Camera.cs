// Stand-in for the Unity engine's Camera and Physics picking (UnityEngine): nothing is drawn; the camera maps screen and world points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Camera maps screen, viewport and world points from its position and pixel rectangle, and
	/// Physics casts rays against the collider bounds of scene objects. Unlike Unity, the stub
	/// treats non-box colliders as points and ignores rotation.
	/// </summary>
	public class Camera : Behaviour
	{
		float m_Depth;
		int m_CullingMask = -1;
		float m_FieldOfView = 60f;
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		float m_Near = 0.3f, m_Far = 1000f;
		bool m_Orthographic;
		float m_OrthographicSize = 5f;
		bool m_UseOcclusionCulling = true;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		float m_Aspect = -1f;

		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public bool useOcclusionCulling { get { return m_UseOcclusionCulling; } set { m_UseOcclusionCulling = value; } }
		// Normalized viewport rectangle.
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
			set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
			set { m_Aspect = value; }
		}
		public void ResetAspect() { m_Aspect = -1f; }

		// Enabled cameras of active scene objects.
		public static Camera[] allCameras
		{
			get { return Array.ConvertAll(Array.FindAll(FindObjectsOfType(typeof(Camera)), c => ((Camera)c).enabled), c => (Camera)c); }
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all)
					if (c.gameObject.tag == "MainCamera") return c;
				// When no enabled camera is tagged MainCamera, this stub returns the first enabled
				// camera, unlike Unity, which returns null.
				return all.Length > 0 ? all[0] : null;
			}
		}

		// Half extents of the view at the given distance from the camera.
		Vector2 HalfView(float distance)
		{
			float halfH = m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfH * aspect, halfH);
		}

		// Screen point (pixels, z = distance along +z from the camera) to world point.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect pr = pixelRect;
			float nx = pr.width > 0f ? (p.x - pr.x) / pr.width * 2f - 1f : 0f;
			float ny = pr.height > 0f ? (p.y - pr.y) / pr.height * 2f - 1f : 0f;
			Vector2 half = HalfView(p.z);
			Vector3 c = transform.position;
			// Camera rotation is ignored: the view always looks along world +z from the camera
			// position, unlike Unity, which uses the full transform.
			return new Vector3(c.x + nx * half.x, c.y + ny * half.y, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Rect pr = pixelRect;
			Vector3 c = transform.position;
			float d = w.z - c.z;
			Vector2 half = HalfView(d);
			float nx = half.x != 0f ? (w.x - c.x) / half.x : 0f;
			float ny = half.y != 0f ? (w.y - c.y) / half.y : 0f;
			return new Vector3(pr.x + (nx + 1f) * 0.5f * pr.width, pr.y + (ny + 1f) * 0.5f * pr.height, d);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect pr = pixelRect;
			return new Vector3(pr.width > 0f ? (p.x - pr.x) / pr.width : 0f, pr.height > 0f ? (p.y - pr.y) / pr.height : 0f, p.z);
		}

		// Orthographic: a ray along +z from the near plane; perspective: from the camera through the point.
		public Ray ScreenPointToRay(Vector3 p)
		{
			if (m_Orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, m_Near)), Vector3.forward);
			Vector3 c = transform.position;
			return new Ray(c, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - c);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// Hits against the enabled colliders of active scene objects (boxes; other colliders are points), nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
				float d;
				if (c.bounds.IntersectRay(ray, out d) && d <= distance)
				{
					var h = new RaycastHit();
					// The normal is the reversed ray direction, not the surface normal Unity
					// reports. A ray starting inside a box hits at distance 0, where Unity skips
					// that collider.
					h.m_Collider = c; h.m_Distance = d; h.m_Point = ray.GetPoint(d); h.m_Normal = -ray.direction;
					hits.Add(h);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray, distance, layerMask).Length > 0;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;


		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		// World-space box; rotation is not modelled.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Size = Vector3.one;
		Vector3 m_Center;
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				return new Bounds(transform.position + Vector3.Scale(m_Center, s), Vector3.Scale(m_Size, abs));
			}
		}
	}

	public class Rigidbody : Component { }
}
