// Stand-in for the Unity engine's UI: Graphic, the base of the drawn UI elements. Nothing is drawn;
// the values are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color _color = Color.white;

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public virtual bool raycastTarget { get; set; } = true;

		private Material _material;

		// with none set, a shared default (as the engine does)
		public virtual Material material { get { return _material ?? (_material = Material.Blank("Default UI Material")); } set { _material = value; } }

		public virtual Texture mainTexture { get { return null; } }

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}
}
