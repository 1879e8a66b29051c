// Stand-in for the Unity engine: Mesh (vertex data kept as arrays) and MeshFilter, which holds one.
// A MeshFilter starts with a unit quad (4 vertices) as CreatePrimitive(Quad) gives.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        /// <summary>
        /// These getters return the stored array itself, so changing its elements changes the mesh;
        /// Unity's getters return a fresh copy on each call.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }

        internal static Mesh Quad()
        {
            return new Mesh
            {
                name = "Quad",
                vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) },
                normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back },
                triangles = new[] { 0, 1, 2, 1, 0, 3 },
                bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0))
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh = Mesh.Quad();

        public Mesh mesh { get { return _mesh; } set { _mesh = value; } }
    }
}
