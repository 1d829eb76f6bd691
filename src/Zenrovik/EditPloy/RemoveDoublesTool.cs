/*
 * Merges selected vertices that lie closer together than a distance property, previewing the
 * result immediately. On start, it turns the selection into the set of its vertices, selects
 * those, and snapshots the whole editable mesh. Every run of RemoveDoubles first restores that
 * snapshot, so changing the distance recomputes from the untouched mesh instead of merging on top
 * of earlier results. Merged-onto vertices become the new selection, and polygons that no longer
 * form valid shapes are removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy {
public class RemoveDoublesToolProperties : BaseToolProperties {
	[Tooltip("Minimum distance to be merged.")]
	public float distance = 1f;
	public override void OnValidate()
	{
		// The distance is forced into 0.0002..100; e.g. 0 becomes 0.0002.
		distance = Mathf.Clamp(distance, 0.0002f, 100);
		base.OnValidate();
	}	
}	
[Tool(EToolGroup.Remove, true, "",
desc = "Lets you merge automatically all the selected vertices within "
+"the specific distance.\n\n"
+"<b>Steps</b>\n"
+"1. Select vertices, edges or polygons.\n"
+"2. Go to Remove Double Tool\n"
+"3. Adjust Distance property.",
docwebsite = "https://tooldocs.example/removetools.html#remove-double-tool",
priority = 7)]
public class RemoveDoublesTool : BaseTool
{
	/// <summary>
	/// Mesh copy taken in Start; restored at the beginning of every RemoveDoubles call.
	/// </summary>
	private EditableMesh original_edmesh_ = null;
	private List<Vertex> selected_vertices_ = null;
	private List<Vertex> original_vertices_ = null;
	/// <summary>
	/// Vertices that absorbed at least one other vertex in the last run; null when nothing merged.
	/// </summary>
	private List<Vertex> collapsed_vertices_ = null;
	public RemoveDoublesTool() {
	}
	public void OnEnable()
	{
		// MUST BE called. Fill in 'properties_' and 'properties3_'
		SetProperties(typeof(RemoveDoublesToolProperties));
	}
	public override void Start()
	{
		base.Start();
		// Start only does its work when the selection yields a vertex list; selection is replaced
		// by those vertices.
		selected_vertices_ = GetAllVerticesInSelectedElements();
		if (selected_vertices_ != null) {
			original_vertices_ = selected_vertices_;

			EditPolyEx.SelectedElements.Clear();
			for (int i = 0; i < selected_vertices_.Count; i++) {
				EditPolyEx.SelectedElements.AddVertex(selected_vertices_[i]);
			}

			original_edmesh_ = EditPolyEx.Context.EditableMesh.Clone();
			RemoveDoubles(selected_vertices_);
		}
	}
	public override ToolMode GetToolMode()
	{
        return ToolMode.ImmediateMode;
	}
	public override void OnPropertiesChanged()
	{
		base.OnPropertiesChanged();
		if (selected_vertices_ != null) {
			RemoveDoubles(selected_vertices_);
		}
	}
	protected override void Cancel()
	{
		EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(VertexTool)), ESwitchOptions.None);
	}
	public override void Display()
	{
		DrawingUtil.SetColor(ColorSet.orange);
		EditPolyEx.SelectedElements.Display();
	}
	private void RemoveDoubles(List<Vertex> vertices)
	{
		collapsed_vertices_ = null;
		EditPolyEx.Context.EditableMesh.ReplaceWith(original_edmesh_);
		RemoveDoublesToolProperties prop = this.Properties<RemoveDoublesToolProperties>();
		
		VertexDict vertex_dict = EditPolyEx.Context.VertexDict;
		List<SimplePolygon> poly_list = new List<SimplePolygon>();
		for (int i = 0; i < vertices.Count; ++i) {
			Vertex vertex0 = vertices[i];
			bool collapsed = false;
			for (int j = i+1; j < vertices.Count; ++j) {
				Vertex vertex1 = vertices[j];
				// Pairs are compared in order, later vertex j onto earlier vertex i; with distance
				// 1 and points at x=0, 0.5 and 3, the one at 0.5 moves to 0 and the one at 3
				// stays.
				if (Vector3.Distance(vertex0.pos, vertex1.pos) < prop.distance) {
					VertexInfo vertex_info = vertex_dict.FindVertexByPos(vertex1.pos);
					// Every token sharing vertex1's position is moved, so all polygons meeting
					// there follow; touched polygons are collected for cleanup.
					for (int k = 0; vertex_info != null && k < vertex_info.tokens.Count; ++k) {
						vertex_info.tokens[k].position = vertex0.pos;
						poly_list.Add(vertex_info.tokens[k].polygon);
						collapsed = true;
					}
				}
			}
			if (collapsed) {
				if (collapsed_vertices_ == null) {
					collapsed_vertices_ = new List<Vertex>();
				}
				collapsed_vertices_.Add(vertex0);
			}
		}
		for (int i = 0; i < poly_list.Count; ++i) {
			// Merging can make a polygon repeat points; after Optimize, polygons that fail IsValid
			// are deleted.
			poly_list[i].Optimize();
			if (!poly_list[i].IsValid(false)) {
				EditPolyEx.Context.EditableMesh.RemovePolygon(poly_list[i]);
			}
		}
		
		EditPolyEx.SelectedElements.Clear();
		// Selection shows the merge targets, or falls back to the original vertices when nothing
		// was close enough.
		if (collapsed_vertices_ != null) {
			for (int i = 0; i < collapsed_vertices_.Count; i++) {
				EditPolyEx.SelectedElements.AddVertex(collapsed_vertices_[i]);
			}
		} else {
			for (int i = 0; i < original_vertices_.Count; i++) {
				EditPolyEx.SelectedElements.AddVertex(original_vertices_[i]);
			}
		}

		EditPolyEx.Context.EditableMesh.InvalidateCache();
		EditPolyEx.Context.CompileAll();
	}
	private List<Vertex> GetAllVerticesInSelectedElements()
	{
		// Vertices are gathered as new copies from selected vertices, both edge endpoints and all
		// polygon corners, then deduplicated by the element set.
		ElementSet working_set = ScriptableObject.CreateInstance<ElementSet>() as ElementSet;
		List<Vertex> vertex_list = EditPolyEx.SelectedElements.GetVertexList();
		List<Edge> edge_list = EditPolyEx.SelectedElements.GetEdgeList();
		List<SimplePolygon> polygon_list = EditPolyEx.SelectedElements.GetPolygonList();
		if (vertex_list != null) {
			for (int i = 0; i < vertex_list.Count; ++i) {
				working_set.AddVertex(new Vertex(vertex_list[i].pos));
			}
		}
		if (edge_list != null) {
			for (int i = 0; i < edge_list.Count; ++i) {
				working_set.AddVertex(new Vertex(edge_list[i].p0));
				working_set.AddVertex(new Vertex(edge_list[i].p1));
			}
		}
		if (polygon_list != null) {
			for (int i = 0; i < polygon_list.Count; ++i) {
				SimplePolygon polygon = (SimplePolygon)polygon_list[i];
				for (int j = 0; j < polygon.GetVertexCount(); ++j) {
					working_set.AddVertex(polygon.GetVertex(j).Clone());
				}
			}
		}
		working_set.RemoveDuplicatedVertices();
		return working_set.GetVertexList();
	}
}

}
