// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents: sends a pointer message to the handlers on an object or up its parents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T result = data as T;
			if (result == null) throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
			return result;
		}

		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));

		/// <summary>The handlers of type T on target: components that are enabled behaviours on an active object.</summary>
		static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
		{
			List<T> list = new List<T>();
			if (target == null || !target.activeInHierarchy) return list;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T)) continue;
				Behaviour b = c as Behaviour;
				if ((object)b != null && !b.isActiveAndEnabled) continue;
				list.Add((T)(object)c);
			}
			return list;
		}

		/// <summary>Calls functor on every handler of type T on target; an exception is logged and the others still run. True when some handler was found.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		/// <summary>Executes on root or on the first parent that handles T; returns the object that handled it.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return Handlers<T>(go).Count > 0;
		}

		/// <summary>root or its first parent that handles T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			}
			return null;
		}
	}
}
