/*
 * Expands the current selection to the polygons that EditorUtil.FindIsolatedPolygons gathers from
 * the selected elements, keeping the selection at its original element level. Start turns a vertex
 * or edge selection into seed polygons, collects each seed's result into one temporary mesh, and
 * selects the non-mirrored polygons found there. When the input was edges or vertices, the polygon
 * selection is converted back to that level before the selection is recompiled and the default
 * tool is restored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.Selection, true, "", displayName = "Isolated", docwebsite = "https://tool-docs.example/selectiontools.html#isolated-tool"
		, desc = "Selects geometry connected to already selected elements. This is often useful when a mesh has disconnected but overlapping parts\n\n" +
		"<b>Steps</b>\n" +
		"1. Select Isolated Tool with any elements selected.", priority = 1)]
	public class IsolatedSelectTool: BaseTool
	{
		public IsolatedSelectTool()
		{
		}

		public override void Start()
		{
			base.Start();

			var vertices = EditPolyEx.SelectedElements.GetVertexList();
			var edges = EditPolyEx.SelectedElements.GetEdgeList();
			var polygons = EditPolyEx.SelectedElements.GetPolygonList();
			
			// A polygon selection serves directly as seeds; otherwise edges take precedence over
			// vertices, and with none of the three selected the tool warns and exits.
			if (polygons == null)
			{
				polygons = new List<SimplePolygon>();
				if (edges == null)
				{
					if (vertices == null)
					{
						EditorUtil.WarningDialog("Isolated selection : At least a vertex, an edge or a polygon needs to be selected.");
						EditPolyEx.SwitchToolToDefault();
						return;
					}

					// Selects all polygons that share the selected vertices.
					for(int i=0; i<vertices.Count; ++i)
					{
						// Seeds from a vertex are the polygons of every token on the vertex entry
						// found at that position; Contains keeps each polygon once.
						VertexInfo vertInfo = EditPolyEx.Context.VertexDict.FindVertexByPos(vertices[i].pos);
						for (int j = 0; j < vertInfo.tokens.Count; ++j)
						{
							if(!polygons.Contains(vertInfo.tokens[j].polygon))
								polygons.Add(vertInfo.tokens[j].polygon);
						}
					}
				}
				else
				{
					for (int i = 0; i < edges.Count; ++i)
					{
						// A null result adds no seeds for that edge.
						var containingPolygons = EditPolyEx.Context.EditableMesh.FindPolygonsSharingEdge(edges[i]);

						if(containingPolygons != null)
						{
							for (int j = 0; j < containingPolygons.Count; ++j)
							{
								if(!polygons.Contains(containingPolygons[j]))
									polygons.Add(containingPolygons[j]);
							}
						}
					}
				}
			}

			// One temporary mesh collects the result of every seed, so overlapping results land in
			// it together; the ContainsPolygon check below keeps each polygon selected once.
			EditableMesh em = new EditableMesh();
			for (int i = 0; i < polygons.Count; ++i )
				EditorUtil.FindIsolatedPolygons( EditPolyEx.Context.EditableMesh, polygons[i], em );

			// Selects the isolated ones.
			// ===========================================================================================================
			EditPolyEx.SelectedElements.Clear();
			for( int i=0; i<em.GetPolygonCount(); ++i )
			{
				var polygon = em.GetPolygon(i);
				if (!MirrorHelper.IsMirrored(polygon) && !EditPolyEx.SelectedElements.ContainsPolygon(polygon))
					EditPolyEx.SelectedElements.AddPolygon(polygon);
			}

			// Converts the result to edge or vertex.
			// ===========================================================================================================
			if( edges != null )
				ConvertPolygonSelectionToEdges();
			else if( vertices != null )
				ConvertPolygonSelectionToVertices();

			EditPolyEx.SelectedElements.Compile();
			EditPolyEx.SwitchToolToDefault();
		}

		/// <summary>
		/// Finds a cluster of polygons that are connected directly or indirectly.
		/// </summary>
		/// <param name="polygon"></param>
		/// <returns></returns>
		public static EditableMesh FindIslandPolygons(SimplePolygon polygon)
        {
			// Runs the same gathering as Start for a single polygon into a fresh mesh, leaving the
			// selection untouched.
			EditableMesh em = new EditableMesh();
			EditorUtil.FindIsolatedPolygons(EditPolyEx.Context.EditableMesh, polygon, em);
			return em;
        }

		/// <summary>
		/// Converts a polygon selection to edges.
		/// </summary>
		private void ConvertPolygonSelectionToEdges()
		{
			// Reads back the polygon selection Start just built, then replaces it with every edge
			// of those polygons.
			var polygons = EditPolyEx.SelectedElements.GetPolygonList();
			if (polygons == null)
				return;

			EditPolyEx.SelectedElements.Clear();
			for (int i = 0; i < polygons.Count; ++i)
			{
				for (int j = 0; j < polygons[i].GetEdgeCount(); ++j)
				{
					var edge = polygons[i].GetPureEdge(j);
					EditPolyEx.SelectedElements.AddEdge(edge);
				}
			}
		}

		/// <summary>
		/// Converts a polygon selection to vertices.
		/// </summary>
		private void ConvertPolygonSelectionToVertices()
        {
			var polygons = EditPolyEx.SelectedElements.GetPolygonList();
			if (polygons == null)
				return;

			EditPolyEx.SelectedElements.Clear();
			for (int i = 0; i < polygons.Count; ++i)
			{
				for (int j = 0; j < polygons[i].GetVertexCount(); ++j)
				{
					var vertex = polygons[i].GetVertex(j);
					// HasPos skips positions already selected, so a corner shared by several
					// polygons is added only once.
					if(!EditPolyEx.SelectedElements.HasPos(vertex.pos))
						EditPolyEx.SelectedElements.AddVertex(vertex);
				}
			}
		}

        public override ToolMode GetToolMode()
		{
			// With nothing selected the tool reports edit mode instead of immediate mode.
			return EditPolyEx.SelectedElements.Count > 0 ? ToolMode.ImmediateMode : ToolMode.EditMode;
		}
	}
}
