// Stand-in for the Unity engine's UI: ScrollRect keeps its scroll position (normalized, 0..1)
// and mirrors it into its scrollbars; a drag moves the content by the pointer's delta.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		private RectTransform _content;
		// a placeholder's scroll view scrolls the child of Unity's default layout
		public RectTransform content
		{
			get { if (_content == null && gameObject.isPlaceholder) { _content = (RectTransform)transform.Find("Viewport/Content"); } return _content; }
			set { _content = value; }
		}
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float scrollSensitivity { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }

		private Vector2 _normalizedPosition = new Vector2(0f, 1f);
		private bool _dragging;

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { SetNormalized(new Vector2(value, _normalizedPosition.y)); }
		}

		public float verticalNormalizedPosition
		{
			get { return _normalizedPosition.y; }
			set { SetNormalized(new Vector2(_normalizedPosition.x, value)); }
		}

		/// <summary>
		/// Unlike Unity, where this moves the content, the stub only stores the position, copies it
		/// into the scrollbars and fires onValueChanged.
		/// </summary>
		private void SetNormalized(Vector2 pos)
		{
			if (pos == _normalizedPosition) { return; }
			_normalizedPosition = pos;
			if (horizontalScrollbar != null) { horizontalScrollbar.value = pos.x; }
			if (verticalScrollbar != null) { verticalScrollbar.value = pos.y; }
			onValueChanged.Invoke(pos);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive()) { return; }
			_dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			// Unity maps the pointer into the viewport and applies elasticity or clamping; this
			// stub just adds the raw delta, ignoring movementType.
			if (!_dragging || !IsActive() || content == null) { return; }
			Vector2 d = eventData.delta;
			if (!horizontal) { d.x = 0; }
			if (!vertical) { d.y = 0; }
			content.anchoredPosition = content.anchoredPosition + d;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			_dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || content == null) { return; }
			Vector2 d = data.scrollDelta;
			d.y *= -1;
			if (vertical && !horizontal) { if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) { d.y = d.x; } d.x = 0; }
			if (horizontal && !vertical) { if (Mathf.Abs(d.y) > Mathf.Abs(d.x)) { d.x = d.y; } d.y = 0; }
			content.anchoredPosition = content.anchoredPosition + d * scrollSensitivity;
		}
	}
}
