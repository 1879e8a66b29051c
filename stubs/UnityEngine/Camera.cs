// Stand-in for the Unity engine: Camera. Nothing is drawn; screen/world conversions are orthographic from the
// camera's position and orthographicSize over the full Screen.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        internal static void ResetStatics() { onPreCull = null; onPreRender = null; onPostRender = null; }

        // the first enabled camera tagged MainCamera of an active object
        public static Camera main
        {
            get
            {
                return Scene.Live().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.FindComponent(typeof(Camera)) as Camera).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public static Camera current { get { return main; } }

        public static Camera[] allCameras
        {
            get { return Scene.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, pixelWidth, pixelHeight); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }

        float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

        // screen pixels (origin bottom left) to world; z of the point is the distance in front of the camera
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (w.y - c.y) / UnitsPerPixel + pixelHeight / 2f, w.z - c.z);
        }

        public void Render() { }
    }
}
