// Stand-in for the Unity engine's UI: the data passed to UI event handlers.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		public bool used { get; private set; }
		public virtual void Use() { used = true; }
		public virtual void Reset() { used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			// currentInputModule stays null in this stub, unlike Unity, where it holds the event
			// system's current input module.
			currentInputModule = null;
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; private set; }
		public object currentInputModule { get; private set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
	}

	public enum MoveDirection
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		None = 4
	}
}
