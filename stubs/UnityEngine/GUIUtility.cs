// Stand-in for the Unity engine: GUIUtility of the immediate-mode GUI, which this host never runs, so no
// control is ever hot and the clipboard is a plain string.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }
}
