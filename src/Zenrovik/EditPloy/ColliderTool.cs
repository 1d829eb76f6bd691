/*
 * Shows inspector buttons that add or remove a MeshCollider on every selected modeler, each action
 * grouped under one undo record. Start does nothing, and Cancel switches to the object tool.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Adds a Mesh Collider component.
	/// </summary>
	[Tool(EToolGroup.Misc, true, "", multipleSelection = true, desc = "Adds a Mesh Collider component.", docwebsite = "https://docs.example/misctools.html#collider-tool", priority = 6)]
	public class ColliderTool : BaseTool 
	{
		public ColliderTool()
		{
		}
		public override void Start()
		{
		}
		public override bool OnInspectorGUI(bool display = true)
		{
			if(!display)
				return true;

			// The second button is drawn only when the first was not clicked this frame, so at
			// most one action runs per frame.
			if(UnityEngine.GUILayout.Button("Add Collider")){
				AddCollider();
			}else if(UnityEngine.GUILayout.Button("Remove Collider")){
				RemoveCollider();
			}
			return true;
		}
		public override ToolMode GetToolMode()
		{
			return ToolMode.ImmediateModeNoUndoRecord;
		}
		protected override void Cancel()
		{
			EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
		}
		void AddCollider()
		{
			EditorUndo.StartRecordingUndo("UModeler : Adds Collider");
			foreach (EditablePoly modeler in EditorUtil.FindSelectedModelers())
			{
				// Objects that already have a collider are skipped; a new collider uses the
				// MeshFilter's shared mesh.
				if (modeler.GetComponent<MeshCollider>() == null)
					modeler.gameObject.AddComponent<MeshCollider>().sharedMesh = modeler.GetComponent<MeshFilter>().sharedMesh;
			}
			EditorUndo.FinishRecordingUndo();
		}
		void RemoveCollider()
		{
			EditorUndo.StartRecordingUndo("UModeler : Removes Collider");
			foreach (EditablePoly modeler in EditorUtil.FindSelectedModelers())
			{
				MeshCollider collider = modeler.GetComponent<MeshCollider>();
				if (collider != null)
					Object.DestroyImmediate(collider);
			}
			EditorUndo.FinishRecordingUndo();
		}
	}
}
