// Stand-in for the Unity engine's colliders, written for this project: real ray and sphere tests against boxes, spheres, capsules and mesh triangles in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider { get; internal set; }
        public int triangleIndex { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
        public Vector2 textureCoord2 { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool enabledFlag = true;
        [SerializeField] bool trigger;
        internal static readonly List<Collider> all = new List<Collider>(); // every collider made, for the queries; destroyed ones are dropped there

        public Collider() { all.Add(this); }

        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public bool isTrigger { get { return trigger; } set { trigger = value; } }
        public Bounds bounds { get { return WorldBounds(); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabledFlag || !gameObject.activeInHierarchy || ray.direction == Vector3.zero) return false;
            if (!Intersect(ray, out hitInfo) || hitInfo.distance > maxDistance) { hitInfo = new RaycastHit(); return false; }
            hitInfo.collider = this;
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPoint(Vector3 position) { return Closest(position); }

        // Each shape: the first hit of a ray starting outside it (none from inside, as in Unity), its world box, and its nearest point.
        internal virtual bool Intersect(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
        internal virtual Vector3 Closest(Vector3 p) { return WorldBounds().ClosestPoint(p); }
        internal bool OverlapsSphere(Vector3 center, float radius) { return (Closest(center) - center).sqrMagnitude <= radius * radius; }

        // Colliders added by a script fit the object's mesh when their own size was never given (Unity does this on AddComponent).
        internal Bounds? MeshBounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
                SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
                if (smr != null && smr.sharedMesh != null) return smr.sharedMesh.bounds;
                return null;
            }
        }

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            t = 0;
            if (cc <= 0) return false;
            float disc = b * b - cc;
            if (b > 0 || disc < 0) return false;
            t = -b - Mathf.Sqrt(disc);
            return true;
        }
        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 boxCenter = Vector3.zero, boxSize = Vector3.one;
        [SerializeField] bool sized;

        void Fit()
        {
            if (sized) return;
            sized = true;
            if (MeshBounds is Bounds b) { boxCenter = b.center; boxSize = b.size; }
        }
        public Vector3 center { get { Fit(); return boxCenter; } set { Fit(); boxCenter = value; } }
        public Vector3 size { get { Fit(); return boxSize; } set { Fit(); boxSize = value; } }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Fit();
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            // In local space the ray keeps its parameter: t stays the world distance along the unit world direction.
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            Vector3 min = boxCenter - boxSize * 0.5f, max = boxCenter + boxSize * 0.5f;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float s = -1;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tEnter) { tEnter = t1; axis = i; sign = s; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            if (axis < 0 || tEnter < 0) return false;
            var n = Vector3.zero; n[axis] = sign;
            hit.distance = tEnter;
            hit.point = ray.GetPoint(tEnter);
            hit.normal = toLocal.transpose.MultiplyVector(n).normalized;
            hit.triangleIndex = -1;
            return true;
        }
        internal override Bounds WorldBounds() { Fit(); return Renderer.TransformBounds(new Bounds(boxCenter, boxSize), transform.localToWorldMatrix); }
        internal override Vector3 Closest(Vector3 p)
        {
            Fit();
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 c = m.MultiplyPoint3x4(boxCenter), d = p - c, result = c;
            for (int i = 0; i < 3; i++)
            {
                var unit = Vector3.zero; unit[i] = 1;
                Vector3 axis = m.MultiplyVector(unit);
                float len = axis.magnitude, half = Mathf.Abs(boxSize[i]) * 0.5f * len;
                if (len < 1e-12f) continue;
                axis /= len;
                result += axis * Mathf.Clamp(Vector3.Dot(d, axis), -half, half);
            }
            return result;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 sphereCenter = Vector3.zero;
        [SerializeField] float sphereRadius = 0.5f;
        [SerializeField] bool sized;

        void Fit()
        {
            if (sized) return;
            sized = true;
            if (MeshBounds is Bounds b) { sphereCenter = b.center; sphereRadius = Mathf.Max(b.extents.x, Mathf.Max(b.extents.y, b.extents.z)); }
        }
        public Vector3 center { get { Fit(); return sphereCenter; } set { Fit(); sphereCenter = value; } }
        public float radius { get { Fit(); return sphereRadius; } set { Fit(); sphereRadius = value; } }

        Vector3 WorldCenter { get { Fit(); return transform.TransformPoint(sphereCenter); } }
        float WorldRadius { get { Vector3 s = transform.lossyScale; return sphereRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCenter;
            if (!RaySphere(ray.origin, ray.direction, c, WorldRadius, out float t)) return false;
            hit.distance = t; hit.point = ray.GetPoint(t); hit.normal = (hit.point - c).normalized; hit.triangleIndex = -1;
            return true;
        }
        internal override Bounds WorldBounds() { float r = WorldRadius; return new Bounds(WorldCenter, Vector3.one * 2 * r); }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = WorldCenter, d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 capsuleCenter = Vector3.zero;
        [SerializeField] float capsuleRadius = 0.5f, capsuleHeight = 2f;
        [SerializeField] int axis = 1;
        [SerializeField] bool sized;

        void Fit()
        {
            if (sized) return;
            sized = true;
            if (MeshBounds is Bounds b)
            {
                Vector3 e = b.extents;
                axis = e.y >= e.x && e.y >= e.z ? 1 : e.x >= e.z ? 0 : 2;
                capsuleCenter = b.center; capsuleHeight = e[axis] * 2;
                capsuleRadius = Mathf.Max(e[(axis + 1) % 3], e[(axis + 2) % 3]);
            }
        }
        public Vector3 center { get { Fit(); return capsuleCenter; } set { Fit(); capsuleCenter = value; } }
        public float radius { get { Fit(); return capsuleRadius; } set { Fit(); capsuleRadius = value; } }
        public float height { get { Fit(); return capsuleHeight; } set { Fit(); capsuleHeight = value; } }
        public int direction { get { Fit(); return axis; } set { Fit(); axis = value; } }

        // The world segment between the two hemisphere centres and the world radius.
        void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Fit();
            Vector3 s = transform.lossyScale;
            float along = Mathf.Abs(s[axis]);
            r = capsuleRadius * Mathf.Max(Mathf.Abs(s[(axis + 1) % 3]), Mathf.Abs(s[(axis + 2) % 3]));
            float half = Mathf.Max(capsuleHeight * along * 0.5f - r, 0f);
            var unit = Vector3.zero; unit[axis] = 1;
            Vector3 c = transform.TransformPoint(capsuleCenter), dir = transform.TransformDirection(unit);
            a = c - dir * half; b = c + dir * half;
        }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Shape(out Vector3 a, out Vector3 b, out float r);
            Vector3 o = ray.origin, d = ray.direction;
            if ((ClosestOnSegment(o, a, b) - o).sqrMagnitude <= r * r) return false;
            float best = float.PositiveInfinity;
            if (RaySphere(o, d, a, r, out float ta)) best = ta;
            if (RaySphere(o, d, b, r, out float tb)) best = Mathf.Min(best, tb);
            // The side: points at distance r from the axis line, between the two ends.
            Vector3 axisDir = b - a;
            float len = axisDir.magnitude;
            if (len > 1e-6f)
            {
                axisDir /= len;
                Vector3 m = o - a;
                Vector3 dp = d - axisDir * Vector3.Dot(d, axisDir), mp = m - axisDir * Vector3.Dot(m, axisDir);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(dp, mp), qc = Vector3.Dot(mp, mp) - r * r, disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / qa;
                    float along = Vector3.Dot(m + d * t, axisDir);
                    if (t >= 0 && along >= 0 && along <= len) best = Mathf.Min(best, t);
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            hit.distance = best; hit.point = ray.GetPoint(best);
            hit.normal = (hit.point - ClosestOnSegment(hit.point, a, b)).normalized;
            hit.triangleIndex = -1;
            return true;
        }
        internal override Bounds WorldBounds()
        {
            Shape(out Vector3 a, out Vector3 b, out float r);
            var box = new Bounds(a, Vector3.one * 2 * r);
            box.Encapsulate(new Bounds(b, Vector3.one * 2 * r));
            return box;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            Shape(out Vector3 a, out Vector3 b, out float r);
            Vector3 c = ClosestOnSegment(p, a, b), d = p - c;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh meshRef;
        [SerializeField] bool meshGiven, convexFlag;

        // Like Unity's AddComponent, a collider with no mesh given takes the object's mesh.
        public Mesh sharedMesh
        {
            get
            {
                if (!meshGiven && meshRef == null) { MeshFilter mf = GetComponent<MeshFilter>(); if (mf != null && mf.sharedMesh != null) { meshRef = mf.sharedMesh; meshGiven = true; } }
                return meshRef;
            }
            set { meshRef = value; meshGiven = true; }
        }
        /// <summary>
        /// The flag is only stored: Intersect, WorldBounds and Closest never read it and always use
        /// the mesh's own triangles. A convex collider in Unity is tested against the mesh's convex
        /// hull.
        /// </summary>
        public bool convex { get { return convexFlag; } set { convexFlag = value; } }

        // A ray through the edge that two triangles share hits them (a hair of slack, so that rounding lets it through neither).
        const float Edge = 1e-5f;

        // Triangles are one-sided (Physics.queriesHitBackfaces is off by default); front faces wind clockwise, as Unity's do.
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Mesh mesh = sharedMesh;
            if (mesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            bool mirrored = Vector3.Dot(Vector3.Cross(m.GetColumn(0), m.GetColumn(1)), m.GetColumn(2)) < 0;
            Vector3[] v = mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            int[] tris = mesh.triangles;
            Vector3 o = ray.origin, d = ray.direction;
            float best = float.PositiveInfinity; int bestTri = -1; float bu = 0, bv = 0; Vector3 bestN = Vector3.zero;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 n = Vector3.Cross(e1, e2);
                if (mirrored) n = -n;
                if (Vector3.Dot(n, d) >= 0 && !Physics.queriesHitBackfaces) continue;
                float inv = 1f / det;
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < -Edge || u > 1 + Edge) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) * inv;
                if (w < -Edge || u + w > 1 + Edge) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0 || t >= best) continue;
                best = t; bestTri = i / 3; bu = u; bv = w; bestN = n;
            }
            if (bestTri < 0) return false;
            hit.distance = best; hit.point = ray.GetPoint(best); hit.normal = bestN.normalized;
            hit.triangleIndex = bestTri; hit.barycentricCoordinate = new Vector3(1 - bu - bv, bu, bv);
            hit.textureCoord = Interpolate(mesh.uv, tris, bestTri, bu, bv);
            hit.textureCoord2 = Interpolate(mesh.uv2, tris, bestTri, bu, bv);
            return true;
        }
        static Vector2 Interpolate(Vector2[] uv, int[] tris, int tri, float u, float v)
        {
            if (uv == null || uv.Length == 0) return Vector2.zero;
            int i = tri * 3;
            return uv[tris[i]] * (1 - u - v) + uv[tris[i + 1]] * u + uv[tris[i + 2]] * v;
        }
        internal override Bounds WorldBounds()
        {
            Mesh mesh = sharedMesh;
            return mesh == null ? new Bounds(transform.position, Vector3.zero) : Renderer.TransformBounds(mesh.bounds, transform.localToWorldMatrix);
        }
        /// <summary>
        /// This works for any mesh, convex or not. A point inside the mesh gives the nearest point
        /// on a triangle, not the point itself. Unity's ClosestPoint supports only convex mesh
        /// colliders and returns the given point when it lies inside.
        /// </summary>
        internal override Vector3 Closest(Vector3 p)
        {
            Mesh mesh = sharedMesh;
            if (mesh == null) return transform.position;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = mesh.vertices;
            int[] tris = mesh.triangles;
            Vector3 best = transform.position; float bestD = float.PositiveInfinity;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 c = ClosestOnTriangle(p, m.MultiplyPoint3x4(v[tris[i]]), m.MultiplyPoint3x4(v[tris[i + 1]]), m.MultiplyPoint3x4(v[tris[i + 2]]));
                float dd = (c - p).sqrMagnitude;
                if (dd < bestD) { bestD = dd; best = c; }
            }
            return best;
        }
        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            if (n.sqrMagnitude > 1e-12f)
            {
                Vector3 q = p - n * (Vector3.Dot(p - a, n) / n.sqrMagnitude);
                if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0 && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0 && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0) return q;
            }
            Vector3 p1 = ClosestOnSegment(p, a, b), p2 = ClosestOnSegment(p, b, c), p3 = ClosestOnSegment(p, c, a);
            float d1 = (p1 - p).sqrMagnitude, d2 = (p2 - p).sqrMagnitude, d3 = (p3 - p).sqrMagnitude;
            return d1 <= d2 && d1 <= d3 ? p1 : d2 <= d3 ? p2 : p3;
        }
    }
}
