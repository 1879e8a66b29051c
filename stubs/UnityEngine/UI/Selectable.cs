// Stand-in for the Unity engine's UI: Selectable, the base of the controls a player can use.
// A control is interactable when its own flag is on and no parent CanvasGroup forbids it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			if (!interactable) { return false; }
			for (var t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) { continue; }
					if (!group.interactable) { return false; }
					stop |= group.ignoreParentGroups;
				}
				if (stop) { break; }
			}
			return true;
		}

		public virtual void Select()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
