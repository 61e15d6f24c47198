// Stand-in of the Unity engine (UnityEngine.UI): Scrollbar, whose value change reaches its listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float m_Value;
		[SerializeField]
		private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
		}

		public float value
		{
			get { return m_Value; }
			set
			{
				float old = m_Value;
				// Unlike Unity's Scrollbar, this one never snaps the value to numberOfSteps.
				m_Value = Mathf.Clamp01(value);
				if (old != m_Value)
				{
					m_OnValueChanged.Invoke(m_Value);
				}
			}
		}
	}
}
