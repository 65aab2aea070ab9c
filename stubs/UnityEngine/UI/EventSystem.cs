// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, EventSystem, BaseEventData, PointerEventData.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components; gets the MonoBehaviour lifecycle.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>The scene's event system; the host's taps go through HostUI, so it only names the current one.</summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		/// <summary>The first enabled event system, or null when the scene has none.</summary>
		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
		}

		protected virtual void OnEnable() { systems.Add(this); }

		protected virtual void OnDisable() { systems.Remove(this); }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

		public EventSystem eventSystem { get; private set; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
}
