// Stand-in for Unity's UnityEngine.UI.Mask: marks an element whose children are clipped to it (nothing is drawn headless).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
	}
}
