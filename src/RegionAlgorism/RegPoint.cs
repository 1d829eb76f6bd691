/*
 * A point carrying the edge it was snapped onto and a drag flag. Region.AddEdges splits that edge
 * at the point, and Region's snapping skips dragged points.
 */
using AnalyticGeometry2D;
using UnityEngine;

namespace RegionAlgorism
{
    public class RegPoint : Point
    {
        public RegEdge attachEdge;
        public bool isDrag;
        public RegPoint(Vector2 v2) : base(v2)
        {

        }

        public RegPoint(Point point) : base(point)
        {

        }

        public RegPoint(RegPoint point) : base(point)
        {
            attachEdge = point.attachEdge;
            isDrag = point.isDrag;
        }
        public RegPoint(float x, float y) : base(x, y)
        {

        }
    }
}
