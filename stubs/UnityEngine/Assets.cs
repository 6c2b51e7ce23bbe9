// Stand-in for the Unity engine: assets as blank placeholders (textures with a size and pixels,
// materials with named colours, textures and floats, meshes with the arrays the code sets, clips with
// a name and length, fonts, shaders, text assets) and the renderers and lights that hold them. Nothing
// is drawn; what the game reads back is what it or the host put in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_width = 2, m_height = 2;
        public int width { get { return m_width; } set { m_width = value; } }
        public int height { get { return m_height; } set { m_height = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public int mipmapCount = 1;
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { mipmapCount = mipmap ? 2 : 1; }
        public bool Resize(int w, int h)
        {
            m_width = w; m_height = h;
            // Every pixel is refilled with white here, while in Unity the contents after a resize
            // are undefined.
            pixels = Enumerable.Repeat(Color.white, Math.Max(0, w * h)).ToArray();
            return true;
        }
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
            return pixels[y * m_width + x];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) pixels[y * m_width + x] = c; }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
        }
        /// <summary>
        /// Leaves the pixels as they are, unlike Unity, which copies the given area of the active
        /// screen or render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Does nothing here, unlike Unity, where Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        // A PNG that carries the size only: its pixel data is left out, as nothing is rendered.
        public byte[] EncodeToPNG()
        {
            byte[] b = new byte[24];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(b, 0);
            for (int i = 0; i < 4; i++) { b[16 + i] = (byte)(m_width >> (24 - 8 * i)); b[20 + i] = (byte)(m_height >> (24 - 8 * i)); }
            return b;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader carrying the asked name, unlike Unity, which returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Shader shader;

        /// <summary>
        /// The string is kept only as the shader's name, whereas Unity compiles it as shader
        /// source.
        /// </summary>
        public Material(string contents) { shader = new Shader { name = contents }; name = "Material"; }
        public Material(Shader shader) { this.shader = shader; name = "Material"; }
        public Material(Material source) : this(source.shader)
        {
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.offsets) offsets[p.Key] = p.Value;
            foreach (var p in source.scales) scales[p.Key] = p.Value;
            name = source.name;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { offsets["_MainTex"] = value; } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { scales["_MainTex"] = value; } }
        /// <summary>
        /// Unity answers from the material's shader; here a name counts only once it is set as a
        /// colour, float, texture or vector, except _Color and _MainTex, which always count, while
        /// names set only through an offset or scale do not.
        /// </summary>
        public bool HasProperty(string p)
        {
            return colors.ContainsKey(p) || floats.ContainsKey(p) || textures.ContainsKey(p) || vectors.ContainsKey(p) || p == "_Color" || p == "_MainTex";
        }
        public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : Color.white; }
        public void SetColor(string p, Color c) { colors[p] = c; }
        public float GetFloat(string p) { float f; return floats.TryGetValue(p, out f) ? f : 0; }
        public void SetFloat(string p, float f) { floats[p] = f; }
        public Texture GetTexture(string p) { Texture t; return textures.TryGetValue(p, out t) ? t : null; }
        public void SetTexture(string p, Texture t) { textures[p] = t; }
        public Vector2 GetTextureOffset(string p) { Vector2 v; return offsets.TryGetValue(p, out v) ? v : Vector2.zero; }
        public Vector2 GetTextureScale(string p) { Vector2 v; return scales.TryGetValue(p, out v) ? v : new Vector2(1, 1); }
        public void SetVector(string p, Vector4 v) { vectors[p] = v; }
        /// <summary>
        /// Always returns true and sets nothing up, unlike Unity, which activates this shader pass
        /// for GL drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public int vertexCount { get { return vertices.Length; } }
        public Mesh() { name = ""; }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }
        public void Optimize() { }
        /// <summary>
        /// Unlike Unity, vertex colours and subMeshIndex are not combined: colors keeps whatever it
        /// held before the call.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> vs = new List<Vector3>(), ns = new List<Vector3>();
            List<Vector2> us = new List<Vector2>(), u2 = new List<Vector2>();
            List<int> ts = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int start = vs.Count;
                vs.AddRange(ci.mesh.vertices.Select(v => ci.transform.MultiplyPoint3x4(v)));
                ns.AddRange(ci.mesh.normals.Select(v => ci.transform.MultiplyVector(v).normalized));
                us.AddRange(ci.mesh.uv);
                u2.AddRange(ci.mesh.uv2);
                ts.AddRange(ci.mesh.triangles.Select(t => t + start));
            }
            vertices = vs.ToArray(); normals = ns.ToArray(); uv = us.ToArray(); uv2 = u2.ToArray(); triangles = ts.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class AudioClip : Object
    {
        public float length;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public sealed class Font : Object { }
    public sealed class PhysicMaterial : Object { }

    public class TextAsset : Object
    {
        public string text = "";
        /// <summary>
        /// Here these are the UTF-8 bytes of text, not the asset file's raw bytes as in Unity.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public sealed class AssetBundle : Object
    {
        public Object mainAsset;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_materials = new Material[] { new Material("Default-Diffuse") };
        bool instanced;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>
        /// Only the enabled flag and the object's active state count here, whereas Unity reports
        /// whether any camera actually sees the renderer.
        /// </summary>
        public bool isVisible { get { return m_enabled && gameObject.active; } }
        public bool castShadows, receiveShadows;
        public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { SetShared(new[] { value }); } }
        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { SetShared(value); } }
        void SetShared(Material[] ms) { m_materials = (Material[])ms.Clone(); instanced = false; }
        // Reading material(s) makes per-renderer copies, as Unity does.
        public Material material
        {
            get { return materials.Length > 0 ? m_materials[0] : null; }
            set { m_materials = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_materials = m_materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])m_materials.Clone();
            }
            set { m_materials = (Material[])value.Clone(); instanced = true; }
        }
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                return Physics.TransformBounds(mesh.bounds, transform);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public sealed class TrailRenderer : Renderer { public float time, startWidth, endWidth; }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        /// <summary>
        /// Widths and colours are dropped here, unlike Unity, which keeps them for drawing the
        /// line.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;
        bool instanced;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (!instanced && m_mesh != null) { m_mesh = (Mesh)Instantiate(m_mesh); instanced = true; }
                if (m_mesh == null) { m_mesh = new Mesh(); instanced = true; }
                return m_mesh;
            }
            set { m_mesh = value; instanced = true; }
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1;
        public float range = 10;
    }

    public sealed class Projector : Behaviour
    {
        public Material material;
        public float orthographicSize = 10, nearClipPlane = 0.1f, farClipPlane = 100, fieldOfView = 60, aspectRatio = 1;
        public bool orthographic;
        public int ignoreLayers;
    }

    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, startEnergy, size, rotation;
        public Color color;
    }

    public class ParticleEmitter : Component
    {
        bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3, maxEnergy = 3, minEmission = 50, maxEmission = 50;
        public Particle[] particles = new Particle[0];
        public int particleCount { get { return particles.Length; } }
        public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }
        public void Emit(int count)
        {
            Particle[] more = new Particle[count];
            for (int i = 0; i < count; i++)
                more[i] = new Particle { position = transform.position, energy = Random.Range(minEnergy, maxEnergy), size = Random.Range(minSize, maxSize), color = Color.white };
            particles = particles.Concat(more).ToArray();
        }
        public void ClearParticles() { particles = new Particle[0]; }
    }
    public sealed class EllipsoidParticleEmitter : ParticleEmitter { }
    public sealed class ParticleRenderer : Renderer { }
    public sealed class ParticleAnimator : Component { public bool autodestruct; }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }

        // Unity's built-in layers, then the game's own named layers.
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
            "Surface", "Obstacle", "StickToPlatform", "Minigame", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class GL
    {
        public const int TRIANGLES = 4, QUADS = 7, LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class QualitySettings { public static int pixelLightCount = 4; }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Assets by path; the host may put real ones here. A path not listed gets a blank
        /// placeholder of the asked type, the same one on every load.</summary>
        public static readonly System.Collections.Generic.Dictionary<string, Object> assets = new System.Collections.Generic.Dictionary<string, Object>();
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object found;
            string key = type.Name + ":" + path;
            if (assets.TryGetValue(path, out found) && type.IsInstanceOfType(found)) return found;
            if (assets.TryGetValue(key, out found)) return found;
            if (type == typeof(Object) || type.IsAbstract) return null;
            // Where Unity returns null for a path it cannot find, this makes a blank of the asked
            // type and stores it under the type-and-path key.
            found = type == typeof(AudioClip) ? new AudioClip(path, 1) : type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
            found.name = System.IO.Path.GetFileName(path);
            assets[key] = found;
            return found;
        }
    }
}
