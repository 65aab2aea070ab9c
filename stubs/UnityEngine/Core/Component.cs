// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject; lookups forward to the GameObject; Behaviour adds enabled.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return (object)go == null ? null : go.transform; } }

		internal override string GetName() { return (object)go == null ? base.GetName() : go.name; }
		internal override void SetName(string value) { if ((object)go == null) base.SetName(value); else go.name = value; }

		/// <summary>
		/// Plain string comparison with no check that the tag is defined, where Unity reports a tag
		/// that is not defined.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && !destroyed && (object)go != null && go.activeInHierarchy; }
		}
	}
}
