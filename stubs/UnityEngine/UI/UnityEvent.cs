// Stand-in for Unity's UnityEngine.Events: the UnityAction delegates and UnityEvent with its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Runtime listeners, called in the order they were added; a listener added or removed during Invoke takes effect next time.
	/// Before them go the calls the prefab wires (a view's "on" line), which Instantiate copies as Unity copies persistent calls.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls = new List<Delegate>();
		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

		internal void AddPersistentCall(Object target, string methodName, object argument)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		/// <summary>Calls each wired method of its target with its argument.</summary>
		protected void InvokePersistent()
		{
			foreach (PersistentCall call in persistentCalls.ToArray()) call.target.GetType().GetMethod(call.methodName).Invoke(call.target, new[] { call.argument });
		}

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
			InvokePersistent();
			foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
		}
	}

	[Serializable]
	class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}
}
