// Stand-in for the engine's rendering types: Texture, Texture2D, Sprite, Material, Mesh, MeshFilter,
// Renderer (MeshRenderer, SkinnedMeshRenderer), Light and their enums. Nothing is drawn: each holds
// the values the scripts set and read back (a material's colours, textures and numbers by property
// name, a mesh's arrays, a renderer's materials), as the engine hands them back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGBA8 = 36 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Texture : Object
    {
        internal Texture() { }
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        Texture2D spriteTexture;
        Sprite() { }
        /// <summary>The texture the sprite is cut from; a placeholder sprite has a blank texture of its name.</summary>
        public Texture2D texture
        {
            get { return spriteTexture ?? (spriteTexture = new Texture2D(0, 0) { name = name }); }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.properties) properties[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(name, out object v) && v is Color c ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public Texture GetTexture(string name) { return properties.TryGetValue(name, out object v) ? v as Texture : null; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetInt(string name, int value) { properties[name] = (float)value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST.offset"] = value; }
        public void SetTextureScale(string name, Vector2 value) { properties[name + "_ST.scale"] = value; }
    }

    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0], meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        Color[] meshColors = new Color[0];
        int[] meshTriangles = new int[0];

        public Mesh() { }
        internal Mesh(Mesh source)
        {
            name = source.name;
            meshVertices = source.vertices; meshNormals = source.normals; meshUv = source.uv;
            meshColors = source.colors; meshTriangles = source.triangles;
        }

        // As the engine does, each read hands back a copy of the array and each write stores one.
        public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector3[] normals { get { return (Vector3[])meshNormals.Clone(); } set { meshNormals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Color[] colors { get { return (Color[])meshColors.Clone(); } set { meshColors = (Color[])(value ?? new Color[0]).Clone(); } }
        public int[] triangles { get { return (int[])meshTriangles.Clone(); } set { meshTriangles = (int[])(value ?? new int[0]).Clone(); } }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared = new Mesh();
        bool instanced;

        /// <summary>The object's own mesh: the first read makes it a copy of the shared mesh, as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced && shared != null) { shared = new Mesh(shared) { name = shared.name + " Instance" }; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class Renderer : Component
    {
        Material[] shared = { new Material() { name = "Default-Material" } };
        bool instanced;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";

        // The engine gives each renderer its own copies of its materials the first time they are read
        // through material/materials; sharedMaterial reads the material itself.
        void Instantiate()
        {
            if (instanced) return;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
        public Material material
        {
            get { Instantiate(); return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        public Material[] materials
        {
            get { Instantiate(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }
        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
