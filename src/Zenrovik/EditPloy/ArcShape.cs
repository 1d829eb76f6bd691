/*
 * Describes an arc lying in the plane given by normal and center, and supports ray picking and
 * angle measurement on it. RayHit approximates the arc by the polyline from
 * MathUtil.CreatePointsOnArc and tests each segment. CalculateAngle measures a position's angle
 * about the center in degrees.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zenrovik.EditPloy
{
    public struct ArcShape
    {
        public Vector3 center;
        public Vector3 normal;
        public Vector3 from;
        public float angle;
        public float size;
        public int segment_count;
        public Quaternion rot;

        public PlaneEx plane
        {
            get
            {
                return new PlaneEx(normal, center);
            }
        }

        public bool RayHit(Vector3 origin, Vector3 dir, out float t, float hit_width = 0.02f)
        {
            t = 0;
            List<Vector2> points;
            MathUtil.CreatePointsOnArc(this, out points);

            PlaneEx plane = this.plane;
            // Returns on the first segment hit in point order, not the nearest one; on a miss, t
            // keeps what the last segment test wrote, or 0 when there are fewer than two points.
            for (int i = 0; i < points.Count - 1; ++i)
            {
                if (new Edge(plane.FromPlaneCoord(points[i]), plane.FromPlaneCoord(points[i + 1])).RayHit(origin, dir, out t, hit_width))
                {
                    return true;
                }
            }
            return false;
        }

        public float CalculateAngle(Vector3 pos, Vector3 from)
        {
            // pos is normalized before projection, while from is normalized after projection.
            return Mathf.Rad2Deg * MathUtil.ComputeAngleOnDisc(plane.ToPlaneCoord((pos - center).normalized), plane.ToPlaneCoord(from).normalized);
        }
    }
}
