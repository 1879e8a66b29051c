/*
 * UI helpers used by every dialog and popup: making UI prefabs under the canvas, finding children
 * and their components by "A/B/C" path, walking and clearing children, scroll view and layout
 * fixes, slide-in/slide-out tweens by MoveDirection, and setting a single listener on an event.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Music;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Util
{
	public static class UIUtil
	{
		public const string CANVAS_NAME = "Canvas";
		public const float DEFAULT_TWEEN_TIME = 0.25f;
		public const float SCROLL_SENSITIVITY = 30f;

		private static GameObject _canvas;

		// PREFABS ////////////////////////////////////////////////////////////

		public static GameObject FindCanvas()
		{
			if (_canvas == null)
			{
				_canvas = GameObject.Find(CANVAS_NAME);
			}
			return _canvas;
		}

		/// <summary>
		/// Instantiates the UI prefab, under parent when given, keeping the prefab's local layout.
		/// </summary>
		public static GameObject MakeUIPrefab(UIPrefab prefab, GameObject parent = null)
		{
			var resource = Resources.Load<GameObject>(UIPrefabNames.Get(prefab));
			var go = (parent != null)
				? Object.Instantiate(resource, parent.transform, false)
				: Object.Instantiate(resource);
			go.name = prefab.ToString();
			return go;
		}

		// LOOKUPS ////////////////////////////////////////////////////////////

		public static GameObject GetChild(this GameObject go, string path)
		{
			var tr = go.transform.Find(path);
			return (tr != null) ? tr.gameObject : null;
		}

		public static T GetUIComp<T>(this GameObject go, string path) where T : Component
		{
			return go.transform.Find(path).GetComponent<T>();
		}

		public static TextMeshProUGUI GetTextMesh(this GameObject go, string path)
		{
			return GetUIComp<TextMeshProUGUI>(go, path);
		}

		public static Button GetButton(this GameObject go)
		{
			return go.GetComponent<Button>();
		}

		public static Button GetButton(this GameObject go, string path)
		{
			return GetUIComp<Button>(go, path);
		}

		/// <summary>
		/// The label of a button is its child named "Text".
		/// </summary>
		public static Text GetButtonText(Button button)
		{
			return GetUIComp<Text>(button.gameObject, "Text");
		}

		public static TextMeshProUGUI GetButtonTextMesh(this Button button)
		{
			return GetTextMesh(button.gameObject, "Text");
		}

		/// <summary>
		/// Depth-first search below root (root itself excluded) for a child with this name.
		/// </summary>
		public static Transform FindChild(Transform root, string name, bool recurse)
		{
			int slash = name.IndexOf('/'); // a path such as "Back Button/Button": its head, then the rest below it
			if (slash > 0) { var head = FindChild(root, name.Substring(0, slash), recurse); return head != null ? FindChild(head, name.Substring(slash + 1), false) : null; }
			for (int i = 0; i < root.childCount; i++)
			{
				var child = root.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				if (recurse)
				{
					var found = FindChild(child, name, true);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public static Rect GetUIElementRect(GameObject go)
		{
			return go.GetComponent<RectTransform>().rect;
		}

		// CHILDREN ///////////////////////////////////////////////////////////

		/// <summary>
		/// Calls fn on each child of go (not go itself), and on their children too when recurse.
		/// </summary>
		public static void WalkChildren(this GameObject go, Action<Transform> fn, bool recurse = false)
		{
			WalkChildren(go.transform, fn, recurse);
		}

		public static void WalkChildren(this Transform tr, Action<Transform> fn, bool recurse = false)
		{
			var children = new List<Transform>();
			for (int i = 0; i < tr.childCount; i++)
			{
				children.Add(tr.GetChild(i));
			}
			foreach (var child in children)
			{
				fn(child);
				if (recurse)
				{
					WalkChildren(child, fn, true);
				}
			}
		}

		/// <summary>
		/// Detaches and destroys every child, so the parent is empty right away.
		/// </summary>
		public static void DestroyAllChildren(Transform tr)
		{
			for (int i = tr.childCount - 1; i >= 0; i--)
			{
				var child = tr.GetChild(i);
				child.SetParent(null, false);
				Object.Destroy(child.gameObject);
			}
		}

		public static void DestroyAllChildren(GameObject go)
		{
			DestroyAllChildren(go.transform);
		}

		public static void ShowOnlyNthChild(GameObject parent, int n)
		{
			var tr = parent.transform;
			for (int i = 0; i < tr.childCount; i++)
			{
				tr.GetChild(i).gameObject.SetActive(i == n);
			}
		}

		public static void ShowOnlyNamedChild(GameObject parent, string name)
		{
			var tr = parent.transform;
			for (int i = 0; i < tr.childCount; i++)
			{
				var child = tr.GetChild(i);
				child.gameObject.SetActive(child.name == name);
			}
		}

		/// <summary>
		/// Makes the container hold exactly count entries: missing ones are made by make (which
		/// parents them to the container), extra ones are removed; all are active.
		/// </summary>
		public static void EnsureEntryCount(GameObject container, int count, Func<GameObject, GameObject> make)
		{
			var tr = container.transform;
			while (tr.childCount < count)
			{
				var entry = make(container);
				if (entry.transform.parent != tr)
				{
					entry.transform.SetParent(tr, false);
				}
			}
			for (int i = tr.childCount - 1; i >= count; i--)
			{
				var extra = tr.GetChild(i);
				extra.SetParent(null, false);
				Object.Destroy(extra.gameObject);
			}
			for (int i = 0; i < count; i++)
			{
				tr.GetChild(i).gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Gives every button below go (go included) the click sound.
		/// </summary>
		public static void AttachSFXToAllButtons(this GameObject go)
		{
			foreach (var button in go.GetComponentsInChildren<Button>(true))
			{
				if (button.gameObject.GetComponent<PlayUISound>() == null)
				{
					button.gameObject.AddComponent<PlayUISound>();
				}
			}
		}

		public static void ForceHideAllDropdowns(GameObject go)
		{
			foreach (var dropdown in go.GetComponentsInChildren<Dropdown>(true))
			{
				dropdown.Hide();
			}
		}

		// SCROLLING AND LAYOUT ///////////////////////////////////////////////

		/// <summary>
		/// A scroll view bounces and takes the mouse wheel only when its content overflows it.
		/// </summary>
		public static void SetScrollRectElasticity(GameObject go, string path = null)
		{
			var target = (path == null) ? go : GetChild(go, path);
			var scroll = target.GetComponent<ScrollRect>();
			var view = scroll.viewport != null ? scroll.viewport : scroll.GetComponent<RectTransform>();
			bool overflows = scroll.content != null && Overflows(scroll.content, view);
			scroll.movementType = overflows ? ScrollRect.MovementType.Elastic : ScrollRect.MovementType.Clamped;
			scroll.scrollSensitivity = overflows ? SCROLL_SENSITIVITY : 0f;
		}

		/// <summary>
		/// Shows the scrollbar only when the container is larger than its parent (the viewport).
		/// </summary>
		public static void ShowOrHideScrollbar(GameObject container, GameObject scrollbar, bool rebuild = false)
		{
			if (rebuild)
			{
				ForceRebuildLayoutImmediate(container);
			}
			var content = container.GetComponent<RectTransform>();
			var view = container.transform.parent.GetComponent<RectTransform>();
			scrollbar.SetActive(Overflows(content, view));
		}

		/// <summary>
		/// Scrolls the container back to its start, placing it at (x, y) in its viewport.
		/// </summary>
		public static void RepositionScrolledContainerEntries(GameObject container, float x = 0f, float y = 0f)
		{
			var rt = container.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(x, y);
		}

		private static bool Overflows(RectTransform content, RectTransform view)
		{
			return content.rect.height > view.rect.height || content.rect.width > view.rect.width;
		}

		public static void ForceRebuildLayoutImmediate(GameObject go)
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(go.GetComponent<RectTransform>());
		}

		/// <summary>
		/// Updates every text mesh below go first, so the layout sees their new sizes.
		/// </summary>
		public static void ForceRebuildTextLayoutImmediate(GameObject go)
		{
			foreach (var text in go.GetComponentsInChildren<TextMeshProUGUI>(true))
			{
				text.ForceMeshUpdate();
			}
			ForceRebuildLayoutImmediate(go);
		}

		/// <summary>
		/// Sets the height of a text box to fit its text plus padding, never below minheight.
		/// </summary>
		public static void ForceRectSizeHack(GameObject go, float minheight, float padding)
		{
			var rt = go.GetComponent<RectTransform>();
			float height = Math.Max(minheight, LayoutUtility.GetPreferredHeight(rt) + padding);
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}

		/// <summary>
		/// Moves go to a canvas position, pushed back inside the canvas where it would stick out.
		/// </summary>
		public static void PlaceUIObjectInsideCanvas(GameObject go, Vector2 pos)
		{
			var rt = go.GetComponent<RectTransform>();
			var canvas = FindCanvas().GetComponent<RectTransform>().rect;
			var size = rt.rect.size;
			float minx = size.x * rt.pivot.x;
			float maxx = canvas.width - size.x * (1f - rt.pivot.x);
			float miny = size.y * rt.pivot.y;
			float maxy = canvas.height - size.y * (1f - rt.pivot.y);
			pos.x = Math.Max(minx, Math.Min(pos.x, maxx));
			pos.y = Math.Max(miny, Math.Min(pos.y, maxy));
			rt.position = FindCanvas().GetComponent<Canvas>().scaleFactor * pos;
		}

		// TWEENS /////////////////////////////////////////////////////////////

		public static bool IsTweening(GameObject go)
		{
			return LeanTween.isTweening(go);
		}

		/// <summary>
		/// Slides go by its own size in the given direction, then calls onComplete.
		/// </summary>
		public static void TweenAway(this GameObject go, MoveDirection dir, Action onComplete = null, float time = DEFAULT_TWEEN_TIME)
		{
			LeanTween.cancel(go);
			var from = go.transform.localPosition;
			var to = from + (Vector3)GetTweenOffset(go, dir);
			LeanTween.moveLocal(go, to, time).setOnComplete(() => { onComplete?.Invoke(); });
		}

		/// <summary>
		/// Puts go one size away in the given direction, then slides it back to where it was.
		/// </summary>
		public static void MoveAndTweenBack(this GameObject go, MoveDirection dir, Action onComplete = null, float time = DEFAULT_TWEEN_TIME)
		{
			LeanTween.cancel(go);
			var home = go.transform.localPosition;
			go.transform.localPosition = home + (Vector3)GetTweenOffset(go, dir);
			LeanTween.moveLocal(go, home, time).setOnComplete(() => { onComplete?.Invoke(); });
		}

		private static Vector2 GetTweenOffset(GameObject go, MoveDirection dir)
		{
			var rt = go.GetComponent<RectTransform>();
			var size = (rt != null) ? rt.rect.size : Vector2.zero;
			var unit = MoveDirectionToNormalizedVector(dir);
			return new Vector2(unit.x * size.x, unit.y * size.y);
		}

		public static MoveDirection GetOppositeDirection(MoveDirection dir)
		{
			switch (dir)
			{
				case MoveDirection.Left: return MoveDirection.Right;
				case MoveDirection.Right: return MoveDirection.Left;
				case MoveDirection.Up: return MoveDirection.Down;
				case MoveDirection.Down: return MoveDirection.Up;
				default: return MoveDirection.None;
			}
		}

		public static Vector2 MoveDirectionToNormalizedVector(MoveDirection dir)
		{
			switch (dir)
			{
				case MoveDirection.Left: return Vector2.left;
				case MoveDirection.Right: return Vector2.right;
				case MoveDirection.Up: return Vector2.up;
				case MoveDirection.Down: return Vector2.down;
				default: return Vector2.zero;
			}
		}

		/// <summary>
		/// The direction along the larger component of v (zero gives None).
		/// </summary>
		public static MoveDirection NormalizedVectorToMoveDirection(Vector2 v)
		{
			if (v.x == 0 && v.y == 0)
			{
				return MoveDirection.None;
			}
			if (Math.Abs(v.x) > Math.Abs(v.y))
			{
				return v.x > 0 ? MoveDirection.Right : MoveDirection.Left;
			}
			return v.y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}

		// EVENTS /////////////////////////////////////////////////////////////

		/// <summary>
		/// Replaces every listener of the event with this one.
		/// </summary>
		public static void SetListener(this UnityEvent ev, UnityAction call)
		{
			ev.RemoveAllListeners();
			ev.AddListener(call);
		}

		public static void SetListener<T>(this UnityEvent<T> ev, UnityAction<T> call)
		{
			ev.RemoveAllListeners();
			ev.AddListener(call);
		}
	}
}
