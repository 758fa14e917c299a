// Stand-in for the Unity engine's Resources and TextAsset (UnityEngine): assets read from the Resources/ folder beside src/.
//
// Where: the folder named by the environment variable UNITY_RESOURCES (or Resources.rootPath), else the Resources/
// folder of the first folder, walking up from the program's folder and then from the current folder, that holds
// both src/ and Resources/. Resources.Load("A/B") reads, in this order:
//   A/B.prefab                                   a prefab: a GameObject template (see below)
//   A/B.txt .bytes .json .xml .csv .html .yaml   a TextAsset (bytes as they are, text as UTF-8)
//   A/B.png .jpg                                 a Texture2D (LoadImage)
// and gives the first whose asset is of the asked type; a path with no such file gives null, as in Unity.
// Loaded assets are cached. A prefab template is an asset: it is not in the scene, gets no messages and is never
// found by GameObject.Find or FindObjectOfType; Object.Instantiate makes a live copy of it.
//
// Prefab format: JSON (comments and trailing commas allowed), one object:
//   {
//     "name": "Popup",             optional; default: the file name (children: "GameObject")
//     "active": true,              optional, default true
//     "layer": 0, "tag": "Untagged",   optional
//     "position": [0, 10, 0],      optional localPosition (2 or 3 numbers); "scale": [1, 1, 1] localScale
//     "prefab": "Prefabs/Other",   optional: the object starts as a copy of that prefab (its components and
//                                  children included); the other keys here add to it or override
//     "components": [              optional; each entry is a class name (or full name, e.g. "DorviLor.Button")
//       "BoxCollider",             from any loaded assembly, or an object with the class and member values:
//       { "type": "PopupScreen", "fields": { "title": "@Content/Title", "count": 3 } }
//     ],                           An entry uses the first component of exactly that class that the object has
//                                  and no earlier entry used (one added by [RequireComponent] or by "prefab"),
//                                  else adds one. [RequireComponent] is honoured.
//     "children": [ { ...the same shape... } ]
//   }
// "fields" sets fields (any visibility, inherited ones too) or else settable properties, by name:
//   numbers, strings, true/false; enums by name ("MiddleLeft", "A, B" for flags) or number;
//   structs as an array of their fields in order: Vector2/3/4 [x, y(, z, w)], Color [r, g, b(, a)], Rect [x, y, w, h];
//   structs and plain [Serializable] classes also as an object of member values;
//   arrays and List<T> as a JSON array of elements; null;
//   "@path": an object of this prefab by its path from the root ("@" is the root, "@Content/Title" a grandchild);
//     the member's type decides what is bound: GameObject, Transform, or that component type on the object;
//   "res:Path/In/Resources": the asset Resources.Load gives for that path and the member's type;
//   an object for an asset type that is not a component (Material, AudioClip, ...): a new one with those members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public sealed class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".yaml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static string s_Root;

		public static string rootPath
		{
			get { return s_Root ?? (s_Root = Environment.GetEnvironmentVariable("UNITY_RESOURCES") is string s && s.Length > 0 ? s : FindRoot()); }
			set { s_Root = value; }
		}

		static string FindRoot()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src")) && Directory.Exists(Path.Combine(d.FullName, "Resources")))
						return Path.Combine(d.FullName, "Resources");
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || rootPath == null) return null;
			string basePath = Path.Combine(rootPath, path);
			var candidates = new List<string> { basePath + ".prefab" };
			foreach (string ext in s_TextExtensions) candidates.Add(basePath + ext);
			candidates.Add(basePath + ".png");
			candidates.Add(basePath + ".jpg");
			candidates.Add(basePath + ".mat");
			foreach (string file in candidates)
			{
				if (!File.Exists(file)) continue;
				Object asset;
				lock (s_Cache)
					if (!s_Cache.TryGetValue(file, out asset))
					{
						asset = Read(file, Path.GetFileName(path));
						if (asset != null) s_Cache[file] = asset;
					}
				if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		internal static Object Read(string file, string name)
		{
			string ext = Path.GetExtension(file);
			if (ext == ".prefab") return PrefabLoader.Load(file, name);
			if (ext == ".mat") { var m = (Material)PrefabLoader.Asset(file, typeof(Material)); m.name = name; return m; }
			byte[] data = File.ReadAllBytes(file);
			if (ext == ".png" || ext == ".jpg")
			{
				var texture = new Texture2D(2, 2) { name = name };
				texture.LoadImage(data);
				return texture;
			}
			return new TextAsset(data) { name = name };
		}

		// Templates stay cached (as long as something may hold them, Unity keeps an asset too).
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }
	}

	static class PrefabLoader
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject Load(string file, string name)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
				var pending = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = Build(doc.RootElement, null, name, pending);
				foreach (var p in pending)
					foreach (JsonProperty m in p.Value.EnumerateObject()) SetMember(p.Key, m.Name, m.Value, root);
				return root;
			}
			catch (Exception e) { throw new InvalidDataException("Prefab " + file + ": " + e.Message, e); }
		}

		static GameObject Build(JsonElement e, Transform parent, string name, List<KeyValuePair<Component, JsonElement>> pending)
		{
			GameObject go;
			if (e.TryGetProperty("prefab", out JsonElement prefab))
			{
				var template = Resources.Load(prefab.GetString(), typeof(GameObject)) as GameObject;
				if (template == null) throw new InvalidDataException("no prefab " + prefab.GetString());
				go = Object.CloneTree(template, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				go.name = template.name;
			}
			else go = new GameObject(name, false);
			if (e.TryGetProperty("name", out JsonElement v)) go.name = v.GetString();
			if (e.TryGetProperty("active", out v)) go.SetActiveRaw(v.GetBoolean());
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (parent != null) go.transform.SetParentRaw(parent);
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
			var used = new List<Component>();
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement entry in v.EnumerateArray())
				{
					string typeName = entry.ValueKind == JsonValueKind.String ? entry.GetString() : entry.GetProperty("type").GetString();
					Type type = EngineLoop.FindComponentType(typeName) ?? throw new InvalidDataException("no component class " + typeName);
					Component c = go.components.Find(x => x.GetType() == type && !used.Contains(x)) ?? go.AddComponent(type);
					if (c == null) throw new InvalidDataException("can't add " + typeName);
					used.Add(c);
					if (entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty("fields", out JsonElement fields))
						pending.Add(new KeyValuePair<Component, JsonElement>(c, fields));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) Build(child, go.transform, "GameObject", pending);
			return go;
		}

		// Sets a field (any visibility, inherited too) or else a settable property.
		static void SetMember(object target, string name, JsonElement value, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
			}
			throw new InvalidDataException(target.GetType().Name + " has no member " + name);
		}

		internal static object Asset(string file, Type type)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			return Convert(doc.RootElement, type, null);
		}

		static object Convert(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null) type = nullable;
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : Enum.Parse(type, v.GetString());
			if (type.IsPrimitive || type == typeof(decimal))
				return type == typeof(bool) ? v.GetBoolean() : System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (v.ValueKind == JsonValueKind.String && (typeof(Object).IsAssignableFrom(type) || type.IsInterface)) return Reference(v.GetString(), type, root);
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = new List<object>();
				foreach (JsonElement x in v.EnumerateArray()) items.Add(Convert(x, element, root));
				if (!type.IsArray)
				{
					var list = (IList)Activator.CreateInstance(type);
					foreach (object x in items) list.Add(x);
					return list;
				}
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			}
			if (typeof(Component).IsAssignableFrom(type)) throw new InvalidDataException("a " + type.Name + " is bound by \"@path\"");
			// As Unity's serializer, a class with no parameterless constructor is made without running one.
			object o = type.IsValueType || type.GetConstructor(Members, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			if (v.ValueKind == JsonValueKind.Array)
			{
				var fields = new List<FieldInfo>(type.GetFields(Members));
				int i = 0;
				foreach (JsonElement x in v.EnumerateArray()) { fields[i].SetValue(o, Convert(x, fields[i].FieldType, root)); i++; }
			}
			else foreach (JsonProperty m in v.EnumerateObject()) SetMember(o, m.Name, m.Value, root);
			return o;
		}

		// "@path" in this prefab, bound by the member's type; "res:path" through Resources.Load.
		static Object Reference(string s, Type type, GameObject root)
		{
			if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), type);
			if (!s.StartsWith("@")) throw new InvalidDataException("\"" + s + "\" is neither \"@path\" nor \"res:path\"");
			Transform t = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
			if (t == null) throw new InvalidDataException("no object at " + s);
			if (type == typeof(Transform)) return t;
			if (type.IsAssignableFrom(typeof(GameObject))) return t.gameObject;
			return t.gameObject.GetComponent(type) ?? throw new InvalidDataException("no " + type.Name + " at " + s);
		}
	}
}
