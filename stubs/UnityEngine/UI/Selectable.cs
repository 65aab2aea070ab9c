// Stand-in for Unity's UnityEngine.UI.Selectable, Button, Toggle and ToggleGroup: interactable controls that answer a tap.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable() { return m_Interactable; }
	}

	/// <summary>A button takes the click on it (its parents' handlers do not get it); the game listens through its own EventListener, not onClick.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		public virtual void OnPointerClick(PointerEventData eventData)
		{
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

		ToggleGroup m_Group;

		/// <summary>The group the toggle is one of (joining it while on switches the group's others off).</summary>
		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.toggles.Remove(this);
				m_Group = value;
				if (value == null) return;
				value.toggles.Add(this);
				if (m_IsOn) value.NotifyToggleOn(this);
			}
		}

		/// <summary>Setting a different value raises onValueChanged. In a group, switching on switches the others off first, and the
		/// one toggle on stays on unless the group allows switching off.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.toggles.Exists(t => t != this && t.m_IsOn)) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	/// <summary>Toggles that act as one: one switched on switches the others off.</summary>
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		internal List<Toggle> toggles = new List<Toggle>();

		/// <summary>Whether the one toggle on may be switched off, leaving none on.</summary>
		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		/// <summary>Switches the group's other toggles off.</summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in toggles.ToArray())
			{
				if (t != toggle) t.isOn = false;
			}
		}
	}
}
