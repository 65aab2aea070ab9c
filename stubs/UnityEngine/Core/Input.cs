// Stand-in for Unity's UnityEngine.Input: keys pressed by the host (Input.PressKey) are down for one frame; no mouse or touch input.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly List<KeyCode> down = new List<KeyCode>();
		static readonly List<KeyCode> up = new List<KeyCode>();

		/// <summary>Host hook: the key goes down on the next frame and up on the one after.</summary>
		public static void PressKey(KeyCode key)
		{
			queued.Add(key);
		}

		internal static void BeginFrame()
		{
			up.Clear();
			up.AddRange(down);
			down.Clear();
			down.AddRange(queued);
			queued.Clear();
		}

		internal static void Reset()
		{
			queued.Clear();
			down.Clear();
			up.Clear();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return false; }

		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}
}
