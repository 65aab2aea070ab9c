// Stand-in for Unity's UnityEngine.UI.Dropdown: a list of options and the index chosen, raising onValueChanged when it changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;

			public OptionData(string text) { m_Text = text; }

			public string text { get { return m_Text; } }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } }

		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

		/// <summary>The chosen option's index, kept within the options; a different index raises onValueChanged.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string o in options) m_Options.Add(new OptionData(o));
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
		}
	}
}
