// Stand-in for the Unity engine: Material, a blank named material that keeps its colour, texture and the
// properties set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
            renderQueue = source.renderQueue;
        }

        internal Material() { }

        // a blank material as an asset would be: named, with a blank texture
        internal static Material Blank(string name)
        {
            var m = new Material { name = name };
            m.mainTexture = new Texture2D(1024, 1024) { name = name };
            return m;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        /// <summary>
        /// Each value reads back only as the type it was stored with, so SetInt followed by
        /// GetFloat (or SetFloat followed by GetInt) gives the fallback 0 in this stub; Unity
        /// stores SetInt as a float, so either read returns the value.
        /// </summary>
        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { props[name] = value; }
        public int GetInt(string name) { return Get(name, 0); }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureScale(string name, Vector2 value) { props[name + "_ST_scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
    }
}
