// Stand-in for Unity's yield instructions (YieldInstruction, WaitForSeconds, WaitUntil, ...) and UnityEngine.AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	/// <summary>A piece of work that finishes on a later frame (scene load, resource load, web request).</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; protected internal set; }
		public float progress { get; protected internal set; }

		protected internal void Complete()
		{
			isDone = true;
			progress = 1f;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}
}
