// Stand-in for the Unity engine (UnityEngine): cameras, screen, renderers, materials, textures and other art with no renderer behind them; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    /// <summary>The screen; the start program may change its size.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool useOcclusionCulling { get; set; } = true;
        public bool hdr { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        float? m_Aspect;
        public float aspect { get { return m_Aspect ?? (float)pixelWidth / Math.Max(1, pixelHeight); } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = null; }
        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// <summary>
        /// Always zero in this stub; Unity reports the camera's velocity.
        /// </summary>
        public Vector3 velocity { get { return Vector3.zero; } }

        static IEnumerable<Camera> Enabled
        {
            get { return World.Components.OfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy); }
        }
        public static Camera main { get { return Enabled.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        /// <summary>
        /// Unity gives the camera that is rendering right now, and null outside rendering. This
        /// stub gives the main camera, or else the first enabled camera, at any time.
        /// </summary>
        public static Camera current { get { return main ?? Enabled.FirstOrDefault(); } }
        public static Camera[] allCameras { get { return Enabled.OrderBy(c => c.depth).ToArray(); } }
        public static int allCamerasCount { get { return Enabled.Count(); } }
        public static int GetAllCameras(Camera[] cameras) { Camera[] a = allCameras; int n = Math.Min(a.Length, cameras.Length); Array.Copy(a, cameras, n); return n; }

        public Matrix4x4 worldToCameraMatrix
        {
            get { Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23; return m; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            // The assigned matrix is ignored, so the getter always rebuilds the matrix from the
            // camera's fields. In Unity, a set matrix stays in use until ResetProjectionMatrix.
            set { }
        }
        public void ResetProjectionMatrix() { }
        public void ResetWorldToCameraMatrix() { }

        // camera space: x right, y up, z forward (distance in front of the camera)
        Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }
        float HalfH(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float hh = HalfH(c.z), hw = hh * aspect;
            if (Mathf.Abs(hh) < 1e-9f) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(0.5f + c.x / (2f * hw), 0.5f + c.y / (2f * hh), c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfH(v.z), hw = hh * aspect;
            return FromCamera(new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
        /// <summary>
        /// Nothing is drawn, and RenderToCubemap reports failure. In Unity these calls render the
        /// scene.
        /// </summary>
        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public bool RenderToCubemap(Texture cubemap) { return false; }
        /// <summary>
        /// Copies only the fields listed plus position and rotation. Unity copies all of the
        /// camera's settings, including ones this stub skips, such as targetTexture and
        /// renderingPath.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic;
            orthographicSize = other.orthographicSize; depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor; rect = other.rect; transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Any name gives a shader, created on first request. Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Shaders)
            {
                Shader s;
                if (!s_Shaders.TryGetValue(name, out s) || !s) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
        public static int PropertyToID(string name) { lock (s_Ids) { int id; if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        internal static string IdToName(int id) { lock (s_Ids) return s_Ids.FirstOrDefault(kv => kv.Value == id).Key ?? ("#" + id); }
        public bool isSupported { get { return true; } }
        public int renderQueue { get; set; } = 2000;
        public int maximumLOD { get; set; } = 600;
        public static int globalMaximumLOD { get; set; } = 600;
        /// <summary>
        /// The global setters store nothing. In Unity, the values reach every material that uses
        /// the property.
        /// </summary>
        public static void SetGlobalColor(string propertyName, Color color) { }
        public static void SetGlobalFloat(string propertyName, float value) { }
        public static void SetGlobalInt(string propertyName, int value) { }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { }
        public static void SetGlobalTexture(string propertyName, Texture tex) { }
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void WarmupAllShaders() { }
    }

    /// <summary>A material keeps the properties set on it; every property is reported present.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
            shaderKeywords = (string[])source.shaderKeywords.Clone();
        }
        [Obsolete] public Material(string contents) { shader = Shader.Find("Diffuse"); }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public int passCount { get { return 1; } }
        public string[] shaderKeywords { get; set; } = new string[0];
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }
        /// <summary>
        /// Always true, whereas Unity checks whether the material's shader declares the property.
        /// </summary>
        public bool HasProperty(string propertyName) { return true; }
        public bool HasProperty(int nameID) { return true; }
        public void SetColor(string n, Color c) { m_Props[n] = c; }
        public void SetColor(int id, Color c) { SetColor(Shader.IdToName(id), c); }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public Color GetColor(int id) { return GetColor(Shader.IdToName(id)); }
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(Shader.IdToName(id), v); }
        public float GetFloat(string n) { return Get(n, 0f); }
        public float GetFloat(int id) { return GetFloat(Shader.IdToName(id)); }
        public void SetInt(string n, int v) { m_Props[n] = (float)v; }
        public int GetInt(string n) { return (int)Get(n, 0f); }
        public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
        public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
        public void SetMatrix(string n, Matrix4x4 m) { m_Props[n] = m; }
        public Matrix4x4 GetMatrix(string n) { return Get(n, Matrix4x4.identity); }
        public void SetTexture(string n, Texture t) { m_Props[n] = t; }
        public void SetTexture(int id, Texture t) { SetTexture(Shader.IdToName(id), t); }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public Texture GetTexture(int id) { return GetTexture(Shader.IdToName(id)); }
        public void SetTextureOffset(string n, Vector2 o) { m_Props[n + "_ST.offset"] = o; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string n, Vector2 s) { m_Props[n + "_ST.scale"] = s; }
        public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", Vector2.one); }
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value; }
        public void EnableKeyword(string keyword) { if (!shaderKeywords.Contains(keyword)) shaderKeywords = shaderKeywords.Concat(new[] { keyword }).ToArray(); }
        public void DisableKeyword(string keyword) { shaderKeywords = shaderKeywords.Where(k => k != keyword).ToArray(); }
        public bool IsKeywordEnabled(string keyword) { return shaderKeywords.Contains(keyword); }
        /// <summary>
        /// Always the default, since this stub has no shader tags. Unity looks the tag up in the
        /// shader.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") { return defaultValue; }
        public bool SetPass(int pass) { return true; }
        /// <summary>
        /// Leaves this material unchanged. Unity blends the colors and floats of the two materials
        /// by t.
        /// </summary>
        public void Lerp(Material start, Material end, float t) { }
    }

    public class Texture : Object
    {
        protected int m_Width = 2, m_Height = 2;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public TextureWrapMode wrapMode { get; set; }
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); this.format = format;
            m_Pixels = new Color[m_Width * m_Height];
        }
        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return 1; } }
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
        /// <summary>
        /// Out-of-range coordinates are always clamped. Unity clamps or repeats them depending on
        /// wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        /// <summary>
        /// No filtering: u and v are scaled to the nearest lower pixel and clamped. Unity
        /// interpolates between neighbouring pixels and honours wrapMode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        /// <summary>
        /// Only one level exists (mipmapCount is 1), so the mip level is ignored.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() { return m_Pixels.Select(c => (Color32)c).ToArray(); }
        public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { if (colors != null) SetPixels(colors.Select(c => (Color)c).ToArray()); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); m_Pixels = new Color[m_Width * m_Height]; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
        public void Compress(bool highQuality) { }
        /// <summary>
        /// Pixel data is never decoded. For data whose header passes the check, the width and
        /// height are read from its size fields, and Resize clears every pixel. Any non-empty array
        /// then returns true. Unity decodes PNG or JPG into pixels and returns false when decoding
        /// fails.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50)
            {
                int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                if (w > 0 && h > 0 && w < 16384 && h < 16384) Resize(w, h);
            }
            return data != null && data.Length > 0;
        }
        public void LoadRawTextureData(byte[] data) { }
        /// <summary>
        /// Always zero bytes, four per pixel, not the stored pixels.
        /// </summary>
        public byte[] GetRawTextureData() { return new byte[m_Width * m_Height * 4]; }
        /// <summary>
        /// Empty, so no pixels are copied. Unity reads them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// The result is a fixed short byte array, not an encoding of the pixels as Unity gives;
        /// the same holds for EncodeToJPG.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }; }
        public byte[] EncodeToJPG() { return new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }; }
        public byte[] EncodeToJPG(int quality) { return EncodeToJPG(); }
        /// <summary>
        /// Each texture gets the full unit rect, and no atlas is filled. Unity packs the textures
        /// into this one and returns each one's place.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048) { return textures.Select(t => new Rect(0, 0, 1, 1)).ToArray(); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isPowerOfTwo { get; set; }
        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Always centred on the origin. In Unity, the centre of a sprite's bounds shifts with its
        /// pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public Vector4 border { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
        }
    }

    public class Mesh : Object
    {
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int subMeshCount { get; set; } = 1;
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get; set; }
        public bool isReadable { get { return true; } }
        public void Clear() { Clear(true); }
        /// <summary>
        /// Tangents, uv2 and colors32 are left as they were. Unity's Clear empties all vertex data.
        /// </summary>
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Every normal is set to straight up. Unity computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { normals = vertices.Select(v => Vector3.up).ToArray(); }
        public void Optimize() { }
        public void MarkDynamic() { }
        /// <summary>
        /// The submesh index is ignored, so every submesh gives the same single triangle array.
        /// </summary>
        public int[] GetTriangles(int submesh) { return triangles; }
        public void SetTriangles(int[] tris, int submesh) { triangles = tris; }
        public int[] GetIndices(int submesh) { return triangles; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh { name = name }); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Shared = new Material[0];
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled and active. In Unity, it means some camera
        /// actually sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool useLightProbes { get; set; }
        public Transform probeAnchor { get; set; }
        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }
        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { if (m_Shared.Length == 0) m_Shared = new Material[1]; else m_Shared = (Material[])m_Shared.Clone(); m_Shared[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = value ?? new Material[0]; m_Instanced = false; } }
        /// <summary>First use makes per-renderer copies of the shared materials, as Unity does.</summary>
        public Material material
        {
            get { Instance(); return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Shared.Clone(); }
            set { m_Shared = value ?? new Material[0]; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            if (m_Shared.Length == 0) m_Shared = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Material" } };
            m_Shared = m_Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
        /// <summary>
        /// The box is the transform's position and lossy scale. Unity gives the world-space box
        /// around the rendered mesh.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }
        public void BakeMesh(Mesh mesh) { }
        public float GetBlendShapeWeight(int index) { return 0f; }
        public void SetBlendShapeWeight(int index, float value) { }
    }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        public Texture cookie { get; set; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get { return true; } }
        public int fontSize { get { return 16; } }
        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
#pragma warning disable 67
        public static event Action<Font> textureRebuilt;
#pragma warning restore 67
    }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class GUIElement : Behaviour
    {
        /// <summary>
        /// Always false, so no screen point ever hits a GUI element. Unity tests the point against
        /// the element's screen rect.
        /// </summary>
        public bool HitTest(Vector3 screenPosition) { return false; }
        public bool HitTest(Vector3 screenPosition, Camera camera) { return false; }
        public Rect GetScreenRect() { return new Rect(); }
    }
    public sealed class GUITexture : GUIElement
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
    }
    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Material material { get; set; }
    }

    /// <summary>Gizmos: what scripts draw in OnDrawGizmos, which the editor's Scene view calls on each enabled script when it
    /// repaints. No renderer: a repaint of an object (Drawn) records each shape as a line of text, its centre through
    /// Gizmos.matrix in world space; outside a repaint the calls draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        static List<string> s_Drawn;
        static string F(float v) { return v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); }
        static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
        static void Draw(string shape, Vector3 at, string size)
        {
            if (s_Drawn != null) s_Drawn.Add(shape + " at " + V(matrix.MultiplyPoint(at)) + " " + size + " " + color);
        }
        /// <summary>The Scene view's repaint of one object: OnDrawGizmos of each enabled script on it (color white and matrix
        /// identity before each), the shapes drawn.</summary>
        public static List<string> Drawn(GameObject go)
        {
            var drawn = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.enabled) continue;
                System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), "OnDrawGizmos", null);
                if (m == null || m.GetParameters().Length != 0) continue;
                color = Color.white; matrix = Matrix4x4.identity; s_Drawn = drawn;
                try { Messages.Invoke(mb, m, null); } finally { s_Drawn = null; }
            }
            color = Color.white; matrix = Matrix4x4.identity;
            return drawn;
        }
        public static void DrawLine(Vector3 from, Vector3 to) { Draw("Line", from, "to " + V(matrix.MultiplyPoint(to))); }
        public static void DrawRay(Vector3 from, Vector3 direction) { Draw("Ray", from, "direction " + V(direction)); }
        public static void DrawRay(Ray r) { DrawRay(r.origin, r.direction); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Draw("WireCube", center, "size " + V(size)); }
        public static void DrawCube(Vector3 center, Vector3 size) { Draw("Cube", center, "size " + V(size)); }
        public static void DrawSphere(Vector3 center, float radius) { Draw("Sphere", center, "radius " + F(radius)); }
        public static void DrawWireSphere(Vector3 center, float radius) { Draw("WireSphere", center, "radius " + F(radius)); }
        public static void DrawIcon(Vector3 center, string name) { Draw("Icon", center, name); }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { Draw("Icon", center, name); }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { Draw("Frustum", center, "fov " + F(fov)); }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
        public static void DrawMesh(Mesh mesh, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Vector3 scale = default(Vector3)) { Draw("Mesh", position, "scale " + V(scale)); }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
        public static float haloStrength { get; set; } = 0.5f;
        public static float flareStrength { get; set; } = 1f;
    }
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        static int s_Level = 3;
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
        public static float shadowDistance { get; set; } = 40f;
        public static int pixelLightCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
    }
    public enum LightmapsMode { Single = 0, Dual = 1, Directional = 2, NonDirectional = 0, CombinedDirectional = 1 }
    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
        public Texture2D lightmapColor { get { return lightmapFar; } set { lightmapFar = value; } }
        public Texture2D lightmapDir { get { return lightmapNear; } set { lightmapNear = value; } }
    }
    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; }
    }
}
