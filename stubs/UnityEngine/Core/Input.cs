// Stand-in for Unity's UnityEngine.Input: keys pressed by the host (Input.PressKey) are down for one frame; a host tap or hold puts
// mouse button 0 down (Input.PressMouseButton) for the one frame of the press, before its release; mousePosition stays at zero.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly List<KeyCode> down = new List<KeyCode>();
		static readonly List<KeyCode> up = new List<KeyCode>();
		static readonly List<int> queuedButtons = new List<int>();
		static readonly List<int> buttonsDown = new List<int>();

		/// <summary>Host hook: the key goes down on the next frame and up on the one after.</summary>
		public static void PressKey(KeyCode key)
		{
			queued.Add(key);
		}

		/// <summary>Host hook: the mouse button goes down on the next frame only.</summary>
		public static void PressMouseButton(int button)
		{
			queuedButtons.Add(button);
		}

		internal static void BeginFrame()
		{
			buttonsDown.Clear();
			buttonsDown.AddRange(queuedButtons);
			queuedButtons.Clear();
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
			queuedButtons.Clear();
			buttonsDown.Clear();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}
}
