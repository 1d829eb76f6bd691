/*
 * UV-point selection tool and the attribute that registers tools. UVTool draws every UV as a small
 * gray square, skipping polygons of other materials when a material filter is set, then draws
 * selected UV-type elements as larger orange squares on top. UVToolAttribute carries a tool's
 * group, labels, help text, ordering and shortcut, and creates the tool instance from its type on
 * first request.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    [UVTool(EUVToolGroup.Transform, "",
        displayName = "UV",
        desc = "There are 4 types of elements you can select and transform.\n\n" +
               "• UV - A point.Two edges meet at one UV.\n" +
               "• Edge - Two connected UVs.\n" +
               "• Polygon - A flat closed shape which consists of n - UVs and n - edges.\n" +
               "• Island - A set of polygons\n\n" +

               "A way of selecting them is to click on each element or drag a mouse holding LMB to include elements in a rectangle.Holding CTRL enables you to select elements successively without canceling former selection.\n\n" +
               "The element type is determined by what tool among UV, Edge, Polygon and Island on the inspector is chosen.\n\n" +

               "Once several elements are selected, they can be transformed using 4 sorts of gizmos.Each gizmo can be switched by clicking on a corresponding button on the top toolbar or pressing W, E, R or T like you do in Unity.If you drag an element, the element will follow the mouse cursor.",
        docwebsite = "https://uveditor-docs.example/UVEditor/uvtransform.html#transform",
        priority = 0)]
    public class UVTool : TransformTool
    {
        public UVTool() : base(UVElementType.UV)
        {
        }

        public override void Display()
        {
            base.Display();

            GL.Begin(GL.TRIANGLES);

            // Square half-sizes scale with cameraDistance; selected UVs use 0.008 against 0.006,
            // so they cover the gray square beneath.
            float uvSizeInWindow = 0.006f * UVEditor.cameraDistance;
            GL.Color(Color.gray);
            for (int i = 0; i < UVEditor.uvIslandManager.GetUVIslandCount(); ++i)
            {
                var island = UVEditor.uvIslandManager.GetUVIsland(i);

                for (int j = 0; j < island.GetPolygonCount(); ++j)
                {
                    var polygon = island.GetPolygon(j);

                    // A matID of -1 shows polygons of every material.
                    if (UVEditorSettings.matID != -1 && UVEditorSettings.matID != polygon.MatID)
                        continue;

                    for (int k = 0; k < polygon.GetVertexCount(); ++k)
                    {
                        var vertex = polygon.GetVertex(k);
                        UVEditorUtil.DrawRectangle(vertex.uv - Vector2.one * uvSizeInWindow,
                            vertex.uv + Vector2.one * uvSizeInWindow);
                    }
                }
            }

            float selectedUVSizeInWindow = 0.008f * UVEditor.cameraDistance;
            GL.Color(ColorSet.orange);
            for (int i = 0; i < UVEditor.selectedElements.GetElementCount(); ++i)
            {
                var element = UVEditor.selectedElements.GetElement(i);


                // Only UV-type selections get a marker; selected edges or polygons are not drawn
                // here.
                if (element.type == UVElementType.UV)
                {
                    UVEditorUtil.DrawRectangle(element.uvs[0].uv - Vector2.one * selectedUVSizeInWindow,
                        element.uvs[0].uv + Vector2.one * selectedUVSizeInWindow);
                }
            }

            GL.End();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UVToolAttribute : Attribute
    {
        public EUVToolGroup group;
        public string displayName = String.Empty;
        public string desc = String.Empty;
        public string docwebsite = String.Empty;
        public string toolTip;
        public int priority;
        public string name;
        public KeyCode shortcutKeycode;
        public EventModifiers shortcutModifiers;

        /// <summary>
        /// Must be a ScriptableObject type deriving from UVBaseTool for instance to return a tool.
        /// </summary>
        public Type type;

        /// <summary>
        /// Created on first use of instance and kept afterwards; Clone does not copy it, so a clone
        /// creates its own.
        /// </summary>
        private UVBaseTool instance_;

        public UVToolAttribute(EUVToolGroup _group, string _tool_tip = "")
        {
            group = _group;
            toolTip = _tool_tip;
        }

        /// <summary>
        /// Copies every public field; group and toolTip go through the constructor.
        /// </summary>
        public UVToolAttribute Clone()
        {
            return new UVToolAttribute(group, toolTip)
            {
                priority = priority,
                shortcutKeycode = shortcutKeycode,
                shortcutModifiers = shortcutModifiers,
                type = type,
                name = name,
                docwebsite = docwebsite,
                desc = desc,
                displayName = displayName
            };
        }

        /// <summary>
        /// Builds a new value on each read from group and priority only.
        /// </summary>
        public UVToolIdentifier Identifier
        {
            get { return new UVToolIdentifier(group, priority); }
        }

        public UVBaseTool instance
        {
            get
            {
                if (instance_ == null)
                {
                    // Requires type to be set first. If the created object is not a UVBaseTool,
                    // the cast yields null and the next read tries again.
                    instance_ = ScriptableObject.CreateInstance(type) as UVBaseTool;
                }

                return instance_;
            }
        }
    }
}
