/*
 * Builds the geometry of one extrusion from a source polygon: a cap, which is the polygon moved by
 * height along direction, and one side quad per edge. The constructor clones the polygon, builds
 * an EditableMesh from the candidates for neighbour lookups, and sets direction to the polygon's
 * normal. Setting Height or calling Invalidate drops the cached cap and sides. GetCapPolygon and
 * GetSidePolygons then rebuild them lazily through UpdatePolygons, skipping edges given to
 * SetExcludedEdges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class PushPullHelper
    {
        /// <summary>
        /// A public field, so changing it does not clear cached polygons; set Height or call
        /// Invalidate afterwards.
        /// </summary>
        public Vector3 direction;

        /**
         * The highest polygon clicked at the candidates with the same plane. 
         **/
        SimplePolygon polygon_;
        /**
         * The polygon height pushed out or pulled in.
         **/
        float height_;

        /**
         * Store after getting polygons.
         **/
        EditableMesh editable_mesh_;
        List<Edge> excluded_edges_;
        SimplePolygon cap_polygon_;
        List<SimplePolygon> side_polygons_;

        public PushPullHelper(List<SimplePolygon> candidates, SimplePolygon polygon)
        {
            polygon_ = polygon.Clone();
            height_ = 0;
            editable_mesh_ = new EditableMesh(candidates, true);
            direction = polygon_.Plane.Normal;

            editable_mesh_.Dict.Reset(editable_mesh_, EDBResetFlags.Vertex);// For Find VertexEdges
        }

        public float Height
        {
            get { return height_; }
            set
            {
                // Clears the cache even when the value is unchanged.
                height_ = value;
                Invalidate();
            }
        }

        public List<SimplePolygon> GetSidePolygons()
        {
            if (side_polygons_ == null)
            {
                UpdatePolygons();
            }
            return side_polygons_;
        }

        public SimplePolygon GetCapPolygon()
        {
            if (cap_polygon_ == null)
            {
                UpdatePolygons();
            }
            return cap_polygon_;
        }

        public void SetExcludedEdges(List<Edge> edges)
        {
            excluded_edges_ = edges;
        }

        /// <summary>
        /// Linear scan with IsEquivalent; a null list excludes nothing.
        /// </summary>
        bool IsExcluded(Edge edge)
        {
            if (excluded_edges_ == null)
            {
                return false;
            }
            for (int i = 0; i < excluded_edges_.Count; i++)
            {
                if (excluded_edges_[i].IsEquivalent(edge))
                {
                    return true;
                }
            }
            return false;
        }

        void UpdatePolygons()
        {
            // Both results are built together, so a rebuild happens only when one of them has been
            // cleared.
            if (cap_polygon_ != null && side_polygons_ != null)
            {
                return;
            }

            // Cap
            {
                // Each vertex moves by direction times height. With height 2 and direction
                // (0,1,0), the point (1,0,0) becomes (1,2,0).
                cap_polygon_ = polygon_.Clone();
                for (int i = 0; i < cap_polygon_.GetVertexCount(); i++)
                {
                    Vertex vertex = cap_polygon_.GetVertex(i);
                    cap_polygon_.SetPos(i, vertex.pos + direction * height_);
                }

                PlaneEx cap_plane = cap_polygon_.Plane.Clone();
                // Only the part of the move along the cap normal shifts the plane. Along the
                // normal that is the full height; otherwise it is height times the cosine between
                // them, so height 2 at 60 degrees gives 1. The result is subtracted from the plane
                // distance.
                float offset = Comparer.IsEquivalent(polygon_.Plane.Normal, direction) ? height_ : height_ * Vector3.Dot(cap_polygon_.Plane.Normal, direction);
                cap_plane.Distance -= offset;
                cap_polygon_.Plane = cap_plane;
            }

            // Side polygons
            {
                side_polygons_ = new List<SimplePolygon>();
                for (int i = 0; i < polygon_.GetEdgeCount(); i++)
                {
                    Edge edge0 = polygon_.GetPureEdge(i);
                    Edge edge1 = cap_polygon_.GetPureEdge(i);

                    List<Vector3> positions = new List<Vector3>();
                    if (IsExcluded(edge0))
                    {
                        continue;
                    }

                    // Each side runs source edge, then cap edge backwards. For a negative height
                    // the order is reversed, flipping the winding and so the side's normal.
                    if (height_ >= 0)
                    {
                        positions.Add(edge0.p0);
                        positions.Add(edge0.p1);
                        positions.Add(edge1.p1);
                        positions.Add(edge1.p0);
                    }
                    else
                    {
                        positions.Add(edge1.p0);
                        positions.Add(edge1.p1);
                        positions.Add(edge0.p1);
                        positions.Add(edge0.p0);
                    }

                    SimplePolygon polygon = new SimplePolygon(positions);
                    side_polygons_.Add(polygon);

                    // Only when extruding along the source normal is a side snapped to the plane
                    // of a neighbour that shares the edge. The neighbour must be planar, closed
                    // and perpendicular to the source. It is looked up by the inverted edge, since
                    // the neighbour runs it the other way.
                    if (Comparer.IsEquivalent(polygon_.Plane.Normal, direction))
                    {
                        List<SimplePolygon> connected_polygons = editable_mesh_.FindPolygonsHavingEdge(edge0.Invert());
                        PlaneEx new_plane = null;
                        if (connected_polygons != null)
                        {
                            bool found_plane = false;
                            for (int j = 0; j < connected_polygons.Count; j++)
                            {
                                if (!connected_polygons[j].IsNonplanarQuad() && !connected_polygons[j].IsOpen() && connected_polygons[j].Plane.IsPerpendicular(polygon_.Plane))
                                {
                                    new_plane = connected_polygons[j].Plane;
                                    found_plane = true;
                                    break;
                                }
                            }
                            if (!found_plane)
                            {
                                // The side was already added above, so this only skips the
                                // projection.
                                continue;
                            }
                        }
                        else if(editable_mesh_.FindPolygonsHavingEdge(edge0) != null)
                        {
                            // Only logs; the side is left unprojected.
                            UnityEngine.Debug.Log("oh my goodness");
                        }

                        if (new_plane != null)
                        {
                            // The neighbour plane is turned to face like the side before
                            // projecting, so projection keeps the side's facing.
                            if (!new_plane.IsTowardSameDirection(polygon.Plane))
                            {
                                new_plane.Invert();
                            }
                            polygon.Project2Plane(new_plane);
                        }
                    }
                }
            }
        }

        public void Invalidate()
        {
            cap_polygon_ = null;
            side_polygons_ = null;
        }
    }
}
