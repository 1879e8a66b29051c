// Stand-in for the Unity engine's UI: the event system keeps the selected object. Nothing is
// drawn, so the pointer is over no UI object unless the host says so (pointerOverGameObject).
// The latest enabled one is current; one is made when the scene has none.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static EventSystem _current;
		private static object _currentScene;

		public static EventSystem current
		{
			get
			{
				// EngineLoop.Reset drops the scene without destroying its objects.
				if (_current == null || !_current.gameObject.activeInHierarchy || !ReferenceEquals(_currentScene, Scene.objects))
				{
					new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return _current;
			}
			set { _current = value; _currentScene = Scene.objects; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		// Set by the host while the pointer rests on a UI object.
		public bool pointerOverGameObject;

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			currentSelectedGameObject = selected;
		}

		public bool IsPointerOverGameObject()
		{
			return pointerOverGameObject;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return pointerOverGameObject;
		}
	}
}
