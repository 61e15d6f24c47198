// Replacement of BeauData (outside library): Serializer, which writes an ISerializedObject to a string (JSON text, or Binary: base64 of a compact checked encoding) and reads it back.
using System;
using System.IO;
using System.Text;

namespace BeauData
{
	public static class Serializer
	{
		public enum Format
		{
			Unknown,
			JSON,
			Binary
		}

		private static readonly byte[] BinaryMagic = new byte[] { (byte)'B', (byte)'D', 1 };

		public static string Write<T>(ref T ioObject, OutputOptions inOptions, Format inFormat) where T : ISerializedObject
		{
			JSON root = new DataSerializer(false).WriteObject(ioObject);
			if (inFormat == Format.Binary)
				return EncodeBinary(root);
			return root.ToString();
		}

		// Reads an object from a string; false (and the object left as it was) when the string is damaged or not of that type.
		public static bool Read<T>(ref T ioObject, string inData, Format inFormat) where T : ISerializedObject
		{
			if (string.IsNullOrEmpty(inData))
				return false;

			try
			{
				if (inFormat == Format.Unknown)
				{
					char first = inData.TrimStart()[0];
					inFormat = (first == '{' || first == '[' || first == 'n') ? Format.JSON : Format.Binary;
				}

				JSON root = inFormat == Format.Binary ? DecodeBinary(inData) : JSON.Parse(inData);
				if (root.IsNull)
					return false;

				ioObject = new DataSerializer(true).ReadObject<T>(root);
				return true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("[BeauData] Could not read " + typeof(T).Name + ": " + e.Message);
				return false;
			}
		}

		#region Binary

		private static string EncodeBinary(JSON inRoot)
		{
			MemoryStream payload = new MemoryStream();
			using (BinaryWriter writer = new BinaryWriter(payload, Encoding.UTF8, true))
			{
				WriteNode(writer, inRoot);
			}
			byte[] body = payload.ToArray();

			MemoryStream stream = new MemoryStream();
			stream.Write(BinaryMagic, 0, BinaryMagic.Length);
			stream.Write(body, 0, body.Length);
			stream.Write(BitConverter.GetBytes(Checksum(body)), 0, 4);
			return Convert.ToBase64String(stream.ToArray());
		}

		private static JSON DecodeBinary(string inData)
		{
			byte[] bytes = Convert.FromBase64String(inData.Trim());
			int bodyLength = bytes.Length - BinaryMagic.Length - 4;
			if (bodyLength <= 0)
				throw new FormatException("Too short");
			for (int i = 0; i < BinaryMagic.Length; i++)
			{
				if (bytes[i] != BinaryMagic[i])
					throw new FormatException("Not BeauData binary");
			}

			byte[] body = new byte[bodyLength];
			System.Array.Copy(bytes, BinaryMagic.Length, body, 0, bodyLength);
			if (BitConverter.ToUInt32(bytes, bytes.Length - 4) != Checksum(body))
				throw new FormatException("Checksum mismatch");

			using (BinaryReader reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
			{
				JSON root = ReadNode(reader);
				if (reader.BaseStream.Position != body.Length)
					throw new FormatException("Trailing data");
				return root;
			}
		}

		private static void WriteNode(BinaryWriter inWriter, JSON inNode)
		{
			inWriter.Write((byte)inNode.m_Kind);
			switch (inNode.m_Kind)
			{
				case JSON.Kind.Bool:
					inWriter.Write(inNode.m_Bool);
					break;
				case JSON.Kind.Int:
					inWriter.Write7BitEncodedInt64((inNode.m_Int << 1) ^ (inNode.m_Int >> 63));
					break;
				case JSON.Kind.Float:
					inWriter.Write(inNode.m_Float);
					break;
				case JSON.Kind.String:
					inWriter.Write(inNode.m_String);
					break;
				case JSON.Kind.Array:
					inWriter.Write7BitEncodedInt(inNode.m_Array.Count);
					foreach (JSON item in inNode.m_Array)
					{
						WriteNode(inWriter, item);
					}
					break;
				case JSON.Kind.Object:
					inWriter.Write7BitEncodedInt(inNode.m_Keys.Count);
					foreach (string key in inNode.m_Keys)
					{
						inWriter.Write(key);
						WriteNode(inWriter, inNode.m_Fields[key]);
					}
					break;
			}
		}

		private static JSON ReadNode(BinaryReader inReader)
		{
			JSON.Kind kind = (JSON.Kind)inReader.ReadByte();
			switch (kind)
			{
				case JSON.Kind.Null:
					return new JSON();
				case JSON.Kind.Bool:
					return JSON.CreateBool(inReader.ReadBoolean());
				case JSON.Kind.Int:
					long zigzag = inReader.Read7BitEncodedInt64();
					return JSON.CreateLong((long)((ulong)zigzag >> 1) ^ -(zigzag & 1));
				case JSON.Kind.Float:
					return JSON.CreateDouble(inReader.ReadDouble());
				case JSON.Kind.String:
					return JSON.CreateValue(inReader.ReadString());
				case JSON.Kind.Array:
					JSON array = JSON.CreateArray();
					int count = inReader.Read7BitEncodedInt();
					for (int i = 0; i < count; i++)
					{
						array.Add(ReadNode(inReader));
					}
					return array;
				case JSON.Kind.Object:
					JSON obj = JSON.CreateObject();
					int fields = inReader.Read7BitEncodedInt();
					for (int i = 0; i < fields; i++)
					{
						string key = inReader.ReadString();
						obj.Set(key, ReadNode(inReader));
					}
					return obj;
				default:
					throw new FormatException("Bad value tag " + kind);
			}
		}

		// FNV-1a over the encoded bytes: a damaged string does not pass.
		private static uint Checksum(byte[] inBytes)
		{
			uint hash = 2166136261;
			foreach (byte b in inBytes)
			{
				hash = (hash ^ b) * 16777619;
			}
			return hash;
		}

		#endregion // Binary
	}
}
