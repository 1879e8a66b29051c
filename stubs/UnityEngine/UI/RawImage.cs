// Stand-in for the Unity engine's UI: RawImage keeps its texture; nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public override Texture mainTexture { get { return texture; } }

		public virtual void SetNativeSize() { }
	}
}
