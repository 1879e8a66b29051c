// Stand-in for the Unity engine's UI: RawImage keeps its texture; nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public override Texture mainTexture { get { return texture; } }

		public virtual void SetNativeSize() { }
	}
}
