// Stand-in for the Unity engine's UI: CanvasGroup keeps the alpha and the interactable and
// raycast flags that apply to the UI below it.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		private float _alpha = 1f;

		public float alpha
		{
			get { return _alpha; }
			set { _alpha = Mathf.Clamp01(value); }
		}

		public bool interactable { get; set; } = true;

		public bool ignoreParentGroups { get; set; }
	}
}
