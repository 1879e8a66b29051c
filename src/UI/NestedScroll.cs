using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	// Acts as both a vertical and horizontal when the direct parent of this game object is a scroll view.
	// Use this over a default unity scrollview when you want to be able to scroll through multiple scrollviews.
	public class NestedScroll : ScrollRect
	{
		private ScrollRect _horizontal;

		public NestedScroll()
		{
		}

		protected override void Start()
		{
			base.Start();
			_horizontal = FindParent();
		}

		private ScrollRect FindParent()
		{
			Transform current = transform;
			while (current.parent != null) {
				var scrollrect = current.parent.GetComponent<ScrollRect>();
				if (scrollrect != null) { return scrollrect; }
				current = current.parent;
			}
			return null;
		}

		public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			_horizontal.OnBeginDrag(eventData);
		}

		public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnDrag(eventData);
			_horizontal.OnDrag(eventData);
		}

		public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			_horizontal.OnEndDrag(eventData);
		}
	}
}
