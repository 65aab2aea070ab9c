// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, BaseEventData, PointerEventData.
namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components; gets the MonoBehaviour lifecycle.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
	}

	/// <summary>The host's taps (HostUI) do not move: delta stays zero.</summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 delta { get; set; }
	}
}
