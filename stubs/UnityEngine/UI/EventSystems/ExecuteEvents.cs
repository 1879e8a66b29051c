// Stand-in for the Unity engine's UI: sends a UI event to the handlers on an object, as the event
// system does for the object under the pointer. There is no pointer raycast here: the host names
// the object (for example Execute(go, new PointerEventData(EventSystem.current),
// ExecuteEvents.pointerClickHandler)).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

		// The active and enabled components of the object that handle T.
		private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
		{
			var list = new List<T>();
			if (target == null || !target.activeInHierarchy) { return list; }
			foreach (var c in target.GetComponents<Component>())
			{
				var b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) { list.Add((T)(object)c); }
			}
			return list;
		}

		// Calls the handlers on target; true when there was one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var handlers = Handlers<T>(target);
			foreach (var h in handlers) { functor(h, eventData); }
			return handlers.Count > 0;
		}

		// The object itself or its nearest parent that handles T.
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (Handlers<T>(t.gameObject).Count > 0) { return t.gameObject; }
			}
			return null;
		}

		// Sends the event to the object or its nearest parent that handles it; that object, or null.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			var target = GetEventHandler<T>(root);
			if (target != null) { Execute(target, eventData, callbackFunction); }
			return target;
		}
	}
}
