/*
 * Owns the main camera and keeps its zoom and position inside the board's viewport bounds. Every
 * zoom or position change, instant or tweened, goes through CameraZoomHelper or CameraPosHelper.
 * Those helpers clamp the value, move the camera and fire the matching listener event. Pre-cull
 * and pre-render hooks can temporarily widen the camera for culling over a fixed number of frames.
 * Screenshots are rendered from the main camera into a cached render texture. Initialize must run
 * before any other member, because every member reads main.
 */
using UnityEngine;

using System;

using Game.Session.Board;
using Game.Session;
using Game.Util;
using MideTra.Util;

using Camera = UnityEngine.Camera;

namespace Game.Services
{
	public class CameraService : MideTra.Services.IUpdateService
	{
		/// <summary>
		/// Orthographic sizes, which are half the visible height in world units.
		/// </summary>
		public static readonly float MIN_ZOOM = 300f;
		public static readonly float INITIAL_ZOOM = 500f;
		public static readonly Vector2 INITIAL_POS = new Vector2(0f, 20f);
		public static readonly string SCREENSHOT_CAMERA_NAME = "Screenshot Camera";

		#region Events
		
		/// <summary>
		/// Occurs when the position of the camera changes.
		/// </summary>
		public Listeners OnCameraPositionChanged;

		/// <summary>
		/// Occurs when the zoom of the camera changes.
		/// </summary>
		public Listeners OnCameraZoomChanged;
		#endregion

		public Camera main { get; private set; }
		public FullsizeScreenshot screenshot { get; private set; }

		/// <summary>
		/// Static, so the completion callback can clear it without an instance. It tells
		/// SetPosition that a LeanTween position tween may still be running on the camera object.
		/// </summary>
		private static bool _isTweeningPosition = false;
		/// <summary>
		/// Holds INITIAL_POS while no return point is stored; ToggleResetCamera uses it to switch
		/// between the start view and where the player was.
		/// </summary>
		private Vector2 _lastNonTweenedPosition = INITIAL_POS;

		private RenderTexture _scrTx;
		private Texture2D _scr;


		/// <summary>
		/// Counts frames during which culling runs against an enlarged camera. The run lasts from
		/// Start until frameCurrent reaches framesTotal.
		/// </summary>
		public struct PreCullSettings
		{
			public const int START_DELAY = 0;
			public const int FRAMES_TOTAL = 30;

			public float lastSize;
			public bool isRunning;
			public int startDelay;
			public int framesTotal;
			public int frameCurrent;

			public void Start()
			{
				startDelay = 0;
				framesTotal = FRAMES_TOTAL;
				frameCurrent = 0;
				isRunning = true;
			}

			public void End()
			{
				framesTotal = frameCurrent = 0;
				isRunning = false;
			}
		}
		public PreCullSettings preCull = new PreCullSettings();

		
		public void Initialize()
		{
			// Listeners are persistent across scenes
			this.OnCameraPositionChanged = new Listeners();
			this.OnCameraZoomChanged = new Listeners();
			
			main = Camera.main;
			ResetCameraPositionAndZoom();
			
			// This handles pre-cull logic
			Camera.onPreCull += OnPreCull;
			Camera.onPreRender += OnPreRender;
			
			// Throws if no object with this name exists in the scene.
			screenshot = GameObject.Find(SCREENSHOT_CAMERA_NAME).GetComponent<FullsizeScreenshot>();
			screenshot.SetCamera(); // Ideally this is called in a Start(), but static initializers aren't guaranteed to run before Start()
		}
		
		public void Release()
		{
			Camera.onPreCull -= OnPreCull;
			Camera.onPreRender -= OnPreRender;

			// Listeners are persistent across scenes
			this.OnCameraZoomChanged.Clear();
			this.OnCameraPositionChanged.Clear();
			
			screenshot = null;
			main = null;
		}
		
		public void Update()
		{
			
		}
		
		public void OnPreCull(Camera c)
		{
			// Precull will happen twice (ie skip every other frame) to force two frame render.
			if (preCull.startDelay > 0)
				return;
			
			if (!preCull.isRunning || c != main)
				return;
			
			preCull.lastSize = c.orthographicSize;
			// Culling runs against a view 10000 units high, so objects beyond the visible area
			// also pass the cull; OnPreRender restores the real size before drawing.
			c.orthographicSize = 10000f;
		}

		public void OnPreRender(Camera c)
		{
			// Precull will happen twice (ie skip every other frame) to force two frame render.
			if (preCull.startDelay > 0)
			{
				preCull.startDelay--;
				return;
			}
			
			if (!preCull.isRunning || c != main)
				return;
			
			// Restores the size saved in OnPreCull, so the frame is drawn at the player's zoom;
			// after FRAMES_TOTAL (30) frames the run ends.
			c.orthographicSize = preCull.lastSize;
			preCull.lastSize = 0f;
			preCull.frameCurrent++;
			if (preCull.frameCurrent >= preCull.framesTotal)
				preCull.End();
		}

		public void ResetCameraPositionAndZoom()
		{
			SetZoom(INITIAL_ZOOM, false, 0.3f);
			SetPosition(INITIAL_POS, false);
		}

		public void ToggleResetCamera()
		{
			// If no return point is stored, the current position is remembered and the camera
			// flies home; otherwise it flies back to the stored point and clears it.
			if (this._lastNonTweenedPosition == CameraService.INITIAL_POS)
			{
				Vector2 oldPosition = GetPosition();
				SetPosition(CameraService.INITIAL_POS, true);
				// Assigned after SetPosition, because SetPosition itself resets this field to
				// INITIAL_POS.
				this._lastNonTweenedPosition = oldPosition;
			}
			else
			{
				// Either use the stored pos or default to center in case we got out of sync
				SetPosition(this._lastNonTweenedPosition, true);
				this._lastNonTweenedPosition = CameraService.INITIAL_POS;
			}
		}

		// This may change once we have "real" graphics on screen, but for now this is how it is.
		// This answers the question, "How many screen pixels are in one world unit?"
		public float ratioPixelsPerWorldUnit { get { return UnityEngine.Screen.height / ( 2f * main.orthographicSize ); } }

		// The inverse of ratioPixelsPerWorldUnit
		public float ratioWorldUnitsPerPixel { get { return 2f * main.orthographicSize / UnityEngine.Screen.height; } }

		// Convert world-space position to screen
		public Vector2 WorldToScreenPos(WorldPos pos)
		{
			// Relies on WorldPos converting to a Vector3 for the camera call.
			return main.WorldToScreenPoint(pos);
		}

		// Convert screen space position to "scene" (ie, X and Y would be pixels, not agnostic like 'world') space position
		public Vector3 ScreenToScenePos(Vector2 screenPos, float worldDepth = 0f)
		{
			// The z argument is the distance from the camera, so subtracting the camera's z puts
			// the result on the plane at worldDepth.
			return main.ScreenToWorldPoint(
				new Vector3(screenPos.x, screenPos.y, worldDepth - main.transform.position.z)
			);
		}

		// Convert screen space position to world space position
		public WorldPos ScreenToWorldPos(Vector2 screenPos, float worldDepth = 0f)
		{
			Vector3 scenePos = ScreenToScenePos(screenPos, worldDepth);
			return new WorldPos(scenePos.x, scenePos.y);
		}

		public bool IsQualityHighest
		{
			get
			{
				int curLevel = QualitySettings.GetQualityLevel();
				// Quality levels are indexed from 0, so the highest is the last entry in the names
				// list.
				return (curLevel == QualitySettings.names.Length - 1);
			}
		}

		public bool IsQualityLowest
		{
			get
			{
				int curLevel = QualitySettings.GetQualityLevel();
				return (curLevel == 0);
			}
		}

		#region Zoom

		public float GetZoom()
		{
			return main.orthographicSize;
		}

		public void SetZoom(float zoom, bool tween, float tweenSeconds = 0.3f)
		{
			// Clamped once here so the tween's end value is valid; CameraZoomHelper clamps each
			// intermediate value again.
			zoom = ClampZoom(zoom);
			if(tween)
			{
				float startZoom = main.orthographicSize;
				float endZoom = zoom;
				
				// Cancels every tween on the camera object, including a running position tween.
				LeanTween.cancel(main.gameObject);
				LeanTween.value(main.gameObject, CameraZoomHelper, startZoom, endZoom, tweenSeconds).setEase(LeanTweenType.easeOutQuad);
			}
			else
			{
				CameraZoomHelper(zoom); // Ensure valid zoom values
			}
		}
		
		private static void CameraZoomHelper(float val)
		{
			// Static because LeanTween calls it as a callback, so it reaches the camera through
			// the global service.
			var cam = Game.serv.camera.main;
			
			val = ClampZoom(val);
			cam.orthographicSize = val;
			
			// A new zoom changes how much of the board is visible, so the position is re-clamped
			// with the new size.
			Vector2 p = ClampPos(cam.transform.position, val);
			
			cam.transform.position = new Vector3(p.x, p.y, cam.transform.position.z);
			Game.serv.camera.OnCameraZoomChanged.Invoke();
		}
		
		#endregion
		
		#region Position

		public Vector2 GetPosition()
		{
			var cam = Game.serv.camera.main;
			return new Vector2(cam.transform.position.x, cam.transform.position.y);
		}

		public void SetPosition(float x, float y, bool tween, float tweenSeconds = 1f)
		{
			SetPosition(new Vector2(x, y), tween, tweenSeconds);
		}

		private static void ResetIsTweeningPosition()
		{
			_isTweeningPosition = false;
		}

		public void SetPosition(Vector2 pos, bool tween, float tweenSeconds = 1f)
		{
			// Any explicit move discards the stored return point.
			this._lastNonTweenedPosition = CameraService.INITIAL_POS;
			if (_isTweeningPosition)
			{
				LeanTween.cancel(main.gameObject);
				ResetIsTweeningPosition();
			}

			if (tween)
			{
				Vector2 startPos = main.transform.position;
				Vector2 endPos = pos;
				
				// Clears the tweening flag on completion; each tween step goes through
				// CameraPosHelper and is clamped against the zoom at that moment.
				LeanTween.value(main.gameObject, CameraPosHelper, startPos, endPos, tweenSeconds).setOnComplete(ResetIsTweeningPosition).setEase(LeanTweenType.easeOutQuad);

				_isTweeningPosition = true;
			}
			else
			{
				CameraPosHelper(pos); // Ensure valid position values
			}
		}


		public void TutorialTweenPositionAndZoom(Vector2 pos, float zoom, float tweenSeconds = 1f)
		{
			Vector2 startPos = main.transform.position;
			float startZoom = main.orthographicSize;
			
			LeanTween.cancel(main.gameObject);
			// Position and zoom tween in parallel with different easing; each position step is
			// clamped with the zoom reached so far.
			LeanTween.value(main.gameObject, CameraPosHelper, startPos, pos, tweenSeconds).setOnComplete(ResetIsTweeningPosition).setEase(LeanTweenType.easeInOutQuad);
			_isTweeningPosition = true;
			LeanTween.value(main.gameObject, CameraZoomHelper, startZoom, zoom, tweenSeconds).setEase(LeanTweenType.easeOutQuad);
		}


		private void CameraPosHelper(Vector2 pos)
		{
			pos = ClampPos(pos, GetZoom());

			main.transform.position = new Vector3(pos.x, pos.y, main.transform.position.z);
			
			Game.serv.camera.OnCameraPositionChanged.Invoke();
		}
		
		#endregion
		
		static float ClampZoom(float zoom)
		{
			float newZoom = zoom;
			
			// Without a game context there are no board bounds, and the zoom passes through
			// unchanged.
			if (Game.ctx != null)
			{
				Rect bounds = BoardManager.GenerateViewportBounds();
				if (zoom < MIN_ZOOM)
					newZoom = MIN_ZOOM;
				
				Camera cam = Game.serv.camera.main;
				float newWidth = cam.aspect * newZoom * 2f;
				if (newWidth > bounds.width)
					newZoom = bounds.width / cam.aspect * 0.5f;
			}
			return newZoom;
		}
		
		static Vector2 ClampPos(Vector2 pos, float zoom)
		{
			Vector2 newPos = pos;
			if (Game.ctx != null)
			{
				Rect bounds = BoardManager.GenerateViewportBounds();
				Camera cam = Game.serv.camera.main;
				float halfHeight = zoom;
				float halfWidth = cam.aspect * halfHeight;
				
				// Each edge is tested against the original position. Example: bounds −1000 to
				// 1000, half-width 800, x = 500 gives a right edge of 1300, so x shifts by −300 to
				// 200.
				float maxXEdge = pos.x + halfWidth;
				if (maxXEdge > bounds.xMax)
				{
					float diff = bounds.xMax - maxXEdge;
					newPos.x += diff;
				}
				
				float minXEdge = pos.x - halfWidth;
				if (minXEdge < bounds.xMin)
				{
					float diff = bounds.xMin - minXEdge;
					newPos.x += diff;
				}
				
				float maxYEdge = pos.y + halfHeight;
				if (maxYEdge > bounds.yMax)
				{
					float diff = bounds.yMax - maxYEdge;
					newPos.y += diff;
				}
				
				float minYEdge = pos.y - halfHeight;
				if (minYEdge < bounds.yMin)
				{
					float diff = bounds.yMin - minYEdge;
					newPos.y += diff;
				}
			}
			
			return newPos;
		}

		public byte[] TakeScreenshotForSavefile(int width=400, int height=400)
		{
			return TakeScreenshot(width, height, false);
		}

		public byte[] TakeScreenshot(int width, int height, bool asJpg)
		{
			// The render texture and readback texture are reused while the requested size stays
			// the same, and are destroyed and rebuilt when it changes.
			if (_scrTx != null)
			{
				if (_scrTx.width != width || _scrTx.height != height)
				{
					UnityEngine.Object.Destroy(_scrTx);
					UnityEngine.Object.Destroy(_scr);
					_scrTx = null;
					_scr = null;
				}
			}

			if (_scrTx == null)
			{
				_scrTx = new RenderTexture(width, height, 24);
				_scr = new Texture2D(width, height);
			}

			Camera c = this.main;

			// Rendering once into the texture and then detaching it leaves the camera drawing to
			// the screen again.
			c.targetTexture = _scrTx;
			c.Render();
			c.targetTexture = null;

			// ReadPixels copies from the active render texture, so this one is activated just for
			// the copy.
			RenderTexture.active = _scrTx;
			_scr.ReadPixels(new Rect(0, 0, _scrTx.width, _scrTx.height), 0, 0);
			RenderTexture.active = null;
			// JPG output uses quality 90; otherwise the image is PNG.
			byte[] jpg = (asJpg) ? _scr.EncodeToJPG(90) : _scr.EncodeToPNG();
			return jpg;
		}
	}
}
