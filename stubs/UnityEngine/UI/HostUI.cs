// Host hooks of the UI stand-in (not a Unity type): the host's tap, hold, type and show commands act on UI objects (and on the
// immediate-mode GUI's buttons) through these, the way the Unity player's input module and screen would.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class HostUI
	{
		/// <summary>
		/// A finger press and release on go: pointer down, the frame of the press, then up and click, as Unity's touch input sends them
		/// (down and click go to go or the first parent handling them, so a Button, Toggle or the game's listeners answer).
		/// A tap does not land when go's elements all have raycastTarget off. Scripts on go itself get OnMouseDown and OnMouseUp.
		/// </summary>
		public static bool Tap(GameObject go)
		{
			return Hold(go, 0);
		}

		/// <summary>
		/// A finger held on go for that long, as a tap otherwise: pointer down, the frames of that time (taking as much real
		/// time too, for a press the game measures by the clock), then up and the click that Unity sends on release.
		/// </summary>
		public static bool Hold(GameObject go, float seconds)
		{
			if (go == null || !go.activeInHierarchy) return false;
			if (!Hittable(go))
			{
				Debug.Log("HostUI: tap on " + go.name + " lands on nothing (raycastTarget is off)");
				return false;
			}
			PointerEventData data = new PointerEventData();
			// down goes to the first handler up from go; the press belongs to it, or else to the click handler
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			GameObject press = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? clickHandler;
			if (press == null) Debug.Log("HostUI: nothing at " + go.name + " or above answers a tap");
			// the mouse messages Unity sends to the scripts of a pressed object with a collider (a rope to pull)
			SendMouse(go, "OnMouseDown");

			// mouse button 0 is down on the press's own frame, which runs before the release (so a tap takes one frame)
			Input.PressMouseButton(0);
			EngineLoop.Run(System.Math.Max(seconds, Time.Step), seconds > 0);

			ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
			if (press != null && press == clickHandler)
				ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
			SendMouse(go, "OnMouseUp");
			return true;
		}

		static void SendMouse(GameObject go, string message)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				Lifecycle.Call(mb, Lifecycle.FindMethod(mb.GetType(), message, 0));
		}

		/// <summary>A raycast finds go when it or a child shows an element that takes raycasts, or when it shows none at all.</summary>
		static bool Hittable(GameObject go)
		{
			Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
			if (graphics.Length == 0) return true;
			foreach (Graphic g in graphics)
			{
				if (g.isActiveAndEnabled && g.raycastTarget) return true;
			}
			return false;
		}

		/// <summary>Types text into the InputField on go (or its first parent having one), then raises onEndEdit.</summary>
		public static bool Type(GameObject go, string text)
		{
			InputField field = go == null ? null : go.GetComponentInParent<InputField>();
			if (field == null || !field.IsActive() || !field.IsInteractable() || field.readOnly)
			{
				Debug.Log("HostUI: no usable InputField at " + (go == null ? "null" : go.name));
				return false;
			}
			try
			{
				field.text = text;
				field.onEndEdit.Invoke(field.text);
			}
			catch (System.Exception e)
			{
				// a script's exception is logged and the player goes on, as Unity's event processing does
				Debug.LogException(e);
			}
			return true;
		}

		/// <summary>What go shows, one line: its text, input, toggle state, sprite or texture name, button state; "" when nothing.</summary>
		public static string Describe(GameObject go)
		{
			if (go == null) return "";
			List<string> parts = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if ((object)b != null && !b.enabled) continue;
				if (c is InputField) parts.Add("input=" + GUI.Quote(((InputField)c).text));
				else if (c is Text) parts.Add(GUI.Quote(((Text)c).text));
				else if (c is Toggle) parts.Add(((Toggle)c).isOn ? "toggle=on" : "toggle=off");
				else if (c is Button) parts.Add(((Button)c).IsInteractable() ? "button" : "button=disabled");
				else if (c is Image && ((Image)c).sprite != null) parts.Add("image=" + ((Image)c).sprite.name);
				else if (c is RawImage && ((RawImage)c).texture != null) parts.Add("rawimage=" + ((RawImage)c).texture.name);
			}
			return string.Join("  ", parts);
		}

		/// <summary>What the last OnGUI pass drew (label "..", texture <name>, button ".."), one line each in the order
		/// first drawn; a line drawn several times is given once with its count.</summary>
		public static List<string> GUIDrawn()
		{
			List<string> lines = new List<string>();
			Dictionary<string, int> counts = new Dictionary<string, int>();
			foreach (string d in GUI.Drawn)
			{
				if (counts.ContainsKey(d)) counts[d]++;
				else { counts[d] = 1; lines.Add(d); }
			}
			return lines.ConvertAll(d => counts[d] == 1 ? d : d + " (x" + counts[d] + ")");
		}

		/// <summary>Presses the immediate-mode GUI button of that label for the next OnGUI pass; false when the last pass drew none.</summary>
		public static bool TapGUI(string label)
		{
			if (!GUI.Drawn.Contains("button " + GUI.Quote(label))) return false;
			GUI.Press(label);
			return true;
		}
	}
}
