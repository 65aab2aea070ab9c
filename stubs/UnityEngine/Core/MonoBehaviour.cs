// Stand-in for Unity's UnityEngine.MonoBehaviour: script base whose message methods (Awake, Start, Update...) are found by reflection; coroutines and InvokeRepeating.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		internal Lifecycle.Methods methods;

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		/// <summary>Starts the coroutine method of that name (no parameters).</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Lifecycle.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)m.Invoke(this, null), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (destroyed || (object)go == null || !go.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			Coroutines.Start(c);
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null) Coroutines.Stop(this, c => c.root == routine);
		}

		/// <summary>As in Unity, only coroutines started by name stop this way.</summary>
		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(this, c => true);
		}

		// ---- InvokeRepeating ----

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invokes.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
	}
}
