// Stand-in for the Unity engine's immediate drawing (GL, Graphics, Gizmos), render settings, cursor and system info, written for this project: nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class GL
    {
        public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1, LINE_STRIP = 2;
        static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
        public static bool wireframe { get; set; }
        public static void PushMatrix() { stack.Push(modelview); }
        public static void PopMatrix() { if (stack.Count > 0) modelview = stack.Pop(); }
        public static void MultMatrix(Matrix4x4 m) { modelview = modelview * m; }
        public static void LoadIdentity() { modelview = Matrix4x4.identity; }
        /// <summary>
        /// Loading an orthographic, pixel or projection matrix keeps no state here, unlike Unity,
        /// where it changes the projection used by later GL drawing.
        /// </summary>
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void TexCoord(Vector3 v) { }
        public static void TexCoord2(float x, float y) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Viewport(Rect pixelRect) { }
    }

    public static class Graphics
    {
        // Copies the pixels (nearest sample) when both sides keep some; the material's shader is not run.
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            Color32[] src = source is Texture2D t2 ? t2.GetPixels32() : source is RenderTexture rs ? rs.Pixels : null;
            RenderTexture target = dest ?? RenderTexture.active;
            if (src == null || target == null) return;
            Color32[] dst = target.Pixels;
            int sw = source.width, sh = source.height, dw = target.width, dh = target.height;
            for (int y = 0; y < dh; y++)
                for (int x = 0; x < dw; x++) dst[y * dw + x] = src[y * sh / dh * sw + x * sw / dw];
        }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = UnityEngine.Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientSkyColor { get { return ambientLight; } set { ambientLight = value; } }
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
        public static Texture customReflection { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Every value here is fixed or taken from the host machine, unlike Unity, which queries
        /// the graphics device and hardware.
        /// </summary>
        public static string graphicsDeviceVendor { get { return "Mesa"; } }
        public static string graphicsDeviceName { get { return "llvmpipe"; } }
        /// <summary>
        /// The machine name stands in for the identifier, unlike Unity, which derives it from the
        /// device hardware.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return System.Environment.MachineName; } }
        public static string operatingSystem { get { return System.Environment.OSVersion.ToString(); } }
        /// <summary>
        /// Always 4096 in this stub, whatever memory the machine has.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
    }
}
