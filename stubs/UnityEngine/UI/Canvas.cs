// Stand-in for the Unity engine's UI: Canvas, the root of a UI tree, as a screen-space overlay
// covering the whole screen; nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;

		public int sortingOrder { get; set; }

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
	}
}
