// Stand-in for the Unity engine's UI: a Graphic that a Mask may clip.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
