// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation, lookup and messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform m_Transform;
		bool m_Active = true;
		// A scene object: it gets messages and is found. Prefab templates and copies being built are not live.
		internal bool live;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool live)
		{
			this.name = name;
			m_Transform = (Transform)Attach(typeof(Transform));
			if (live) MakeLive();
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer here, while Unity accepts only layers 0 to 31 and reports
		/// an error for any other value.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- activation ----

		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent) if (!t.gameObject.m_Active) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			var before = live ? EngineLoop.ActiveStates(this) : null;
			m_Active = value;
			if (before != null) EngineLoop.ApplyActiveStates(before);
		}
		internal void SetActiveRaw(bool value) { m_Active = value; }
		internal void MakeLive() { EngineLoop.MakeLive(this); }
		internal override void DestroyNow() { EngineLoop.DestroyGameObject(this); }

		// ---- components ----

		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			// As Unity's serializer does, a serialized array or list field starts empty, not null.
			foreach (var f in CopiedFields(type))
				if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
					&& (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))))
					f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
			c.m_GameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType) || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent failed: can't add " + componentType + " to " + name);
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			Component c = Attach(componentType);
			if (live) EngineLoop.Added(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(EngineLoop.FindComponentType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type) { return Collect<Component>(type, false, 0); }
		public T[] GetComponents<T>() { return Collect<T>(typeof(T), false, 0); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = Collect<Component>(type, false, 1);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect<Component>(type, includeInactive, 1); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(typeof(T), includeInactive, 1); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return Collect<Component>(type, includeInactive, -1); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Collect<T>(typeof(T), includeInactive, -1); }

		// direction 0: this object only; 1: this object and its children, depth first; -1: this object and its parents.
		T[] Collect<T>(Type type, bool includeInactive, int direction)
		{
			var found = new List<T>();
			if (direction == 0) AddMatches(this, type, found);
			else if (direction > 0) CollectDown(m_Transform, type, includeInactive, found);
			else
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (includeInactive || t.gameObject.activeInHierarchy) AddMatches(t.gameObject, type, found);
			return found.ToArray();
		}
		static void CollectDown<T>(Transform t, Type type, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			AddMatches(t.gameObject, type, found);
			for (int i = 0; i < t.childCount; i++) CollectDown(t.GetChild(i), type, includeInactive, found);
		}
		static void AddMatches<T>(GameObject go, Type type, List<T> found)
		{
			foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add((T)(object)c);
		}

		// Unity 4 shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// ---- messages ----

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			EngineLoop.SendMessage(this, false, methodName, value, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			EngineLoop.SendMessage(this, true, methodName, parameter, options);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		// A path with '/' is matched against the names of the parents; a leading '/' means a root object.
		public static GameObject Find(string name) { return EngineLoop.Find(name); }
	}
}
