// Stand-in for Unity's UnityEngine.UI layout components (layout groups, ContentSizeFitter, LayoutRebuilder).
// The headless player draws nothing, so there is no layout to compute: the components only exist for the code that names them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		/// <summary>Nothing to compute: no layout headless.</summary>
		public virtual void CalculateLayoutInputHorizontal() { }

		public virtual void CalculateLayoutInputVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ContentSizeFitter : UIBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		/// <summary>Nothing to rebuild: no layout is computed headless.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
