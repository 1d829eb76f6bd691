/*
 * Base for tools that work around a cursor spot. UpdateCursor moves the spot by a ray-plane or
 * ray-mesh hit, then runs grid, spot, scene and auxiliary-line snapping on it. Shapes are built on
 * canvas 1 as a shelf. ClearShelf discards them, while Register2DShape and Register3DShape move
 * them into canvas 0, the latter merging polygons that face the floor plane with the existing
 * mesh. Canvas switches happen inside CanvasReconstructor blocks, and each mesh change ends with
 * CompileAll. End clears the selection for every tool except SelectTool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public abstract class ShapeTool : BaseTool
    {
        /// <summary>
        /// Shared cursor state: position, plane, hit polygon, UV and snap status. UpdateCursor
        /// writes it, and the drawing and colour helpers read it.
        /// </summary>
        protected SSpot cursor_;

        protected ShapeTool()
        {
            
        }

        #region ITool OVERRIDES
        /// <summary>
        /// Clears edge flags and the selection of a drawing tool before the base class ends the
        /// tool; what a selection tool selected stays for the tool that follows.
        /// </summary>
        public override void End()
        {
            SelectExtended.UnselectAllEdges();
            if (!(this is SelectTool))
                EditPolyEx.SelectedElements.Clear();
            base.End();
        }
        #endregion

        /// <summary>
        /// In OnPlane mode, a ray parallel to the plane fails Raycast, so pos keeps its old value.
        /// In OnPolygon mode, a miss leaves pos, plane and Polygon unchanged.
        /// </summary>
        protected void UpdateCursor(ECursorUpdate cursorUpdate, int canvas = -1)
        {
            if (cursorUpdate == ECursorUpdate.OnPlane)
            {
                Ray ray = EditPolyEx.LocalRay;
                float t;
                if (cursor_.plane.Raycast(ray, out t))
                    cursor_.pos = ray.origin + ray.direction * t;
            }
            else if (cursorUpdate == ECursorUpdate.OnPolygon)
            {
                RaycastHit hit;
                SimplePolygon polygon;
                if (EditPolyEx.Context.Raycast(canvas, out hit, out polygon))
                {
                    cursor_.pos = hit.point;

                    if (polygon == null || !polygon.IsOpen())
                        cursor_.plane = new PlaneEx(hit.normal, -Vector3.Dot(hit.point, hit.normal));
                    if (cursor_.Polygon != polygon)
                        cursor_.Polygon = polygon;
                }
            }
            // Off any polygon the position is snapped directly. On a polygon, the UV is
            // interpolated and, with snapping enabled, the grid is aligned to the vertex at
            // SmallestVertexX's index. If Snap rounded to whole units, a vertex at plane coords
            // (0.3,0.2) and a cursor at (1.1,0.9) would give offset (0.8,0.7), then (1,1), then
            // (1.3,1.2).
            if (cursor_.Polygon == null)
                cursor_.pos = Snapper.Snap(cursor_.pos);
            else
            {
                cursor_.uv = cursor_.Polygon.FindInterpolatedUV(cursor_.pos);
                if (UModelerSettings.SnapEnable)
                {
                    SmallestVertexX smallestVertex = cursor_.Polygon.SmallestVertexX;
                    if (smallestVertex.index != -1)
                    {
                        var p = cursor_.plane.ToPlaneCoord(cursor_.Polygon.GetVertex(smallestVertex.index).pos);
                        Vector2 offsetCoord = (Vector2)Snapper.Snap(cursor_.plane.ToPlaneCoord(cursor_.pos) - p) + p;
                        cursor_.pos = cursor_.plane.FromPlaneCoord(offsetCoord);
                    }
                }
            }

            // Spot snapping follows. World-axis and cursor-plane snapping are requested only in
            // OnPlane mode, and then the scene and auxiliary-line snaps run in that order if
            // enabled.
            Snapper.SnapSpot(ref cursor_, canvas,
                cursorUpdate == ECursorUpdate.OnPlane ? ESnapOption.WorldAxesAndCursorPlane : ESnapOption.None);

            if (UModelerSettings.snapToScene)
                Snapper.SnapToScene(ref cursor_, true);
            if (UModelerSettings.snapToAuxiliaryLine)
                Snapper.SnapToAuxiliaryLine(ref cursor_);
        }

        protected virtual void DrawCursor()
        {
            DrawCursor(GetSpotColor(ref cursor_));
        }

        /// <summary>
        /// Moves CursorIcon only while the mouse is moving: cursor position from local to world via
        /// the active object's transform, then to screen via the main camera, then to UI
        /// coordinates.
        /// </summary>
        protected void DrawCursor(Color cursor_color)
        {
            if (InputEvt.MouseMoveing)
            {
                CursorIcon.localPosition = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(EditablePoly.ActiveObj.transform.TransformPoint(cursor_.pos)));
            }
        }

        /// <summary>
        /// The first matching snap status decides the colour; principalAxis is checked only when
        /// none of the listed statuses apply.
        /// </summary>
        protected Color GetSpotColor(ref SSpot spot)
        {
            if (spot.snapStatus == ESnapStatus.Edge)
                return Color.green;
            else if (spot.snapStatus == ESnapStatus.EdgeCenter)
                return Color.yellow;
            else if (spot.snapStatus == ESnapStatus.Vertex)
                return ColorSet.orange;
            else if (spot.snapStatus == ESnapStatus.PolygonCenter)
                return Color.yellow;
            else if (spot.snapStatus == ESnapStatus.StartingVertex)
                return Color.cyan;
            else if (spot.snapStatus == ESnapStatus.EitherXOrY)
                return ColorSet.lightRed;
            else if (spot.principalAxis)
                return Color.blue;
            else
                return ColorSet.darkGray;
        }

        protected Color GetLineColor(ref SSpot spot)
        {
            // Axis flags take precedence over snap status.
            if (spot.XAxis || spot.YAxis || spot.ZAxis)
                return Color.blue;
            else if (spot.snapStatus == ESnapStatus.Edge)
                return Color.yellow;
            else if (spot.snapStatus == ESnapStatus.Vertex)
                return ColorSet.orange;
            else
                return Color.black;
        }

        /// <summary>
        /// Empties canvas 1 and recompiles the context inside a CanvasReconstructor scope.
        /// </summary>
        protected void ClearShelf()
        {
            EditableMesh editableMesh = EditPolyEx.Context.EditableMesh;
            using (new CanvasReconstructor(editableMesh))
            {
                editableMesh.Canvas = 1;
                editableMesh.Clear(1);
                EditPolyEx.Context.CompileAll();
            }
        }

        /// <summary>
        /// Copies canvas 1's polygons aside before Clear(1) so they survive. They are then added to
        /// canvas 0 through AddSplitPolygon. An empty shelf returns early inside the using block,
        /// so the reconstructor is still disposed.
        /// </summary>
        protected virtual void Register2DShape()
        {
            using (new CanvasReconstructor())
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;
                int polygonCount = EditPolyEx.Context.EditableMesh.GetPolygonCount();
                if (polygonCount == 0)
                    return;
                List<SimplePolygon> tempPolygons = new List<SimplePolygon>();
                for (int i = 0; i < polygonCount; ++i)
                    tempPolygons.Add(EditPolyEx.Context.EditableMesh.GetPolygon(i));
                EditPolyEx.Context.EditableMesh.Clear(1);
                EditPolyEx.Context.EditableMesh.Canvas = 0;
                for (int i = 0; i < tempPolygons.Count; ++i)
                    EditPolyEx.Context.EditableMesh.AddSplitPolygon(tempPolygons[i]);
                EditPolyEx.Context.CompileAll();
            }

        }

        /// <summary>
        /// The first block only checks for an empty shelf and returns if so. With no floor plane,
        /// every shelf polygon is moved to canvas 0 unchanged.
        /// </summary>
        protected virtual void Register3DShape(PlaneEx floorPlane, SimplePolygon floorPolygon = null)
        {
            using (new CanvasReconstructor())
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;
                if (EditPolyEx.Context.EditableMesh.GetPolygonCount() == 0)
                    return;
            }

            if (floorPlane == null)
            {
                EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
                EditPolyEx.Context.CompileAll();
                return;
            }

            using (new CanvasReconstructor())
            {
                Debug.Log("Register3DShape");
                EditPolyEx.Context.EditableMesh.Canvas = 1;

                List<SimplePolygon> tempPolygons = new List<SimplePolygon>();
                for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
                    tempPolygons.Add(EditPolyEx.Context.EditableMesh.GetPolygon(i));
                EditPolyEx.Context.EditableMesh.Clear(-1);

                // Shelf polygons whose plane matches the inverted floor plane lie on the floor
                // facing the other way; only those are merged with the mesh, and all others are
                // added as they are.
                PlaneEx inverted = floorPlane.Clone().Invert();

                EditPolyEx.Context.EditableMesh.Canvas = 0;
                for (int i = 0; i < tempPolygons.Count; ++i)
                {
                    bool processed = false;
                    if (tempPolygons[i].Plane.IsEquivalent(inverted))
                    {
                        // If polygons are coplanar, intercect them and then split the floor plane.
                        SimplePolygon newFloor = tempPolygons[i].Clone().Invert();
                        // For each candidate target, the inverted polygon loses the target's area,
                        // and its intersection with the target is added with UVs interpolated from
                        // floorPolygon. The leftover floor is inverted back and added as a split
                        // polygon. A null candidate list sends the polygon to AddPolygon instead.
                        List<SimplePolygon> targets
                            = EditPolyEx.Context.EditableMesh.FindCandidates(newFloor);
                        if (targets != null)
                        {
                            for (int j = 0; j < targets.Count; ++j)
                            {
                                // Split newFloor
                                newFloor.Subtract(targets[j]);

                                // Split bottom
                                SimplePolygon newBottom = tempPolygons[i].Clone().Invert();
                                // Just interpolate floor polygon
                                newBottom.AssignInterpolatedUVs(floorPolygon);
                                newBottom.Intersect(targets[j]);
                                if (newBottom.IsValid())
                                    EditPolyEx.Context.EditableMesh.AddSubtractedPolygon(newBottom);
                            }
                            if (newFloor.IsValid())
                                EditPolyEx.Context.EditableMesh.AddSplitPolygon(newFloor.Invert());
                            processed = true;
                        }
                    }
                    if (!processed)
                        EditPolyEx.Context.EditableMesh.AddPolygon(tempPolygons[i]);
                }
                EditPolyEx.Context.CompileAll();
            }
        }

        /// <summary>
        /// Picks a plane for two spots: the only non-null plane, or spot0's plane if both are
        /// equivalent. Otherwise it takes a plane that both positions lie on within 0.0001 and
        /// whose polygon contains both, trying spot0 first. If none fits, the mesh-wide search
        /// decides; with both planes null it returns null.
        /// </summary>
        protected PlaneEx FindBestPlane(SSpot spot0, SSpot spot1)
        {
            if (spot0.plane != null && spot1.plane == null)
                return spot0.plane;
            else if (spot0.plane == null && spot1.plane != null)
                return spot1.plane;
            else if (spot0.plane == null && spot1.plane == null)
                return null;
            else if (spot0.plane.IsEquivalent(spot1.plane))
                return spot0.plane;
            else if (Mathf.Abs(spot0.plane.GetDistanceToPoint(spot0.pos)) < 0.0001f
                && Mathf.Abs(spot0.plane.GetDistanceToPoint(spot1.pos)) < 0.0001f
                && spot0.Polygon != null && spot0.Polygon.ContainsPos(spot0.pos)
                && spot0.Polygon.ContainsPos(spot1.pos))
                return spot0.plane;
            else if (Mathf.Abs(spot1.plane.GetDistanceToPoint(spot0.pos)) < 0.0001f
                && Mathf.Abs(spot1.plane.GetDistanceToPoint(spot1.pos)) < 0.0001f
                && spot1.Polygon != null && spot1.Polygon.ContainsPos(spot0.pos)
                && spot1.Polygon.ContainsPos(spot1.pos))
                return spot1.plane;
            return Util.FindBestPlane(EditPolyEx.Context.EditableMesh, spot0.pos, spot1.pos);
        }
    }
}
