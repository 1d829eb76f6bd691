// Stand-in for the Unity engine's Camera, written for this project: real projection geometry (perspective and orthographic), renders nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float fov = 60f, near = 0.3f, far = 1000f, orthoSize = 5f, cameraDepth;
        [SerializeField] bool ortho;
        [SerializeField] int mask = -1;
        [SerializeField] CameraClearFlags clear = CameraClearFlags.Skybox;
        [SerializeField] Color background = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] Rect viewport = new Rect(0, 0, 1, 1);
        [SerializeField] RenderTexture target;
        [SerializeField] RenderingPath path = RenderingPath.UsePlayerSettings;
        [SerializeField] float customAspect = -1f;
        [SerializeField] bool customProjection;
        [SerializeField] Matrix4x4 projection;
        [SerializeField] bool hdr, msaa = true, occlusion = true;

        static readonly List<Camera> made = new List<Camera>(); // every camera made, in order; destroyed ones are dropped on the next look-up
        public Camera() { made.Add(this); }
        static IEnumerable<Camera> Enabled
        {
            get
            {
                made.RemoveAll(c => c.destroyed);
                return made.Where(c => c.gameObject != null && c.enabled && c.gameObject.activeInHierarchy).ToArray();
            }
        }
        public static Camera main { get { return Enabled.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return Enabled.OrderBy(c => c.depth).ToArray(); } }
        public static int allCamerasCount { get { return Enabled.Count(); } }

        public float fieldOfView { get { return fov; } set { fov = value; } }
        public float nearClipPlane { get { return near; } set { near = value; } }
        public float farClipPlane { get { return far; } set { far = value; } }
        public bool orthographic { get { return ortho; } set { ortho = value; } }
        public float orthographicSize { get { return orthoSize; } set { orthoSize = value; } }
        public float depth { get { return cameraDepth; } set { cameraDepth = value; } }
        public int cullingMask { get { return mask; } set { mask = value; } }
        public CameraClearFlags clearFlags { get { return clear; } set { clear = value; } }
        public Color backgroundColor { get { return background; } set { background = value; } }
        public RenderTexture targetTexture { get { return target; } set { target = value; } }
        public RenderingPath renderingPath { get { return path; } set { path = value; } }
        /// <summary>
        /// UsePlayerSettings always resolves to Forward here, unlike Unity, which resolves it from
        /// the project's graphics settings.
        /// </summary>
        public RenderingPath actualRenderingPath { get { return path == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : path; } }
        public bool allowHDR { get { return hdr; } set { hdr = value; } }
        public bool allowMSAA { get { return msaa; } set { msaa = value; } }
        public bool useOcclusionCulling { get { return occlusion; } set { occlusion = value; } }
        public DepthTextureMode depthTextureMode { get; set; }
        /// <summary>
        /// The velocity is always zero in this stub, unlike Unity, which reports how fast the
        /// camera moved in world space.
        /// </summary>
        public Vector3 velocity { get { return Vector3.zero; } }

        public Rect rect { get { return viewport; } set { viewport = value; } }
        Vector2 TargetSize { get { return target != null ? new Vector2(target.width, target.height) : new Vector2(Screen.width, Screen.height); } }
        public Rect pixelRect
        {
            get
            {
                Vector2 s = TargetSize;
                float x0 = Mathf.Clamp01(viewport.xMin), y0 = Mathf.Clamp01(viewport.yMin), x1 = Mathf.Clamp01(viewport.xMax), y1 = Mathf.Clamp01(viewport.yMax);
                return new Rect(x0 * s.x, y0 * s.y, (x1 - x0) * s.x, (y1 - y0) * s.y);
            }
            set { Vector2 s = TargetSize; viewport = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect
        {
            get
            {
                if (customAspect > 0) return customAspect;
                Rect r = pixelRect;
                return r.height > 0 ? r.width / r.height : 1f;
            }
            set { customAspect = value; }
        }
        public void ResetAspect() { customAspect = -1f; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection) return projection;
                if (!ortho) return Matrix4x4.Perspective(fov, aspect, near, far);
                float h = orthoSize, w = orthoSize * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, near, far);
            }
            set { projection = value; customProjection = true; }
        }
        public void ResetProjectionMatrix() { customProjection = false; }
        // Camera space looks down -z (OpenGL's way); the camera's scale is left out, as in Unity.
        public Matrix4x4 worldToCameraMatrix { get { return cameraToWorldMatrix.inverse; } set { } }
        public Matrix4x4 cameraToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1)); } }
        public void ResetWorldToCameraMatrix() { }

        // Screen space: pixels from the bottom left of the target; z is the distance in front of the camera, in world units.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w == 0 ? 1e-7f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0 ? 0 : (position.x - r.x) / r.width, r.height == 0 ? 0 : (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            ViewportLine(position, out Vector3 n, out Vector3 f);
            float t = Mathf.Approximately(f.z, n.z) ? 0 : (-position.z - n.z) / (f.z - n.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(n + (f - n) * t);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 position)
        {
            ViewportLine(position, out Vector3 n, out Vector3 f);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 a = toWorld.MultiplyPoint3x4(n), b = toWorld.MultiplyPoint3x4(f);
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // The viewport point's line of sight in camera space, from the near plane to the far plane.
        void ViewportLine(Vector3 viewportPoint, out Vector3 nearPoint, out Vector3 farPoint)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float x = viewportPoint.x * 2f - 1f, y = viewportPoint.y * 2f - 1f;
            nearPoint = inv.MultiplyPoint(new Vector3(x, y, -1f));
            farPoint = inv.MultiplyPoint(new Vector3(x, y, 1f));
        }

        // Nothing is drawn; a solid-colour clear fills the target texture with the background colour.
        public void Render()
        {
            if (target == null || clear != CameraClearFlags.SolidColor) return;
            Color32 c = background;
            Color32[] pixels = target.Pixels;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        }
        /// <summary>
        /// RenderWithShader renders nothing, and the replacement-shader calls keep no state, unlike
        /// Unity, which renders the view with the given shader and remembers the replacement.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void CopyFrom(Camera other)
        {
            fov = other.fov; near = other.near; far = other.far; orthoSize = other.orthoSize; cameraDepth = other.cameraDepth; ortho = other.ortho;
            mask = other.mask; clear = other.clear; background = other.background; viewport = other.viewport; target = other.target; path = other.path;
            customAspect = other.customAspect; customProjection = other.customProjection; projection = other.projection;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }

    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public static class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far), normals pointing inwards, from a world-to-clip matrix.
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix); }
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            return new[] { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 }.Select(p =>
            {
                var n = new Vector3(p.x, p.y, p.z);
                float len = n.magnitude;
                return new Plane(n / len, p.w / len);
            }).ToArray();
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) < -r) return false;
            }
            return true;
        }
    }
}
