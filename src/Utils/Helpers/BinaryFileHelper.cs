/*
 * Each value is written as a tag byte: a null tag, a reference tag with an id, or an object tag
 * with the assembly-qualified type name and then its contents (a long for enums, the raw bytes of
 * primitives, a count then items for arrays and collections, or a count then name and value pairs
 * for other objects). Reference-type objects get ids in the order they are first written, and Read
 * appends them to its list in the same order, so an id is an index there; Read must consume
 * exactly what Write produced, branch for branch. A missing file, a wrong header or any read error
 * gives null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Utils.Helpers
{
	/// <summary>
	/// Writes [Serializable] objects to binary files and reads them back: every instance field that
	/// is not [NonSerialized], public or private, with the object's type, so a save written by one
	/// run loads in the next. Shared references and cycles are kept.
	/// </summary>
	public static class BinaryFileHelper
	{
		private const string Magic = "BinaryFileHelper/1";
		private const byte NullTag = 0, ReferenceTag = 1, ObjectTag = 2;

		public static void WriteToFile(string path, object data)
		{
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}

			using (BinaryWriter writer = new BinaryWriter(File.Create(path), Encoding.UTF8))
			{
				writer.Write(Magic);
				Write(writer, data, new Dictionary<object, int>(ReferenceEqualityComparer.Instance));
			}
		}

		/// <summary>
		/// The object stored in the file; null when the file is missing or cannot be read.
		/// </summary>
		public static object ReadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
				{
					if (reader.ReadString() != Magic)
					{
						return null;
					}
					return Read(reader, new List<object>());
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Could not read " + path + ": " + e.Message);
				return null;
			}
		}

		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			// Walks up the hierarchy, stopping before object; DeclaredOnly makes each field appear
			// once, at the type that declares it, so base-class private fields are included too.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						yield return f;
					}
				}
			}
		}

		private static void Write(BinaryWriter writer, object value, Dictionary<object, int> written)
		{
			if (value == null)
			{
				writer.Write(NullTag);
				return;
			}

			Type type = value.GetType();
			// Reference equality: the same instance met twice becomes an object tag and later a
			// reference tag with its id, while two distinct but equal objects are both written in
			// full. Value types are never shared.
			if (!type.IsValueType && written.TryGetValue(value, out int id))
			{
				writer.Write(ReferenceTag);
				writer.Write(id);
				return;
			}

			writer.Write(ObjectTag);
			writer.Write(type.AssemblyQualifiedName);
			if (!type.IsValueType)
			{
				// Registered before its contents, so a cycle back to this object finds it as a
				// reference; ids run 0, 1, 2 in first-written order.
				written[value] = written.Count;
			}

			if (type.IsEnum)
			{
				// Any underlying type is widened to a long; Read turns it back with Enum.ToObject.
				writer.Write(Convert.ToInt64(value));
			}
			else if (value is string s)
			{
				writer.Write(s);
			}
			else if (type.IsPrimitive || value is decimal)
			{
				WritePrimitive(writer, value);
			}
			else if (value is Array array)
			{
				// Arrays reach this branch before the IList one that they also match; the element
				// type comes back from the stored array type.
				writer.Write(array.Length);
				foreach (object item in array)
				{
					Write(writer, item, written);
				}
			}
			else if (value is IDictionary dictionary)
			{
				writer.Write(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					Write(writer, entry.Key, written);
					Write(writer, entry.Value, written);
				}
			}
			else if (value is IList list)
			{
				writer.Write(list.Count);
				foreach (object item in list)
				{
					Write(writer, item, written);
				}
			}
			else
			{
				// Only types that fall through every branch above need [Serializable] on the
				// runtime type itself; otherwise the exception leaves WriteToFile.
				if (!type.IsDefined(typeof(SerializableAttribute), false))
				{
					throw new InvalidOperationException(type.FullName + " is not marked as serializable.");
				}

				List<FieldInfo> fields = new List<FieldInfo>(SerializedFields(type));
				writer.Write(fields.Count);
				foreach (FieldInfo f in fields)
				{
					// The declaring type's name is prefixed so a base and a derived class may each
					// have a private field of the same name.
					writer.Write(f.DeclaringType.Name + "." + f.Name);
					Write(writer, f.GetValue(value), written);
				}
			}
		}

		private static void WritePrimitive(BinaryWriter writer, object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: writer.Write((bool)value); break;
				case TypeCode.Char: writer.Write((char)value); break;
				case TypeCode.SByte: writer.Write((sbyte)value); break;
				case TypeCode.Byte: writer.Write((byte)value); break;
				case TypeCode.Int16: writer.Write((short)value); break;
				case TypeCode.UInt16: writer.Write((ushort)value); break;
				case TypeCode.Int32: writer.Write((int)value); break;
				case TypeCode.UInt32: writer.Write((uint)value); break;
				case TypeCode.Int64: writer.Write((long)value); break;
				case TypeCode.UInt64: writer.Write((ulong)value); break;
				case TypeCode.Single: writer.Write((float)value); break;
				case TypeCode.Double: writer.Write((double)value); break;
				case TypeCode.Decimal: writer.Write((decimal)value); break;
				default: throw new InvalidOperationException("Cannot write " + value.GetType().FullName);
			}
		}

		private static object ReadPrimitive(BinaryReader reader, Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return reader.ReadBoolean();
				case TypeCode.Char: return reader.ReadChar();
				case TypeCode.SByte: return reader.ReadSByte();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.UInt64: return reader.ReadUInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				case TypeCode.Decimal: return reader.ReadDecimal();
				default: throw new InvalidOperationException("Cannot read " + type.FullName);
			}
		}

		private static object Read(BinaryReader reader, List<object> read)
		{
			byte tag = reader.ReadByte();
			if (tag == NullTag)
			{
				return null;
			}
			if (tag == ReferenceTag)
			{
				// An id written by an earlier object tag, so the referenced object is already in
				// the list.
				return read[reader.ReadInt32()];
			}

			// An unknown type name throws, which ReadFromFile turns into null.
			Type type = Type.GetType(reader.ReadString(), true);
			if (type.IsEnum)
			{
				return Enum.ToObject(type, reader.ReadInt64());
			}
			if (type == typeof(string))
			{
				string s = reader.ReadString();
				read.Add(s);
				return s;
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return ReadPrimitive(reader, type);
			}
			if (type.IsArray)
			{
				// Added before its elements are read so references inside them back to the array
				// resolve.
				Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
				read.Add(array);
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Read(reader, read), i);
				}
				return array;
			}
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				// Needs a parameterless constructor; each key is read before its value, as Write
				// wrote them.
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
				read.Add(dictionary);
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					object key = Read(reader, read);
					dictionary[key] = Read(reader, read);
				}
				return dictionary;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				read.Add(list);
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					list.Add(Read(reader, read));
				}
				return list;
			}

			// No constructor or field initializer runs, so a field absent from the file keeps zero
			// or null.
			object obj = RuntimeHelpers.GetUninitializedObject(type);
			if (!type.IsValueType)
			{
				read.Add(obj);
			}
			Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
			foreach (FieldInfo f in SerializedFields(type))
			{
				fields[f.DeclaringType.Name + "." + f.Name] = f;
			}
			int fieldCount = reader.ReadInt32();
			for (int i = 0; i < fieldCount; i++)
			{
				string name = reader.ReadString();
				// The value is read even for a field this type no longer has, to keep the stream
				// in step, and then dropped.
				object value = Read(reader, read);
				if (fields.TryGetValue(name, out FieldInfo field))
				{
					field.SetValue(obj, value);
				}
			}
			return obj;
		}
	}
}
