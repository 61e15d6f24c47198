// Replacement of BeauData (outside library): DataSerializer, which an ISerializedObject tells its fields to, both for writing and for reading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BeauData
{
	public class DataSerializer
	{
		private const string TypeKey = "__type";
		private const string VersionKey = "__version";

		private readonly bool m_Reading;
		private JSON m_Node;
		private ushort m_ObjectVersion = 1;

		internal DataSerializer(bool inReading)
		{
			m_Reading = inReading;
		}

		// The version of the object being serialized (ISerializedVersion.Version when writing, the stored one when reading).
		public ushort ObjectVersion { get { return m_ObjectVersion; } }

		#region Values

		public void Serialize(string inKey, ref int ioValue)
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateValue(ioValue));
			else if (TryRead(inKey, out node))
				ioValue = checked((int)node.AsLong());
		}

		public void Serialize(string inKey, ref long ioValue)
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateLong(ioValue));
			else if (TryRead(inKey, out node))
				ioValue = node.AsLong();
		}

		public void Serialize(string inKey, ref float ioValue)
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateDouble(ioValue));
			else if (TryRead(inKey, out node))
				ioValue = (float)node.AsDouble();
		}

		public void Serialize(string inKey, ref bool ioValue)
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateBool(ioValue));
			else if (TryRead(inKey, out node))
				ioValue = node.AsBool();
		}

		public void Serialize(string inKey, ref string ioValue)
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateValue(ioValue));
			else if (TryRead(inKey, out node))
				ioValue = node.AsText();
		}

		// Enums are stored by number.
		public void Serialize<T>(string inKey, ref T ioValue) where T : struct, Enum
		{
			JSON node;
			if (!m_Reading)
				m_Node.Set(inKey, JSON.CreateLong(Convert.ToInt64(ioValue)));
			else if (TryRead(inKey, out node))
				ioValue = (T)Enum.ToObject(typeof(T), node.AsLong());
		}

		#endregion // Values

		#region Lists of values

		public void Array(string inKey, ref List<int> ioValues)
		{
			ValueArray(inKey, ref ioValues, (x) => JSON.CreateValue(x), (n) => checked((int)n.AsLong()));
		}

		private void ValueArray<T>(string inKey, ref List<T> ioValues, Func<T, JSON> inWrite, Func<JSON, T> inRead)
		{
			if (!m_Reading)
			{
				if (ioValues == null)
				{
					m_Node.Set(inKey, new JSON());
					return;
				}
				JSON array = JSON.CreateArray();
				foreach (T value in ioValues)
				{
					array.Add(inWrite(value));
				}
				m_Node.Set(inKey, array);
				return;
			}

			JSON node;
			if (!TryRead(inKey, out node))
				return;
			if (node.IsNull)
			{
				ioValues = null;
				return;
			}
			List<T> values = new List<T>();
			foreach (JSON item in Elements(node))
			{
				values.Add(inRead(item));
			}
			ioValues = values;
		}

		#endregion // Lists of values

		#region Objects

		public void Object<T>(string inKey, ref T ioObject) where T : ISerializedObject
		{
			if (!m_Reading)
			{
				m_Node.Set(inKey, WriteObject(ioObject));
				return;
			}

			JSON node;
			if (TryRead(inKey, out node))
				ioObject = ReadObject<T>(node);
		}

		public void ObjectArray<T>(string inKey, ref List<T> ioObjects) where T : ISerializedObject
		{
			ValueArray(inKey, ref ioObjects, (x) => WriteObject(x), (n) => ReadObject<T>(n));
		}

		// Writes an object as a JSON object; its type is stored when it is not the declared one.
		internal JSON WriteObject<T>(T inObject) where T : ISerializedObject
		{
			if (inObject == null)
				return new JSON();

			JSON node = JSON.CreateObject();
			Type type = inObject.GetType();
			if (type != typeof(T))
			{
				node.Set(TypeKey, JSON.CreateValue(type.FullName));
			}

			ushort version = 1;
			ISerializedVersion versioned = inObject as ISerializedVersion;
			if (versioned != null)
			{
				version = versioned.Version;
				node.Set(VersionKey, JSON.CreateValue(version));
			}

			JSON outerNode = m_Node;
			ushort outerVersion = m_ObjectVersion;
			m_Node = node;
			m_ObjectVersion = version;
			inObject.Serialize(this);
			m_Node = outerNode;
			m_ObjectVersion = outerVersion;
			return node;
		}

		// Reads a new object from a JSON object (null gives the default value).
		internal T ReadObject<T>(JSON inNode) where T : ISerializedObject
		{
			if (inNode.IsNull)
				return default(T);
			if (inNode.m_Kind != JSON.Kind.Object)
				throw new FormatException("Not an object: " + inNode);

			Type type = typeof(T);
			JSON typeNode = inNode.Get(TypeKey);
			if (typeNode != null)
			{
				type = FindType(typeNode.AsText());
				if (type == null || !typeof(T).IsAssignableFrom(type))
					throw new FormatException("Unknown type " + typeNode.AsText());
			}

			T obj = default(T);
			if (!type.IsValueType)
			{
				obj = (T)Activator.CreateInstance(type, true);
			}

			ushort version = 1;
			JSON versionNode = inNode.Get(VersionKey);
			if (versionNode != null)
			{
				version = checked((ushort)versionNode.AsLong());
			}

			JSON outerNode = m_Node;
			ushort outerVersion = m_ObjectVersion;
			m_Node = inNode;
			m_ObjectVersion = version;
			obj.Serialize(this);
			m_Node = outerNode;
			m_ObjectVersion = outerVersion;
			return obj;
		}

		private static Type FindType(string inName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(inName);
				if (type != null)
					return type;
			}
			return null;
		}

		#endregion // Objects

		private bool TryRead(string inKey, out JSON outNode)
		{
			outNode = m_Node.Get(inKey);
			return outNode != null;
		}

		private static List<JSON> Elements(JSON inNode)
		{
			if (inNode.m_Kind != JSON.Kind.Array)
				throw new FormatException("Not an array: " + inNode);
			return inNode.m_Array;
		}
	}
}
