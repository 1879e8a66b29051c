// Stand-in for the Unity engine: QualitySettings, Unity's default list of quality levels with the current one kept.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level = 5;

        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }

        internal static void Reset() { level = 5; }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }
}
