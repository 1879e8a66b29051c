/*
 * One animation (or layout piece) of a sprite: the atlas image (and optional mask), the layer it is
 * drawn on, its offset, playback speed and how long it plays before another variant is picked.
 */
namespace Game.Entities.Config
{
	public class AnimationEntry
	{
		private const float LAYER_SPACING = 10f;
		private const int LAYER_COUNT = (int)AnimationLayer.Cursor + 1;

		public string img;
		public string mask;
		public string atlas;            // null: the sprite config's atlas
		public AnimationLayer layer = AnimationLayer.Deco;
		public float dx;
		public float dy;
		public bool hflip;
		public bool emissive;
		public int frames = 1;          // frames laid side by side in the image
		public float fps;               // 0: a still image
		public float playhours;         // 0 or less: plays until replaced

		public float layerdepth { get { return FindDepth(layer); } }

		public bool IsPlayingForever { get { return playhours <= 0f; } }

		public string FindAtlas(SpriteConfig config)
		{
			return atlas ?? (config != null ? config.atlas : null);
		}

		// z of a layer: later layers are nearer the camera (smaller z)
		public static float FindDepth(AnimationLayer layer)
		{
			return (LAYER_COUNT - (int)layer) * LAYER_SPACING;
		}
	}
}
