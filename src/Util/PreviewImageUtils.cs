/*
 * Shows a lot preview picture in a RawImage that sits in a masking window: the picture is scaled
 * to cover the window with its own aspect ratio. Hidden, the image is clear, or grey when the
 * picture is missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Util
{
	public static class PreviewImageUtils
	{
		private static readonly Color MISSING_COLOR = new Color(0.3f, 0.3f, 0.3f, 1f);

		public static void ShowPreview(Texture2D texture, RawImage image, RectTransform mask)
		{
			image.texture = texture;
			image.color = Color.white;

			var window = mask.rect.size;
			float aspect = (float)texture.width / Mathf.Max(1, texture.height);
			var size = (window.x / Mathf.Max(1f, window.y) > aspect)
				? new Vector2(window.x, window.x / aspect)
				: new Vector2(window.y * aspect, window.y);
			image.rectTransform.sizeDelta = size;
		}

		public static void HidePreview(RawImage image, bool missing)
		{
			image.texture = null;
			image.color = missing ? MISSING_COLOR : Color.clear;
		}
	}
}
