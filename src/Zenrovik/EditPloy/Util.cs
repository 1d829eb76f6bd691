using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Small helpers shared by the tools: screen projection, plane search and clipping a vertex
    /// loop by a plane.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// A vertex produced by clipping: the original vertex, or a new one on the plane.
        /// </summary>
        public class ClippingVertex
        {
            public Vertex vertex;
            /// <summary>
            /// True for a point created where an edge crossed the plane.
            /// </summary>
            public bool onPlane;

            public ClippingVertex(Vertex _vertex, bool _onPlane)
            {
                vertex = _vertex;
                onPlane = _onPlane;
            }
        }

        /// <summary>
        /// Screen position of a world position (pixels, z = depth in front of the camera; behind
        /// the camera z is negative). Falls back to the main camera.
        /// </summary>
        public static Vector3 ConvertWorldToScreen(Camera camera, Vector3 worldPos)
        {
            if (camera == null)
                camera = Camera.main;
            if (camera == null)
                return worldPos;
            return camera.WorldToScreenPoint(worldPos);
        }

        public static int CountVertexAbove(List<Vertex> vertices, PlaneEx plane)
        {
            int count = 0;
            for (int i = 0; vertices != null && i < vertices.Count; i++)
                if (plane.GetDistanceToPoint(vertices[i].pos) > Comparer.kEpsilon)
                    count++;
            return count;
        }

        /// <summary>
        /// The plane to draw on between two positions: the plane of a face of the mesh holding
        /// both, else of a face whose plane passes through both, else the horizontal plane
        /// through the first.
        /// </summary>
        public static PlaneEx FindBestPlane(EditableMesh mesh, Vector3 p0, Vector3 p1)
        {
            if (mesh != null)
            {
                PlaneEx onPlane = null;
                for (int i = 0; i < mesh.GetPolygonCount(); i++)
                {
                    SimplePolygon polygon = mesh.GetPolygon(i);
                    if (polygon.Plane == null || polygon.IsOpen())
                        continue;
                    if (!polygon.IsOnPlane(p0) || !polygon.IsOnPlane(p1))
                        continue;
                    if (polygon.ContainsPos(p0) && polygon.ContainsPos(p1))
                        return polygon.Plane;
                    if (onPlane == null)
                        onPlane = polygon.Plane;
                }
                if (onPlane != null)
                    return onPlane;
            }
            return new PlaneEx(Vector3.up, p0);
        }

        /// <summary>
        /// Sutherland-Hodgman clip of a vertex loop by a plane: removed receives the part in front
        /// of the plane (the side its normal points to), kept the part behind it. A side with
        /// fewer than three points is null.
        /// </summary>
        public static void ClipByPlane(List<Vertex> vertices, PlaneEx plane, out List<ClippingVertex> removed, out List<ClippingVertex> kept)
        {
            removed = new List<ClippingVertex>();
            kept = new List<ClippingVertex>();
            int n = vertices == null ? 0 : vertices.Count;
            for (int i = 0; i < n; i++)
            {
                Vertex a = vertices[i];
                Vertex b = vertices[(i + 1) % n];
                float da = plane.GetDistanceToPoint(a.pos);
                float db = plane.GetDistanceToPoint(b.pos);
                bool aFront = da > Comparer.kEpsilon;
                bool aBack = da < -Comparer.kEpsilon;
                if (aFront)
                    removed.Add(new ClippingVertex(a.Clone(), false));
                else if (aBack)
                    kept.Add(new ClippingVertex(a.Clone(), false));
                else
                {
                    removed.Add(new ClippingVertex(a.Clone(), true));
                    kept.Add(new ClippingVertex(a.Clone(), true));
                }
                bool bFront = db > Comparer.kEpsilon;
                bool bBack = db < -Comparer.kEpsilon;
                if ((aFront && bBack) || (aBack && bFront))
                {
                    float t = da / (da - db);
                    Vertex m = new Vertex(Vector3.Lerp(a.pos, b.pos, t), Vector2.Lerp(a.uv, b.uv, t), Color.Lerp(a.color, b.color, t));
                    removed.Add(new ClippingVertex(m, true));
                    kept.Add(new ClippingVertex(m.Clone(), true));
                }
            }
            if (removed.Count < 3 || AllOnPlane(removed))
                removed = null;
            if (kept.Count < 3 || AllOnPlane(kept))
                kept = null;
        }

        static bool AllOnPlane(List<ClippingVertex> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (!list[i].onPlane)
                    return false;
            return true;
        }

        public static List<Vertex> FromClippingVerticesToVertices(List<ClippingVertex> clippingVertices)
        {
            List<Vertex> result = new List<Vertex>();
            for (int i = 0; clippingVertices != null && i < clippingVertices.Count; i++)
                result.Add(clippingVertices[i].vertex);
            return result;
        }
    }
}
