// Stand-in for UnityEngine (Unity 4 engine): textures, materials, meshes, sprites and renderers (values held, nothing drawn).
namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }
    public enum TextureWrapMode { Clamp = 1 }

    public partial class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored and only the size is kept, unlike Unity,
        /// which creates the texture with that pixel format and an optional mipmap chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Reads the size from a PNG or JPEG header; other data gives Unity's 8x8 error image.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4); h = BigEndian(data, 20, 4);
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2); w = BigEndian(data, i + 7, 2);
                        break;
                    }
                    if (m == 0xFF) i++;
                    else if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) i += 2;
                    else i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            if (w <= 0 || h <= 0) { width = height = 8; return false; }
            width = w; height = h;
            return true;
        }

        static int BigEndian(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
            return v;
        }

        // Uploading to a graphics card has no effect here.
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public partial class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public partial class Sprite : Object { }

    public partial class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone();
        }
    }

    public partial class MeshFilter : Component { }

    public partial class Renderer : Component
    {
        Material m_Material;

        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// On first read this stub creates an empty Material and keeps it, whereas Unity returns a
        /// per-renderer copy of the renderer's shared material.
        /// </summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }

    public partial class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}
