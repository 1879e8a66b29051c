// Stand-in for the Unity engine's UI: Image keeps its sprite and fill settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		private float _fillAmount = 1f;

		public Sprite sprite { get; set; }

		public Sprite overrideSprite { get; set; }

		public Type type { get; set; }

		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

		public int fillOrigin { get; set; }

		public bool fillClockwise { get; set; } = true;

		public bool fillCenter { get; set; } = true;

		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}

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
