using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Merges each edge island or vertex island into one vertex. This makes as many remaining vertices as islands of selection. (i.e. groups of linked selected vertices).Steps1.Select vertices or edges or polygons.2.Click on Collapse Tool button.
	/// </summary>
	[Tool(EToolGroup.Remove, true, "", desc = "Merges each edge island or vertex island into one vertex. This makes as many remaining vertices as islands of selection. (i.e. groups of linked selected vertices).\n\n<b>Steps</b>\n1. Select vertices or edges or polygons.\n2. Click on Collapse Tool button.", docwebsite = "https://docs.example/removetools.html#collpase-tool", priority = 8)]
	public class CollapseTool : BaseTool 
	{
		public CollapseTool()
		{
		}
		public override void Start()
		{
			base.Start();
			// Passes true to FindSelectedPositionGroups; a null result means nothing usable is
			// selected.
			List<List<Vector3>> selectedPositionGroups = CombineTool.FindSelectedPositionGroups(true);
			if(selectedPositionGroups == null)
				EditorUtil.WarningDialog("Collapse : Edge(s) or vertices have to be selected.");
			else{
				// The selection is cleared before merging, since merged vertices no longer exist
				// as they were.
				EditPolyEx.SelectedElements.Clear();
				for(int i=0; i<selectedPositionGroups.Count; ++i)
					CombineTool.CombineVertices(selectedPositionGroups[i], EVertexCombineType.Center);
				// Merging can leave polygons open or degenerate, so both kinds are removed before
				// compiling.
				EditorUtil.RemoveOpenPolygons(EditPolyEx.Context.EditableMesh);
				EditorUtil.RemoveInvalidPolygons(EditPolyEx.Context.EditableMesh);
				EditPolyEx.Context.CompileAll();
				UModelerEditor.SendMessage(UModelerMessage.SelectedElements);
			}
			// Immediate tool; it always goes back to the default tool, even after a warning.
			EditPolyEx.SwitchToolToDefault();
		}
		public override ToolMode GetToolMode()
		{
			return ToolMode.ImmediateMode;
		}
	}
}
