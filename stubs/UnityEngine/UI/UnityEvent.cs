// Stand-in for Unity's UnityEngine.Events: the UnityAction delegates and UnityEvent with its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Runtime listeners, called in the order they were added; a listener added or removed during Invoke takes effect next time.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call == null) return;
			if (calls == null) calls = new List<Delegate>();
			calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			if (call != null && calls != null) calls.RemoveAll(c => c.Equals(call));
		}

		protected Delegate[] Calls()
		{
			return calls == null ? new Delegate[0] : calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }

		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
