/*
 * Merges two selected editable objects through a union, subtract or intersection of their meshes,
 * picked with a button in the inspector. Start refuses to run without a multi-object selection and
 * falls back to the default tool. Each button passes one of three private combiners to
 * BooleanOperation, which wraps the shared combine routine in a single undo step. Each combiner
 * makes the base object active, clones the other object's mesh, moves the clone into the base's
 * local space and applies the boolean to the base mesh.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.Add, true,
		"Boolean Tool : This tool is available only when multiple objects are selected.", docwebsite = "https://docs.example/addtools.html#boolean-tool", desc = "This tool creates a single game object out of two game objects by applying one of the three boolean operations.\n\n<b>Steps</b>\n1. Select two game objects with UModeler component.\n2. Select Boolean tool.\n3. Choose one of Union, Subtract and Intersection in the inspector.", multipleSelection = true, priority = 1003)]
	public class BooleanTool : BaseTool
	{
		public override void Start()
		{
			base.Start();

			// With fewer than two objects there is nothing to combine, so the tool warns and hands
			// control back to the default tool.
			if (!EditPolyEx.MultipleObjSelection)
			{
				EditorUtil.WarningDialog("Boolean Tool : This tool is available only when multiple objects are selected.");
				EditPolyEx.SwitchToolToDefault();
				return;
			}
		}

		protected override void Cancel()
		{
			// Cancelling returns to the object tool rather than to the default tool.
			EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
		}

		public override ToolMode GetToolMode()
		{
			return ToolMode.ImmediateMode;
		}

		public override bool OnInspectorGUI(bool display = true)
		{
			if (!display)
			{
				return true;
			}

			// The buttons form an else-if chain, so at most one operation runs per inspector pass.
			if (GUILayout.Button("Union"))
			{
				BooleanOperation(BooleanUnion, "UModeler : Boolean Union");
			}
			else if (GUILayout.Button("Subtract"))
			{
				BooleanOperation(BooleanSubtract, "UModeler : Boolean Subtract");
			}
			else if (GUILayout.Button("Intersection"))
			{
				BooleanOperation(BooleanIntersection, "UModeler : Boolean Intersection");
			}
			return true;
		}

		/// <summary>
		/// The whole combine is wrapped in one undo step, recorded on the active editable poly
		/// before any mesh changes; the models that the combine removes are kept in it.
		/// </summary>
		public void BooleanOperation(ObjectCombinerTemplate.Combiner combiner, string undo_msg)
		{
			EditorUndo.StartRecordingUndo(undo_msg);
			EditorUndo.Record(EditPolyEx.Context.editablePoly, "UModeler");

			ObjectCombinerTemplate.Combine(combiner);

			EditorUndo.FinishRecordingUndo();
		}

		void BooleanUnion(EditablePoly base_modeler, EditablePoly modeler)
		{
			EditablePoly.ActiveObj = base_modeler;

			EditableMesh tmp_model = modeler.EditableMesh.Clone();
			// Maps the clone from its own local space through world space into the base object's
			// local space, so both meshes share one frame before the boolean.
			tmp_model.Transform(base_modeler.transform.worldToLocalMatrix * modeler.transform.localToWorldMatrix);

			base_modeler.EditableMesh.BooleanUnion(tmp_model);
		}

		void BooleanSubtract(EditablePoly base_modeler, EditablePoly modeler)
		{
			EditablePoly.ActiveObj = base_modeler;

			EditableMesh tmp_model = modeler.EditableMesh.Clone();
			tmp_model.Transform(base_modeler.transform.worldToLocalMatrix * modeler.transform.localToWorldMatrix);

			base_modeler.EditableMesh.BooleanSubtract(tmp_model);
		}

		void BooleanIntersection(EditablePoly base_modeler, EditablePoly modeler)
		{
			EditablePoly.ActiveObj = base_modeler;

			EditableMesh tmp_model = modeler.EditableMesh.Clone();
			tmp_model.Transform(base_modeler.transform.worldToLocalMatrix * modeler.transform.localToWorldMatrix);

			base_modeler.EditableMesh.BooleanIntersection(tmp_model);
		}

	}
}
