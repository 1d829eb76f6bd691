using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Detaches the selected polygons from the current game object to get them into the new game object.
	/// 
	/// <b>Steps</b>
	/// 1. Select polygons.
	/// 2. Select Detach button.
	/// </summary>
	[Tool(EToolGroup.Remove, desc = "Detaches the selected polygons from the current game object to get them into the new game object.\n\n" +
		"<b>Steps</b>\n" +
		"1. Select polygons.\n" +
		"2. Select Detach button.",	
	priority = 4)]
	public class DetachTool : BaseTool
	{
		public DetachTool() { }
		public override void Start()
		{
			// With an empty selection the tool does nothing and switches back to the default tool.
			if(EditPolyEx.SelectedElements.Count > 0) {

				List<SimplePolygon> cppolys = new List<SimplePolygon>();

				for(int i=0; i < EditPolyEx.SelectedElements.Count; i++) {
					Element element = EditPolyEx.SelectedElements.GetElement(i);

					if(element.type == EElementType.Vertex) {
						// A vertex selection detaches every polygon that uses that position. A
						// polygon is added only once even when several selected elements touch
						// it.
						VertexInfo VInfo = EditPolyEx.Context.VertexDict.FindVertexByPos(element.Vertex.pos);
						for(int j=0; j<VInfo.tokens.Count; j++) {
							if(!cppolys.Contains(VInfo.tokens[j].polygon)) cppolys.Add(VInfo.tokens[j].polygon);
						}
					}
					else if(element.type == EElementType.Edge) {
						List<SimplePolygon> polygons = EditPolyEx.Context.EditableMesh.FindPolygonsSharingEdge(element.Edge);
						for(int j=0; polygons != null && j<polygons.Count; j++) {
							if(!cppolys.Contains(polygons[j])) cppolys.Add(polygons[j]);
						}
					}
					else if(element.type == EElementType.Polygon) {
						if(!cppolys.Contains(element.Polygon)) cppolys.Add(element.Polygon);	
					}
				}
				DetachPolygons(cppolys);
				EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)));

			}
			else {
				EditPolyEx.SwitchToolToDefault();
			}
		}

		public override ToolMode GetToolMode() 
		{
			if(EditPolyEx.SelectedElements.Count > 0) {
				return ToolMode.ImmediateModeNoUndoRecord;
			}
			return base.GetToolMode();
		}

		// Create another game object and move the polygons to there with same paramter as current target game object.
		private void DetachPolygons(List<SimplePolygon> polygons) {
			// Removal and object creation are wrapped in one undo group so a single undo reverts
			// both.
			EditorUndo.StartRecordingUndo("UModeler : Detach Polygons.");
			EditorUndo.RecordScene(UndoFlag.CompactScene | UndoFlag.Target | UndoFlag.InstanceMaterial | UndoFlag.SelectedElements, null, "UModeler");

			// Remove the polygons
			for(int i=0; i<polygons.Count; i++) {
				EditPolyEx.Context.EditableMesh.RemovePolygon(polygons[i]);
			}
			EditPolyEx.Context.CompileAll();
			EditPolyEx.Context.ClearSystemObjects();
			EditPolyEx.SelectedElements.Clear();

			// Create a game object and move the polygons
			GameObject oppositeObj = new GameObject(EditablePoly.ActiveObj.gameObject.name);
			oppositeObj.transform.parent 		= EditablePoly.ActiveObj.transform.parent;
			oppositeObj.transform.localPosition = EditablePoly.ActiveObj.transform.localPosition;
			oppositeObj.transform.localRotation = EditablePoly.ActiveObj.transform.localRotation;
			oppositeObj.transform.localScale    = EditablePoly.ActiveObj.transform.localScale;
			EditablePoly oppositeEd = oppositeObj.AddComponent<EditablePoly>();
			oppositeEd.CopySubData(EditPolyEx.Context.editablePoly);
			// Makes the new object active, so the following calls and the switch to the object
			// tool act on it.
			EditablePoly.ActiveObj = oppositeEd;

			if(oppositeEd != null) {
				for(int i=0;i<polygons.Count;i++) {
					// Clones are added because the originals were already removed from the source
					// mesh.
					oppositeEd.EditableMesh.AddPolygon(polygons[i].Clone());
				}
			}	

			PivotToCenterTool.CenterPivot(oppositeEd);

			oppositeEd.EditableMesh.uvIslandManager.ArrangeUVIslands();
			EditPolyContext oppositeContext = new EditPolyContext(oppositeEd);
			oppositeContext.CompileAll();
			EditorUndo.FinishRecordingUndo();
		}		
	}
}
