// Stand-in for the Unity engine's mesh filter, renderers, lights and reflection probes, written for this project: they keep their values; nothing is drawn.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
}

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh meshRef;
        bool owned; // `mesh` hands out this filter's own copy, made once

        public Mesh sharedMesh { get { return meshRef; } set { meshRef = value; owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (meshRef == null) { meshRef = new Mesh(); owned = true; }
                else if (!owned) { meshRef = meshRef.Duplicate(); owned = true; }
                return meshRef;
            }
            set { meshRef = value; owned = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal Material[] mats = new Material[0];
        [SerializeField] bool enabledFlag = true;
        [SerializeField] ShadowCastingMode castShadows = ShadowCastingMode.On;
        [SerializeField] bool receive = true;
        [SerializeField] ReflectionProbeUsage probeUsage = ReflectionProbeUsage.BlendProbes;
        [SerializeField] LightProbeUsage lightProbes = LightProbeUsage.BlendProbes;
        [SerializeField] int order;
        [SerializeField] string sortingLayer = "Default";
        bool[] owned = new bool[0]; // which materials are this renderer's own copies

        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        /// <summary>
        /// This stub only checks the enabled flag and whether the object is active. In Unity,
        /// isVisible is true only while some camera, the scene view included, would render this
        /// renderer.
        /// </summary>
        public bool isVisible { get { return enabledFlag && gameObject.activeInHierarchy; } }
        public ShadowCastingMode shadowCastingMode { get { return castShadows; } set { castShadows = value; } }
        public bool receiveShadows { get { return receive; } set { receive = value; } }
        public ReflectionProbeUsage reflectionProbeUsage { get { return probeUsage; } set { probeUsage = value; } }
        public LightProbeUsage lightProbeUsage { get { return lightProbes; } set { lightProbes = value; } }
        public int sortingOrder { get { return order; } set { order = value; } }
        public string sortingLayerName { get { return sortingLayer; } set { sortingLayer = value; } }
        public int lightmapIndex { get; set; } = -1;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { SetMaterial(value, false); }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); owned = new bool[mats.Length]; }
        }
        // Like Unity: the first read makes this renderer's own copy of the material, named "... (Instance)"; a material that is
        // set here may be shared by other renderers, so it is copied too when first read.
        public Material material
        {
            get
            {
                if (mats.Length == 0) SetMaterial(new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" }, true);
                return Own(0);
            }
            set { SetMaterial(value, false); }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++) Own(i);
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; owned = Enumerable.Repeat(true, mats.Length).ToArray(); }
        }
        void SetMaterial(Material m, bool own)
        {
            if (mats.Length == 0) { mats = new Material[1]; owned = new bool[1]; }
            else { mats = (Material[])mats.Clone(); }
            if (owned.Length != mats.Length) owned = new bool[mats.Length];
            mats[0] = m; owned[0] = own;
        }
        Material Own(int i)
        {
            if (owned.Length != mats.Length) owned = new bool[mats.Length];
            if (!owned[i] && mats[i] != null)
            {
                mats = (Material[])mats.Clone();
                string n = mats[i].name;
                mats[i] = new Material(mats[i]) { name = n.EndsWith(" (Instance)") ? n : n + " (Instance)" };
            }
            owned[i] = true;
            return mats[i];
        }

        internal virtual Bounds LocalBounds { get { return new Bounds(); } }
        public Bounds localBounds { get { return LocalBounds; } }
        // The world box around the local bounds' corners, as Unity computes it.
        public Bounds bounds { get { return TransformBounds(LocalBounds, transform.localToWorldMatrix); } }
        internal static Bounds TransformBounds(Bounds b, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
            Vector3 ext = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get { Mesh m = GetComponent<MeshFilter>()?.sharedMesh; return m != null ? m.bounds : new Bounds(); }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh meshRef;
        [SerializeField] Transform[] boneList = new Transform[0];
        [SerializeField] Transform root;
        public Mesh sharedMesh { get { return meshRef; } set { meshRef = value; } }
        public Transform[] bones { get { return boneList; } set { boneList = value ?? new Transform[0]; } }
        public Transform rootBone { get { return root; } set { root = value; } }
        public bool updateWhenOffscreen { get; set; }
        /// <summary>
        /// This stub ignores bones, rootBone and blend shapes and copies the mesh as stored, with
        /// each source submesh kept as its own submesh. Unity bakes the mesh in its current skinned
        /// pose.
        /// </summary>
        public void BakeMesh(Mesh target)
        {
            if (meshRef == null) return;
            target.Clear();
            target.CombineMeshes(Enumerable.Range(0, meshRef.subMeshCount).Select(i => new CombineInstance { mesh = meshRef, subMeshIndex = i, transform = Matrix4x4.identity }).ToArray(), false);
        }
        internal override Bounds LocalBounds { get { return meshRef != null ? meshRef.bounds : new Bounds(); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite spriteRef;
        [SerializeField] Color tint = Color.white;
        [SerializeField] bool flipXFlag, flipYFlag;
        public Sprite sprite { get { return spriteRef; } set { spriteRef = value; } }
        public Color color { get { return tint; } set { tint = value; } }
        public bool flipX { get { return flipXFlag; } set { flipXFlag = value; } }
        public bool flipY { get { return flipYFlag; } set { flipYFlag = value; } }
        internal override Bounds LocalBounds { get { return spriteRef != null ? spriteRef.bounds : new Bounds(); } }
    }

    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public sealed class Light : Behaviour
    {
        [SerializeField] LightType kind = LightType.Point;
        [SerializeField] Color tint = Color.white;
        [SerializeField] float brightness = 1f, reach = 10f, spot = 30f, bounce = 1f, temperature = 6570f;
        [SerializeField] LightShadows shadowType = LightShadows.None;
        [SerializeField] float strength = 1f, bias = 0.05f, normalBias = 0.4f, nearPlane = 0.2f;
        [SerializeField] LightRenderMode mode;
        [SerializeField] int mask = -1;
        [SerializeField] Texture cookieTex;

        public LightType type { get { return kind; } set { kind = value; } }
        public Color color { get { return tint; } set { tint = value; } }
        public float intensity { get { return brightness; } set { brightness = value; } }
        public float range { get { return reach; } set { reach = value; } }
        public float spotAngle { get { return spot; } set { spot = value; } }
        public float bounceIntensity { get { return bounce; } set { bounce = value; } }
        public float colorTemperature { get { return temperature; } set { temperature = value; } }
        public LightShadows shadows { get { return shadowType; } set { shadowType = value; } }
        public float shadowStrength { get { return strength; } set { strength = value; } }
        public float shadowBias { get { return bias; } set { bias = value; } }
        public float shadowNormalBias { get { return normalBias; } set { normalBias = value; } }
        public float shadowNearPlane { get { return nearPlane; } set { nearPlane = value; } }
        public LightRenderMode renderMode { get { return mode; } set { mode = value; } }
        public int cullingMask { get { return mask; } set { mask = value; } }
        public Texture cookie { get { return cookieTex; } set { cookieTex = value; } }
    }

    public sealed class ReflectionProbe : Behaviour
    {
        [SerializeField] Vector3 boxSize = new Vector3(10, 10, 10), boxCenter;
        [SerializeField] float brightness = 1f;
        [SerializeField] int priority = 1;
        [SerializeField] ReflectionProbeMode probeMode = ReflectionProbeMode.Baked;
        [SerializeField] ReflectionProbeRefreshMode refresh = ReflectionProbeRefreshMode.OnAwake;
        [SerializeField] bool boxProjectionFlag;
        [SerializeField] Texture custom;

        public Vector3 size { get { return boxSize; } set { boxSize = value; } }
        public Vector3 center { get { return boxCenter; } set { boxCenter = value; } }
        public float intensity { get { return brightness; } set { brightness = value; } }
        public int importance { get { return priority; } set { priority = value; } }
        public ReflectionProbeMode mode { get { return probeMode; } set { probeMode = value; } }
        public ReflectionProbeRefreshMode refreshMode { get { return refresh; } set { refresh = value; } }
        public bool boxProjection { get { return boxProjectionFlag; } set { boxProjectionFlag = value; } }
        public Texture customBakedTexture { get { return custom; } set { custom = value; } }
        public Bounds bounds { get { return new Bounds(transform.position + boxCenter, boxSize); } }
        /// <summary>
        /// In this stub nothing is rendered and the result is always 0. Unity starts a render of
        /// the probe and returns an ID for that render.
        /// </summary>
        public int RenderProbe() { return 0; }
    }
}
