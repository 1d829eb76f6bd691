#if !UMODELER_STANDARD_EDITION

using UnityEngine;

using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Surface, true, "", desc = "Sets colors to the Vertices. Pressing or Dragging LMB holding SHIFT will paint a polygon below the mouse cursor in the selected color.\n\n<b>Note</b>\nA material with a shader supporting Vertex Color should be set to assign colors with Material Tool.Recommended materials for assigning colors(VC - Vertex Color) are as follows.\n• UModelerPro_OnlyVC\n• UModelerBasic_OnlyVC\n\n<b>Steps - 1</b>\n1. Go to Vertex Color Tool\n2. Select Vertices like you did in Vertex Tool if no vertex is selected.\n3. Click LMB on Color bar in Properties\n4. Choose a color which you want.\n\n<b>Steps - 2</b>\n1. Go to Vertex Color Tool\n2. Drag a mouse holding SHIFT\n\n<b>Interface</b>\n<b>LMB</b> - Selects a vertex and pick a color of the color.\n<b>Shift</b> - Makes the sphere brush visible.\n<b>SHIFT + LMB</b> - Assigns the color in Color bar in Properties to vertices within the sphere brush.\n<b>SHIFT + Scroll Wheel</b> - Increases the size of the brush.\n<b>LMB Drag</b> - Selects several vertices in a rectangle.", docwebsite = "https://docs.example/surfacetools.html#open-uveditor", priority = 2)]
    public class VertexColorTool : SelectTool
    {
        private bool mouseDown_ = false;
        private bool shelved_ = false;
        private List<Vertex> selectedVertices_ = new List<Vertex>();
        private bool picked_ = false;
        private Vector3 cursorPos_ = Vector3.zero;

        private float radius
        {
            get
            {
                return DrawingUtil.GetAdaptedVertexSize(EditorUtil.GetLocalCameraPos(), cursorPos_) *  
                    Properties<VertexColorToolProperties>().brushRadius;
            }
        }

        public VertexColorTool() : base(EElementType.Vertex)
        {}

        public void OnEnable()
        {
            var propertiesType = typeof(VertexColorToolProperties);
            this.SetProperties(propertiesType, null);
        }

        public override void Start()
        {
            base.Start();

            shelved_ = false;
            picked_ = false;
            Shelve();

        }

        public override void End()
        {
            Unshelve();
            EditPolyEx.Context.CompileModel(-1);

            base.End();
           
        }

        public override ToolMode GetToolMode()
        {
            if (EditPolyEx.SelectedElements.VertexCount > 0)
                return ToolMode.ImmediateMode;
            
            return ToolMode.EditMode;
        }

        private void Pick()
        {
            if (EditorUtil.IsShiftDown())
            {
                RaycastHit info;
                SimplePolygon polygon;
                picked_ = EditPolyEx.Context.Raycast(-1, out info, out polygon) && polygon != null;
                if (picked_)
                {
                    cursorPos_ = info.point;
                }
            }
            else
            {
                picked_ = false;
            }
        }

        private void PaintVertex()
        {
            List<VertexInfo> vertices = new List<VertexInfo>();

            for (int i = 0; i < EditPolyEx.Context.VertexDict.GetVertexCount(); i++)
            {
                VertexInfo info = EditPolyEx.Context.VertexDict.GetVertexInfo(i);

                if (Vector3.Distance(info.pos, cursorPos_) < radius)
                    vertices.Add(info);
            }

            if (vertices.Count > 0)
            {
                Color selectedColor = Properties<VertexColorToolProperties>().color;

                EditorUndo.RecordScene(UndoFlag.UModeler, null, "UModeler");
                for (int i = 0; i < vertices.Count; i++)
                {
                    vertices[i].color = selectedColor;
                }
                EditPolyEx.Context.CompileModel(-1);
            }
        }

        public override void OnLMBDown()
        {
            if (shelved_)
                Unshelve();

            if (EditorUtil.IsShiftDown()) // paint vertices
            {
                this.PaintVertex();
            }
            else // select vertex
            {
                base.OnLMBDown();


                if (EditPolyEx.SelectedElements.Count > 0)
                {
                    Color selectedColor = Color.black;
                    for (int i = 0; i < EditPolyEx.SelectedElements.Count; i++)
                    {
                        Element e = EditPolyEx.SelectedElements.GetElement(i);
                        if (e.type == EElementType.Vertex)
                            selectedColor += e.Vertex.color;
                    }
                    selectedColor = selectedColor / EditPolyEx.SelectedElements.Count;
                    Properties<VertexColorToolProperties>().color = selectedColor;

                    EditorUtil.RepaintEditor();

                }

                mouseDown_ = true;
            }
        }

        public override void OnMouseDrag()
        {
            Pick();
            if (EditorUtil.IsShiftDown())
            {
                PaintVertex();
            }
            else
            {
                if (mouseDown_)
                    base.OnMouseDrag();
            }
        }

        public override void OnMouseMove()
        {
            Pick();
            if (!picked_)
                base.OnMouseMove();
        }
        public override void OnLMBUp()
        {
            base.OnLMBUp();
            mouseDown_ = false;
        }

        public override void Display()
        {
            base.Display();

            if (picked_)
            {
                DrawingUtil.SetColor(new Color(0.6f, 0.6f, 0.6f, 0.75f));
                DrawingUtil.DrawSphere(cursorPos_, radius);
            }
        }

        public override bool OnMouseScrollWheel(float delta)
        {
            if (EditorUtil.IsShiftDown())
            {
                VertexColorToolProperties properties = Properties<VertexColorToolProperties>();
                properties.brushRadius -= delta * 2;
                properties.brushRadius = Mathf.Clamp(properties.brushRadius, 2, 150);
                EditorUtil.RepaintEditor();
                return true;
            }
            return false;
        }

        protected override void Cancel()
        {
            EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(VertexTool)), ESwitchOptions.None);
        }

        public override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            if (!shelved_)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
                Shelve();
                EditPolyEx.Context.CompileModel(-1);

            }
            picked_ = true;

            this.PaintVerticesOnSecondShelf();
        }

        public override bool OnInspectorGUI(bool display=true)
        {
            if (!display)    
                return true;

            if (GUILayout.Button(EditorUtil.MakeTooltipGUIContent("Select Vertices", string.Empty, "Selects vertices with the color in Color property.")))
            {
                VertexColorToolProperties properties = Properties<VertexColorToolProperties>();
                SelectVerticesWithColor(properties.color);
            }

            GUILayout.Label("Material with Shader having");
            GUILayout.Label("Vertex Color(VC) needs to be set.");

            return true;
        }

        private void Unshelve()
        {
            EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
            selectedVertices_.Clear();

            shelved_ = false;
        }

        private void Shelve()
        {
            using (var c = new CanvasReconstructor(null))
            {
                List<Vertex> selectedVertices = EditPolyEx.SelectedElements.GetVertexList();
                selectedVertices_.Clear();

                for (int i = 0; selectedVertices != null && i < selectedVertices.Count; i++)
                {
                    var vi = EditPolyEx.Context.VertexDict.FindVertexByPos(selectedVertices[i].pos);
                    for (int j = 0; j < vi.tokens.Count; j++)
                    {
                        EditPolyEx.Context.EditableMesh.Canvas = 0;
                        if (EditPolyEx.Context.EditableMesh.Contains(vi.tokens[j].polygon))
                        {
                            EditPolyEx.Context.EditableMesh.RemovePolygon(vi.tokens[j].polygon);
                            EditPolyEx.Context.EditableMesh.Canvas = 1;
                            EditPolyEx.Context.EditableMesh.AddPurePolygon(vi.tokens[j].polygon);
                        }

                        selectedVertices_.Add(vi.tokens[j].polygon.GetVertex(vi.tokens[j].vtxIndex));

                        if (j == vi.tokens.Count - 1)
                            Properties<VertexColorToolProperties>().color = vi.tokens[j].polygon.Color;
                    }
                }
            }

            shelved_ = true;
        }
        private void PaintVerticesOnSecondShelf()
        {
            for (int i = 0; i < selectedVertices_.Count; i++)
            {
                selectedVertices_[i].color = Properties<VertexColorToolProperties>().color;
            }

            using (var c = new CanvasReconstructor(null))
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;
                for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++)
                {
                    SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
                    polygon.InvalidateCacheData();
                }
            }
            EditPolyEx.Context.CompileModel(1);
        }

        private void SelectVerticesWithColor(Color color)
        {
            EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");

            Unshelve();


            EditPolyEx.SelectedElements.Clear();
            for (int i = 0; i < EditPolyEx.Context.VertexDict.GetVertexCount(); i++)
            {
                VertexInfo info = EditPolyEx.Context.VertexDict.GetVertexInfo(i);
                if (!MirrorHelper.IsMirrored(info.pos) && info.color == color)
                    EditPolyEx.SelectedElements.AddVertex(new Vertex(info.pos, info.uv, info.color));
            }
            EditPolyEx.SelectedElements.Compile();
        }
    }

    [System.Serializable]
    public class VertexColorToolProperties : BaseToolProperties
    {
        [Tooltip("Color")]
        public Color color = Color.white;

        [Tooltip("The sphere brush radius")]
        public float brushRadius = 7;
    }
}

#endif
