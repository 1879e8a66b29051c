/*
 * Sits on the "Screenshot Camera" object: renders the whole lot (the board's viewport bounds)
 * off screen with that camera, at up to pixelsPerUnit pixels per world unit, and returns it as PNG.
 */
using Game.Session.Board;
using UnityEngine;

namespace Game.Util
{
	public class FullsizeScreenshot : MonoBehaviour
	{
		public float pixelsPerUnit = 1f;
		public int maxSize = 4096;

		private Camera _camera;

		/// <summary>
		/// Takes this object's camera; it only renders when asked.
		/// </summary>
		public void SetCamera()
		{
			_camera = GetComponent<Camera>();
			_camera.enabled = false;
		}

		public byte[] TakeScreenshot()
		{
			Rect bounds = BoardManager.GenerateViewportBounds();
			float scale = Mathf.Min(pixelsPerUnit, maxSize / Mathf.Max(1f, Mathf.Max(bounds.width, bounds.height)));
			int width = Mathf.Max(1, (int)(bounds.width * scale));
			int height = Mathf.Max(1, (int)(bounds.height * scale));

			_camera.orthographic = true;
			_camera.orthographicSize = bounds.height / 2f;
			_camera.aspect = bounds.width / Mathf.Max(1f, bounds.height);
			transform.position = new Vector3(bounds.center.x, bounds.center.y, transform.position.z);

			var target = new RenderTexture(width, height, 24);
			var image = new Texture2D(width, height, TextureFormat.RGB24, false);

			_camera.targetTexture = target;
			_camera.Render();
			_camera.targetTexture = null;

			RenderTexture.active = target;
			image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			RenderTexture.active = null;

			byte[] png = image.EncodeToPNG();
			Destroy(target);
			Destroy(image);
			return png;
		}
	}
}
