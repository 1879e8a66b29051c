// Stand-in for the Unity engine's UI: Image keeps its sprite and type; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite { get; set; }

		public Sprite overrideSprite { get; set; }

		public Type type { get; set; }

		public override Texture mainTexture
		{
			get
			{
				var s = overrideSprite != null ? overrideSprite : sprite;
				return s != null ? s.texture : null;
			}
		}

		public virtual void SetNativeSize() { }
	}
}
