/*
 * Merges geometry in one of three ways, chosen by the selection when the tool starts: several
 * selected objects are merged into one, selected polygons are united, or selected vertex positions
 * collapse into one survivor per group. Start reads the polygon selection and tool mode, then
 * picks a branch. Outside edit mode it reports the new selection and returns to the default tool.
 * In edit mode the user first picks vertices, then Done or the inspector button runs Combine,
 * which records undo and merges. FindSelectedPositionGroups splits the selection into groups, and
 * CombineVertices moves every polygon token at each group position onto one merge position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	// A class that defines the combine tool.
	// cpp_modeler : class CCombineTool
	[Tool(
		EToolGroup.Remove, true, "",
		multipleSelection = true,
		desc =
		"<b>Combine Vertices Tool</b>\n" +
		"Merges all the selected vertices in one unique one." +
		"The location of the surviving vertex can be chosen before executing this tool." +
		"\n<b>Note</b>\n" +
		"If you select Combine Tool with no selected vertices, you will enter Combine Vertex mode." +
		"In this mode you can selected vertices and set up some options and combine them." +
		"However, if you click on Combine button with some vertices selected, the combine action will happen immediately." +
		"\n<b>Interface</b>\n" +
		"• <b>SPACE</b> Combines the selected vertices.\n" +
		"\n<b>Combine Polygon Tool</b>\n" +
		"Merges adjacent and coplanar polygons into a polygon " +
		"by selecting several polygons and clicking on Combine button." +
		"\n\n<b>Combine Object Tool</b>\n" +
		"Combines the selected game objects with UModeler component to be an object " +
		"by selecting several game objects and clicking on Combine button.",
		docwebsite = "https://docs.example/removetools.html#combine-vertices-tool",
		priority = 6
	)]
	public class CombineTool : SelectTool
	{

		public CombineTool() : base(EElementType.Vertex)
		{
		}

		public void OnEnable()
		{
			// Only the no-validate properties object is set here, and CombineVertices reads
			// collapse and combineType from it.
			SetProperties(null, typeof(CombineToolPropertiesNoValidate));
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Returning null means this tool supplies no ruler edges.
			return null;
		}

		protected override void Cancel()
		{
			// Cancelling returns to the default tool without merging anything.
			EditPolyEx.SwitchToolToDefault();
		}

		protected override void Done()
		{
			// Done runs the same undo-recorded merge as the inspector button.
			Combine();
		}

		public override void Start()
		{
			// Both values are read before base.Start runs, so the branch choice and the final mode
			// check use the state as it was on entry.
			List<SimplePolygon> selected_polygon_list = EditPolyEx.SelectedElements.GetPolygonList();
			bool is_edit_mode = GetToolMode() == ToolMode.EditMode;

			base.Start();

			// Object combining takes priority over polygon and vertex selections; afterwards the
			// current tool id is set to invalidID.
			if (EditPolyEx.MultipleObjSelection)
			{
				CombineObjects();
				UModelerSettings.CurrentToolID = ToolIdentifier.invalidID;
			}
			else if (selected_polygon_list != null)
			{
				// A non-null polygon list goes to CombinePolygons, and the whole context is
				// recompiled because polygons were removed and added.
				CombinePolygons(selected_polygon_list);
				EditPolyEx.Context.CompileAll();
			}
			else if (EditPolyEx.SelectedElements.Count > 0)
			{
				CombineVertices();
			}

			// In the immediate modes the action is one-shot: listeners are told the selection
			// changed and the default tool returns. In edit mode the tool stays active so vertices
			// can be picked, and only the gizmo is destroyed.
			if (!is_edit_mode)
			{
				UModelerEditor.SendMessage(UModelerMessage.SelectedElements);
				EditPolyEx.SwitchToolToDefault();
			}
			else
			{
				GizmoHandler.Destroy();
			}

		}

		/// <summary>
		/// Multiple object selection gives ImmediateModeNoUndoRecord, and CombineObjects opens its
		/// own undo group. Any selected element gives ImmediateMode. With nothing selected,
		/// EditMode waits for a selection.
		/// </summary>
		public override ToolMode GetToolMode()
		{
			if (EditPolyEx.MultipleObjSelection)
			{
				return ToolMode.ImmediateModeNoUndoRecord;
			}
			else
			{
				// Changing target polygons immediately
				if (EditPolyEx.SelectedElements.Count > 0)
					return ToolMode.ImmediateMode;
				// Wait until a user makes polygon selection
				else
					return ToolMode.EditMode;
			}
		}

		/// <summary>
		/// Records the context's editable poly for undo, then passes CombineModelers to
		/// ObjectCombinerTemplate.Combine as its combiner callback, and closes the undo group once
		/// that returns.
		/// </summary>
		void CombineObjects()
		{
			EditorUndo.StartRecordingUndo("UModeler : Object Combine");
			EditorUndo.Record(EditPolyEx.Context.editablePoly, "UModeler");
			ObjectCombinerTemplate.Combine(new ObjectCombinerTemplate.Combiner(CombineModelers));
			EditorUndo.FinishRecordingUndo();
		}

		void CombineModelers(EditablePoly base_modeler, EditablePoly modeler)
		{
			// Maps each material index of modeler to an index in base_modeler's list, reusing an
			// equal material or appending a new one. Example: base has [A, B] and modeler has [B,
			// C]; the table becomes 0→1 and 1→2, and base grows to [A, B, C].
			SortedDictionary<int, int> added_mat_table = new SortedDictionary<int, int>();
			for (int m = 0; m < modeler.materials.Count; m++)
			{
				Material mat = modeler.materials[m];
				bool added = false;
				for (int bm = 0; bm < base_modeler.materials.Count; bm++)
				{
					Material base_mat = base_modeler.materials[bm];
					if (mat == base_mat)
					{
						added_mat_table.Add(m, bm);
						added = true;
						break;
					}
				}

				if (!added)
				{
					base_modeler.materials.Add(mat);
					added_mat_table.Add(m, base_modeler.materials.Count - 1);
				}
			}

			// Makes base_modeler the active object before its mesh receives the polygons.
			EditablePoly.ActiveObj = base_modeler;

			for (int p = 0; p < modeler.EditableMesh.GetPolygonCount(); p++)
			{
				// Each polygon is cloned and moved from modeler's local space through world space
				// into base_modeler's local space. It then takes the merged material index; the
				// lookup throws if its MatID is not below modeler.materials.Count.
				SimplePolygon polygon = modeler.EditableMesh.GetPolygon(p).Clone() as SimplePolygon;
				polygon.Transform(base_modeler.transform.worldToLocalMatrix * modeler.transform.localToWorldMatrix);
				polygon.MatID = added_mat_table[polygon.MatID];
				base_modeler.EditableMesh.AddPurePolygon(polygon);
			}
		}

		public static void CombinePolygons(List<SimplePolygon> selectedPolygons)
		{
			// A null list switches back to the default tool and changes nothing.
			if (selectedPolygons == null)
			{
				EditPolyEx.SwitchToolToDefault();
				return;
			}
			List<SimplePolygon> newPolygonList = new List<SimplePolygon>();
			List<SimplePolygon> tempPolygonList = EditorUtil.ClonePolygonList(selectedPolygons);

			// The first pass always runs when the selection is non-empty, because newPolygonList
			// starts empty. Passes repeat until one pass leaves the polygon count unchanged. Each
			// pass keeps a polygon only if it does not intersect a result already kept, and unites
			// it with every other polygon that touches or overlaps it.
			while (newPolygonList.Count != tempPolygonList.Count)
			{
				newPolygonList = tempPolygonList;
				tempPolygonList = new List<SimplePolygon>();

				for (int i = 0; i < newPolygonList.Count; i++)
				{
					bool skip_processing = false;
					for (int t = 0; t < tempPolygonList.Count; t++)
					{
						// A polygon already absorbed into an earlier result intersects that
						// result, so it is skipped rather than added a second time.
						if (SimplePolygon.IntersectionTest(tempPolygonList[t], newPolygonList[i]) == EIntersection.Intersection)
						{
							skip_processing = true;
							break;
						}
					}

					if (skip_processing)
						continue;

					SimplePolygon result = newPolygonList[i];
					for (int j = 0; j < newPolygonList.Count; j++)
					{
						if (i == j) continue;
						// Anything other than NoIntersection is united into result, so touching
						// polygons merge as well as overlapping ones.
						if (SimplePolygon.IntersectionTest(result, newPolygonList[j]) != EIntersection.NoIntersection)
						{
							result.Unite(newPolygonList[j]);
						}
					}

					tempPolygonList.Add(result);
				}
			}

			//
			// Update model
			//
			for (int i = 0; i < selectedPolygons.Count; i++)
			{
				// The original selected polygons are removed from the mesh, not the clones. The
				// merged clones are then added and become the new selection.
				EditPolyEx.Context.EditableMesh.RemovePolygon(selectedPolygons[i]);
			}

			EditPolyEx.SelectedElements.Clear();

			for (int i = 0; i < tempPolygonList.Count; i++)
			{
				EditPolyEx.Context.EditableMesh.AddPolygon(tempPolygonList[i]);
			}

			EditPolyEx.SelectedElements.SetPolygons(tempPolygonList);
		}

		void CombineVertices()
		{
			// There is one merge per group; with collapse off there is a single group holding all
			// the selected positions.
			List<List<Vector3>> groups = FindSelectedPositionGroups(PropertiesNoValidate<CombineToolPropertiesNoValidate>().collapse);
			// The selection is cleared first because each per-group merge adds its surviving
			// vertex to the selection.
			EditPolyEx.SelectedElements.Clear();

			// A null groups, meaning nothing usable was selected, skips merging but still
			// recompiles.
			for (int i = 0; groups != null && i < groups.Count; i++)
			{
				CombineVertices(groups[i], PropertiesNoValidate<CombineToolPropertiesNoValidate>().combineType);
			}

			EditPolyEx.Context.CompileAll();
		}

		public static void CombineVertices(List<Vector3> positions, EVertexCombineType merge_type)
		{
			VertexDict vertex_dict = EditPolyEx.Context.VertexDict;
			// The merge position defaults to the last position; First uses the first one and
			// Center the average. Example: positions (0,0,0), (2,0,0) and (4,0,0) give (4,0,0) by
			// default, (0,0,0) for First and (2,0,0) for Center.
			Vector3 merge_position = positions[positions.Count - 1];
			if (merge_type == EVertexCombineType.First)
			{
				merge_position = positions[0];
			}
			else if (merge_type == EVertexCombineType.Center)
			{
				merge_position = EditorUtil.ComputeAveragePos(positions);
			}

			HashSet<SimplePolygon> modified_polygons = new HashSet<SimplePolygon>();
			for (int i = 0; i < positions.Count; i++)
			{
				Vector3 pos = positions[i];
				// Positions already equivalent to the merge position are not moved. For each other
				// position, every token of the vertex found there is moved and its polygon noted.
				if (!Comparer.IsEquivalent(merge_position, positions[i]))
				{
					VertexInfo info = vertex_dict.FindVertexByPos(pos);
					for (int t = 0; info != null && t < info.tokens.Count; t++)
					{
						info.tokens[t].position = merge_position;
						modified_polygons.Add(info.tokens[t].polygon);
					}
				}
			}

			// Each changed polygon is optimized and its plane recomputed. When no plane can be
			// computed and the polygon is not valid, it is removed from the mesh.
			foreach (var p in modified_polygons)
			{
				p.Optimize();
				PlaneEx plane = p.GetComputedPlane();
				if (plane != null)
				{
					p.Plane = plane;
				}
				else if (!p.IsValid())
				{
					// Delete the polygon if it is NG.
					EditPolyEx.Context.EditableMesh.RemovePolygon(p);
				}
			}

			// The survivor is added to the selection, and the mesh cache is invalidated after all
			// token positions have changed.
			EditPolyEx.SelectedElements.AddVertex(new Vertex(merge_position));
			EditPolyEx.Context.EditableMesh.InvalidateCache();
		}

		/// <summary>
		/// Grouping is greedy. Each position joins the first group holding a position it shares a
		/// polygon edge with. That edge is found through the vertex dictionary's tokens and their
		/// polygons' edges at that position. Otherwise the position starts a new group. Groups are
		/// never merged later, so a position linking two groups joins only the first.
		/// </summary>
		static List<List<Vector3>> GroupPositionsIntoIslands(List<Vector3> positions)
		{
			List<List<Vector3>> groups = new List<List<Vector3>>();
			for (int i = 0; i < positions.Count; i++)
			{
				bool found = false;
				foreach (var pos_list in groups)
				{
					for (int j = 0; !found && j < pos_list.Count; j++)
					{
						VertexInfo vert_info = EditPolyEx.Context.VertexDict.FindVertexByPos(pos_list[j]);
						for (int k = 0; !found && k < vert_info.tokens.Count; k++)
						{
							List<Edge> shared_edges = vert_info.tokens[k].polygon.FindEdgesSharingPos(pos_list[j]);
							for (int m = 0; !found && m < shared_edges.Count; m++)
							{
								if (Comparer.IsEquivalent(positions[i], shared_edges[m].p0) ||
									Comparer.IsEquivalent(positions[i], shared_edges[m].p1))
								{
									pos_list.Add(positions[i]);
									found = true;
								}
							}
						}
					}
					if (found) break;
				}

				if (!found)
				{
					groups.Add(new List<Vector3>() { positions[i] });
				}
			}

			return groups;
		}

		// Returns index of "false" element in checked_list
		static int FindEntryIndex(bool[] checked_list)
		{
			for (int i = 0; i < checked_list.Length; i++)
			{
				// found?
				if (!checked_list[i])
					return i;
			}
			// -1 means every edge is grouped, which ends the outer loop in
			// FindConnectedEdgeGrouops.
			return -1;
		}

		static List<List<Edge>> FindConnectedEdgeGrouops(List<Edge> edges)
		{
			// Builds chains of connected edges. Each chain starts at the first unchecked edge,
			// then takes one unchecked edge at a time, in either direction. The edge is appended
			// when its start meets a chain edge's end, and inserted at the front when its end
			// meets a chain edge's start. A chain is finished when a full scan attaches nothing.
			List<List<Edge>> grouping_list = new List<List<Edge>>();

			bool[] checked_list = new bool[edges.Count];
			for (int i = 0; i < edges.Count; i++)
				checked_list[i] = false;

			int entry_index;
			while ((entry_index = FindEntryIndex(checked_list)) != -1)
			{
				List<Edge> group = new List<Edge>();
				group.Add(edges[entry_index]);
				checked_list[entry_index] = true;

				bool modified = true;

				while (modified)
				{
					modified = false;

					for (int i = 0; !modified && i < edges.Count; i++)
					{
						if (checked_list[i]) continue;

						// Testing an inverted copy as well lets edges of opposite direction join
						// the chain.
						Edge invert_edge = edges[i].Clone().Invert();
						Edge[] test_edges = new Edge[] { edges[i], invert_edge };

						for (int j = 0; !modified && j < group.Count; j++)
						{
							for (int k = 0; k < 2; k++)
							{

								bool p1 = Comparer.IsEquivalent(group[j].p1, test_edges[k].p0);
								bool p0 = Comparer.IsEquivalent(group[j].p0, test_edges[k].p1);
								// Exactly one end must match. An edge that meets a chain edge at
								// both ends, such as its own reverse, is rejected for that chain
								// edge.
								if (p1 != p0)
								{
									if (p1 || p0)
									{
										if (p1) group.Add(test_edges[k]);
										else group.Insert(0, test_edges[k]);
										checked_list[i] = true;
										modified = true;
										break;
									}
								}
							}
						}

					}
				}

				grouping_list.Add(group);
			}

			return grouping_list;
		}

		static List<List<Vector3>> GroupEdgesIntoIslands(List<Edge> edges)
		{
			// Flattens each edge chain into its distinct endpoint positions in first-seen order,
			// one position list per chain.
			List<List<Edge>> smooth_group_list = FindConnectedEdgeGrouops(edges);
			List<List<Vector3>> group_list = new List<List<Vector3>>();
			for (int i = 0; i < smooth_group_list.Count; i++)
			{
				List<Vector3> tmp_list = new List<Vector3>();
				for (int j = 0; j < smooth_group_list[i].Count; j++)
				{
					for (int k = 0; k < 2; k++)
					{
						if (!tmp_list.Contains(smooth_group_list[i][j][k]))
							tmp_list.Add(smooth_group_list[i][j][k]);
					}
				}
				group_list.Add(tmp_list);
			}
			return group_list;
		}

		/// <summary>
		/// Returns a list of island.
		/// </summary>
		public static List<List<Vector3>> FindSelectedPositionGroups(bool collapse)
		{
			List<List<Vector3>> groups = null;
			// A vertex selection wins over an edge selection; with neither, groups stays null.
			List<Vertex> vertices = EditPolyEx.SelectedElements.GetVertexList();
			List<Edge> edges = EditPolyEx.SelectedElements.GetEdgeList();

			if (vertices != null)
			{
				// Duplicate positions are dropped, and an empty result returns null.
				List<Vector3> positions = new List<Vector3>();
				for (int i = 0; i < vertices.Count; i++)
					if (!positions.Contains(vertices[i].pos))
						positions.Add(vertices[i].pos);

				// Nothing to do with
				if (positions.Count == 0)
					return null;

				// Without collapse every position forms one group, so all of them merge to a
				// single vertex. With collapse, each connected island merges separately.
				if (!collapse)
				{
					groups = new List<List<Vector3>>();
					groups.Add(positions);
				}
				else
				{
					groups = GroupPositionsIntoIslands(positions);
				}
			}
			else if (edges != null)
			{
				if (!collapse)
				{
					List<Vector3> positions = new List<Vector3>();
					for (int i = 0; i < edges.Count; i++)
					{
						for (int j = 0; j < 2; j++)
						{
							if (!positions.Contains(edges[i][j]))
								positions.Add(edges[i][j]);
						}
					}
					groups = new List<List<Vector3>>();
					groups.Add(positions);
				}
				else
				{
					// 同値なものをリストアップ
					List<Edge> edges0 = new List<Edge>();
					// Copies the edge list, then clears it and refills it with edges not
					// equivalent, in either direction, to an edge already kept.
					for (int i = 0; i < edges.Count; i++)
						edges0.Add(edges[i]);

					// リセット
					edges.Clear();
					for (int i = 0; i < edges0.Count; i++)
					{
						Edge edge = edges0[i];
						Edge rev_edge = edge.Clone().Invert();
						bool appended = false;
						for (int t = 0; t < edges.Count; t++)
						{
							Edge edge_2 = edges[t];
							if (edge.IsEquivalent(edge_2) || rev_edge.IsEquivalent(edge_2))
							{
								appended = true;
							}
						}

						if (!appended)
							edges.Add(edges0[i]);
					}
					// The deduplicated edges are chained, and each chain's endpoints form one
					// island.
					groups = GroupEdgesIntoIslands(edges);
				}
			}

			return groups;
		}

		public override bool OnInspectorGUI(bool display = true)
		{
			// With display false nothing is drawn. The button runs the same Combine as Done, and
			// true is returned in both cases.
			if (!display)
				return true;

			if (GUILayout.Button(new GUIContent("Combine Vertices", EditorUtil.MakeTooltip("Combine Vertices", "", "Click on this button or press SPACE to combine the selected vertices."))))
			{
				Combine();
			}

			return true;
		}

		void Combine()
		{
			// Records the scene for undo before merging. It then recompiles the selection,
			// refreshes vertex boxes for this tool's element type, repaints the scene and notifies
			// listeners of the new selection.
			EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
			CombineVertices();
			EditPolyEx.SelectedElements.Compile();
			EditPolyEx.SelectedElements.UpdateVertexBoxes(elementType_);
			EditorUtil.RepaintScene();

			UModelerEditor.SendMessage(UModelerMessage.SelectedElements);
		}

	}   // end of class CombineTool


	/// <summary>
	/// Holds the options CombineVertices reads: collapse turns on per-island merging, and
	/// combineType chooses where each survivor is placed.
	/// </summary>
	public class CombineToolPropertiesNoValidate : ScriptableObject
	{
		[Tooltip(" It may let alive more than one vertex. " +
			"In fact, you will have as many remaining vertices as you had islands of selection " +
			"(i.e. groups of linked selected vertices). The remaining vertices will be positioned " +
			"at the center of their respective islands.")]
		public bool collapse = false;

		[Tooltip("<b>First</b> - Places the remaining vertex at the location of the first one selected.\n" +
			"<b>Last</b> - Places the remaining vertex at the location of the last one selected.\n" +
			"<b>Center</b> - Places the remaining vertex at the center of the selected vertices.")]
		public EVertexCombineType combineType = EVertexCombineType.Last;

	}   // end of CombineToolPropertiesNoValidate

}   // end of namespace
