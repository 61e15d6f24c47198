// Stand-in of the Unity engine (UnityEngine.UI): Toggle and ToggleGroup, with Unity's group rules.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		// the host puts a toggle into a group by this field (Engine.SetField(toggle, "m_Group", group)) before it wakes
		[SerializeField]
		private ToggleGroup m_Group;
		[SerializeField]
		private bool m_IsOn;
		[SerializeField]
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		private void OnEnable()
		{
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
			}
		}

		private void OnDisable()
		{
			if (m_Group != null)
			{
				m_Group.UnregisterToggle(this);
			}
		}

		private void Set(bool value)
		{
			if (m_IsOn == value)
			{
				return;
			}
			m_IsOn = value;
			// Unity also requires the group to be active and enabled; this checks only the toggle.
			if (m_Group != null && isActiveAndEnabled)
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			m_OnValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// The pointer button is ignored; Unity's Toggle reacts only to the left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff = false;

		[NonSerialized]
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		internal bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
			{
				m_Toggles.Add(toggle);
			}
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		/// <summary>
		/// Unity throws for a toggle outside the group; here none is checked.
		/// </summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle)
				{
					other.isOn = false;
				}
			}
		}

		internal bool AnyTogglesOn()
		{
			return m_Toggles.Exists(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.FindAll(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool old = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle toggle in m_Toggles.ToArray())
			{
				toggle.isOn = false;
			}
			m_AllowSwitchOff = old;
		}
	}
}
