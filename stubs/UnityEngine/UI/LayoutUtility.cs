// Stand-in for the Unity engine's UI: the preferred size of a rect. No layout is computed, so it
// is the larger of the LayoutElement's min/preferred size and the rect's current size.
namespace UnityEngine.UI
{
	public static class LayoutUtility
	{
		private static LayoutElement FindLayoutElement(RectTransform rect)
		{
			var all = rect.GetComponents<LayoutElement>();
			return all.Length > 0 ? all[0] : null;
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			var le = FindLayoutElement(rect);
			float h = rect.rect.height;
			if (le != null && !le.ignoreLayout)
			{
				if (le.preferredHeight >= 0) { h = le.preferredHeight; }
				if (le.minHeight >= 0) { h = Mathf.Max(h, le.minHeight); }
			}
			return h;
		}
	}
}
