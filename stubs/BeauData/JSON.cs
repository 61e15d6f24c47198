// Replacement of BeauData (outside library): JSON, a JSON value (the stats WebManager sends, and the tree the Serializer writes and reads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BeauData
{
	public class JSON
	{
		internal enum Kind
		{
			Null,
			Bool,
			Int,
			Float,
			String,
			Array,
			Object
		}

		internal Kind m_Kind;
		internal bool m_Bool;
		internal long m_Int;
		internal double m_Float;
		internal string m_String;
		internal List<JSON> m_Array;
		internal List<string> m_Keys;
		internal Dictionary<string, JSON> m_Fields;

		public static JSON CreateValue(string inValue)
		{
			if (inValue == null)
				return new JSON();
			return new JSON() { m_Kind = Kind.String, m_String = inValue };
		}

		public static JSON CreateValue(int inValue)
		{
			return new JSON() { m_Kind = Kind.Int, m_Int = inValue };
		}

		public static JSON CreateArray()
		{
			return new JSON() { m_Kind = Kind.Array, m_Array = new List<JSON>() };
		}

		// An element of an array; reading past the end grows the array with null values.
		public JSON this[int inIndex]
		{
			get
			{
				while (m_Array.Count <= inIndex)
				{
					m_Array.Add(new JSON());
				}
				return m_Array[inIndex];
			}
		}

		public string AsString
		{
			get
			{
				switch (m_Kind)
				{
					case Kind.String:
						return m_String;
					case Kind.Null:
						return null;
					default:
						return ToString();
				}
			}
			set
			{
				m_Kind = value == null ? Kind.Null : Kind.String;
				m_String = value;
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Write(builder);
			return builder.ToString();
		}

		#region Internal

		internal static JSON CreateBool(bool inValue)
		{
			return new JSON() { m_Kind = Kind.Bool, m_Bool = inValue };
		}

		internal static JSON CreateLong(long inValue)
		{
			return new JSON() { m_Kind = Kind.Int, m_Int = inValue };
		}

		internal static JSON CreateDouble(double inValue)
		{
			return new JSON() { m_Kind = Kind.Float, m_Float = inValue };
		}

		internal static JSON CreateObject()
		{
			return new JSON() { m_Kind = Kind.Object, m_Keys = new List<string>(), m_Fields = new Dictionary<string, JSON>() };
		}

		internal bool IsNull { get { return m_Kind == Kind.Null; } }

		internal void Set(string inKey, JSON inValue)
		{
			if (!m_Fields.ContainsKey(inKey))
			{
				m_Keys.Add(inKey);
			}
			m_Fields[inKey] = inValue;
		}

		internal JSON Get(string inKey)
		{
			JSON value;
			if (m_Kind == Kind.Object && m_Fields.TryGetValue(inKey, out value))
				return value;
			return null;
		}

		internal void Add(JSON inValue)
		{
			m_Array.Add(inValue);
		}

		internal long AsLong()
		{
			if (m_Kind == Kind.Int)
				return m_Int;
			if (m_Kind == Kind.Float && m_Float == Math.Floor(m_Float))
				return (long)m_Float;
			throw new FormatException("Not an integer: " + ToString());
		}

		internal double AsDouble()
		{
			if (m_Kind == Kind.Float)
				return m_Float;
			if (m_Kind == Kind.Int)
				return m_Int;
			throw new FormatException("Not a number: " + ToString());
		}

		internal bool AsBool()
		{
			if (m_Kind == Kind.Bool)
				return m_Bool;
			throw new FormatException("Not a bool: " + ToString());
		}

		internal string AsText()
		{
			if (m_Kind == Kind.String)
				return m_String;
			if (m_Kind == Kind.Null)
				return null;
			throw new FormatException("Not a string: " + ToString());
		}

		private void Write(StringBuilder ioBuilder)
		{
			switch (m_Kind)
			{
				case Kind.Null:
					ioBuilder.Append("null");
					break;
				case Kind.Bool:
					ioBuilder.Append(m_Bool ? "true" : "false");
					break;
				case Kind.Int:
					ioBuilder.Append(m_Int.ToString(CultureInfo.InvariantCulture));
					break;
				case Kind.Float:
					ioBuilder.Append(m_Float.ToString("R", CultureInfo.InvariantCulture));
					break;
				case Kind.String:
					WriteString(ioBuilder, m_String);
					break;
				case Kind.Array:
					ioBuilder.Append('[');
					for (int i = 0; i < m_Array.Count; i++)
					{
						if (i > 0)
							ioBuilder.Append(',');
						m_Array[i].Write(ioBuilder);
					}
					ioBuilder.Append(']');
					break;
				case Kind.Object:
					ioBuilder.Append('{');
					for (int i = 0; i < m_Keys.Count; i++)
					{
						if (i > 0)
							ioBuilder.Append(',');
						WriteString(ioBuilder, m_Keys[i]);
						ioBuilder.Append(':');
						m_Fields[m_Keys[i]].Write(ioBuilder);
					}
					ioBuilder.Append('}');
					break;
			}
		}

		private static void WriteString(StringBuilder ioBuilder, string inValue)
		{
			ioBuilder.Append('"');
			foreach (char c in inValue)
			{
				switch (c)
				{
					case '"':
						ioBuilder.Append("\\\"");
						break;
					case '\\':
						ioBuilder.Append("\\\\");
						break;
					case '\n':
						ioBuilder.Append("\\n");
						break;
					case '\r':
						ioBuilder.Append("\\r");
						break;
					case '\t':
						ioBuilder.Append("\\t");
						break;
					default:
						if (c < ' ')
							ioBuilder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							ioBuilder.Append(c);
						break;
				}
			}
			ioBuilder.Append('"');
		}

		// Parses JSON text; throws FormatException when the text is not JSON.
		internal static JSON Parse(string inText)
		{
			int index = 0;
			JSON value = ParseValue(inText, ref index);
			SkipSpace(inText, ref index);
			if (index != inText.Length)
				throw new FormatException("Unexpected text at " + index);
			return value;
		}

		private static void SkipSpace(string inText, ref int ioIndex)
		{
			while (ioIndex < inText.Length && char.IsWhiteSpace(inText[ioIndex]))
				ioIndex++;
		}

		private static char Next(string inText, ref int ioIndex)
		{
			SkipSpace(inText, ref ioIndex);
			if (ioIndex >= inText.Length)
				throw new FormatException("Unexpected end of text");
			return inText[ioIndex];
		}

		private static void Expect(string inText, ref int ioIndex, char inChar)
		{
			if (Next(inText, ref ioIndex) != inChar)
				throw new FormatException("Expected '" + inChar + "' at " + ioIndex);
			ioIndex++;
		}

		private static JSON ParseValue(string inText, ref int ioIndex)
		{
			char c = Next(inText, ref ioIndex);
			if (c == '{')
			{
				ioIndex++;
				JSON obj = CreateObject();
				if (Next(inText, ref ioIndex) == '}')
				{
					ioIndex++;
					return obj;
				}
				while (true)
				{
					if (Next(inText, ref ioIndex) != '"')
						throw new FormatException("Expected a key at " + ioIndex);
					string key = ParseString(inText, ref ioIndex);
					Expect(inText, ref ioIndex, ':');
					obj.Set(key, ParseValue(inText, ref ioIndex));
					char d = Next(inText, ref ioIndex);
					ioIndex++;
					if (d == '}')
						return obj;
					if (d != ',')
						throw new FormatException("Expected ',' or '}' at " + ioIndex);
				}
			}
			if (c == '[')
			{
				ioIndex++;
				JSON array = CreateArray();
				if (Next(inText, ref ioIndex) == ']')
				{
					ioIndex++;
					return array;
				}
				while (true)
				{
					array.Add(ParseValue(inText, ref ioIndex));
					char d = Next(inText, ref ioIndex);
					ioIndex++;
					if (d == ']')
						return array;
					if (d != ',')
						throw new FormatException("Expected ',' or ']' at " + ioIndex);
				}
			}
			if (c == '"')
				return CreateValue(ParseString(inText, ref ioIndex));
			if (Word(inText, ref ioIndex, "null"))
				return new JSON();
			if (Word(inText, ref ioIndex, "true"))
				return CreateBool(true);
			if (Word(inText, ref ioIndex, "false"))
				return CreateBool(false);
			return ParseNumber(inText, ref ioIndex);
		}

		private static bool Word(string inText, ref int ioIndex, string inWord)
		{
			if (string.CompareOrdinal(inText, ioIndex, inWord, 0, inWord.Length) != 0)
				return false;
			ioIndex += inWord.Length;
			return true;
		}

		private static JSON ParseNumber(string inText, ref int ioIndex)
		{
			int start = ioIndex;
			bool isFloat = false;
			while (ioIndex < inText.Length && "+-0123456789.eE".IndexOf(inText[ioIndex]) >= 0)
			{
				if (".eE".IndexOf(inText[ioIndex]) >= 0)
					isFloat = true;
				ioIndex++;
			}
			string number = inText.Substring(start, ioIndex - start);
			if (number.Length == 0)
				throw new FormatException("Unexpected character at " + start);
			if (isFloat)
				return CreateDouble(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture));
			return CreateLong(long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}

		private static string ParseString(string inText, ref int ioIndex)
		{
			ioIndex++;
			StringBuilder builder = new StringBuilder();
			while (true)
			{
				if (ioIndex >= inText.Length)
					throw new FormatException("Unterminated string");
				char c = inText[ioIndex++];
				if (c == '"')
					return builder.ToString();
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				if (ioIndex >= inText.Length)
					throw new FormatException("Unterminated string");
				char e = inText[ioIndex++];
				switch (e)
				{
					case 'n':
						builder.Append('\n');
						break;
					case 'r':
						builder.Append('\r');
						break;
					case 't':
						builder.Append('\t');
						break;
					case 'b':
						builder.Append('\b');
						break;
					case 'f':
						builder.Append('\f');
						break;
					case 'u':
						if (ioIndex + 4 > inText.Length)
							throw new FormatException("Bad escape");
						builder.Append((char)int.Parse(inText.Substring(ioIndex, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						ioIndex += 4;
						break;
					case '"':
					case '\\':
					case '/':
						builder.Append(e);
						break;
					default:
						throw new FormatException("Bad escape");
				}
			}
		}

		#endregion // Internal
	}
}
