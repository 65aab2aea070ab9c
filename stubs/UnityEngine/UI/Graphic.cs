// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast target of a drawn UI element.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		Material m_Material;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		/// <summary>Whether a tap on this element lands (HostUI.Tap honours it).</summary>
		public bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>Sizes the element to its art (Image, RawImage).</summary>
		public virtual void SetNativeSize() { }

		/// <summary>Sets the size to width x height; art without a size leaves it as it is.</summary>
		protected void SetSize(float width, float height)
		{
			RectTransform rt = rectTransform;
			if ((object)rt == null || width <= 0f || height <= 0f) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(width, height);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
