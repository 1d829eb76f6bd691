/*
 * Bakes each selected object's transform into its polygon data. One of three inspector buttons
 * picks a baker. BakeTransform then records undo for each selected modeler, runs the baker and
 * recompiles, and the tool switches to the object tool. Rotation and scale bakes transform the
 * polygons by a matrix holding only that part, then reset it. BakeAll applies the full
 * local-to-world matrix, resets position, rotation and scale, and recentres the pivot. Mirror mode
 * blocks the tool at start.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Misc, true, "", multipleSelection = true,
         desc = "Bakes rotate, scale or both of them.",
         docwebsite = "https://docs.example/misctools.html#bake-transform-tool", priority = 3)]
    public class BakeTransformTool : BaseTool
    {
        /// <summary>
        /// The signature shared by the three bakers.
        /// </summary>
        delegate void BakerDelegate(EditablePoly modeler);

        public BakeTransformTool() {
        }

        public override void Start() {
            // In mirror mode it warns and switches to the object tool before anything else runs.
            if (MirrorHelper.IsMirrorMode()) {
                EditorUtil.WarningDialog("Bake Transform Tool : This tool can't be run in Mirror Mode.");
                EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
                return;
            }
        }

        public override bool OnInspectorGUI(bool display = true) {
            if (!display) return true;

            // The else-if chain runs at most one bake per inspector pass.
            if (GUILayout.Button(EditorUtil.MakeTooltipGUIContent("Bake All", "Bake both Rotation and Scale."))) {
                BakeTransform(BakeAll);
                EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
            }
            else if (GUILayout.Button(EditorUtil.MakeTooltipGUIContent("Bake Rotation", "Applies the object rotation to every polygon and sets it to (0,0,0)"))) {
                BakeTransform(BakeRotation);
                EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
            }
            else if (GUILayout.Button(EditorUtil.MakeTooltipGUIContent("Bake Scale", "Applies the object scale to every polygon and sets it to (1,1,1)"))) {
                BakeTransform(BakeScale);
                EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)), ESwitchOptions.None);
            }
            return true;
        }

        protected override void Cancel() {
            EditPolyEx.SwitchToolToDefault();
        }

        public override ToolMode GetToolMode()
        {
            // Mirror mode reports immediate mode without undo recording.
            if (MirrorHelper.IsMirrorMode()) {
                return ToolMode.ImmediateModeNoUndoRecord;
            }
            return ToolMode.EditMode;
        }

        private void BakeTransform(BakerDelegate Baker) {
            // Groups all modelers under one named undo, and records each one before it changes.
            EditorUndo.StartRecordingUndo("UModeler : Bake Transform");
            foreach (EditablePoly modeler in EditorUtil.FindSelectedModelers()) {
                EditorUndo.RecordScene(UndoFlag.Scene | UndoFlag.RecordNow, modeler, "UModeler : Bake Transform");
                Baker(modeler);
                new EditPolyContext(modeler).CompileAll();
            }
            EditorUndo.FinishRecordingUndo();
        }

        private void BakeRotation(EditablePoly modeler) {
            BakeRotationScale(modeler, modeler.transform.localRotation, Vector3.one);
            modeler.transform.localRotation = Quaternion.identity;
        }

        private void BakeScale(EditablePoly modeler) {
            BakeRotationScale(modeler, Quaternion.identity, modeler.transform.localScale);
            modeler.transform.localScale = Vector3.one;
        }

        private void BakeRotationScale(EditablePoly modeler, Quaternion rot, Vector3 scale) {
            // The cache is invalidated before and after the polygons are transformed.
            modeler.EditableMesh.InvalidateCache();

            Matrix4x4 mat = Matrix4x4.TRS(Vector3.zero, rot, scale);
            for (int i=0; i< modeler.EditableMesh.GetPolygonCount(); ++i) {
                modeler.EditableMesh.GetPolygon(i).Transform(mat);
            }

            modeler.EditableMesh.InvalidateCache();

            // The selection is transformed only for a single object, so selected elements stay on
            // the moved geometry.
            if (!EditPolyEx.MultipleObjSelection) {
                EditPolyEx.SelectedElements.Transform(mat);
                EditPolyEx.SelectedElements.Compile();
            }
        }

        public static void BakeAll(EditablePoly modeler) {
            modeler.EditableMesh.InvalidateCache();

            for (int i = 0; i < modeler.EditableMesh.GetPolygonCount(); ++i) {
                // Applies localToWorldMatrix to the polygons. This matrix includes position, which
                // is why position is reset along with rotation and scale afterwards.
                modeler.EditableMesh.GetPolygon(i).Transform(modeler.transform.localToWorldMatrix);
            }

            modeler.EditableMesh.InvalidateCache();

            if (!EditPolyEx.MultipleObjSelection) {
                EditPolyEx.SelectedElements.Transform(modeler.transform.localToWorldMatrix);
                EditPolyEx.SelectedElements.Compile();
            }
            // The reset comes after the matrix has been read, because resetting first would make
            // it identity.
            modeler.transform.position = Vector3.zero;
            modeler.transform.localEulerAngles = Vector3.zero;
            modeler.transform.localScale = Vector3.one;

            PivotToCenterTool.CenterPivot(modeler);
        }
    }
}
