// Stand-in for the Unity engine: QualitySettings, Unity's default list of quality levels with the current one
// kept across starts, as the player keeps it, in the file QualitySettings.txt of Application.persistentDataPath.
using System.IO;

namespace UnityEngine
{
    public static class QualitySettings
    {
        static int? level;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "QualitySettings.txt"); } }

        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static int GetQualityLevel()
        {
            int read;
            if (level == null) level = File.Exists(FilePath) && int.TryParse(File.ReadAllText(FilePath), out read) ? read : 5;
            return level.Value;
        }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
            File.WriteAllText(FilePath, level.Value.ToString());
        }

        internal static void Reset() { level = null; }

        public static int antiAliasing { get; set; }
    }
}
