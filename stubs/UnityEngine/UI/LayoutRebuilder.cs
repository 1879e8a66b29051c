// Stand-in for the Unity engine's UI: no layout is computed (nothing is drawn), so a rebuild
// leaves the rects as they are.
namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
