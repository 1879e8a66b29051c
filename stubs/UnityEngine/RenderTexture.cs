// Stand-in for the Unity engine: RenderTexture, a blank render target of a size.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height; this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;

        public bool Create() { return true; }
        public void Release() { }
    }
}
