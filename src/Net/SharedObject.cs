using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Net
{
	/// <summary>
	/// Message or document: one principal record plus an ordered list of item records.
	/// 
	/// Binary form (little-endian, strings as BinaryWriter writes them: 7-bit length, UTF-8):
	/// FORMAT_VERSION byte, the principal record, an int32 item count, then each item record.
	/// A record is an int32 entry count, then per entry its key and a value: a type byte
	/// (0 null, 1 string, 2 int32, 3 int64, 4 bool, 5 int32 length + bytes) and the data.
	/// The first byte is never '*', which the services read as a server error.
	/// </summary>
	public class SharedObject
	{
		private const byte FORMAT_VERSION = 0x01;
		private enum Tag : byte { Null, String, Int, Long, Bool, Bytes }

		private readonly ObjectVar _objectVar = new ObjectVar();
		private readonly List<ObjectVar> _items = new List<ObjectVar>();

		public SharedObject()
		{
		}

		/// <summary>
		/// A copy: the entries are copied into a new record and the same item records are listed.
		/// </summary>
		public SharedObject(SharedObject other)
		{
			mergeWith(other);
		}

		public ObjectVar ObjectVar { get { return _objectVar; } }

		/// <summary>
		/// The live list, in insertion order.
		/// </summary>
		public List<ObjectVar> Items { get { return _items; } }

		public void addItem(ObjectVar item)
		{
			_items.Add(item);
		}

		/// <summary>
		/// Removes that very record; records that are only equal to it stay.
		/// </summary>
		public void removeItem(ObjectVar item)
		{
			int index = _items.FindIndex(i => ReferenceEquals(i, item));
			if (index >= 0)
				_items.RemoveAt(index);
		}

		/// <summary>
		/// Overwrites this record's entries with other's and appends other's items.
		/// </summary>
		public void mergeWith(SharedObject other)
		{
			_objectVar.set(other.ObjectVar);
			if (other != this)
				_items.AddRange(other.Items);
		}

		/// <summary>
		/// Copies only the entries whose key starts with prefix; items are left alone.
		/// </summary>
		public void mergeWith(SharedObject other, string prefix)
		{
			foreach (KeyValuePair<string, object> entry in new List<KeyValuePair<string, object>>(other.ObjectVar.varsMap))
			{
				if (entry.Key.StartsWith(prefix, StringComparison.Ordinal))
					_objectVar.varsMap[entry.Key] = entry.Value;
			}
		}

		public byte[] serialize()
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new BinaryWriter(stream, Encoding.UTF8))
				{
					writer.Write(FORMAT_VERSION);
					WriteRecord(writer, _objectVar);
					writer.Write(_items.Count);
					foreach (ObjectVar item in _items)
						WriteRecord(writer, item);
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// An empty or null payload gives an empty SharedObject.
		/// </summary>
		public static SharedObject deserialize(byte[] data)
		{
			var result = new SharedObject();
			if (data == null || data.Length == 0)
				return result;
			using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
			{
				if (reader.ReadByte() != FORMAT_VERSION)
					throw new FormatException("Unknown SharedObject format [" + data[0] + "]");
				ReadRecord(reader, result._objectVar);
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					var item = new ObjectVar();
					ReadRecord(reader, item);
					result._items.Add(item);
				}
			}
			return result;
		}

		private static void WriteRecord(BinaryWriter writer, ObjectVar record)
		{
			writer.Write(record.varsMap.Count);
			foreach (KeyValuePair<string, object> entry in record.varsMap)
			{
				writer.Write(entry.Key);
				object value = entry.Value;
				if (value == null) { writer.Write((byte)Tag.Null); }
				else if (value is string) { writer.Write((byte)Tag.String); writer.Write((string)value); }
				else if (value is int) { writer.Write((byte)Tag.Int); writer.Write((int)value); }
				else if (value is long) { writer.Write((byte)Tag.Long); writer.Write((long)value); }
				else if (value is bool) { writer.Write((byte)Tag.Bool); writer.Write((bool)value); }
				else if (value is byte[]) { writer.Write((byte)Tag.Bytes); writer.Write(((byte[])value).Length); writer.Write((byte[])value); }
				else throw new NotSupportedException("Cannot serialize [" + value.GetType() + "] of key [" + entry.Key + "]");
			}
		}

		private static void ReadRecord(BinaryReader reader, ObjectVar record)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				switch ((Tag)reader.ReadByte())
				{
					case Tag.Null: record.varsMap[key] = null; break;
					case Tag.String: record.varsMap[key] = reader.ReadString(); break;
					case Tag.Int: record.varsMap[key] = reader.ReadInt32(); break;
					case Tag.Long: record.varsMap[key] = reader.ReadInt64(); break;
					case Tag.Bool: record.varsMap[key] = reader.ReadBoolean(); break;
					case Tag.Bytes: record.varsMap[key] = reader.ReadBytes(reader.ReadInt32()); break;
					default: throw new FormatException("Unknown value type for key [" + key + "]");
				}
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder(_objectVar.ToString());
			sb.Append(" [");
			for (int i = 0; i < _items.Count; i++)
				sb.Append(i == 0 ? "" : ", ").Append(_items[i]);
			return sb.Append(']').ToString();
		}
	}
}
