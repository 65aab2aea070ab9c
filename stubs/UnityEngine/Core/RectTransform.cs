// Stand-in for Unity's UnityEngine.RectTransform: a Transform with size and anchors; anchoredPosition is kept as the local position (anchors taken at the parent's pivot).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 size = new Vector2(100f, 100f);
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);
		Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		internal override void CopyLocal(Transform from)
		{
			base.CopyLocal(from);
			RectTransform r = from as RectTransform;
			if ((object)r == null) return;
			size = r.size;
			pivotValue = r.pivotValue;
			min = r.min;
			max = r.max;
		}

		public Vector2 sizeDelta
		{
			get { return size; }
			set { size = value; }
		}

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

		public Vector2 anchorMin
		{
			get { return min; }
			set { min = value; }
		}

		public Vector2 anchorMax
		{
			get { return max; }
			set { max = value; }
		}

		public Vector2 pivot
		{
			get { return pivotValue; }
			set { pivotValue = value; }
		}

		/// <summary>The rectangle in local space: the size is the anchors' share of the parent's rect plus sizeDelta.</summary>
		public Rect rect
		{
			get
			{
				float w = size.x, h = size.y;
				RectTransform p = parent as RectTransform;
				if ((object)p != null && (min.x != max.x || min.y != max.y))
				{
					Rect pr = p.rect;
					w += pr.width * (max.x - min.x);
					h += pr.height * (max.y - min.y);
				}
				return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
			}
		}
	}
}
