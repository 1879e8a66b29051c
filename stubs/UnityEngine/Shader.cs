// Stand-in for the Unity engine: Shader, a blank named shader.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
