/*
 * Collects clicked, snapped positions (spots) into a polyline, draws it each frame with GL, and
 * turns it into mesh geometry through RegisterSpots. Registration happens automatically when a
 * click or typed length meets a closing or cutting condition, and also on Done and End.
 * OnMouseMove and OnLMBDown run SnapCursor first. AddSpot then filters out duplicate and collinear
 * points. RegisterSpots picks one of several cases: close a new polygon on the starting vertex,
 * extend or join open polygons at their end vertices, add a new open polygon, or split faces with
 * an edge-to-edge cut. undo_state_ and undo_count_ count successful registrations, so Cancel can
 * request undos and JobsAfterUndo can roll the spot list back to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(
        EToolGroup.Drawing, true, "", priority = 0,
        desc = "You can draw edges on a surface or on a floor in a row to sketch or cut a polygon\n\n" +
                "<b>Steps</b>\n" +
                "1. Select Line Tool under Drawing\n" +
                "2. Click LMB on where you want to start to draw.\n" +
                "3. Click LMB to place another point to draw an edge.\n" +
                "4. You can draw successive edges by putting points until pressing SPACE.\n" +
                "5. If you want to go back to the previous point, Press ESC.\n\n" +

                "<b>Interface</b>\n" +
                "• <b>LMB</b> - Places a point\n" +
                "• <b>SPACE</b> - Confirms the drawn edges.\n" +
                "• <b>ESC</b> - Cancels the previous point.",
        docwebsite = "https://tooldocs.example/drawingtools.html#line-tool"
    )]
    public class LineTool : ShapeTool
    {
        /// <summary>
        /// None means no registration is pending undo, Registered means at least one registration
        /// has been recorded, and Performed means Cancel has reserved an undo that JobsAfterUndo
        /// has yet to consume.
        /// </summary>
        enum EUndoState
        {
            None, Registered, Performed,
        };
        EUndoState undo_state_;
        /// <summary>
        /// Incremented on each registration triggered from a click or typed length, and decremented
        /// by each consumed undo; when it reaches zero the state returns to None.
        /// </summary>
        int undo_count_;

        // Useful properties

        protected List<SSpot> spots_ = new List<SSpot>();
        /// <summary>
        /// A small height offset used twice: AddSpot lifts floor spots at or below 0.01 up to 0.01,
        /// and SnapCursor puts roof spots 0.01 above wall height.
        /// </summary>
        private float delta = 0.01f;

        // Standard functions

        public LineTool() { }

        public override void Start()
        {
            base.Start();
            // Resets the undo bookkeeping and the spot list so every activation starts a fresh
            // polyline.
            undo_state_ = EUndoState.None;
            undo_count_ = 0;
            spots_.Clear();
            CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0f, 22f);
        }

        public override void End()
        {
            // Commits whatever polyline is pending, so leaving the tool keeps drawn edges; with
            // fewer than two spots nothing is registered and the list is just cleared below.
            RegisterSpots(true);
            spots_.Clear();
            base.End();
            CursorCtr.Apply(null, 0, 0);
            // The tip label may have been shown by DrawPolyline, so it is hidden when the tool
            // ends.
            if(UITip.Instance!=null)
            {
               UITip.Instance.gameObject.SetActive(false);

            }
        }

        public override void JobsAfterUndo()
        {
            base.JobsAfterUndo();
            // Acts only on an undo that Cancel reserved; other undos leave the spot list alone.
            if (undo_state_ == EUndoState.Performed)
            {
                // After a registration the list holds just the restarted point, so a single spot
                // is kept and only extra spots are dropped.
                if (spots_.Count > 1)
                {
                    spots_.RemoveAt(spots_.Count - 1);
                }
                undo_count_--;
                // Example: with two registrations recorded, one undo gives a count of 1 and the
                // state Registered, so a further ESC can undo again; a second undo gives 0 and
                // None.
                if(undo_count_ == 0)
                    undo_state_ = EUndoState.None;
                else 
                    undo_state_ = EUndoState.Registered;
            }
        }
        /// <summary>
        /// Treats the text as a length in thousandths of a world unit, matching the value
        /// OnMouseMove displays, and places a point at exactly that distance from the last spot.
        /// </summary>
        public override void SetPropertie(string str_)
        {
            float str = 0.0f;
            if (float.TryParse(str_, out str))
            {
                // Needs an existing spot for direction; text that is not a number is ignored.
                if (spots_ != null && spots_.Count > 0)
                {
                    // Example: last spot at the origin, cursor at (0.3,0,0.4), input "1000" gives
                    // direction (0.6,0,0.8) times 1, so the cursor moves to (0.6,0,0.8).
                    cursor_.pos = spots_[spots_.Count - 1].pos + (cursor_.pos - spots_[spots_.Count - 1].pos).normalized * (str) / 1000.0f;
                    if (AddSpot(cursor_))
                    {
                        // Auto-commit conditions, with && binding tighter than ||: three or more
                        // spots closing on the starting vertex; three or more spots with both the
                        // first spot and the cursor on edges; exactly two spots both on vertices;
                        // or exactly two spots on edges that are not the same edge.
                        if (spots_.Count >= 3 && cursor_.snapStatus == ESnapStatus.StartingVertex || (spots_.Count >= 3 && cursor_.IsOnEdge() && spots_[0].IsOnEdge()) || (spots_.Count == 2 && spots_[0].IsOnVertex() && spots_[1].IsOnVertex()) || (spots_.Count == 2 && spots_[0].IsOnEdge() && spots_[1].IsOnEdge() && !AreTwoSpotsOnSameEdge(spots_[0], spots_[1])))
                        {
                            if (RegisterSpots(true))
                            {
                                undo_state_ = EUndoState.Registered;
                                undo_count_++;
                                // RegisterSpots cleared the list on success, so the committed end
                                // point is re-added to start the next polyline from it.
                                spots_.Add(cursor_);
                                UpdateCursor(ECursorUpdate.OnPolygon, -1);
                            }
                        }
                    }
                }

            }
        }
        public override void OnLMBDown()
        {
            // Clicks over GUI elements must not place points in the scene.
            if (ShareFunction.CursorOnGUI)
            {
                return;
            }

            // Re-snaps at the moment of the click so the added spot follows the same snapping
            // rules as the preview.
            SnapCursor();

            if (AddSpot(cursor_))
            {
                if (spots_.Count >= 3 && cursor_.snapStatus == ESnapStatus.StartingVertex || (spots_.Count >= 3 && cursor_.IsOnEdge() && spots_[0].IsOnEdge()) || (spots_.Count == 2 && spots_[0].IsOnVertex() && spots_[1].IsOnVertex()) || (spots_.Count == 2 && spots_[0].IsOnEdge() && spots_[1].IsOnEdge() && !AreTwoSpotsOnSameEdge(spots_[0], spots_[1])))
                {
                    if (RegisterSpots(true))
                    {
                        undo_state_ = EUndoState.Registered;
                        undo_count_++;

                        spots_.Add(cursor_);
                    }
                }
            }
        }

        protected override void Done()
        {
            // RegisterSpots clears the list itself on success; clearing here also discards spots
            // when registration fails, so the next polyline always starts empty.
            if (RegisterSpots(true) || spots_.Count > 0)
            {
                spots_.Clear();
            }
            // After confirming, committed registrations are no longer undone by ESC, so the undo
            // bookkeeping is reset.
            undo_state_ = EUndoState.None;
            undo_count_ = 0;
            UInput.SetActiveAll(false);
        }

        protected override void Cancel()
        {
            // ESC falls back in three steps: drop the last point; if none are left and a
            // registration is recorded, reserve an undo; otherwise leave the tool.
            if (spots_.Count > 0)
            {
                spots_.RemoveAt(spots_.Count - 1);
            }
            else if (undo_state_ == EUndoState.Registered)
            {
                EditorUndo.ReservePerformUndo();
                // Marks the pending undo so JobsAfterUndo adjusts the spot list and counter once
                // the undo runs.
                undo_state_ = EUndoState.Performed;
            }
            else EditPolyEx.SwitchToolToDefault();
        }

        public override void OnMouseMove()
        {
            // The base mouse handling runs only before the first point is placed.
            if (spots_.Count == 0)
            {
                base.OnMouseMove();
            }

            SnapCursor();
            if (spots_.Count > 0)
            {
                // The length is shown in thousandths of a unit and rounded; for example, a
                // distance of 1.2344 gives 1234.4, shown as "1234".
                var length = (int)Math.Round(1000 * Vector3.Distance(spots_[spots_.Count - 1].pos, cursor_.pos));
                string str = length.ToString();
                UInput.SetText(new InputPair("长", str));
            }
        }

        public override void Display()
        {
            DrawCursor();
            DrawPolyline();
        }

        public override bool ShouldUpdatePivot()
        {
            // Pivot updates are suppressed while a polyline is being drawn.
            return base.ShouldUpdatePivot() && spots_.Count == 0;
        }

        // Private fuctions

        private void DrawPolyline()
        {
            GLUtil.Begin(Enums.GLType.LINES, true);
            // Spot positions are drawn in the active object's local space, so the GL matrix is
            // multiplied by its localToWorld transform.
            GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);
            GLUtil.Color = GetLineColor(ref cursor_);
            var result= GetTip();
            if (result != string.Empty)
            {
                // The tip is placed 10 pixels right of and below the mouse position.
                UITip.Show(result, ShareFunction.TurnToUGUI(Input.mousePosition + new Vector3(10, -10, 0)));
            }
            else
            {
                if (UITip.Instance != null)
                {
                    UITip.Instance.gameObject.SetActive(false);
                }
            }
          
            // Draws each placed segment, then a rubber-band segment from the last spot to the
            // current cursor.
            for (int loop = 0; loop < spots_.Count - 1; loop++)
            {
                GLUtil.DrawLine(spots_[loop].pos, spots_[loop + 1].pos);
            }

            if (spots_.Count > 0)
            {
                GLUtil.DrawLine(spots_[spots_.Count - 1].pos, cursor_.pos);
            }
            GLUtil.End();
        }

        private string GetTip()
        {
            // Checked in priority order: auxiliary point, auxiliary line, X, Y and Z axis, then
            // plane; an empty result makes DrawPolyline hide the tip.
            if (cursor_.snapStatus == ESnapStatus.AuxiliaryPoint)
            {
                return "端点";
            }
            if (cursor_.snapStatus == ESnapStatus.AuxiliaryLine)
            {
                return "交点";
            }
            if (cursor_.XAxis)
            {
                return "在X轴上";
            }
            if (cursor_.YAxis)
            {
                return "在Y轴上";
            }

            if (cursor_.ZAxis)
            {
                return "在Z轴上";
            }
            if (cursor_.snapStatus == ESnapStatus.Plane)
            {
                return "在面上";
            }
            return string.Empty;
        }

        private void SnapCursor()
        {
            UpdateCursor(ECursorUpdate.OnPolygon, -1);
            // Axis flags are cleared before snapping so flags from the previous frame cannot leak
            // into this one.
            cursor_.principalAxis = false;
            cursor_.XAxis = false;
            cursor_.YAxis = false;
            cursor_.ZAxis = false;

            // In roof mode, forces the cursor to wall height plus delta so roof outlines stay on
            // one level; before any surface was picked there is no roof to keep to.
            if (EnumList.viewMode == Enums.ViewType.Top&& UModelerEditor.GetLastPolygonInfo != null && UModelerEditor.GetLastPolygonInfo.tag== "roof")
            {
                // Only the height is replaced; x and z keep their snapped values.
                cursor_.pos= new Vector3(cursor_.pos.x, DHConfig.WallHeight + delta, cursor_.pos.z);
            }
            if (spots_.Count > 0)
            {
                // Snapping to the first spot is tried first so a closing click is recognised.
                Snapper.SnapSpotToSpecificSpot(ref cursor_, spots_[0]);
                if (!cursor_.IsOnVertex())
                {
                    // If the first spot did not capture the cursor, it may snap to axes through
                    // the last spot.
                    Snapper.SnapSpotToXZAxis(ref cursor_, spots_[spots_.Count - 1]);
                    Snapper.SnapSpotToYAxis(ref cursor_, spots_[spots_.Count - 1]);
                    // When nothing else snapped and the cursor and the last spot lie on planes
                    // whose normals compare equal, the Plane status is set so GetTip reports it.
                    if (spots_[spots_.Count - 1].plane != null && cursor_.plane != null && !cursor_.IsOnEdge() && !cursor_.IsOnVertex() && !cursor_.XAxis && !cursor_.YAxis && !cursor_.ZAxis)
                    {
                        if (cursor_.plane.Normal == spots_[spots_.Count - 1].plane.Normal)
                        {
                            cursor_.snapStatus = ESnapStatus.Plane;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers an edge to the EditablePoly.The cut edge is divided into two bodies
        /// if it is connected starting edge.
        /// </summary>
        protected bool RegisterSpots(bool record_undo = true)
        {
            EditPolyEx.Context.EditableMesh.Clear(1);
            // The undo snapshot is taken before any mesh change and only when there are at least
            // two spots to register.
            if (record_undo && spots_.Count > 1)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
            }

            // On failure the spots are kept so the user can keep drawing.
            if (RegisterSpots(spots_))
            {
                spots_.Clear();
                return true;
            }
            return false;
        }

        private bool RegisterSpots(List<SSpot> spots)
        {
            // A single point cannot form an edge, so it is reported as a failure.
            if (spots.Count < 2)
            {
                return false;
            }
            // Only the first and last spots decide which case applies; middle spots just become
            // edges.
            SSpot spot0 = spots[0];
            SSpot spot1 = spots[spots.Count - 1];

            // The closing case looks at the cursor's snap state rather than the stored spots.
            if (cursor_.snapStatus == ESnapStatus.StartingVertex)
            {
                // With fewer than three spots, true is returned without adding geometry, so the
                // caller still clears the list.
                if (spots_.Count < 3)
                {
                    return true;
                }
                SimplePolygon polygon = new SimplePolygon(this.ConvertSpots2Positions(spots), null, false, EPolygonFlag.None);
                // The new polygon is flipped if needed so it faces the same way as the surface the
                // cursor closed on.
                if (!polygon.Plane.IsTowardSameDirection(cursor_.plane))
                {
                    polygon.Invert();
                }
                using (new CanvasReconstructor())
                {
                    // The closed shape is added to canvas 1 inside a CanvasReconstructor scope and
                    // then registered as a 2D shape.
                    EditPolyEx.Context.EditableMesh.Canvas = 1;
                    EditPolyEx.Context.EditableMesh.AddPolygon(polygon);
                    Register2DShape();
                    return true;
                }
            }
            else if (spot0.snapStatus == ESnapStatus.Vertex && spot1.snapStatus == ESnapStatus.Vertex && spot0.Polygon != null && spot0.Polygon.IsOpen() && spot1.Polygon != null && spot1.Polygon.IsOpen())
            {
                // Both ends hit vertices of open polygons. If it is the same polygon, the new
                // edges close its chain; otherwise they join the two chains.
                if (spot0.Polygon == spot1.Polygon)
                {
                    var poly = spot0.Polygon;
                    // Sorting puts the two chain ends at vertex 0 and the last vertex, so the
                    // comparisons below can find them.
                    poly.SortEdges();

                    var startVertex = poly.GetVertex(0);
                    var endtVertex = poly.GetVertex(poly.GetVertexCount() - 1);

                    // Example: for a chain A…B and a polyline B→C→A, spot0 matches the end and
                    // spot1 the start, so isasc adds B→C and C→A and closes the loop. isdesc
                    // handles a polyline drawn A→C→B by reversing each edge. If neither holds, the
                    // polygon is left unchanged.
                    bool isasc = Comparer.IsEquivalent(startVertex.pos, spot1.pos) && Comparer.IsEquivalent(endtVertex.pos, spot0.pos);
                    bool isdesc = Comparer.IsEquivalent(startVertex.pos, spot0.pos) && Comparer.IsEquivalent(endtVertex.pos, spot1.pos);

                    for (int j = 0; j < spots_.Count - 1; j++)
                    {
                        if (isasc) poly.AddEdge(new Edge(spots_[j].pos, spots_[j + 1].pos));
                        else if (isdesc) poly.AddEdge(new Edge(spots_[j + 1].pos, spots_[j].pos));
                    }

                    if (isdesc || isasc)
                    {
                        // The closed loop's plane is recomputed; if it disagrees with the surface
                        // under spot0, the winding is inverted and spot0's plane is assigned. The
                        // polygon is then re-added as a split polygon.
                        var plane = MathUtil.ComputePlane(poly.GetVertexList(), poly.GetEdgeList());
                        if (!spot0.plane.IsEquivalent(plane))
                        {
                            poly.Invert();
                            poly.Plane = spot0.plane;
                        }
                        poly.ResetUVs();
                        EditPolyEx.Context.EditableMesh.RemovePolygon(poly);
                        EditPolyEx.Context.EditableMesh.AddSplitPolygon(poly);
                    }
                }
                else
                {
                    var poly0 = spot0.Polygon;
                    var poly1 = spot1.Polygon;
                    poly0.SortEdges();
                    poly1.SortEdges();

                    var startVertex0 = poly0.GetVertex(0).pos;
                    var endtVertex0 = poly0.GetVertex(poly0.GetVertexCount() - 1).pos;
                    var startVertex1 = poly1.GetVertex(0).pos;
                    var endtVertex1 = poly1.GetVertex(poly1.GetVertexCount() - 1).pos;

                    var startVertexNt = spots_[0].pos;
                    var endVertexNt = spots_[spots_.Count - 1].pos;

                    // Four orientations are handled. Polyline from the end of one chain to the
                    // start of the other: polyline edges kept forward and poly1 copied as is.
                    // Start0 to end1: polyline reversed. Start0 to start1: polyline reversed and
                    // poly1 inverted. End0 to end1: polyline forward and poly1 inverted. Each
                    // keeps one consistent direction along the merged chain.
                    if ((Comparer.IsEquivalent(startVertexNt, endtVertex0) && Comparer.IsEquivalent(endVertexNt, startVertex1)) || (Comparer.IsEquivalent(startVertexNt, endtVertex1) && Comparer.IsEquivalent(endVertexNt, startVertex0)))
                    {
                        for (int j = 0; j < spots_.Count - 1; j++)
                        {
                            poly0.AddEdge(new Edge(spots_[j].pos, spots_[j + 1].pos));
                        }
                        for (int j = 0; j < poly1.GetEdgeCount(); j++)
                        {
                            poly0.AddEdge(poly1.GetPureEdge(j).Clone());
                        }
                    }
                    else if ((Comparer.IsEquivalent(startVertexNt, startVertex0) && Comparer.IsEquivalent(endVertexNt, endtVertex1)))
                    {
                        for (int j = 0; j < spots_.Count - 1; j++)
                        {
                            poly0.AddEdge(new Edge(spots_[j + 1].pos, spots_[j].pos));
                        }
                        for (int j = 0; j < poly1.GetEdgeCount(); j++)
                        {
                            poly0.AddEdge(poly1.GetPureEdge(j).Clone());
                        }
                    }
                    else if ((Comparer.IsEquivalent(startVertexNt, startVertex0) && Comparer.IsEquivalent(endVertexNt, startVertex1)))
                    {
                        for (int j = 0; j < spots_.Count - 1; j++)
                        {
                            poly0.AddEdge(new Edge(spots_[j + 1].pos, spots_[j].pos));
                        }
                        for (int j = 0; j < poly1.GetEdgeCount(); j++)
                        {
                            poly0.AddEdge(poly1.GetPureEdge(j).Clone().Invert());
                        }
                    }
                    else if ((Comparer.IsEquivalent(startVertexNt, endtVertex0) && Comparer.IsEquivalent(endVertexNt, endtVertex1)))
                    {
                        for (int j = 0; j < spots_.Count - 1; j++)
                        {
                            poly0.AddEdge(new Edge(spots_[j].pos, spots_[j + 1].pos));
                        }
                        for (int j = 0; j < poly1.GetEdgeCount(); j++)
                        {
                            poly0.AddEdge(poly1.GetPureEdge(j).Clone().Invert());
                        }
                    }
                    poly0.SortEdges();

                    // If both free ends of the merged chain lie on the edges of a closed polygon
                    // on the first spot's plane, the chain is re-added as a split polygon so it
                    // cuts that face; the first such polygon ends the search.
                    var newStartVertex = poly0.GetVertex(0);
                    var newEndVertex = poly0.GetVertex(poly0.GetVertexCount() - 1);
                    var polygons = EditPolyEx.Context.EditableMesh.FindPolygons(spots_[0].plane);

                    for (int j = 0; j < polygons.Count; j++)
                    {
                        if (!polygons[j].IsOpen())
                        {
                            var p0 = polygons[j].FindEdgeCrossingPos(newStartVertex.pos);
                            var p1 = polygons[j].FindEdgeCrossingPos(newEndVertex.pos);
                            if (p0 != null && p1 != null)
                            {
                                EditPolyEx.Context.EditableMesh.RemovePolygon(poly0);
                                EditPolyEx.Context.EditableMesh.AddSplitPolygon(poly0);
                                break;
                            }
                        }
                    }
                    // poly1's edges have been copied into poly0, so poly1 is removed from the
                    // mesh.
                    EditPolyEx.Context.EditableMesh.RemovePolygon(poly1);
                }
                EditPolyEx.Context.CompileAll();
            }
            else if ((spot0.snapStatus == ESnapStatus.Vertex && spot1.snapStatus == ESnapStatus.None) || (spot0.snapStatus == ESnapStatus.None && spot1.snapStatus == ESnapStatus.Vertex))
            {
                // Exactly one end touches a vertex. If that vertex belongs to an open polygon, the
                // chain is extended; otherwise a new open polygon is created.
                if (spot0.Polygon != null && spot0.Polygon.IsOpen())
                {
                    var poly = spot0.Polygon;
                    poly.SortEdges();

                    var startVertex = poly.GetVertex(0).pos;

                    for (int j = 0; j < spots_.Count - 1; j++)
                    {
                        // The direction keeps the chain consistent. Example: if the chain starts
                        // at A and the polyline is drawn A→P, the edge P→A is added so it leads
                        // into A. If A is the chain's end, the edge A→P continues it.
                        if (Comparer.IsEquivalent(startVertex, spot0.pos))
                        {
                            poly.AddEdge(new Edge(spots_[j + 1].pos, spots_[j].pos));
                        }
                        else
                        {
                            poly.AddEdge(new Edge(spots_[j].pos, spots_[j + 1].pos));
                        }
                    }
                }
                else if (spot1.Polygon != null && spot1.Polygon.IsOpen())
                {
                    var poly = spot1.Polygon;
                    poly.SortEdges();

                    var startVertex = poly.GetVertex(0).pos;

                    for (int j = 0; j < spots_.Count - 1; j++)
                    {
                        // Here the polyline ends at the touched vertex, so the direction rule is
                        // the reverse of the spot0 case.
                        if (Comparer.IsEquivalent(startVertex, spot1.pos))
                        {
                            poly.AddEdge(new Edge(spots_[j].pos, spots_[j + 1].pos));
                        }
                        else
                        {
                            poly.AddEdge(new Edge(spots_[j + 1].pos, spots_[j].pos));
                        }
                    }
                }
                else
                {
                    // Neither end extends an existing open polygon, so the polyline becomes a new
                    // open polygon on the last spot's plane.
                    var pos = ConvertSpots2Positions(spots);
                    if (pos == null)
                    {
                        return false;
                    }
                    SimplePolygon polygon = new SimplePolygon(pos, spot1.plane, true, EPolygonFlag.None);
                    EditPolyEx.Context.EditableMesh.AddPolygon(polygon);
                }
            }
            else if (spot0.snapStatus == ESnapStatus.None || spot1.snapStatus == ESnapStatus.None)
            {
                // At least one end is free and neither end is a vertex paired with a free end, so
                // the polyline is added as a new open polygon.
                var pos = ConvertSpots2Positions(spots);
                if (pos == null)
                {
                    return false;
                }
                SimplePolygon polygon = new SimplePolygon(pos, spot1.plane, true, EPolygonFlag.None);
                EditPolyEx.Context.EditableMesh.AddPolygon(polygon);
            }
            else if (spot0.IsOnEdge() && spot1.IsOnEdge() && spot0.Polygon != null && spot1.Polygon != null)
            {
                // An edge-to-edge cut keeps each spot's uv in the vertices it builds.
                var vertices = ConvertSpots2Vertices(spots);
                if (vertices == null)
                {
                    return false;
                }
                // With three or more spots the middle spot's plane is used; a two-spot cut asks
                // FindBestPlane, and a null plane aborts.
                var plane = spots.Count > 2 ? spots[1].plane : FindBestPlane(spot0, spot1);
                if (plane == null)
                {
                    return false;
                }

                SimplePolygon polygon = new SimplePolygon(vertices, plane, true, EPolygonFlag.None);

                // When one end is a vertex of an open polygon and the other lies on a closed
                // polygon, the open chain is attached to the cut and removed separately. On the
                // spot1 side the chain is inverted and given the cut's plane first so directions
                // agree.
                if (spot0.snapStatus == ESnapStatus.Vertex && spot0.Polygon.IsOpen() && !spot1.Polygon.IsOpen())
                {
                    polygon.Attach(spot0.Polygon);
                    EditPolyEx.Context.EditableMesh.RemovePolygon(spot0.Polygon);
                }
                else if (spot1.snapStatus == ESnapStatus.Vertex && spot1.Polygon.IsOpen() && !spot0.Polygon.IsOpen())
                {
                    spot1.Polygon.Invert();
                    spot1.Polygon.Plane = plane;
                    polygon.Attach(spot1.Polygon);
                    EditPolyEx.Context.EditableMesh.RemovePolygon(spot1.Polygon);
                }
                EditPolyEx.Context.EditableMesh.AddSplitPolygon(polygon);
                EditPolyEx.Context.CompileAll();
            }
            // Any other combination of end states also reports success, so the caller clears the
            // spots with no mesh change.
            return true;
        }

        private bool AreTwoSpotsOnSameEdge(SSpot spot0, SSpot spot1)
        {
            // Each spot looks up its closest edge in its own polygon; the spots count as on the
            // same edge only if both lookups succeed and the edges are equivalent. This stops a
            // two-point cut lying along one edge from auto-committing.
            if (spot0.Polygon == null || spot1.Polygon == null)
            {
                return false;
            }
            Edge edge0;
            Vector3 pos0;
            var result0 = spot0.Polygon.FindClosestEdge(spot0.pos, out edge0, out pos0);
            Edge edge1;
            Vector3 pos1;
            var result1 = spot1.Polygon.FindClosestEdge(spot1.pos, out edge1, out pos1);

            return result0 && result1 && edge0.IsEquivalent(edge1);
        }

        /// <summary>
        /// Converts the spot list to the position list.
        /// </summary>
        private List<Vector3> ConvertSpots2Positions(List<SSpot> spots)
        {
            // Returns null for an empty list, and callers treat null as a failed registration.
            if (spots.Count == 0)
            {
                return null;
            }
            List<Vector3> positions = new List<Vector3>();
            for (int i = 0; i < spots.Count; i++)
            {
                positions.Add(spots[i].pos);
            }
            return positions;
        }

        /// <summary>
        /// Converts the spot list to the vertex list.
        /// </summary>
        private List<Vertex> ConvertSpots2Vertices(List<SSpot> spots)
        {
            if (spots.Count == 0)
            {
                return null;
            }
            List<Vertex> vertices = new List<Vertex>();
            for (int i = 0; i < spots.Count; i++)
            {
                vertices.Add(new Vertex(spots[i].pos, spots[i].uv));
            }
            return vertices;
        }


        protected bool CanAddSpot(SSpot spot)
        {
            // Rejects a point whose direction from the last spot matches the last segment or its
            // reverse within 0.001. Example: with spots (0,0,0) and (1,0,0), both (2,0,0) and
            // (0.5,0,0) are rejected.
            if (spots_.Count >= 2)
            {
                var vec0 = (spots_[spots_.Count - 1].pos - spots_[spots_.Count - 2].pos).normalized;
                var vec1 = (spot.pos - spots_[spots_.Count - 1].pos).normalized;
                if (Comparer.IsEquivalent(vec0, vec1, 0.001f)
                    || Comparer.IsEquivalent(vec0, -vec1, 0.001f))
                    return false;
            }
            if (spots_.Count >= 3)
            {
                // Returning to the first spot is refused here, and AddSpot turns that case into a
                // closing signal.
                if (Comparer.IsEquivalent(spots_[0].pos, spot.pos))
                    return false;
            }
            // No point may repeat any existing spot.
            for (int i = 0; i < spots_.Count; i++)
            {
                if (Comparer.IsEquivalent(spots_[i].pos, spot.pos))
                    return false;
            }
            return true;
        }
       
        protected bool AddSpot(SSpot spot)
        {
            if (!CanAddSpot(spot))
            {
                // A rejected spot still returns true in the closing case, so the caller goes on to
                // its commit check without adding a duplicate point.
                return spots_.Count >= 3 && Comparer.IsEquivalent(spots_[0].pos, spot.pos);
            }
            // Points drawn at or below floor level on a FLOOR-tagged polygon are lifted to 0.01.
            if (spot.pos.y <= delta && UModelerEditor.GetLastPolygonInfo != null && UModelerEditor.GetLastPolygonInfo.tag == "FLOOR")
            {
                spot.pos.y = delta;
            }
            Debug.LogError("AddSpot:" + spot.pos);
           
            spots_.Add(spot.Clone());
            return true;
        }
    };
}
