// Stand-in for Unity's UnityEngine.UI.InputField: the text typed in a field and onEndEdit when editing ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] bool m_ReadOnly;
		[SerializeField] Text m_TextComponent;
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

		/// <summary>A read-only field takes no typing (HostUI.Type honours it); code may still set its text.</summary>
		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		/// <summary>
		/// The Text that shows the field's text: a Text on the field's own object, else the prefab's child "Text"
		/// (made when missing). From the first read on it shows what is typed.
		/// </summary>
		public Text textComponent
		{
			get
			{
				if (m_TextComponent == null)
				{
					Text[] own = GetComponents<Text>();
					m_TextComponent = own.Length > 0 ? own[0] : transform.Find("Text").GetComponent<Text>();
					m_TextComponent.text = m_Text;
				}
				return m_TextComponent;
			}
			set { m_TextComponent = value; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				value = (value ?? "").Replace("\0", "");
				if (m_Text == value) return;
				m_Text = value;
				if (m_TextComponent != null || GetComponents<Text>().Length > 0) textComponent.text = m_Text;
			}
		}
	}
}
