// Stand-in for the Unity engine's assets, written for this project: textures keep their pixels, materials keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAFloat = 20 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RGFloat = 12, RFloat = 14 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Texture : Object
    {
        [SerializeField] internal int w = 2, h = 2;
        [SerializeField] internal FilterMode filter = FilterMode.Bilinear;
        [SerializeField] internal TextureWrapMode wrap = TextureWrapMode.Repeat;
        [SerializeField] internal int aniso = 1;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public FilterMode filterMode { get { return filter; } set { filter = value; } }
        public TextureWrapMode wrapMode { get { return wrap; } set { wrap = value; } }
        public int anisoLevel { get { return aniso; } set { aniso = value; } }
        public Vector2 texelSize { get { return new Vector2(1f / w, 1f / h); } }

        // Pixels are kept bottom row first, as Unity keeps them.
        internal static void Copy(Color32[] src, int sw, int sh, int sx, int sy, int cw, int ch, Color32[] dst, int dw, int dh, int dx, int dy)
        {
            for (int y = 0; y < ch; y++)
                for (int x = 0; x < cw; x++)
                {
                    int fx = sx + x, fy = sy + y, tx = dx + x, ty = dy + y;
                    if (fx < 0 || fy < 0 || fx >= sw || fy >= sh || tx < 0 || ty < 0 || tx >= dw || ty >= dh) continue;
                    dst[ty * dw + tx] = src[fy * sw + fx];
                }
        }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        Texture2D owner; // the copy made by Instantiate shares the array until it writes
        TextureFormat fmt;
        bool mipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Init(width, height, format, mipChain); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }
        internal Texture2D() : this(2, 2) { }

        void Init(int width, int height, TextureFormat format, bool mips)
        {
            w = Math.Max(width, 1); h = Math.Max(height, 1); fmt = format; mipChain = mips;
            pixels = new Color32[w * h];
            owner = this;
        }
        internal Color32[] Pixels
        {
            get
            {
                if (!ReferenceEquals(owner, this)) { pixels = (Color32[])pixels.Clone(); owner = this; }
                return pixels;
            }
        }

        public override int width { get { return w; } set { } }
        public override int height { get { return h; } set { } }
        public TextureFormat format { get { return fmt; } }
        public int mipmapCount { get { return mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(w, h), 2)) : 1; } }
        /// <summary>
        /// isReadable is always true here, even after Apply with makeNoLongerReadable, whereas in
        /// Unity a texture can be non-readable and its pixel reads then throw.
        /// </summary>
        public bool isReadable { get { return true; } }

        static Texture2D white, black;
        public static Texture2D whiteTexture { get { return white ?? (white = Filled(new Color32(255, 255, 255, 255))); } }
        public static Texture2D blackTexture { get { return black ?? (black = Filled(new Color32(0, 0, 0, 255))); } }
        static Texture2D Filled(Color32 c) { var t = new Texture2D(4, 4); for (int i = 0; i < 16; i++) t.pixels[i] = c; return t; }

        int Wrap(int v, int size)
        {
            if (wrap == TextureWrapMode.Repeat) { v %= size; return v < 0 ? v + size : v; }
            return v < 0 ? 0 : v >= size ? size - 1 : v;
        }
        public Color GetPixel(int x, int y) { return pixels[Wrap(y, h) * w + Wrap(x, w)]; }
        /// <summary>
        /// The mip level is ignored by this and the other miplevel overloads here, so they always
        /// read or write the full-size image; Unity addresses the given mip level.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) { return GetPixel(x, y); }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            Pixels[y * w + x] = color;
        }
        public void SetPixel(int x, int y, Color color, int mipLevel) { SetPixel(x, y, color); }
        public Color[] GetPixels() { return GetPixels(0, 0, w, h); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + w + ")");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = pixels[(y + j) * w + x + i];
            return result;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            Color32[] p = Pixels;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int tx = x + i, ty = y + j;
                    if (tx >= 0 && ty >= 0 && tx < w && ty < h) p[ty * w + tx] = colors[j * blockWidth + i];
                }
        }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, w, h, colors); }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel = 0)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            Copy(colors, blockWidth, blockHeight, 0, 0, blockWidth, blockHeight, Pixels, w, h, x, y);
        }
        /// <summary>
        /// Apply does nothing here because the pixel array is the texture itself; Unity uploads the
        /// changes to the GPU, and with makeNoLongerReadable true drops the readable copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { Init(width, height, fmt, mipChain); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format, hasMipMap); return true; }

        // Reads from the active render texture (blank pixels; nothing is drawn), or from a blank screen when none is active.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, cw = (int)source.width, ch = (int)source.height;
            if (rt != null) Copy(rt.Pixels, rt.width, rt.height, sx, sy, cw, ch, Pixels, w, h, destX, destY);
            else Copy(new Color32[cw * ch], cw, ch, 0, 0, cw, ch, Pixels, w, h, destX, destY);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (ImageCodec.Decode(data, out int iw, out int ih, out Color32[] decoded, out bool jpeg))
            {
                Init(iw, ih, jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32, mipChain);
                if (decoded != null) pixels = decoded;
                return true;
            }
            Init(8, 8, fmt, mipChain);
            return false;
        }
        /// <summary>
        /// Ignores the data and leaves the pixels unchanged, unlike Unity, where LoadRawTextureData
        /// fills the texture from the raw bytes.
        /// </summary>
        public bool LoadRawTextureData(byte[] data) { return false; }
        public byte[] EncodeToPNG() { return ImageCodec.EncodePng(pixels, w, h); }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality) { return ImageCodec.EncodeJpg(pixels, w, h, quality); }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaries = new List<RenderTexture>();
        [SerializeField] int depthBits;
        [SerializeField] RenderTextureFormat fmt;
        Color32[] pixels;
        bool created;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; depthBits = depth; fmt = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        internal RenderTexture() : this(256, 256, 24) { }

        public override int width { get { return w; } set { w = value; pixels = null; } }
        public override int height { get { return h; } set { h = value; pixels = null; } }
        public int depth { get { return depthBits; } set { depthBits = value; } }
        public RenderTextureFormat format { get { return fmt; } set { fmt = value; } }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        internal Color32[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h];
                return pixels;
            }
        }

        /// <summary>
        /// Create only sets a flag here and allocates nothing, since the pixel array is made on
        /// first use by Pixels; Unity allocates the texture on the GPU.
        /// </summary>
        public bool Create() { created = true; return true; }
        public void Release() { created = false; pixels = null; }
        public bool IsCreated() { return created; }
        public void DiscardContents() { pixels = null; }

        /// <summary>
        /// Always builds a new texture, and temporaries only keeps references, while Unity may hand
        /// back a released temporary of matching size and format.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
        {
            var rt = new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing, name = "TempBuffer" };
            temporaries.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            temporaries.Remove(temp);
            temp.Release();
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D tex;
        [SerializeField] Rect spriteRect;
        [SerializeField] Vector2 pivotPoint;
        [SerializeField] float ppu = 100f;
        [SerializeField] Vector4 spriteBorder;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            return new Sprite { tex = texture, spriteRect = rect, pivotPoint = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit, spriteBorder = border, name = texture.name };
        }
        internal Sprite() { tex = new Texture2D(); spriteRect = new Rect(0, 0, 2, 2); pivotPoint = new Vector2(1, 1); }

        public Texture2D texture { get { return tex; } }
        public Rect rect { get { return spriteRect; } }
        public Rect textureRect { get { return spriteRect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        public Vector2 pivot { get { return pivotPoint; } }
        public float pixelsPerUnit { get { return ppu; } }
        public Vector4 border { get { return spriteBorder; } }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(spriteRect.width / ppu, spriteRect.height / ppu, 0.2f);
                var center = new Vector3((spriteRect.width / 2 - pivotPoint.x) / ppu, (spriteRect.height / 2 - pivotPoint.y) / ppu, 0);
                return new Bounds(center, size);
            }
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        internal Shader() { name = "Standard"; }

        /// <summary>
        /// Any non-null name gives a shader here, made on first request and reused after that;
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!found.TryGetValue(name, out Shader s) || !s) found[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        /// <summary>
        /// These are fixed values here, while Unity reports whether the hardware can run this
        /// shader and the queue the shader declares.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 2000; } }
        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(PropertyToID(name), out object v) && v is float f ? f : 0f; }
    }

    public class Material : Object
    {
        // A standard shader's properties: HasProperty answers true for these besides those set.
        static readonly HashSet<string> standard = new HashSet<string> {
            "_Color", "_MainTex", "_Cutoff", "_Glossiness", "_GlossMapScale", "_SmoothnessTextureChannel", "_Metallic", "_MetallicGlossMap",
            "_SpecularHighlights", "_GlossyReflections", "_BumpScale", "_BumpMap", "_Parallax", "_ParallaxMap", "_OcclusionStrength", "_OcclusionMap",
            "_EmissionColor", "_EmissionMap", "_DetailMask", "_DetailAlbedoMap", "_DetailNormalMapScale", "_DetailNormalMap", "_UVSec",
            "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite" };

        sealed class Props
        {
            public Dictionary<int, float> floats = new Dictionary<int, float>();
            public Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
            public Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
            public Dictionary<int, Vector4> st = new Dictionary<int, Vector4>();
            public HashSet<string> names = new HashSet<string>();
            public HashSet<string> keywords = new HashSet<string>();
            public Props Clone()
            {
                return new Props {
                    floats = new Dictionary<int, float>(floats), vectors = new Dictionary<int, Vector4>(vectors), textures = new Dictionary<int, Texture>(textures),
                    st = new Dictionary<int, Vector4>(st), names = new HashSet<string>(names), keywords = new HashSet<string>(keywords) };
            }
        }

        [SerializeField] Shader shaderRef;
        [SerializeField] int queue = -1;
        Props props = new Props();
        Material owner; // a copy made by Instantiate shares the values until it reads or writes them

        public Material(Shader shader) { shaderRef = shader; owner = this; }
        public Material(Material source)
        {
            shaderRef = source.shaderRef; queue = source.queue; name = source.name;
            props = source.P.Clone(); owner = this;
        }
        internal Material() : this(Shader.Find("Standard")) { }

        Props P
        {
            get
            {
                if (!ReferenceEquals(owner, this)) { props = props.Clone(); owner = this; }
                return props;
            }
        }
        int Id(string n) { P.names.Add(n); return Shader.PropertyToID(n); }

        public Shader shader { get { return shaderRef; } set { shaderRef = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public int renderQueue { get { return queue >= 0 ? queue : shaderRef != null ? shaderRef.renderQueue : 2000; } set { queue = value; } }
        public int passCount { get { return 1; } }
        public bool enableInstancing { get; set; }
        public string[] shaderKeywords { get { return P.keywords.ToArray(); } set { P.keywords = new HashSet<string>(value ?? new string[0]); } }

        public bool HasProperty(string name) { return P.names.Contains(name) || standard.Contains(name); }
        /// <summary>
        /// Counts only values set through the Set methods, not the standard names that the string
        /// overload also accepts; in Unity both overloads answer from the shader's properties.
        /// </summary>
        public bool HasProperty(int nameID) { return P.floats.ContainsKey(nameID) || P.vectors.ContainsKey(nameID) || P.textures.ContainsKey(nameID); }
        public void EnableKeyword(string keyword) { P.keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { P.keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return P.keywords.Contains(keyword); }
        /// <summary>
        /// SetPass draws nothing and always reports success, and SetOverrideTag ignores its
        /// arguments, where Unity records the tag so GetTag can return it.
        /// </summary>
        public bool SetPass(int pass) { return true; }
        public void SetOverrideTag(string tag, string val) { }

        public void SetFloat(string name, float value) { SetFloat(Id(name), value); }
        public void SetFloat(int nameID, float value) { P.floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return P.floats.TryGetValue(nameID, out float f) ? f : 0f; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetColor(string name, Color value) { SetColor(Id(name), value); }
        public void SetColor(int nameID, Color value) { P.vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID)
        {
            if (P.vectors.TryGetValue(nameID, out Vector4 v)) return new Color(v.x, v.y, v.z, v.w);
            return nameID == Shader.PropertyToID("_Color") ? Color.white : new Color(0, 0, 0, 0);
        }
        public void SetVector(string name, Vector4 value) { SetVector(Id(name), value); }
        public void SetVector(int nameID, Vector4 value) { P.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { Color c = GetColor(nameID); return new Vector4(c.r, c.g, c.b, c.a); }

        public void SetTexture(string name, Texture value) { SetTexture(Id(name), value); }
        public void SetTexture(int nameID, Texture value) { P.textures[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return P.textures.TryGetValue(nameID, out Texture t) ? t : null; }
        public string[] GetTexturePropertyNames() { return P.names.Where(n => P.textures.ContainsKey(Shader.PropertyToID(n))).ToArray(); }
        Vector4 ST(string name) { return P.st.TryGetValue(Shader.PropertyToID(name), out Vector4 v) ? v : new Vector4(1, 1, 0, 0); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 v = ST(name); P.st[Id(name)] = new Vector4(value.x, value.y, v.z, v.w); }
        public void SetTextureOffset(string name, Vector2 value) { Vector4 v = ST(name); P.st[Id(name)] = new Vector4(v.x, v.y, value.x, value.y); }
        public Vector2 GetTextureScale(string name) { Vector4 v = ST(name); return new Vector2(v.x, v.y); }
        public Vector2 GetTextureOffset(string name) { Vector4 v = ST(name); return new Vector2(v.z, v.w); }

        public void CopyPropertiesFromMaterial(Material mat) { props = mat.P.Clone(); owner = this; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public bool dynamic { get { return true; } }
        /// <summary>
        /// These are fixed values here, while Unity reports whether the font is dynamic and the
        /// size it was imported at.
        /// </summary>
        public int fontSize { get { return 16; } }
        public string[] fontNames { get; set; } = new string[0];
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }
        /// <summary>
        /// Always empty here, while Unity lists the fonts installed on the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() { return new string[0]; }
    }

    // Reads PNG and JPEG through System.Drawing (Mono's libgdiplus); writes PNG itself and JPEG through System.Drawing.
    internal static class ImageCodec
    {
        internal static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels, out bool jpeg)
        {
            pixels = null;
            jpeg = data != null && data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            if (!HeaderSize(data, out width, out height)) return false;
            try
            {
                using (var ms = new MemoryStream(data))
                using (var bmp = new System.Drawing.Bitmap(ms))
                {
                    width = bmp.Width; height = bmp.Height;
                    var bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var raw = new byte[bd.Stride * height];
                    System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, raw, 0, raw.Length);
                    bmp.UnlockBits(bd);
                    pixels = new Color32[width * height];
                    for (int y = 0; y < height; y++)
                    {
                        int row = (height - 1 - y) * bd.Stride;
                        for (int x = 0; x < width; x++)
                        {
                            int i = row + x * 4;
                            pixels[y * width + x] = new Color32(raw[i + 2], raw[i + 1], raw[i], raw[i + 3]);
                        }
                    }
                }
            }
            catch (Exception) { pixels = null; } // no decoder here: the texture keeps the image's size, blank
            return true;
        }

        // The image's size from a PNG's IHDR or a JPEG's start-of-frame marker.
        static bool HeaderSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return width > 0 && height > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || marker >= 0xD0 && marker <= 0xD7) { i += 2; continue; }
                int len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        internal static byte[] EncodePng(Color32[] pixels, int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            byte[] data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var deflate = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
            WriteBE(z, b << 16 | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static byte[] EncodeJpg(Color32[] pixels, int width, int height, int quality)
        {
            try
            {
                using (var bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    var bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    var raw = new byte[bd.Stride * height];
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            Color32 c = pixels[(height - 1 - y) * width + x];
                            int i = y * bd.Stride + x * 3;
                            raw[i] = c.b; raw[i + 1] = c.g; raw[i + 2] = c.r;
                        }
                    System.Runtime.InteropServices.Marshal.Copy(raw, 0, bd.Scan0, raw.Length);
                    bmp.UnlockBits(bd);
                    var codec = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(e => e.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                    var args = new System.Drawing.Imaging.EncoderParameters(1);
                    args.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Mathf.Clamp(quality, 1, 100));
                    var ms = new MemoryStream();
                    bmp.Save(ms, codec, args);
                    return ms.ToArray();
                }
            }
            catch (Exception) { return EncodePng(pixels, width, height); } // no JPEG encoder here: PNG bytes, which LoadImage reads back as well
        }

        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            WriteBE(s, (uint)data.Length);
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(head, 0, 4); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte v in head.Concat(data)) crc = crcTable[(crc ^ v) & 0xFF] ^ (crc >> 8);
            WriteBE(s, crc ^ 0xFFFFFFFF);
        }
    }
}
