/*
 * Defines the edge, polygon and object picking tools of the transform group. The edge and polygon
 * tools only give the shared TransformTool an element type and set canTrans. ObjectTool keeps two
 * pieces of shared state in step: the list in EditPolyEx.SelectedObjects and the model in
 * EditablePoly.ActiveObj. It seeds the list when it starts. On each left click it ray-tests every
 * selectable model, takes the nearest hit, and then updates the list and the active model
 * according to CTRL.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Transform, true, "", shortcutKeycode = KeyCode.Alpha2, desc = "Selects and transforms edges. You can use translation/rotation/scale gizmos.\n\n<b>Tips</b>\n• Hold <b>CTRL</b> and press <b>LMB</b> to add an edge to the selection.\n• Dragging from an edge moves it.", priority = 1)]
    public class EdgeTool : TransformTool
    {
        public EdgeTool() : base(EElementType.Edge)
        {
            canTrans = true;
        }
    }

    [Tool(EToolGroup.Transform, true, "", shortcutKeycode = KeyCode.Alpha3, desc = "Selects and transforms polygons. You can use translation/rotation/scale gizmos.\n\n<b>Tips</b>\n• Hold <b>CTRL</b> and press <b>LMB</b> to add a polygon to the selection.\n• Dragging from a polygon moves it.", priority = 2)]
    public class PolygonTool : TransformTool
    {
        public PolygonTool() : base(EElementType.Polygon)
        {
            canTrans = true;
        }
    }

    /// <summary>
    /// Picks whole models: a click makes the model under the mouse the one being edited; with
    /// CTRL held it is added to the models selected together (for combine and boolean).
    /// </summary>
    [Tool(EToolGroup.Transform, true, "", shortcutKeycode = KeyCode.Alpha4, desc = "Selects game objects with a UModeler component.\n\n<b>Tips</b>\n• Hold <b>CTRL</b> and press <b>LMB</b> to select several objects.", priority = 3)]
    public class ObjectTool : BaseTool
    {
        public ObjectTool()
        {
        }

        public override void Start()
        {
            base.Start();
            // Element-level selection is dropped because this tool works on whole models. The
            // active model is then added so the list never starts without it.
            EditPolyEx.SelectedElements.Clear();
            SelectExtended.UnselectAll();
            if (EditablePoly.ActiveObj != null && !EditPolyEx.SelectedObjects.Contains(EditablePoly.ActiveObj))
                EditPolyEx.SelectedObjects.Add(EditablePoly.ActiveObj);
        }

        public override void OnLMBDown()
        {
            // Clicks that land on editor GUI are ignored, so the selection stays unchanged.
            if (ShareFunction.CursorOnGUI)
                return;
            EditablePoly[] models = UModelerSettings.selectableUModelers;
            EditablePoly picked = null;
            float closest = float.MaxValue;
            EditablePoly active = EditablePoly.ActiveObj;
            for (int i = 0; models != null && i < models.Length; i++)
            {
                if (models[i] == null)
                    continue;
                // ActiveObj is switched to each candidate while its context is built and tested,
                // and is restored to the saved value right after the loop.
                EditablePoly.ActiveObj = models[i];
                EditPolyContext context = new EditPolyContext(models[i]);
                Ray ray = context.LocalRay;
                float t;
                if (models[i].EditableMesh.FindPolygon(ray, out t, context.LocalToWorldMatrix) != null)
                {
                    // FindPolygon reports t along the model's local ray, so both ray points are
                    // mapped to world space before comparing. Otherwise scaled models would
                    // compare unfairly: a local t of 3 on a model scaled by 2 is a world distance
                    // of 6.
                    float world = Vector3.Distance(context.LocalToWorldMatrix.MultiplyPoint(ray.origin), context.LocalToWorldMatrix.MultiplyPoint(ray.origin + ray.direction * t));
                    if (world < closest)
                    {
                        closest = world;
                        picked = models[i];
                    }
                }
            }
            EditablePoly.ActiveObj = active;
            List<EditablePoly> selected = EditPolyEx.SelectedObjects;
            // Without CTRL the click replaces the selection; with CTRL it edits the existing list.
            if (!EditorUtil.IsControlDown())
                selected.Clear();
            // A click that hits nothing keeps the active model selected, so the list is never left
            // without it.
            if (picked == null)
            {
                if (active != null && !selected.Contains(active))
                    selected.Add(active);
                return;
            }
            // A CTRL click on a model that is already selected removes it, except for the active
            // model, which cannot be deselected this way.
            if (EditorUtil.IsControlDown() && selected.Contains(picked) && picked != active)
            {
                selected.Remove(picked);
                return;
            }
            if (!selected.Contains(picked))
                selected.Add(picked);
            // Only a change of active model clears the context's system objects and broadcasts
            // MaterialChanged; clicking the active model again does neither.
            if (picked != active)
            {
                EditablePoly.ActiveObj = picked;
                EditPolyEx.Context.ClearSystemObjects();
                UModelerEditor.SendMessage(UModelerMessage.MaterialChanged);
            }
        }
    }
}
