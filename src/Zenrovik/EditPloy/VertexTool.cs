#if !UMODELER_STANDARD_EDITION

using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Transform, true, "", shortcutKeycode = KeyCode.Alpha1, desc = "Selects and transform vertices. You can use translation/rotation/scale gizmos.\n\nThere are 4 types of elements you can select and transform.\n\n• <b>Vertex</b> - A point containing position, uv and color.\n• <b>Edge</b> - Two connected vertices.\n• <b>Polygon</b> - A simple polygon that can have holes.\n\nTo begin to transform elements, you have to select them at first.Which type of elements is transformed depends on what tool is selected in the inspector.\n\n<b>Tips</b>\n• You can add a new selection holding <b>CTRL</b> and pressing <b>LMB</b> on an element.\n• Pressing <b>W</b> <b>E</b> or <b>R</b> changes the current gizmo like Unity.\n• Dragging a mouse from an element causes moving the element.\n• If you hold <b>SHIFT</b> while dragging a gizmo, the selected elements are transformed separately from the adjacent polygons.\n• If you hold <b>CTRL</b> while dragging a translation gizmo and moving to another vertex, the selected elements' selected axis's value will be snapped to the vertex. This is called <b>1D snapping</b>", docwebsite = "https://docs.example/transformtools.html#vertex-edge-polygon-tool", priority = 0)]
    public class VertexTool : TransformTool
    {
        public VertexTool() : base(EElementType.Vertex)
        { canTrans = true; }
    }
}

#endif
