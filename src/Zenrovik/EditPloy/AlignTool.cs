/*
 * Aligns the selected vertices along one axis to the minimum, middle or maximum of their shared
 * bounding box. On start, the current selection is replaced by a vertex selection holding the
 * vertices of each selected element. Align then does the work: it records undo, reads the axis and
 * location from AlignToolProperties, measures the bounds, moves each vertex through the context's
 * vertex dictionary, rebuilds the selection from the moved vertices and recompiles. Align runs
 * from the inspector button or when the tool's Done step fires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Tweak, true, "",
         desc = "Aligns the vertices of the selected elements within bounds.\n\n" +
            "<b>Steps</b>\n" +
            "1. Select Align Tool with the selected elements, or Enter Align Tool and select vertices.\n" +
            "2. Choose Axis and Location in Properties.\n" +
            "3. Click on Align button.",
         docwebsite = "https://docs.example/tweaktools.html#align-tool", priority = 2)]
    public class AlignTool : SelectTool
    {
        /// <summary>
        /// Passes Vertex as the element type to the base select tool, so picking in this tool works
        /// on vertices.
        /// </summary>
        public AlignTool() : base(EElementType.Vertex) {
        }
        public void OnEnable() {
            SetProperties(typeof(AlignToolProperties));
        }
        public override void Start() {
            // Flattens whatever is selected (faces, edges or vertices) into a new set holding
            // their vertices, so that Align only ever reads vertices.
            ElementSet newSel = ScriptableObject.CreateInstance<ElementSet>();
            for (int i = 0; i < EditPolyEx.SelectedElements.Count; ++i) {
                var element = EditPolyEx.SelectedElements.GetElement(i);
                for (int j = 0; j < element.vertices.Count; ++j) {
                    newSel.AddVertex(element.vertices[j]);
                }
            }
            EditPolyEx.SelectedElements.ReplaceWith(newSel);

            // base.Start runs after the replacement, so the select tool begins from the vertex
            // selection.
            base.Start();
        }
        public override bool OnInspectorGUI(bool display = true) {
            // When asked not to display, it reports success without drawing the button.
            if (!display) return true;
            if (GUILayout.Button("Align")) {
                Align();
            }
            return true;
        }
        protected override void Done() {
            Align();
        }
        private void Align() {
            // The undo snapshot is taken before any position changes, so the whole alignment
            // reverts in one step.
            EditorUndo.RecordScene(UndoFlag.CompactScene);

            AlignToolProperties properties = Properties<AlignToolProperties>();
            List<Vertex> vertices = new List<Vertex>();
            for (int i = 0; i < EditPolyEx.SelectedElements.Count; ++i) {
                vertices.AddRange(EditPolyEx.SelectedElements.GetElement(i).vertices);
            }

            // Reset is called before the bounds grow from each vertex position. For example, x
            // values 1, 2 and 9 give min 1, max 9 and center 5, so Middle on X sets every x to 5.
            AABB aabb = new AABB();
            aabb.Reset();
            for (int i = 0; i < vertices.Count; ++i) {
                aabb.Add(vertices[i].pos);
            }

            Vector3 center = aabb.GetCenter();
            for (int i = 0; i < vertices.Count; ++i) {
                // Each vertex is looked up by its current position. Vertices with no dictionary
                // entry are skipped and keep their place.
                var vertexInfo = EditPolyEx.Context.VertexDict.FindVertexByPos(vertices[i].pos);
                if (vertexInfo == null) continue;
                // Only the component of the chosen axis changes; the other two are kept from the
                // dictionary entry.
                if (properties.axis == EAlignAxis.X) {
                    if (properties.location == EAlignLocation.Min) {
                        vertexInfo.pos = new Vector3(aabb.min.x, vertexInfo.pos.y, vertexInfo.pos.z);
                    }
                    else if (properties.location == EAlignLocation.Middle) {
                        vertexInfo.pos = new Vector3(center.x, vertexInfo.pos.y, vertexInfo.pos.z);
                    }
                    else if (properties.location == EAlignLocation.Max) {
                        vertexInfo.pos = new Vector3(aabb.max.x, vertexInfo.pos.y, vertexInfo.pos.z);
                    }
                }
                else if (properties.axis == EAlignAxis.Y) {
                    if (properties.location == EAlignLocation.Min) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, aabb.min.y, vertexInfo.pos.z);
                    }
                    else if (properties.location == EAlignLocation.Middle) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, center.y, vertexInfo.pos.z);
                    }
                    else if (properties.location == EAlignLocation.Max) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, aabb.max.y, vertexInfo.pos.z);
                    }
                }
                else if (properties.axis == EAlignAxis.Z) {
                    if (properties.location == EAlignLocation.Min) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, vertexInfo.pos.y, aabb.min.z);
                    }
                    else if (properties.location == EAlignLocation.Middle) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, vertexInfo.pos.y, center.z);
                    }
                    else if (properties.location == EAlignLocation.Max) {
                        vertexInfo.pos = new Vector3(vertexInfo.pos.x, vertexInfo.pos.y, aabb.max.z);
                    }
                }
                // Copies the new position back onto the selection's vertex, so the rebuilt
                // selection below matches the moved geometry.
                vertices[i].pos = vertexInfo.pos;
            }

            EditPolyEx.SelectedElements.Clear();
            for (int i = 0; i < vertices.Count; ++i) {
                EditPolyEx.SelectedElements.AddVertex(vertices[i]);
            }

            // Recompiles once, after all vertices have moved.
            EditPolyEx.Context.CompileAll();
        }
    }

    /// <summary>
    /// Settings that Align reads on each run. The defaults are the X axis and Min.
    /// </summary>
    public class AlignToolProperties : BaseToolProperties
    {
        [Tooltip("X, Y, or Z axis for alignment.")]
        public EAlignAxis axis = EAlignAxis.X;

        [Tooltip("<b>Min</b> - Minimum location of the selected axis.\n" +
            "<b>Middle</b> - Middle location of the selected axis.\n" +
            "<b>Max</b> - Maximum location of the selected axis.")]
        public EAlignLocation location = EAlignLocation.Min;
    }
}
