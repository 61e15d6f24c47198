using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging
{
	/// <summary>
	/// Collects the lines that debug objects write and shows them as texts in a group.
	/// </summary>
	public sealed class ConsoleDebugRenderer
	{
		private readonly RectTransform m_Group;
		private readonly Text m_TextPrefab;
		private readonly List<string> m_Lines = new List<string>();
		private readonly List<Text> m_Texts = new List<Text>();

		public ConsoleDebugRenderer(RectTransform inGroup, Text inTextPrefab)
		{
			m_Group = inGroup;
			m_TextPrefab = inTextPrefab;
		}

		public void AddLine(string inLine)
		{
			m_Lines.Add(inLine);
		}

		public void Clear()
		{
			m_Lines.Clear();
		}

		public void Render()
		{
			while (m_Texts.Count < m_Lines.Count)
			{
				m_Texts.Add(Object.Instantiate(m_TextPrefab, m_Group));
			}

			for (int i = 0; i < m_Texts.Count; ++i)
			{
				bool used = i < m_Lines.Count;
				m_Texts[i].gameObject.SetActive(used);
				if (used)
				{
					m_Texts[i].text = m_Lines[i];
				}
			}
		}
	}
}
