// Stand-in for Unity's UnityEngine.UI.InputField: the text typed in a field, onValueChanged when it changes and onEndEdit when editing ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] bool m_ReadOnly;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

		/// <summary>A read-only field takes no typing (HostUI.Type honours it); code may still set its text.</summary>
		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		/// <summary>Setting a different text raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				value = (value ?? "").Replace("\0", "");
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
