// Stand-in for UnityEngine renderers, Material, Shader, Mesh, MeshFilter, TextMesh, Font, LineRenderer: they keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { Material[] m = m_Shared.Length > 0 ? (Material[])m_Shared.Clone() : new Material[1]; m[0] = value; m_Shared = m; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
        // Unity's renderer.material: the first use gives this renderer its own copy of each shared material, which then becomes the shared one.
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                Material[] m = m_Shared.Length == 0 ? new[] { new Material(Shader.Find("Standard")) } : (Material[])m_Shared.Clone();
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && m[i].m_Owner != this) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", m_Owner = this };
                m_Shared = m;
                return (Material[])m.Clone();
            }
            set { sharedMaterials = value; }
        }

        // World-space bounds of what this renderer draws; a point at the transform when it draws nothing measurable.
        public Bounds bounds { get { return WorldBounds(); } }
        internal virtual Bounds WorldBounds()
        {
            Bounds? local = LocalBounds();
            return local == null ? new Bounds(transform.position, Vector3.zero) : Geometry.TransformBounds(transform, local.Value);
        }
        internal virtual Bounds? LocalBounds() { return null; }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
            TextMesh tm = GetComponent<TextMesh>();
            if (tm != null) return tm.LocalBounds();
            return null;
        }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        Vector2? m_Size;
        public Vector2 size
        {
            get { return m_Size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); }
            set { m_Size = value; }
        }
        internal override Bounds? LocalBounds()
        {
            if (sprite == null) return null;
            if (drawMode != SpriteDrawMode.Simple && m_Size != null) return new Bounds(Vector3.zero, new Vector3(m_Size.Value.x, m_Size.Value.y, 0f));
            return sprite.bounds;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        // Unity's meshFilter.mesh: the first use gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { m_Owner = this };
                else if (m_Mesh.m_Owner != this) { m_Mesh = m_Mesh.Copy(); m_Mesh.m_Owner = this; }
                return m_Mesh;
            }
            set { m_Mesh = value; if (value != null && value.m_Owner == null) value.m_Owner = this; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        Vector3[] m_Normals = new Vector3[0];
        Bounds m_Bounds;
        internal MeshFilter m_Owner;

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void Clear() { m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0]; m_Normals = new Vector3[0]; m_Bounds = default(Bounds); }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default(Bounds); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh { name = name };
            m.m_Vertices = m_Vertices; m.m_Uv = m_Uv; m.m_Colors = m_Colors; m.m_Triangles = m_Triangles; m.m_Normals = m_Normals; m.m_Bounds = m_Bounds;
            return m;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public bool isSupported { get { return true; } }

        // Every shader the game names exists in the stand-in (the game ships its own shaders).
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                Shader s;
                if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        Shader m_Shader;
        int m_RenderQueue = -1;
        internal Renderer m_Owner;

        // A blank material (Resources' placeholder for a missing one).
        internal Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // The stand-in's shaders hold every property asked of them.
        public bool HasProperty(string name) { return !string.IsNullOrEmpty(name); }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Matrices[name] = value; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in source.m_Matrices) m_Matrices[p.Key] = p.Value;
            foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in source.m_Scales) m_Scales[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Font : Object
    {
        public bool dynamic { get; set; } = true;
        public int fontSize { get; set; } = 16;
        public Material material { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public Font font { get; set; }

        // A rough text block: each glyph half as wide as a line is high; a line is characterSize * fontSize / 10 units.
        internal Bounds LocalBounds()
        {
            string[] lines = (text ?? "").Split('\n');
            int size = fontSize > 0 ? fontSize : (font != null ? font.fontSize : 13);
            float lineHeight = characterSize * size * 0.1f;
            float w = lines.Max(l => l.Length) * lineHeight * 0.5f, h = lines.Length * lineHeight * lineSpacing;
            int a = (int)anchor;
            float x = a % 3 == 0 ? w / 2 : a % 3 == 1 ? 0f : -w / 2;
            float y = a / 3 == 0 ? -h / 2 : a / 3 == 1 ? 0f : h / 2;
            return new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f));
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        internal override Bounds WorldBounds()
        {
            if (m_Positions.Length == 0) return base.WorldBounds();
            return useWorldSpace ? Geometry.Enclose(m_Positions) : Geometry.TransformBounds(transform, Geometry.Enclose(m_Positions));
        }
    }

    // Shared geometry helpers of the stand-in.
    internal static class Geometry
    {
        internal static Bounds Enclose(IList<Vector3> points)
        {
            Vector3 min = points[0], max = points[0];
            foreach (Vector3 p in points) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            return new Bounds((min + max) * 0.5f, max - min);
        }
        // The world-space box around a local-space box's eight corners.
        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = t.TransformPoint(new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z)));
            return Enclose(corners);
        }
    }
}
