/*
 * Inverts the current selection at one element level and then returns to the default tool. Start
 * checks polygons first, then edges, then vertices, and inverts only the first level that has a
 * selection. Each inversion clears the selection and adds every non-mirrored element of the mesh
 * that was not in the old selection, so mirrored elements are never added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Selection, true, "", displayName="Invert", desc = "The selection will be inverted. It means the selected ones will get deselected and the deselected ones will get selected.\n\n" +
		"<b>Steps</b>\n" +
		"1. Select vertices, edges or a polygons.\n" +
		"2. Select Invert Tool.",
		docwebsite = "https://tool-docs.example/selectiontools.html#invert-tool", priority = 4)]
	public class InvertSelectTool : BaseTool
	{
		public InvertSelectTool()
		{
		}

		public override void Start()
		{
			base.Start();

			List<SimplePolygon> selectedPolygons = EditPolyEx.SelectedElements.GetPolygonList();
			List<Edge> selectedEdges = EditPolyEx.SelectedElements.GetEdgeList();
			List<Vertex> selectedVertices = EditPolyEx.SelectedElements.GetVertexList();
			// With nothing selected at any level, no branch runs and the tool simply switches back
			// to the default.
			if( selectedPolygons != null )
				InvertPolygonSelection(selectedPolygons);
			else if( selectedEdges != null )
                InvertEdgeSelection(selectedEdges);
			else if( selectedVertices != null )
				InvertVertexSelection(selectedVertices);

			EditPolyEx.SwitchToolToDefault();
		}

        public override ToolMode GetToolMode()
        {
			return ToolMode.ImmediateMode;
        }

        private void InvertPolygonSelection(List<SimplePolygon> selectedPolygons)
        {
			// The old selection was copied into the argument before Clear, so it remains usable
			// for the membership tests below.
			EditPolyEx.SelectedElements.Clear();
			for (int i=0; i<EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
			{
				SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
				if (!MirrorHelper.IsMirrored(polygon) && !selectedPolygons.Contains(polygon))
					EditPolyEx.SelectedElements.AddPolygon(polygon);
			}
            EditPolyEx.SelectedElements.Compile();
        }

		private void InvertEdgeSelection(List<Edge> selectedEdges)
		{
			EditPolyEx.SelectedElements.Clear();
			for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
			{
				SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
				if (!MirrorHelper.IsMirrored(polygon))
					for (int j = 0; j < polygon.GetEdgeCount(); ++j)
					{
						Edge edge = polygon.GetPureEdge(j);
						// An edge counts as selected in either direction, so both the edge and its
						// reversed copy are looked up in the old selection.
						if (EditorUtil.FindEquivalentEdge(edge, selectedEdges) == null && EditorUtil.FindEquivalentEdge(edge.Invert(), selectedEdges) == null)
							EditPolyEx.SelectedElements.AddEdge(edge);
					}
			}
			EditPolyEx.SelectedElements.Compile();
		}

		private void InvertVertexSelection(List<Vertex> selected_vertices)
        {
			EditPolyEx.SelectedElements.Clear();
			var vertexDict = EditPolyEx.Context.VertexDict;
			for (int i = 0; i < vertexDict.GetVertexCount(); ++i)
			{
				var vertexInfo = vertexDict.GetVertexInfo(i);
				if (!MirrorHelper.IsMirrored(vertexInfo.pos))
                {
					// Vertices are matched by position only, and the selection state stored in the
					// vertex dictionary is updated alongside the selection list.
					if (EditorUtil.FindEquivalentVertexByPos(vertexInfo.pos, selected_vertices) == null)
					{
						EditPolyEx.SelectedElements.AddVertex(new Vertex(vertexInfo.pos));
						vertexInfo.selection = SelectionType.Selected;
					}
					else
						vertexInfo.selection = SelectionType.UnSelected;
				}
			}
		}
	}
}
