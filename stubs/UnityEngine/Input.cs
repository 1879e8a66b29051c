// Stand-in for the Unity engine: Input. The host sets the mouse, keys and wheel through the
// setter methods below before each EngineLoop.Frame; the game reads them as from Unity's Input.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 _mousePosition;
        static readonly bool[] mouseWanted = new bool[3], mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly HashSet<KeyCode> keysWanted = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(),
            keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), pressOnce = new HashSet<KeyCode>();
        static float scrollPending, scroll;

        // host: puts the mouse at this screen point (pixels, origin bottom left)
        public static void SetMousePosition(Vector3 position) { _mousePosition = position; }

        // host: holds (true) or releases (false) a mouse button (0 left, 1 right, 2 middle) from the next frame on; Down/Up follow
        public static void SetMouseButton(int button, bool down) { mouseWanted[button] = down; }

        // host: presses a key in the next frame (GetKeyDown and GetKey true) and releases it the frame after (GetKeyUp)
        public static void PressKey(KeyCode key) { pressOnce.Add(key); }

        // host: holds (true) or releases (false) a key from the next frame on
        public static void SetKey(KeyCode key, bool down) { if (down) keysWanted.Add(key); else keysWanted.Remove(key); }

        // host: turns the mouse wheel during the next frame: GetAxis("Mouse ScrollWheel") gives this value, mouseScrollDelta.y ten times it
        public static void SetScroll(float delta) { scrollPending = delta; }

        internal static void BeginFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                mouseDown[b] = mouseWanted[b] && !mouseHeld[b];
                mouseUp[b] = !mouseWanted[b] && mouseHeld[b];
                mouseHeld[b] = mouseWanted[b];
            }
            var now = new HashSet<KeyCode>(keysWanted);
            now.UnionWith(pressOnce);
            pressOnce.Clear();
            keysDown.Clear(); keysUp.Clear();
            foreach (var k in now) if (!keysHeld.Contains(k)) keysDown.Add(k);
            foreach (var k in keysHeld) if (!now.Contains(k)) keysUp.Add(k);
            keysHeld.Clear(); keysHeld.UnionWith(now);
            scroll = scrollPending;
            scrollPending = 0;
        }

        internal static void EndFrame() { }

        internal static void Reset()
        {
            _mousePosition = Vector3.zero;
            for (int b = 0; b < 3; b++) mouseWanted[b] = mouseHeld[b] = mouseDown[b] = mouseUp[b] = false;
            keysWanted.Clear(); keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); pressOnce.Clear();
            scroll = scrollPending = 0;
        }

        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static Vector2 mouseScrollDelta { get { return new Vector2(0, scroll * 10f); } }
        public static bool mousePresent { get { return true; } }

        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? scroll : 0f;
        }
    }
}
