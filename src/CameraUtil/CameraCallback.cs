using UnityEngine;

namespace Game.CameraUtil {
  /// <summary>
  /// Game has an assigned camera and a camera callback on it (which is actually attached in the UI editor, see the Game prefab).
  /// This callback gets fired any time the camera is rendered (so any frame -- from a game perspective) and calls Game's debug drawing tools.
  /// </summary>
  public class CameraCallback : MonoBehaviour {
    // This method is called when the camera completes a scene render.
    public void OnPostRender() {
      if (Game.instance != null)
        Game.instance.DrawDebug();
    }
  }

}
