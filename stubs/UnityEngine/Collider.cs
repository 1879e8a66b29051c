// Stand-in for the Unity engine: Collider (and MeshCollider, which CreatePrimitive adds); no physics runs.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider { }
}
