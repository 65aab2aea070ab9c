// Stand-in for Unity's UnityEngine.UI.ScrollRect: the scroll position (normalized, 0..1 per axis) and velocity of a scroll view,
// reporting a changed position through onValueChanged at the end of the frame, as Unity does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		// A list view starts at its top-left end.
		[SerializeField] Vector2 m_Position = new Vector2(0f, 1f);
		Vector2 m_PrevPosition = new Vector2(0f, 1f);
		Vector2 m_Velocity;
		Scrollbar m_VerticalScrollbar;
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }

		public float horizontalNormalizedPosition
		{
			get { return m_Position.x; }
			set { m_Position.x = value; }
		}

		public float verticalNormalizedPosition
		{
			get { return m_Position.y; }
			set { m_Position.y = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		/// <summary>The view's vertical bar; made as the child "Scrollbar Vertical" the first time it is asked for. Moving it scrolls the view.</summary>
		public Scrollbar verticalScrollbar
		{
			get
			{
				if (m_VerticalScrollbar == null)
				{
					GameObject bar = new GameObject("Scrollbar Vertical");
					bar.transform.SetParent(transform, false);
					Scrollbar made = bar.AddComponent<Scrollbar>();
					made.SetValueWithoutNotify(m_Position.y);
					verticalScrollbar = made;
				}
				return m_VerticalScrollbar;
			}
			set
			{
				if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null && isActiveAndEnabled) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		protected virtual void OnEnable()
		{
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}

		protected virtual void OnDisable()
		{
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
		}

		void SetVerticalNormalizedPosition(float value) { verticalNormalizedPosition = value; }

		public virtual void StopMovement() { m_Velocity = Vector2.zero; }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

		// No drag moves the view headless (the host only taps); the items' listeners hand drags on to these.
		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData) { }

		public virtual void OnEndDrag(PointerEventData eventData) { }

		protected virtual void LateUpdate()
		{
			if (m_Position == m_PrevPosition) return;
			m_PrevPosition = m_Position;
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(m_Position.y);
			m_OnValueChanged.Invoke(m_Position);
		}
	}
}
