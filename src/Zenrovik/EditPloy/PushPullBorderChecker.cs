/*
 * Finds, before a push/pull, the nearest mesh polygons that face the pushed polygon on each side,
 * and later tells whether the moving polygon has reached them. FindOppositePolygon fills two
 * OppositePolygonContext slots and stores a clone of the starting plane.
 * IsPolygonPushPullBeyondOpposite measures from that plane against the stored limit.
 * AddPolygonAtOppositeBorder chooses how to merge the new polygon, depending on whether the limit
 * came from the scaled search and whether it lies on the same plane. Every query reads state left
 * by the last FindOppositePolygon call.
 */
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    /**
    * At push/pull tools, the new polygon cannot go beyond the opposite polygons.
    **/
    public class PushPullBorderChecker
    {
        /// <summary>
        /// A single shared checker whose state persists between push/pulls, so FindOppositePolygon
        /// has to run again for each new polygon.
        /// </summary>
        public static PushPullBorderChecker Instance { get; } = new PushPullBorderChecker();

        PlaneEx starting_plane_;
        /// <summary>
        /// Every method below reads slot 0 as the backward side and slot 1 as the forward side.
        /// </summary>
        readonly OppositePolygonContext[] opposite_contexts_ = new OppositePolygonContext[2];
        readonly OppositePolygonContext forward_opposite_context_ = new OppositePolygonContext();
        readonly OppositePolygonContext backward_opposite_context_ = new OppositePolygonContext();
        
        public PushPullBorderChecker()
        {
            opposite_contexts_[0] = forward_opposite_context_;
            opposite_contexts_[1] = backward_opposite_context_;
        }

        /**
        * Find the opposite polygons which the specified polygon faces.
        **/
        public void FindOppositePolygon(EditableMesh editable_mesh, SimplePolygon polygon)
        {
            // Each slot starts with no polygons, distance 300000 and not scaled.
            opposite_contexts_[0].Init();
            opposite_contexts_[1].Init();

            // The out argument overwrites the reset distance whatever the result, and FindPolygons
            // gathers every mesh polygon on the found polygon's plane, not just the one hit.
            SimplePolygon backward_opposite_polygon = editable_mesh.FindClosestOppositePolygon(polygon, EOppositeDirection.Backward, false, out opposite_contexts_[0].distance);
            if (backward_opposite_polygon != null)
            {
                opposite_contexts_[0].polygons = editable_mesh.FindPolygons(backward_opposite_polygon.Plane);
            }

            SimplePolygon forward_opposite_polygon = editable_mesh.FindClosestOppositePolygon(polygon, EOppositeDirection.Forward, false, out opposite_contexts_[1].distance);
            if (forward_opposite_polygon != null)
            {
                opposite_contexts_[1].polygons = editable_mesh.FindPolygons(forward_opposite_polygon.Plane);
            }

            float scaled_backward_distance = 0;
            SimplePolygon scaled_backward_opposite_polygon = editable_mesh.FindClosestOppositePolygon(polygon, EOppositeDirection.Backward, true, out scaled_backward_distance);
            // A scaled search (the true argument) replaces the plain result only if it is strictly
            // positive and at least 0.0001 closer. For example, plain 5.0 and scaled 4.99995 keeps
            // 5.0, while scaled 4.5 wins and marks the slot scaled.
            if(scaled_backward_opposite_polygon != null  && 
                scaled_backward_distance < opposite_contexts_[0].distance - 0.0001f && 
                scaled_backward_distance > 0)
            {
                opposite_contexts_[0].distance = scaled_backward_distance;
                opposite_contexts_[0].polygons = editable_mesh.FindPolygons(scaled_backward_opposite_polygon.Plane);
                opposite_contexts_[0].scaled = true;
            }

            float scaled_forward_distance = 0;
            SimplePolygon scaled_forward_opposite_polygon = editable_mesh.FindClosestOppositePolygon(polygon, EOppositeDirection.Forward, true, out scaled_forward_distance);
            if (scaled_forward_opposite_polygon != null  &&
                scaled_forward_distance < opposite_contexts_[1].distance - 0.0001f &&
                scaled_forward_distance > 0)
            {
                opposite_contexts_[1].distance = scaled_forward_distance;
                opposite_contexts_[1].polygons = editable_mesh.FindPolygons(scaled_forward_opposite_polygon.Plane);
                opposite_contexts_[1].scaled = true;
            }

            // Distances in IsPolygonPushPullBeyondOpposite are measured from this stored plane
            // along its normal.
            starting_plane_ = polygon.Plane.Clone();
        }

        /// <summary>
        /// Returns true once the polygon's distance from the starting plane reaches the chosen
        /// side's limit, and reports that limit. Returns false before FindOppositePolygon has run,
        /// when no distance can be found, or when that side has no polygons.
        /// </summary>
        public bool IsPolygonPushPullBeyondOpposite(SimplePolygon polygon, EPushPullType pushpull_type, out float border_distance)
        {
            border_distance = 0;

            // Any type other than Backward uses the forward slot.
            int index = pushpull_type == EPushPullType.Backward ? 0 : 1;
            float distance = 0;
            if( starting_plane_ == null || starting_plane_.FindClosestDistance(polygon, starting_plane_.Normal, out distance) == null)
            {
                return false;
            }
            if( opposite_contexts_[index].polygons != null && distance >= opposite_contexts_[index].distance)
            {
                border_distance = opposite_contexts_[index].distance;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it. Returns null when that side
        /// found nothing or the direction is neither value.
        /// </summary>
        public List<SimplePolygon> GetOppositePolygons(EOppositeDirection oppositeDirection)
        {
            List<SimplePolygon> opposites = null;
            if (oppositeDirection == EOppositeDirection.Backward)
            {
                if( opposite_contexts_[0].polygons != null)
                {
                    opposites = new List<SimplePolygon>();
                    opposites.AddRange(opposite_contexts_[0].polygons);
                }
            }
            else if (oppositeDirection == EOppositeDirection.Forward)
            {
                if (opposite_contexts_[1].polygons != null)
                {
                    opposites = new List<SimplePolygon>();
                    opposites.AddRange(opposite_contexts_[1].polygons);
                }
            }

            return opposites;
        }

        /// <summary>
        /// All polygons in a slot were collected by one plane, so the first one's plane stands for
        /// the whole slot.
        /// </summary>
        public PlaneEx GetOppositePlane(EOppositeDirection oppositeDirection)
        {
            if (oppositeDirection == EOppositeDirection.Backward)
            {
                if (opposite_contexts_[0].polygons != null)
                {
                    return opposite_contexts_[0].polygons[0].Plane;
                }
            }
            else if (oppositeDirection == EOppositeDirection.Forward)
            {
                if (opposite_contexts_[1].polygons != null)
                {
                    return opposite_contexts_[1].polygons[0].Plane;
                }
            }
            return null;
        }

        /**
           This is called when the new polygon extruded is at the boundary of the opposite polygon.

           Polygon pushpulled      Polygon pushpulled         Polygon pushpulled
           +-------+              +-------+                  +-------+
           |       |              |       |                  |       |
           +-------+              +-------+                  +-------+  Opposite polygon
           |   3   |              |   3   |                  |   3   |
           ->+-------+<- Opposite polygon  ->+-------+<- Opposite polygon  ->+-------+<- Opposite polygon
           | Case 1|              |Case 2 |                  |  Case 3 |
         **/
        public void AddPolygonAtOppositeBorder(EditableMesh editable_mesh, SimplePolygon polygon, EPushPullType pushpull_type)
        {
            // There are three outcomes. A scaled limit adds the polygon as it is. A plane that
            // differs from the opposite one adds the inverted polygon through exclusive-OR. A
            // matching plane adds it with splitting.
            PlaneEx opposite_plane = pushpull_type == EPushPullType.Backward ? GetOppositePlane(EOppositeDirection.Backward) : GetOppositePlane(EOppositeDirection.Forward);
            bool scaled = pushpull_type == EPushPullType.Backward ? opposite_contexts_[0].scaled : opposite_contexts_[1].scaled;
            if(scaled)
            {
                editable_mesh.AddPolygon(polygon);
            }
            else if(!opposite_plane.IsEquivalent(polygon.Plane))
            {
                editable_mesh.AddExclusiveORPolygon(polygon.Invert(), true);
            }
            else
            {
                editable_mesh.AddSplitPolygon(polygon);
            }
        }
    }

    /// <summary>
    /// Result for one search direction: the polygons on the opposite plane, the distance to them,
    /// and whether the scaled search supplied them.
    /// </summary>
    public class OppositePolygonContext
    {
        public List<SimplePolygon> polygons;
        public float distance;
        public bool scaled;

        public void Init()
        {
            polygons = null;
            distance = 300000f;
            scaled = false;
        }
    }
}
