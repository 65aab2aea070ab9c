// Stand-in for Unity's UnityEngine.Canvas (render mode, camera and sorting of a UI root) and UnityEngine.UI.CanvasScaler.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceCamera = 1, WorldSpace = 2 }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public bool overrideSorting { get; set; }

		public int sortingOrder { get; set; }

		public string sortingLayerName { get; set; } = "Default";

		/// <summary>Nothing to update: no layout or mesh is computed headless.</summary>
		public static void ForceUpdateCanvases() { }
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ScaleWithScreenSize = 1 }

		public enum ScreenMatchMode { MatchWidthOrHeight = 0 }

		public ScaleMode uiScaleMode { get; set; }

		public ScreenMatchMode screenMatchMode { get; set; }

		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}
