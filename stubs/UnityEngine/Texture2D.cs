// Stand-in for the Unity engine: Texture2D, a blank image of a size; pixels set on it are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] _pixels;

        // the pixels are made on first use
        Color[] pixels { get { return _pixels ?? (_pixels = new Color[width * height]); } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        public byte[] EncodeToJPG(int quality) { return new byte[0]; }
        public bool LoadImage(byte[] data) { return data != null; }
    }
}
