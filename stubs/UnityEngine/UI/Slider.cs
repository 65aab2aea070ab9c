// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: a clamped value that raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

		/// <summary>Changing a bound clamps the value again, raising onValueChanged if it moves.</summary>
		public float minValue
		{
			get { return m_MinValue; }
			set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); }
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } }

		/// <summary>0..1; setting a different value raises onValueChanged.</summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		internal void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp01(input); }
	}
}
