/*
 * Lets the user drag a diagonal on a plane and turns it into a closed stair-profile polygon,
 * previewed on canvas 1 of the editable mesh. A press fixes the first spot and the plane. Dragging
 * moves the second spot and rebuilds the preview through UpdateProfile, and release settles the
 * plane and moves to Done. Property edits regenerate the preview in AssignProperties. Done()
 * commits the preview as a registered 2D shape; it also runs at the start of the next press and on
 * End, while Cancel clears canvas 1. stage_ is the state shared by every handler and decides which
 * of them act.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool((EToolGroup.Drawing), true, desc = @"You can draw a stair profile on a plane.

<b>Interface</b>
• <b>LMB Drag</b> - Draws a stair profile
• <b>SPACE</b> - Confirmation
• <b>ESC</b> - Cancellation", docwebsite = "https://tooldocs.example/drawingtools.html#side-stair-tool", priority = 4)]
    public class SideStairTool : ShapeTool
    {
        /// <summary>
        /// Current step of the interaction; every input handler branches on it, and PutFirstPoint
        /// is the idle state the tool returns to after a commit, a cancel or a failed release.
        /// </summary>
        [SerializeField]
        ESideStairStage stage_;

        /// <summary>
        /// Spot captured on press; its plane seeds plane_, and its polygon, when present, supplies
        /// the new shape's flags, UVs and material info.
        /// </summary>
        [SerializeField]
        SSpot first_;

        /// <summary>
        /// Spot under the cursor while dragging and at release; it equals first_ right after the
        /// press.
        /// </summary>
        [SerializeField]
        SSpot second_;

        /// <summary>
        /// Plane the profile is built in; null until the first press and again after End, which
        /// makes OnPropertiesChanged do nothing.
        /// </summary>
        [SerializeField]
        PlaneEx plane_;

        /// <summary>
        /// Closing corner of the profile in world space, used by GetRulerEdges; it is set to
        /// first_.pos on press until UpdateProfile finds the real corner.
        /// </summary>
        UnityEngine.Vector3 intersection_;

        /// <summary>
        /// Points of the chosen outline; it refers to one of the candidates_ lists, so appending
        /// the closing corner changes that list until the next rebuild clears it.
        /// </summary>
        List<UnityEngine.Vector3>   selected_;

        /// <summary>
        /// Two stair outlines in world space, rebuilt on every UpdateProfile: index 0 moves along
        /// the plane's local up before local right at each step, index 1 the other way round; the
        /// flip property picks one.
        /// </summary>
        List<UnityEngine.Vector3>[] candidates_ = new List<UnityEngine.Vector3>[2] { new List<UnityEngine.Vector3>(), new List<UnityEngine.Vector3>()};

        public SideStairTool()
        {
        }

        public void OnEnable()
        {
            // Binds SideStairToolProperties, which supplies rise and flip to UpdateProfile.
            SetProperties(typeof(SideStairToolProperties));
        }

        public override List<RulerEdge> GetRulerEdges()
        {
            // Rulers exist only once a second spot exists; in PutSecondPoint before any profile is
            // built, intersection_ still equals first_.pos, so one edge has zero length and one
            // repeats the diagonal.
            if (stage_ == ESideStairStage.Done ||
                stage_ == ESideStairStage.AssignProperties ||
                stage_ == ESideStairStage.PutSecondPoint)
            {
                // Orange diagonal between the two spots, plus the two edges from the closing
                // corner to each spot.
                var list = new List<RulerEdge>();
                list.Add(new RulerEdge(first_.pos, second_.pos, ColorSet.orange));
                list.Add(new RulerEdge(intersection_, first_.pos));
                list.Add(new RulerEdge(intersection_, second_.pos));
                return list;
            }

            return null;
        }

        public override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            // Without a plane there is nothing to rebuild.
            if (plane_ == null)
            {
                return;
            }

            // Only a finished, uncommitted profile is regenerated; switching to AssignProperties
            // makes Done() record its own undo step, because these edits happen after the press
            // that recorded the last one.
            if (stage_ == ESideStairStage.Done ||
                stage_ == ESideStairStage.AssignProperties)
            {
                stage_ = ESideStairStage.AssignProperties;

                UpdateProfile();
            }
        }

        public override void Start()
        {
            base.Start();
            stage_ = ESideStairStage.PutFirstPoint;
        }

        public override void End()
        {
            // Commits any finished profile before clearing the plane and stage, so switching tools
            // keeps it.
            Done();
            plane_ = null;
            stage_ = ESideStairStage.PutFirstPoint;
            base.End();
        }

        protected override void Cancel()
        {
            // While a preview may exist on canvas 1, cancel discards it and recompiles; only a
            // cancel with nothing in progress leaves the tool.
            if (stage_ == ESideStairStage.PutSecondPoint ||
                stage_ == ESideStairStage.Done ||
                stage_ == ESideStairStage.AssignProperties)
            {
                EditPolyEx.Context.EditableMesh.Clear(1);
                EditPolyEx.Context.CompileAll();
                stage_ = ESideStairStage.PutFirstPoint;
                return;
            }

            if (stage_ == ESideStairStage.PutFirstPoint)
            {
                EditPolyEx.SwitchToolToDefault();
            }
        }

        protected override void Done()
        {
            if (stage_ == ESideStairStage.Done ||
                stage_ == ESideStairStage.AssignProperties)
            {
                // A profile reshaped by property edits gets its own undo record; one drawn by drag
                // is covered by the record made on press.
                if (stage_ == ESideStairStage.AssignProperties)
                {
                    EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
                }
                // Commits the preview shape; resetting the stage afterwards stops a second call
                // from committing it again.
                Register2DShape();
                stage_ = ESideStairStage.PutFirstPoint;
            }
        }

        public override void OnLMBDown()
        {
            // Commits a pending profile first, so a new press starts a new shape instead of
            // replacing the preview.
            Done();

            // Snaps the cursor to the polygon under the mouse so the first spot carries that
            // polygon's plane.
            UpdateCursor(ECursorUpdate.OnPolygon);

            if (stage_ == ESideStairStage.PutFirstPoint)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
                stage_ = ESideStairStage.PutSecondPoint;
                // Both spots start at the press position, so rulers and profile stay degenerate
                // until the drag moves second_.
                first_ = second_ = cursor_.Clone();

                intersection_ = first_.pos;
                plane_ = first_.plane;
            }
        }

        public override void OnLMBUp()
        {
            if (stage_ == ESideStairStage.PutSecondPoint)
            {
                second_ = cursor_.Clone();

                // A click without movement gives no diagonal, so the tool returns to idle without
                // building anything.
                if (Comparer.IsEquivalent(first_.pos, second_.pos))
                {
                    stage_ = ESideStairStage.PutFirstPoint;
                    return;
                }

                // The plane is recomputed from both points on release; if none is found the
                // preview is discarded and the stage returns to PutFirstPoint.
                plane_ = FindBestPlane(first_, second_);
                if (plane_ != null)
                {
                    stage_ = ESideStairStage.Done;

                    UpdateProfile();
                }
                else
                {
                    // Drops whatever the drag previewed on canvas 1.
                    EditPolyEx.Context.EditableMesh.Clear(1);
                    EditPolyEx.Context.CompileAll();
                    stage_ = ESideStairStage.PutFirstPoint;
                }
            }
        }

        public override void OnMouseMove()
        {
            base.OnMouseMove();

            // During a drag OnMouseDrag positions the cursor, so hovering only updates it in the
            // other stages.
            if (stage_ == ESideStairStage.PutFirstPoint
                || stage_ == ESideStairStage.Done || stage_ == ESideStairStage.AssignProperties)
            {
                UpdateCursor(ECursorUpdate.OnPolygon);
            }
        }

        public override void OnMouseDrag()
        {
            if (stage_ == ESideStairStage.PutSecondPoint)
            {
                bool done = false;
                // When the press was on an edge, the cursor may land on a neighbouring polygon; it
                // is accepted only if its plane passes within 0.0001 of the first spot, and that
                // plane then becomes the drawing plane.
                if (first_.IsOnEdge())
                {
                    UpdateCursor(ECursorUpdate.OnPolygon, 0);
                    if (cursor_.Polygon != null && Mathf.Abs(cursor_.plane.GetDistanceToPoint(first_.pos)) < 0.0001f)
                    {
                        plane_ = cursor_.plane;
                        second_ = cursor_.Clone();
                        done = true;
                    }
                }

                // Otherwise the cursor is projected onto the current plane so the second spot
                // stays coplanar with the first.
                if (!done)
                {
                    cursor_.plane = plane_;
                    UpdateCursor(ECursorUpdate.OnPlane, 0);
                    second_ = cursor_.Clone();
                }

                UpdateProfile();
            }
        }

        public override void Display()
        {
            // The blue guide line follows the live cursor only while dragging.
            DrawCursor(GetSpotColor(ref cursor_));

            DrawingUtil.SetColor(Color.blue);
            if (stage_ == ESideStairStage.PutSecondPoint)
            {
                DrawingUtil.DrawLine(first_.pos, cursor_.pos);
            }
        }

        public override bool ShouldUpdatePivot()
        {
            // The pivot only updates while idle, so it stays fixed while a profile is drawn or
            // waits for commit.
            return base.ShouldUpdatePivot() && stage_ == ESideStairStage.PutFirstPoint;
        }

        /// <summary>
        /// Rebuilds the preview: computes a stepped outline between the spots in plane coordinates,
        /// closes it with one corner and writes it as a single polygon to canvas 1.
        /// </summary>
        void UpdateProfile()
        {
            var properties = Properties<SideStairToolProperties>();

            var localFirst = plane_.ToPlaneCoord(first_.pos);
            var localSecond = plane_.ToPlaneCoord(second_.pos);
            // Orders the endpoints so localFirst has the lower y; the outline then runs from low y
            // to high y whatever the drag direction.
            if (localFirst.y > localSecond.y)
            {
                MathUtil.Swap(ref localFirst, ref localSecond);
            }

            // If vertical edge is closer to y-axis than x-axis, swap horizontal axis with vertical
            var worldDir1 = EditPolyEx.Context.LocalToWorldMatrix * plane_.FromPlaneCoord(Vector2.right);
            var worldDir2 = EditPolyEx.Context.LocalToWorldMatrix * plane_.FromPlaneCoord(Vector2.up);
            // swapAxis is 0 when the plane's local x points closer to world up than local y, so
            // indexing with it reads the more vertical coordinate.
            var swapAxis = Mathf.Abs(Vector3.Dot(Vector3.up, worldDir1)) > Mathf.Abs(Vector3.Dot(Vector3.up, worldDir2)) ? 0 : 1;

            float verticalRange = Mathf.Abs(localSecond[swapAxis] - localFirst[swapAxis]);
            float profileDist = Vector2.Distance(localFirst, localSecond);
            // Whole rises that fit in the vertical span, truncated: a span of 1.0 with rise 0.33
            // gives 3.
            var steps = (int)(verticalRange / properties.rise);

            var dirLocal = (localSecond - localFirst).normalized;
            // Part of the diagonal that covers steps*rise of vertical span; in that example it is
            // 0.99/1.0 of the diagonal, so newSecond stops 0.01 short of localSecond vertically.
            var down = dirLocal * (properties.rise * profileDist / verticalRange) * steps;
            var newSecond = localFirst + down;
            var diff = newSecond - localFirst;

            // If that partial diagonal is nearly parallel to a local axis, the whole diagonal is
            // divided instead.
            if (Mathf.Abs(diff.x) < 0.0001f || Mathf.Abs(diff.y) < 0.0001f)
            {
                diff = localSecond - localFirst;
            }

            var delta = diff / (float)steps;

            var axisV = Vector2.up;
            var axisH = Vector2.right;

            // When the whole rises end exactly on localSecond, one step fewer is taken so that the
            // final clamped step does not come out with zero length.
            if (Comparer.IsEquivalent(newSecond, localSecond))
            {
                steps--;
            }

            // The second pass runs after axisV and axisH are swapped, so each corner lands at
            // (current.x, begin.y) instead of (begin.x, current.y).
            for (int i = 0; i < 2; ++i)
            {
                var begin = localFirst;
                var current = begin;
                candidates_[i].Clear();
                candidates_[i].Add(plane_.FromPlaneCoord(begin));
                for (int k = 0; k <= steps; ++k)
                {
                    current += delta;

                    // The last step is clamped to the exact endpoint, which absorbs the leftover
                    // from truncating steps, like the 0.01 in the example above.
                    if (k == steps)
                    {
                        current = localSecond;
                    }

                    // Each step's corner is where the line through the previous point along axisV
                    // meets the line through the new point along axisH.
                    var line1 = new Line2D(begin, begin + axisV);
                    var line2 = new Line2D(current, current + axisH);

                    Vector2 intersection;
                    // Parallel lines give no corner, and the outline stops at the steps built so
                    // far.
                    if (!line1.Intersect(line2, out intersection))
                    {
                        break;
                    }

                    // Each step adds two points, its corner and its end.
                    candidates_[i].Add(plane_.FromPlaneCoord(intersection));
                    candidates_[i].Add(plane_.FromPlaneCoord(current));

                    begin = current;
                }

                MathUtil.Swap(ref axisH, ref axisV);
                // Forces the last point onto localSecond, also when a break left the outline
                // short.
                candidates_[i][candidates_[i].Count - 1] = plane_.FromPlaneCoord(localSecond);
            }

            selected_ = candidates_[properties.flip ? 1 : 0];
            // FindProfileIntersection reads the first three and last three points, so shorter
            // outlines build nothing.
            if (selected_ == null || selected_.Count < 3)
            {
                return;
            }

            // The preview is cleared and refilled on canvas 1 alone at each rebuild.
            using (new CanvasReconstructor())
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;
                EditPolyEx.Context.EditableMesh.Clear(EditPolyEx.Context.EditableMesh.Canvas);

                Vector2 intersection;
                if (FindProfileIntersection(out intersection))
                {
                    // The closing corner is stored for the rulers and appended as the final
                    // vertex, turning the stair line into a closed polygon.
                    intersection_ = plane_.FromPlaneCoord(intersection);
                    selected_.Add(plane_.FromPlaneCoord(intersection));

                    var shape = new SimplePolygon(selected_, plane_, false, first_.Polygon != null ? first_.Polygon.Flags : default(EPolygonFlag));
                    // Makes the winding match plane_ so the face points the same way as the
                    // surface it was drawn on.
                    if (!shape.GetComputedPlane().IsTowardSameDirection(plane_))
                    {
                        shape.Invert();
                    }
                    shape.Plane = plane_;

                    // For an unwrapped shape, each vertex takes the UV interpolated from the first
                    // spot's polygon at that position.
                    if (shape.IsUnwrapped())
                    {
                        for (int i = 0; i < shape.GetVertexCount(); ++i)
                        {
                            shape.GetVertex(i).uv = first_.Polygon.FindInterpolatedUV(shape.GetVertex(i).pos);
                        }
                    }

                    shape.AssignMatUVInfo(first_.Polygon);

                    EditPolyEx.Context.EditableMesh.AddPolygon(shape);
                    // Only canvas 1 is recompiled to show the preview.
                    EditPolyEx.Context.CompileModel(1);
                }
            }
        }

        /// <summary>
        /// Finds the corner that closes the outline. One line runs through the first point parallel
        /// to the segment from p2 to p1, the other through the last point parallel to the segment
        /// from p3 to p4. For candidate 0, l0 runs along local x and l1 along local y, so the
        /// corner is (last.x, first.y). Returns false if the lines are parallel.
        /// </summary>
        bool FindProfileIntersection(out Vector2 intersection)
        {
            var p0 = plane_.ToPlaneCoord(selected_[0]);
            var p1 = plane_.ToPlaneCoord(selected_[1]);
            var p2 = plane_.ToPlaneCoord(selected_[2]);

            var p3 = plane_.ToPlaneCoord(selected_[selected_.Count-3]);
            var p4 = plane_.ToPlaneCoord(selected_[selected_.Count-2]);
            var p5 = plane_.ToPlaneCoord(selected_[selected_.Count-1]);

            var l0 = new Line2D(p0, p0 + (p1 - p2));
            var l1 = new Line2D(p5, p5 + (p4 - p3));

            return l0.Intersect(l1, out intersection);
        }
    }

    /// <summary>
    /// Settings read by UpdateProfile on each rebuild.
    /// </summary>
    class SideStairToolProperties : BaseToolProperties
    {
        /// <summary>
        /// True selects candidates_[1], the outline built with swapped axes.
        /// </summary>
        [Tooltip("Flips the drawn stair profile.")]
        public bool flip;

        /// <summary>
        /// Vertical step height in plane units; OnValidate keeps it at 0.05 or more, which bounds
        /// the step count: a 1.0 span gives at most 20 steps.
        /// </summary>
        [Tooltip("Distance between two treads.")]
        public float rise = 0.33f;

        public override void OnValidate()
        {
            rise = Mathf.Max(rise, 0.05f);
            base.OnValidate();
        }
    }
}
