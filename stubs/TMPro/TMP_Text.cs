// Stand-in of the Unity engine's TextMesh Pro package (TMPro): TMP_Text and TextMeshProUGUI, which keep their text and
// read its <link=ID> tags (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		private string m_text = "";

		[NonSerialized]
		private TMP_TextInfo info;
		[NonSerialized]
		private string infoText;

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				if (info == null || infoText != m_text)
				{
					info = new TMP_TextInfo(m_text);
					infoText = m_text;
				}
				return info;
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_TextInfo
	{
		public TMP_LinkInfo[] linkInfo;

		internal TMP_TextInfo(string text)
		{
			List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
			const string open = "<link=";
			int at = text == null ? -1 : text.IndexOf(open, StringComparison.Ordinal);
			while (at >= 0)
			{
				int start = at + open.Length;
				int end = text.IndexOf('>', start);
				if (end < 0)
				{
					break;
				}
				int idStart = start;
				int idEnd = end;
				if (idEnd > idStart && (text[idStart] == '"' || text[idStart] == '\''))
				{
					idStart++;
				}
				if (idEnd > idStart && (text[idEnd - 1] == '"' || text[idEnd - 1] == '\''))
				{
					idEnd--;
				}
				TMP_LinkInfo link = new TMP_LinkInfo();
				link.linkIdFirstCharacterIndex = idStart;
				link.linkIdLength = idEnd - idStart;
				links.Add(link);
				at = text.IndexOf(open, end, StringComparison.Ordinal);
			}
			linkInfo = links.ToArray();
		}
	}

	public struct TMP_LinkInfo
	{
		// index into the text of the link's ID, and the ID's length
		public int linkIdFirstCharacterIndex;
		public int linkIdLength;
	}
}
