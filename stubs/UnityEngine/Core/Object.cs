// Stand-in for the Unity engine's Object (UnityEngine): fake null, Instantiate as a deep clone, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		// Set once the object is destroyed: from then on it compares equal to null.
		internal bool destroyed;
		internal bool dontDestroyOnLoad;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, (Quaternion?)rotation); }

		static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				CopyFields(original, copy, map);
				return copy;
			}
			GameObject clone = CloneTree(go, map);
			clone.transform.localPosition = position ?? go.transform.position;
			clone.transform.localRotation = rotation ?? go.transform.rotation;
			clone.MakeLive();
			return original is Component ? (Object)map[original] : clone;
		}

		// Copies the tree of `original` (objects, transforms, components and their fields); references that
		// point inside the tree are re-pointed to the copies. The copy is not live: no messages, not found.
		internal static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			return root;
		}

		static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false);
			go.SetActiveRaw(src.activeSelf);
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.CopyLocal(st);
			if (parent != null) t.SetParentRaw(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = go.Attach(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			for (int i = 0; i < st.childCount; i++) CloneObjects(st.GetChild(i).gameObject, t, map, pairs);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// Instance fields declared below Component/MonoBehaviour (Behaviour's `enabled` included).
		internal static FieldInfo[] CopiedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var fields)) return fields;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						list.Add(f);
				return s_Fields[type] = list.ToArray();
			}
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Every instance field is copied here, including private ones without [SerializeField]
			// and collections Unity does not serialize. Unity's Instantiate copies only serialized
			// fields, so the copy keeps its own values for the rest.
			foreach (var f in CopiedFields(from.GetType()))
			{
				object v = MapValue(f.GetValue(from), map);
				if (v != s_Keep) f.SetValue(to, v);
			}
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static readonly object s_Keep = new object();

		// Objects inside the cloned tree map to their copies, others are shared; arrays and lists are copied
		// with their elements mapped, other collections copied as they are, [Serializable] plain objects
		// copied field by field; delegates are not copied (the copy keeps its own, as in Unity).
		static object MapValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out var mapped)) return mapped;
			if (v is Object) return v;
			if (v is Delegate) return s_Keep;
			Type type = v.GetType();
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				map[v] = copy;
				if (!type.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && !type.IsArray && type.GetConstructor(Type.EmptyTypes) != null && !((IList)v).IsReadOnly)
			{
				var list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				foreach (object e in (IList)v) list.Add(MapValue(e, map));
				return list;
			}
			if (v is ICollection)
			{
				try { return map[v] = Activator.CreateInstance(type, v); }
				catch (Exception) { return v; }
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				object copy = s_MemberwiseClone.Invoke(v, null);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj)) obj.DestroyNow();
		}

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			// The flag is set here whatever the object's parent is, while Unity applies
			// DontDestroyOnLoad only to root objects or components on them and warns for others.
			target.dontDestroyOnLoad = true;
			if (target is Component c) c.gameObject.dontDestroyOnLoad = true;
		}

		// ---- Finding ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.LiveObjects(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EngineLoop.LiveObjects(type)).ToArray(); }
	}
}
