// Stand-in for the Unity engine's UI: LayoutElement keeps the sizes it asks of its layout group
// (-1 means unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
		public float minHeight { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}
}
