// Stand-in for the Unity engine: RenderSettings, the scene's fog and ambient values, kept; nothing is drawn.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color ambientLight { get; set; } = Color.gray;

        /// <summary>
        /// Not in Unity's RenderSettings: puts each value back to the defaults given above.
        /// </summary>
        internal static void Reset()
        {
            fog = false; fogColor = Color.gray; fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
            fogMode = FogMode.ExponentialSquared; ambientLight = Color.gray;
        }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
}
