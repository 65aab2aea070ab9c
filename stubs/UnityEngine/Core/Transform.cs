// Stand-in for Unity's UnityEngine.Transform: parent and ordered children, Find by "a/b" path (making missing children, as the prefab had them), local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		internal virtual void CopyLocal(Transform from)
		{
			localPosition = from.localPosition;
			localRotation = from.localRotation;
			localScale = from.localScale;
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return parentTf; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == parentTf || destroyed) return;
			if ((object)p != null && (p.destroyed || p.IsChildOf(this))) return;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = go.activeInHierarchy;

			if ((object)parentTf != null) parentTf.children.Remove(this);
			else SceneManagement.SceneManager.RemoveRoot(go);
			parentTf = p;
			if ((object)p != null) p.children.Add(this);
			else SceneManagement.SceneManager.AddRoot(go);

			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}

			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive) Lifecycle.HierarchyActiveChanged(go, nowActive);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public int childCount { get { return children.Count; } }

		/// <summary>The child at index; an object with no children, read by index, first gets the view's list of them (Views.ListSize), as the prefab's container had.</summary>
		public Transform GetChild(int index)
		{
			// With no children and an index below Views.ListSize, this stub first makes ListSize
			// children named child[0], child[1] and so on. Unity instead throws when the index is
			// not below childCount.
			if (children.Count == 0 && index >= 0 && index < Views.ListSize)
			{
				for (int i = 0; i < Views.ListSize; i++) Views.MakeChild(this, "child[" + i + "]");
			}
			return children[index];
		}

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentTf != null) t = t.parentTf;
				return t;
			}
		}

		internal bool IsChildOf(Transform p)
		{
			for (Transform t = this; (object)t != null; t = t.parentTf)
			{
				if ((object)t == p) return true;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			return (object)parentTf == null ? SceneManagement.SceneManager.RootIndex(go) : parentTf.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// On a root object this stub does nothing, unlike Unity, which reorders root objects
			// within their scene.
			if ((object)parentTf == null) return;
			List<Transform> list = parentTf.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>Finds a descendant by a "a/b/c" path of names; a missing child on the way is made (the view's part), active.</summary>
		public Transform Find(string path)
		{
			if (path == null) return null;
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.go.name == part) { next = c; break; }
				}
				// Unity's Find returns null when a name on the path is missing. This stub makes an
				// active child of that name and carries on, so it never returns null for a
				// non-null path.
				if ((object)next == null) next = Views.MakeChild(t, part);
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// ---- local values ----

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)parentTf == null ? localPosition : parentTf.TransformPoint(localPosition); }
			set { localPosition = (object)parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTf == null ? localRotation : parentTf.rotation * localRotation; }
			set { localRotation = (object)parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get
			{
				if ((object)parentTf == null) return localScale;
				return Vector3.Scale(parentTf.lossyScale, localScale);
			}
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
			return (object)parentTf == null ? inParent : parentTf.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 inParent = (object)parentTf == null ? world : parentTf.InverseTransformPoint(world);
			Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		/// <summary>Moves along the object's own axes (Space.Self).</summary>
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}
	}
}
