// Stand-in for the Unity engine's Transform (UnityEngine): the parent/child tree with local and world position and scale; rotation is only stored.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Vector3 m_LocalScale = Vector3.one;
		Vector3 m_LocalEuler = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;

		// Setting the parent keeps the world position and scale, as in Unity.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (value == m_Parent) return;
				for (Transform t = value; t != null; t = t.m_Parent)
					if (t == this) { Debug.LogError("Can't set " + name + " as a child of itself or of its children"); return; }
				Vector3 world = position, scale = lossyScale;
				var before = gameObject.live ? EngineLoop.ActiveStates(gameObject) : null;
				SetParentRaw(value);
				position = world;
				m_LocalScale = value == null ? scale : Div(scale, value.lossyScale);
				if (before != null) EngineLoop.ApplyActiveStates(before);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
		}

		internal void CopyLocal(Transform t)
		{
			m_LocalPosition = t.m_LocalPosition;
			m_LocalScale = t.m_LocalScale;
			m_LocalEuler = t.m_LocalEuler;
			m_LocalRotation = t.m_LocalRotation;
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); } }

		// world = parent world + parent world scale * local.
		public Vector3 position
		{
			get
			{
				if (m_Parent == null) return m_LocalPosition;
				// World position here ignores every parent's rotation, unlike Unity, which rotates
				// the scaled local position by the parent's world rotation; the setter and
				// InverseTransformPoint ignore it too.
				Vector3 p = m_Parent.position, s = Mul(m_Parent.lossyScale, m_LocalPosition);
				return new Vector3(p.x + s.x, p.y + s.y, p.z + s.z);
			}
			set
			{
				if (m_Parent == null) { m_LocalPosition = value; return; }
				Vector3 p = m_Parent.position;
				m_LocalPosition = Div(new Vector3(value.x - p.x, value.y - p.y, value.z - p.z), m_Parent.lossyScale);
			}
		}

		// World to local: the inverse of position.
		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 p = position;
			return Div(new Vector3(world.x - p.x, world.y - p.y, world.z - p.z), lossyScale);
		}

		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		/// <summary>
		/// In this stub the world rotation is the local one, unlike Unity, which combines it with
		/// the parents' rotations; eulerAngles likewise returns the local angles.
		/// </summary>
		public Quaternion rotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localEulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }
		public Vector3 eulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			// Rotate only adds to the stored Euler angles and leaves localRotation untouched,
			// unlike Unity, where rotation and Euler angles stay in step.
			m_LocalEuler = new Vector3(m_LocalEuler.x + xAngle, m_LocalEuler.y + yAngle, m_LocalEuler.z + zAngle);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
			return false;
		}

		// Path of child names separated by '/'; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.m_Children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		// Enumerates a snapshot of the children, so the loop body may reparent them.
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}
}
