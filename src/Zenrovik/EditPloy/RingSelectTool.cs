/*
 * Expands the current selection into edge rings or quad rings, then returns to the default tool.
 * Selected edges are each grown into a ring of opposite edges through neighbouring quads. If no
 * edges are selected, two adjacent selected quads are grown into a strip of quads in both
 * directions. Other selections produce a warning dialog. All work happens inside Start, and the
 * tool runs in immediate mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy {
	[Tool(EToolGroup.Selection, true, "", displayName = "Ring",
	desc = "<b>Edge Ring</b> - Selects a sequence of edges that are not connected,"
	+" but on opposite sides to each other continuing along a face loop\n"
	+"<b>Quad Ring</b> - Lets you select polygons across a mesh without having"
	+" to select each polygon individually.\n\n"
	+"<b>Steps</b>\n"
	+"1. If you want Edge Rings select an edge using Edge tool. "
	+"If you want Quad Rings select two series quad polygons.\n"
	+"2. Select Ring Tool",
	docwebsite = "https://tooldocs.example/selectiontools.html#ring-tool",
	priority = 3)]
	public class RingSelectTool : BaseTool {
		public RingSelectTool() {
		}
		public override void Start() {
			base.Start();

			List<Edge> edge_list = EditPolyEx.SelectedElements.GetEdgeList();
			List<SimplePolygon> polygon_list = EditPolyEx.SelectedElements.GetPolygonList();

			if (edge_list != null) {
				// Each selected edge gets its own ring set, joined into the selection; duplicates
				// are removed afterwards since rings of different edges can overlap.
				for (int i = 0; i < edge_list.Count; i++) {
					ElementSet added_edges = ScriptableObject.CreateInstance<ElementSet>() as ElementSet;
					EdgeRingSelection(edge_list[i], added_edges);
					EditPolyEx.SelectedElements.Join(added_edges);
				}
				EditPolyEx.SelectedElements.RemoveDuplicatedEdges(false);
				EditPolyEx.SelectedElements.Compile();
			} else if (polygon_list != null) {
				// The quad checks use the first two selected polygons, while the ring is grown
				// from the last two in the list.
				if (polygon_list.Count >= 2) {
					if (polygon_list[0].IsQuad() && polygon_list[1].IsQuad()) {
						if (polygon_list[0].IsAdjacent(polygon_list[1])) {
							SimplePolygon polygon0 = polygon_list[polygon_list.Count-2];
							SimplePolygon polygon1 = polygon_list[polygon_list.Count-1];
							ElementSet added_quads = ScriptableObject.CreateInstance<ElementSet>() as ElementSet;
							QuadRingSelection(polygon0, polygon1, added_quads);
							// The second call repeats the walk with the pair swapped.
							QuadRingSelection(polygon1, polygon0, added_quads);
							EditPolyEx.SelectedElements.Join(added_quads);
							EditPolyEx.SelectedElements.RemoveDuplicatedPolygons();
							EditPolyEx.SelectedElements.Compile();
						} else {
							EditorUtil.WarningDialog("Hoop Selection : the two selected polygons have to be adjacent.");
						}
					} else {
						EditorUtil.WarningDialog("Hoop Selection : the two selected polygons have to be quad.");
					}
				} else {
					EditorUtil.WarningDialog("Hoop Selection : Two polygons have to be selected.");
				}
			} else {
				EditorUtil.WarningDialog("Hoop Selection : two polygons or edges have to be selected.");
			}

			// Reached on every path, including after a warning, so the tool never stays active.
			EditPolyEx.SwitchToolToDefault();
		}
		public override ToolMode GetToolMode()
		{
	        return ToolMode.ImmediateMode;
		}
        private void EdgeRingSelection(Edge edge, ElementSet added_edges) {
            added_edges.AddEdge(edge);
            // The reversed edge is how the polygon on the other side of the edge is found.
            Edge inverted_edge = edge.Clone().Invert();
            List<SimplePolygon> next_polygon_list = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(inverted_edge);
            if (next_polygon_list != null) {
                for (int i = 0; i < next_polygon_list.Count; i++) {
                    if (next_polygon_list[i].IsQuad()) {
                        Segment loop = next_polygon_list[i].Segments.GetOutsideLoop();
                        for (int j = 0; j < loop.vertices.Count; j++) {
                            // Locate the reversed edge in the quad's outer loop; the opposite side
                            // starts two vertices further on, e.g. matching v1→v2 gives v3→v0.
                            if (new Edge(loop.vertices[j].pos, loop.vertices[(j+1)%loop.vertices.Count].pos).IsEquivalent(inverted_edge)) {
                                Edge next_edge = new Edge(loop.vertices[(j+2)%loop.vertices.Count].pos, loop.vertices[(j+3)%loop.vertices.Count].pos);
                                // Recursion stops when the opposite edge is already in the set,
                                // which ends closed rings; depth grows with ring length.
                                if (!added_edges.ContainsEdge(next_edge)) {
                                    EdgeRingSelection(next_edge, added_edges);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        private void QuadRingSelection(SimplePolygon polygon0, SimplePolygon polygon1, ElementSet added_quads) {
            added_quads.AddPolygon(polygon0);
            added_quads.AddPolygon(polygon1);
            // Both polygons are added even if one is not a quad, but the walk stops there.
            if (!polygon0.IsQuad() || !polygon1.IsQuad()) {
                return;
            }
            List<Edge> edge_list = polygon0.FindSharedEdges(polygon1);
            // Only a pair sharing exactly one edge continues the strip.
            if (edge_list != null && edge_list.Count == 1) {
                Edge original_edge = LoopSelectTool.FindUnfoldestEdge(edge_list[0]);
                if (original_edge != null) {
	                List<SimplePolygon> next_polygons01 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(original_edge);
	                List<SimplePolygon> next_polygons10 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(original_edge.Clone().Invert());
	                // The walk continues only when exactly one polygon lies on each side of the
	                // found edge and neither is already in the set.
	                if (next_polygons01 != null && next_polygons01.Count == 1 &&
	                    next_polygons10 != null && next_polygons10.Count == 1 &&
	                    !added_quads.ContainsPolygon(next_polygons01[0]) &&
	                    !added_quads.ContainsPolygon(next_polygons10[0])) {
	                    QuadRingSelection(next_polygons01[0], next_polygons10[0], added_quads);
	                }
	            }
			}
        }
	}
}
