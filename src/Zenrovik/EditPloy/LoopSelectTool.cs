/*
 * Extends the selection once, when the tool starts, and then switches back to the default tool.
 * Two adjacent selected quads trigger a quad-loop walk. Otherwise selected edges trigger a
 * hole-outline pass, then edge-loop walks, and for a single edge whose loop adds nothing, a
 * fallback to that polygon's hole. EdgeLoopSelection advances recursively through
 * FindUnfoldestEdge until a position repeats or no continuation exists. QuadLoopSelection recurses
 * across opposite quad edges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(
        EToolGroup.Selection, true, "",
        displayName = "Loop",
        desc = "<b>Edge Loop</b> - Selects a loop of edges that are connected in a line end to end.\n" +
            "<b>Quad Loop</b> - Serial quad polygons across a mesh will be selected in a direction of the first two selected quad.\n" +
            "<b>Hole Selection</b> - If the selected edge is a part of a hole, all the edges of the holes will be selected.\n\n" +

            "<b>Steps</b>\n" +
            "1. Select an edge if you want Edge Loops or Hole Selection. Select two series quad polygons if you want Quad Loops.\n" +
            "2. Select Loop Tool.",
        docwebsite = "https://tooldocs.example/selectiontools.html#loop-tool", priority = 2
    )]
    public class LoopSelectTool : BaseTool
    {
        public LoopSelectTool() { }

        public override void Start()
        {
            base.Start();

            // Quad-Loop
            var polygons = EditPolyEx.SelectedElements.GetPolygonList();

            // Edge-Loop
            var edges = EditPolyEx.SelectedElements.GetEdgeList();

            // A non-null polygon list takes precedence; edges are considered only when it is null,
            // and a polygon list that fails the quad test changes nothing.
            if (polygons != null)
            {
                // The test uses the first two selected polygons, while the walk below starts from
                // the last two.
                if (polygons.Count >= 2 && polygons[0].IsQuad() && polygons[1].IsQuad() && polygons[0].IsAdjacent(polygons[1]))
                {
                    ElementSet loop_set = ScriptableObject.CreateInstance<ElementSet>();
                    var selected_polygon0 = polygons[polygons.Count - 2];
                    var selected_polygon1 = polygons[polygons.Count - 1];

                    // Walking once from each polygon of the pair extends the loop in both
                    // directions, since each call moves away from its second argument.
                    QuadLoopSelection(selected_polygon0, selected_polygon1, loop_set);
                    QuadLoopSelection(selected_polygon1, selected_polygon0, loop_set);

                    EditPolyEx.SelectedElements.Join(loop_set);
                    EditPolyEx.SelectedElements.RemoveDuplicatedPolygons();
                    EditPolyEx.SelectedElements.Compile();
                }
            }
            else if (edges != null)
            {
                ElementSet adjacent_edge_set = ScriptableObject.CreateInstance<ElementSet>();

                // Find and remove hole edges to approach Hole-Selection. The edges are only one in Hole-Selection.
                for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++)
                {
                    var polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
                    // For each hole boundary, both directions of each edge are compared with the
                    // selected edges.
                    if (polygon.HasHoles())
                    {
                        var holes = polygon.Segments.GetHolePolygons();
                        for (int j = 0; j < holes.Count; j++)
                        {
                            for (int k = 0; k < holes[j].GetEdgeCount(); k++)
                            {
                                var hole_edge = holes[j].GetPureEdge(k);
                                var hole_edge0 = EditorUtil.FindEquivalentEdge(hole_edge, edges);
                                var hole_edge1 = EditorUtil.FindEquivalentEdge(hole_edge.Invert(), edges);

                                // On a match, the whole hole outline is queued inverted, and the
                                // matching selected edges are removed so they get no loop walk;
                                // break ends the scan of that hole.
                                if (hole_edge0 != null || hole_edge1 != null)
                                {
                                    for (int m = 0; m < holes[j].GetEdgeCount(); m++)
                                    {
                                        adjacent_edge_set.AddEdge(holes[j].GetPureEdge(m).Invert());
                                    }
                                    edges.Remove(hole_edge0);
                                    edges.Remove(hole_edge1);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Selects all the remaining edges.
                if (edges.Count > 0)
                {
                    // The selection count before walking shows later whether the loop walks added
                    // anything.
                    var previous_count = EditPolyEx.SelectedElements.Count;
                    for (int i = 0; i < edges.Count; i++)
                    {
                        ElementSet loop_set = ScriptableObject.CreateInstance<ElementSet>();
                        EdgeLoopSelection(edges[i], loop_set);
                        // The second walk starts from the edge that continues from the reversed
                        // edge's end, so the loop grows backwards as well as forwards.
                        EdgeLoopSelection(FindUnfoldestEdge(edges[i].Clone().Invert()), loop_set);
                        EditPolyEx.SelectedElements.Join(loop_set);
                    }
                    EditPolyEx.SelectedElements.RemoveDuplicatedEdges(false);

                    // Selects hole edges in a polygon having one edge.
                    if (edges.Count == 1 && EditPolyEx.SelectedElements.Count == previous_count)
                    {
                        // Fallback for one selected edge that produced no growth. It is looked up
                        // in either direction; if exactly one polygon has it and one of its holes
                        // contains it, the selection is replaced by that hole's outline.
                        var polys = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edges[0]);
                        if (polys == null)
                        {
                            polys = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edges[0].Invert());
                        }
                        if (polys != null && polys.Count == 1)
                        {
                            var EdgeSelected = false;
                            for (int i = 0; i < polys[0].Segments.GetHoleCount(); i++)
                            {
                                var hole = polys[0].Segments.GetHole(i);
                                for (int j = 0; j < hole.vertices.Count; j++)
                                {
                                    if (new Edge(hole.vertices[j].pos, hole.vertices[(j + 1) % hole.vertices.Count].pos).IsEquivalent(edges[0]))
                                    {
                                        EditPolyEx.SelectedElements.Clear();
                                        for (int k = 0; k < hole.vertices.Count; k++)
                                        {
                                            // The index wraps with the modulo so the last vertex
                                            // connects back to the first and the outline closes.
                                            EditPolyEx.SelectedElements.AddEdge(new Edge(hole.vertices[k].pos, hole.vertices[(k + 1) % hole.vertices.Count].pos));
                                        }
                                        EdgeSelected = true;
                                        break;
                                    }
                                }

                                if (EdgeSelected)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Hole outlines found in the first pass are merged only after the loop walks.
                EditPolyEx.SelectedElements.Join(adjacent_edge_set);
                EditPolyEx.SelectedElements.Compile();
            }
            // The tool runs in ImmediateMode and never stays active; listeners are notified and
            // the default tool is restored.
            UModelerEditor.SendMessage(UModelerMessage.SelectedElements);
            EditPolyEx.SwitchToolToDefault();
        }

        public override ToolMode GetToolMode()
        {
            return ToolMode.ImmediateMode;
        }

        protected override void Cancel()
        {
            EditPolyEx.SwitchToolToDefault();
        }

        private void EdgeLoopSelection(Edge edge, ElementSet added_edges)
        {
            if (edge == null)
            {
                return;
            }
            // Computed before adding: if the end point is already in the set, the loop has closed
            // or reached an earlier part of the walk, so this edge is the last.
            var stop_selection = added_edges.HasPos(edge.p1);

            // The edge is skipped when its reverse is already present, so one edge is not stored
            // in both directions.
            if (!added_edges.ContainsEdge(edge.Clone().Invert()))
            {
                added_edges.AddEdge(edge);
            }

            // Stop selection
            if (stop_selection)
            {
                return;
            }

            EdgeLoopSelection(FindUnfoldestEdge(edge), added_edges);
        }

        /// <summary>
        /// Retrieves linear edges selecte the edge. Returns null if the pos of the edge is a vertex of a mirrored polygon or no edge found.
        /// </summary>
        static public Edge FindUnfoldestEdge(Edge edge)
        {
            // Returns the edge leaving edge.p1 that continues the line, or null when none is
            // found.
            var vertexDict = EditPolyEx.Context.VertexDict;

            Edge result = null;
            var vertexInfo = vertexDict.FindVertexByPos(edge.p1);
            var mirrored = false;
            // Any mirrored polygon around p1 ends the walk.
            for (int i = 0; i < vertexInfo.tokens.Count; i++)
            {
                if (MirrorHelper.IsMirrored(vertexInfo.tokens[i].polygon))
                {
                    mirrored = true; break;
                }
            }

            if (mirrored)
            {
                return null;
            }

            // polygons0 collects the faces bordering the incoming edge in either direction; if
            // none border it in its own direction, there is nothing to compare against.
            var polygons0 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edge);
            var polygons1 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edge.Clone().Invert());
            if (polygons0 == null)
            {
                return null;
            }
            if (polygons1 != null)
            {
                polygons0.AddRange(polygons1);
            }

            for (int i = 0; i < vertexInfo.tokens.Count; i++)
            {
                var processed = false;
                var polygon = vertexInfo.tokens[i].polygon;

                var edgeList1 = polygon.FindEdgesSharingPos(edge.p1);
                for (int j = 0; j < edgeList1.Count; j++)
                {
                    // Only edges leaving p1 are candidates; the incoming edge and others ending at
                    // p1 are skipped.
                    if (!Comparer.IsEquivalent(edge.p1, edgeList1[j].p1))
                    {
                        var polygons2 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edgeList1[j]);
                        var polygons3 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edgeList1[j].Clone().Invert());

                        // A candidate with no polygon in its own direction, such as a border edge,
                        // is returned immediately and ends both loops.
                        if (polygons2 == null)
                        {
                            processed = true;
                            result = edgeList1[j];
                            break;
                        }
                        // Otherwise a candidate is accepted only if it shares no face with the
                        // incoming edge; at a vertex joining four quads, only the edge straight
                        // across qualifies.
                        bool is_equal = true;
                        for (int k = 0; k < polygons0.Count; k++)
                        {
                            if (polygons2.Contains(polygons0[k]) || (polygons3 != null && polygons3.Contains(polygons0[k])))
                            {
                                is_equal = false;
                                break;
                            }
                        }
                        if (is_equal)
                        {
                            result = edgeList1[j];
                            break;
                        }
                    }

                }
                // Only the border case stops the outer loop; an accepted candidate breaks just the
                // inner loop, so a later token with a match replaces the result.
                if (processed) break;
            }
            return result;
        }

        private void QuadLoopSelection(SimplePolygon polygon0, SimplePolygon polygon1, ElementSet added_polygons)
        {
            // Both polygons are recorded before the quad check, so the pair is always selected
            // even when the walk cannot continue.
            added_polygons.AddPolygon(polygon0);
            added_polygons.AddPolygon(polygon1);
            if (!polygon0.IsQuad() || !polygon1.IsQuad())
            {
                return;
            }
            for (int i = 0; i < polygon0.GetEdgeCount(); i++)
            {
                var edge0 = polygon0.GetPureEdge(i);
                var selected = false;

                // Search two polygons sharing the same edge.
                var outside_loop = polygon1.Segments.GetOutsideLoop();
                for (int j = 0; j < outside_loop.vertices.Count; j++)
                {
                    // Finds the shared edge: polygon0's edge p0→p1 appears as p1→p0 in polygon1's
                    // outer loop, at vertices j and j+1.
                    if (Comparer.IsEquivalent(outside_loop.vertices[j].pos, edge0.p1) && Comparer.IsEquivalent(outside_loop.vertices[(j + 1) % outside_loop.vertices.Count].pos, edge0.p0))
                    {
                        // Example: if the shared edge is v0→v1 (j=0), the opposite side is v2→v3,
                        // queried as v3→v2, the direction in which the neighbour across it stores
                        // that edge.
                        var edge1 = new Edge(outside_loop.vertices[(j + 3) % outside_loop.vertices.Count].pos, outside_loop.vertices[(j + 2) % outside_loop.vertices.Count].pos);
                        var polygons0 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edge1);
                        // The walk continues only if exactly one neighbour is found, it is not
                        // mirrored, and it is not already added; the last check ends the recursion
                        // when a ring of quads closes.
                        if (polygons0 != null && polygons0.Count == 1 && !MirrorHelper.IsMirrored(polygons0[0]) && !added_polygons.ContainsPolygon(polygons0[0]))
                        {
                            QuadLoopSelection(polygon1, polygons0[0], added_polygons);
                        }
                        // Only the first shared edge is followed, so each call advances at most
                        // one step.
                        selected = true;
                        break;
                    }
                }
                if (selected)
                {
                    break;
                }
            }
        }
    };
}
