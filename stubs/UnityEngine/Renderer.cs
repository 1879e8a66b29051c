// Stand-in for the Unity engine: Renderer and its kinds (MeshRenderer, SpriteRenderer). Nothing is drawn;
// the material, sprite, colour and sorting values are kept. A renderer starts with a blank material;
// `material` hands out the renderer's own copy of the shared material (a blank one when it has none).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material = Material.Blank("Default-Material");
        bool ownMaterial;

        internal override void OnCloned() { ownMaterial = false; }

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; ownMaterial = false; }
        }

        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    _material = _material != null ? new Material(_material) : new Material((Shader)null) { name = "Default-Material" };
                    ownMaterial = true;
                }
                return _material;
            }
            set { _material = value; ownMaterial = value != null; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }
}
