// Stand-in for Unity's UnityEngine.RectTransform: a Transform with size, pivot and anchors; anchoredPosition is kept as the local position (anchors taken at the parent's pivot).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		internal override void CopyLocal(Transform from)
		{
			base.CopyLocal(from);
			RectTransform r = from as RectTransform;
			if ((object)r == null) return;
			sizeDelta = r.sizeDelta;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
		}
	}
}
