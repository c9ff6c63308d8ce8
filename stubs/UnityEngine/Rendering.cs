// Stand-in for the Unity engine: art as plain data (textures, sprites, materials, meshes, fonts) and the renderers.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] _pixels = new Color[0];

        public Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y)
        {
            if (_pixels.Length == 0) return default(Color);
            // Coordinates outside the texture are clamped even when wrapMode is Repeat, its
            // default; Unity repeats them in that mode.
            return _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }
        public void Apply() { }

        // An 8-bit RGBA PNG, rows from the top (Unity's row 0 is the bottom one).
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (1 + 4 * width)];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = _pixels[y * width + x];
                    foreach (float v in new[] { c.r, c.g, c.b, c.a }) raw[i++] = (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] word = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            s.Write(word);
            s.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            s.Write(word);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth = 0) { this.width = width; this.height = height; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, while Unity hands out
        /// and takes back textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Font : Object { }

    // Named shader properties: colors, floats, textures and texture scales.
    public class Material : Object
    {
        readonly Dictionary<string, object> _values;

        public Material() { _values = new Dictionary<string, object>(); }
        public Material(Material source) { name = source.name; _values = new Dictionary<string, object>(source._values); }

        T Get<T>(string key, T fallback) { object v; return _values.TryGetValue(key, out v) ? (T)v : fallback; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public void SetColor(string name, Color value) { _values[name] = value; }
        public Color GetColor(string name) { return Get(name, default(Color)); }
        public void SetFloat(string name, float value) { _values[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureScale(string name, Vector2 value) { _values[name + "_ST"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST", new Vector2(1f, 1f)); }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Callers get these arrays themselves, so changing an element changes the mesh; Unity's
        /// vertices, normals, uv and triangles give copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// No setter here updates this field, whereas Unity recomputes the bounds when triangles
        /// are assigned.
        /// </summary>
        public Bounds bounds;

        public int vertexCount { get { return vertices.Length; } }
        public void SetVertices(List<Vector3> list) { vertices = list.ToArray(); }
        public void SetNormals(List<Vector3> list) { normals = list.ToArray(); }
        /// <summary>
        /// The channel is ignored and uv is always replaced; Unity writes channel 1 to uv2 and so
        /// on.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> list) { uv = list.ToArray(); }
        public void SetTriangles(List<int> list, int submesh) { triangles = list.ToArray(); }
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        /// <summary>
        /// Gives the assigned mesh itself or a new empty one; Unity duplicates an assigned shared
        /// mesh on the first read.
        /// </summary>
        public Mesh mesh { get { return _mesh ? _mesh : (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    // A Component; material is this renderer's own copy, never null.
    public class Renderer : Component
    {
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public Material sharedMaterial;
        [NonSerialized] bool _own;

        public Material material
        {
            get
            {
                if (!_own || !sharedMaterial) sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material();
                _own = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; _own = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public void Stop() { }
    }

    public struct LayerMask
    {
        static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Layers not built into Unity get the next free number, as a project's layer list would.
        public static int NameToLayer(string layerName)
        {
            // Unity gives -1 for a name no layer has; here such a name is appended, so the first
            // one gets 8.
            if (!_names.Contains(layerName)) _names.Add(layerName);
            return _names.IndexOf(layerName);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
