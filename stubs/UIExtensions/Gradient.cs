// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.Gradient: a mesh effect shading a UI element from vertex1 to vertex2 (the colours are kept; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	public class Gradient : UIBehaviour
	{
		public Color vertex1 = Color.white;
		public Color vertex2 = Color.black;
	}
}
