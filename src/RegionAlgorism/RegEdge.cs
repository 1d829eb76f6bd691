/*
 * An edge carrying a drag flag. The copy constructor keeps the flag, the other constructors leave
 * it false, and Region's snapping skips edges whose flag is set.
 */
using AnalyticGeometry2D;
using UnityEngine;

namespace RegionAlgorism
{
    public class RegEdge : Edge {
        public bool isDrag;

        public RegEdge () : base ()
        {
        }

        public RegEdge (RegEdge edge) : base (edge)
        {
            isDrag = edge.isDrag;

        }

        public RegEdge (Point _p1, Point _p2) : base (_p1, _p2)
        {

        }

        public RegEdge (Vector2 _p1, Vector2 _p2) : base (_p1, _p2)
        {

        }
    }
} // namespace RegionAlgorism
