// Stand-in of the Unity engine (UnityEngine.UI): InputField; while focused (HostUI.Type), Return ends the edit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		private string m_Text = "";
		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[NonSerialized]
		private bool focused;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
		}

		internal void Focus()
		{
			focused = true;
		}

		private void Update()
		{
			// Only Return ends the edit here; Unity's InputField also ends it on losing focus.
			if (focused && Input.GetKeyDown(KeyCode.Return))
			{
				focused = false;
				m_OnEndEdit.Invoke(m_Text);
			}
		}

		private void OnDisable()
		{
			focused = false;
		}
	}
}
