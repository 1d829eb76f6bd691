/*
 * Immediate-mode tool that toggles the selection and hands control back at once. Start clears a
 * non-empty selection unless the previous selection tool was ObjectTool. Otherwise it selects
 * every non-mirrored vertex, edge or polygon, depending on the previous selection tool. It then
 * refreshes vertex boxes for the element type and switches to PolygonTool after ObjectTool, or to
 * the default tool otherwise.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[ToolAttribute(EToolGroup.Selection, true, "",
		displayName = "All/None",
		desc =
@"If there are any selected elements, they will be unselected. Otherwise, all elements will be selected.

<b>Steps</b>
1. Click on All/None Tool button.",
		docwebsite = "https://docs.example/selectiontools.html#all-none-tool", priority = 0)]
	public class SelectAllTool : BaseTool
	{
		public SelectAllTool()
		{
		}

		public override void Start()
		{
			base.Start ();

			bool editPolyObjectToolSelected = 
				EditPolyEx.prevSelectionTool != null && EditPolyEx.prevSelectionTool.GetType () == typeof(ObjectTool);
			
			Element selElem = null;

			if ((EditPolyEx.SelectedElements.Count > 0) && !editPolyObjectToolSelected) {
				// The first element is kept before clearing so its type can drive the vertex box
				// update.
				selElem = EditPolyEx.SelectedElements.GetElement (0);
				EditPolyEx.SelectedElements.Clear ();
				EditPolyEx.SelectedElements.Compile ();
				EditPolyEx.SelectedElements.UpdateVertexBoxes (selElem.type);
			}
			else {
				// Vertex and edge tools select their own element kind; any other previous tool,
				// including none, selects polygons.
				if (EditPolyEx.prevSelectionTool != null && EditPolyEx.prevSelectionTool.GetType () == typeof(VertexTool))
					SelectAllVertices ();
				else if (EditPolyEx.prevSelectionTool != null && EditPolyEx.prevSelectionTool.GetType () == typeof(EdgeTool))
					SelectAllEdges ();
				else
					SelectAllPolygons ();

				selElem = EditPolyEx.SelectedElements.GetElement (0);
			}

            // Covers the case where the branch above found no element.
            if(selElem==null)
                selElem=EditPolyEx.SelectedElements.GetElement(0);
            if (selElem != null)
			EditPolyEx.SelectedElements.UpdateVertexBoxes(selElem.type);
			if(editPolyObjectToolSelected)
				EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(PolygonTool)), ESwitchOptions.None);
			else
				EditPolyEx.SwitchToolToDefault ();
		}

		private void SelectAllVertices()
		{
			VertexDict vertDict = EditPolyEx.Context.VertexDict;

			for (int i = 0; i < vertDict.GetVertexCount (); i++) {
				// Mirrored elements are skipped in all three selectors, so only the unmirrored
				// side gets selected.
				if (!MirrorHelper.IsMirrored (vertDict.GetVertexInfo (i).vtx.pos))
					EditPolyEx.SelectedElements.AddVertex (vertDict.GetVertexInfo (i).vtx);
			}
		}

		private void SelectAllEdges()
		{
			for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount (); i++) {
				SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon (i);
				if (!MirrorHelper.IsMirrored (polygon)) {
					for (int j = 0; j < polygon.GetEdgeCount (); j++) {
						Edge pureEdge = polygon.GetPureEdge (j);

						EditPolyEx.SelectedElements.AddEdge (pureEdge);
						// The polygon's own edge is flagged as selected too, besides adding its
						// pure edge to the selection set.
						polygon.GetEdge (j).selection = SelectionType.Selected;
					}
				}
			}
		}

		private void SelectAllPolygons()
		{
			for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount (); i++) {
				if (!MirrorHelper.IsMirrored (EditPolyEx.Context.EditableMesh.GetPolygon (i))) {
					EditPolyEx.SelectedElements.AddPolygon (EditPolyEx.Context.EditableMesh.GetPolygon(i));
				}
			}
			EditPolyEx.SelectedElements.Compile ();
		}

		public override ToolMode GetToolMode()
		{
			return ToolMode.ImmediateMode;
		}
	}
}
