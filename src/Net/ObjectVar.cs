using System;
using System.Collections.Generic;
using System.Text;

namespace Net
{
	/// <summary>
	/// Record of values by key. Each value keeps the type it was set with (string, int, long,
	/// bool or null; a serialized SharedObject arrives as byte[]), so getString returns null for
	/// a number and the number getters do not parse text.
	/// </summary>
	public class ObjectVar
	{
		public readonly Dictionary<string, object> varsMap;

		public ObjectVar()
		{
			varsMap = new Dictionary<string, object>();
		}

		/// <summary>
		/// Wraps the same map, so a change made through either record is seen by both.
		/// </summary>
		public ObjectVar(ObjectVar other)
		{
			varsMap = other.varsMap;
		}

		public void set(string key, string value) { varsMap[key] = value; }
		public void set(string key, int value) { varsMap[key] = value; }
		public void set(string key, int? value) { varsMap[key] = value; }
		public void set(string key, long value) { varsMap[key] = value; }
		public void set(string key, long? value) { varsMap[key] = value; }
		public void set(string key, bool value) { varsMap[key] = value; }
		public void set(string key, bool? value) { varsMap[key] = value; }

		/// <summary>
		/// Copies every entry of other into this record, overwriting; entries only here stay.
		/// </summary>
		public void set(ObjectVar other)
		{
			if (ReferenceEquals(other.varsMap, varsMap))
				return;
			foreach (KeyValuePair<string, object> entry in other.varsMap)
				varsMap[entry.Key] = entry.Value;
		}

		public void mergeWith(ObjectVar other)
		{
			set(other);
		}

		public bool hasKey(string key)
		{
			return get(key) != null;
		}

		private object get(string key)
		{
			object value;
			return varsMap.TryGetValue(key, out value) ? value : null;
		}

		public string getString(string key)
		{
			return get(key) as string;
		}

		public int? getInteger(string key)
		{
			object value = get(key);
			if (value is int)
				return (int)value;
			if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
				return (int)(long)value;
			return null;
		}

		public int getNotNullInteger(string key)
		{
			int? value = getInteger(key);
			if (value == null)
				throw new KeyNotFoundException("No integer value for key [" + key + "]");
			return value.Value;
		}

		public int getIntegerNullIsZero(string key)
		{
			return getInteger(key) ?? 0;
		}

		public long? getLong(string key)
		{
			object value = get(key);
			if (value is long)
				return (long)value;
			if (value is int)
				return (int)value;
			return null;
		}

		public long getNotNullLong(string key)
		{
			long? value = getLong(key);
			if (value == null)
				throw new KeyNotFoundException("No long value for key [" + key + "]");
			return value.Value;
		}

		public long getLongNullIsZero(string key)
		{
			return getLong(key) ?? 0L;
		}

		public bool? getBoolean(string key)
		{
			object value = get(key);
			return value is bool ? (bool?)(bool)value : null;
		}

		public bool getBooleanNullIsFalse(string key)
		{
			return getBoolean(key) ?? false;
		}

		public bool getBooleanNullIsTrue(string key)
		{
			return getBoolean(key) ?? true;
		}

		/// <summary>
		/// The value stored under key is a serialized SharedObject; an absent key gives an empty one.
		/// </summary>
		public SharedObject getSerializedSharedObject(string key)
		{
			byte[] bytes = get(key) as byte[];
			return bytes == null ? new SharedObject() : SharedObject.deserialize(bytes);
		}

		/// <summary>
		/// Splits the string value, keeping empty pieces; an absent key gives an empty list.
		/// </summary>
		public List<string> GetStringList(string key, char separator)
		{
			string value = getString(key);
			return value == null ? new List<string>() : new List<string>(value.Split(separator));
		}

		public Dictionary<string, string> GetStringStringDictionary(string key, char entrySeparator, char keyValueSeparator)
		{
			return ParseDictionary(key, entrySeparator, keyValueSeparator, k => k, v => v);
		}

		public Dictionary<string, int> GetStringIntDictionary(string key, char entrySeparator, char keyValueSeparator)
		{
			return ParseDictionary(key, entrySeparator, keyValueSeparator, k => k, int.Parse);
		}

		public Dictionary<int, int> GetIntIntDictionary(string key, char entrySeparator, char keyValueSeparator)
		{
			return ParseDictionary(key, entrySeparator, keyValueSeparator, int.Parse, int.Parse);
		}

		/// <summary>
		/// Parses e.g. "a=1|b=2" into {a:1, b:2}; empty entries are skipped and a repeated key keeps
		/// the last value.
		/// </summary>
		private Dictionary<TK, TV> ParseDictionary<TK, TV>(string key, char entrySeparator, char keyValueSeparator, Func<string, TK> parseKey, Func<string, TV> parseValue)
		{
			var result = new Dictionary<TK, TV>();
			foreach (string entry in GetStringList(key, entrySeparator))
			{
				if (entry.Length == 0)
					continue;
				string[] keyValue = entry.Split(new[] { keyValueSeparator }, 2);
				result[parseKey(keyValue[0])] = parseValue(keyValue[1]);
			}
			return result;
		}

		public void SetDictionary<TV>(string key, char entrySeparator, char keyValueSeparator, Dictionary<string, TV> dictionary)
		{
			set(key, GetStringFromDictionary(dictionary, entrySeparator, keyValueSeparator));
		}

		public static string GetStringFromStringStringDictionary(Dictionary<string, string> dictionary, char entrySeparator, char keyValueSeparator)
		{
			return GetStringFromDictionary(dictionary, entrySeparator, keyValueSeparator);
		}

		private static string GetStringFromDictionary<TV>(Dictionary<string, TV> dictionary, char entrySeparator, char keyValueSeparator)
		{
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, TV> entry in dictionary)
			{
				if (sb.Length > 0)
					sb.Append(entrySeparator);
				sb.Append(entry.Key).Append(keyValueSeparator).Append(entry.Value);
			}
			return sb.ToString();
		}

		public override string ToString()
		{
			var sb = new StringBuilder("{");
			foreach (KeyValuePair<string, object> entry in varsMap)
			{
				if (sb.Length > 1)
					sb.Append(", ");
				object value = entry.Value;
				sb.Append(entry.Key).Append('=').Append(value is string ? "\"" + value + "\"" : value is byte[] ? "<" + ((byte[])value).Length + " bytes>" : value is bool ? value.ToString().ToLower() : value ?? "null");
			}
			return sb.Append('}').ToString();
		}
	}
}
