using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The material brush: the first click on a face (or ALT + click) takes its material, every
    /// further click paints that material onto the face under the mouse. SetMat gives a face a
    /// material built from the decoration settings (texture and tile size).
    /// </summary>
    [Tool(EToolGroup.Surface, true, "", displayName = "Material Brush", desc = "Paints the material of one polygon onto others.\n\n<b>Steps</b>\n1. Select Material Brush.\n2. Click the polygon whose material you want to copy.\n3. Click the polygons to paint.\n\n<b>Interface</b>\n• <b>LMB</b> - Paints (the first click picks the material)\n• <b>ALT + LMB</b> - Picks another material\n• <b>ESC</b> - Quits", priority = 5)]
    public class MaterialTool : BaseTool
    {
        /// <summary>
        /// Material slot being painted; -1 until one is picked.
        /// </summary>
        int brushMatID_ = -1;
        EPolygonFlag brushFlags_;

        public int BrushMatID
        {
            get { return brushMatID_; }
        }

        public override void Start()
        {
            base.Start();
            brushMatID_ = -1;
            CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0f, 22f);
        }

        public override void End()
        {
            base.End();
            CursorCtr.Apply((Texture2D)null, 0f, 0f);
        }

        public override void OnLMBDown()
        {
            if (ShareFunction.CursorOnGUI)
                return;
            float t;
            SimplePolygon polygon = EditPolyEx.Context.EditableMesh.FindPolygon(EditPolyEx.LocalRay, out t, EditPolyEx.Context.LocalToWorldMatrix);
            if (polygon == null || polygon.IsOpen() || MirrorHelper.IsMirrored(polygon))
                return;
            if (brushMatID_ < 0 || EditorUtil.IsAltDown())
            {
                brushMatID_ = polygon.MatID;
                brushFlags_ = polygon.Flags;
                return;
            }
            if (polygon.MatID == brushMatID_)
                return;
            EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler : Material Brush");
            polygon.MatID = brushMatID_;
            if (!polygon.IsUnwrapped())
                polygon.ResetUVs();
            EditPolyEx.Context.CompileAll();
            UModelerEditor.SendMessage(UModelerMessage.MaterialChanged);
        }

        protected override void Cancel()
        {
            EditPolyEx.SwitchToolToDefault();
        }

        /// <summary>
        /// Gives the face (the one under the mouse when none is given) a material with the
        /// decoration's texture, tiled at its width and height in metres. Faces of the same look
        /// share a slot. Returns the material slot.
        /// </summary>
        public static int SetMat(MatInfoEx info, SimplePolygon polygon)
        {
            EditablePoly modeler = EditablePoly.ActiveObj;
            if (modeler == null || info == null)
                return 0;
            if (polygon == null)
                polygon = modeler.EditableMesh.FindPolygon();
            Texture texture = info.MainTex;
            Vector2 tile = new Vector2(info.matUVInfo.width > 0 ? info.matUVInfo.width : 1.0f, info.matUVInfo.height > 0 ? info.matUVInfo.height : 1.0f);
            Vector2 scale = new Vector2(1.0f / tile.x, 1.0f / tile.y);
            Vector2 offset = new Vector2(info.matUVInfo.ofstX / 1000.0f * scale.x, info.matUVInfo.ofstY / 1000.0f * scale.y);

            // A slot already showing this texture at this tiling is shared.
            int matID = -1;
            List<Material> materials = modeler.materials;
            for (int i = 0; i < materials.Count; i++)
            {
                Material m = materials[i];
                if (m != null && texture != null && m.mainTexture == texture && m.mainTextureScale == scale && m.mainTextureOffset == offset)
                {
                    matID = i;
                    break;
                }
            }
            if (matID < 0)
            {
                Material material = EditorUtil.CreateDefaultMaterial(null, true);
                material.mainTexture = texture;
                material.mainTextureScale = scale;
                material.mainTextureOffset = offset;
                materials.Add(material);
                matID = materials.Count - 1;
            }
            if (polygon != null)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, modeler, "UModeler : Material");
                polygon.MatID = matID;
                if (!polygon.IsUnwrapped())
                    polygon.ResetUVs();
                new EditPolyContext(modeler).CompileAll();
                UModelerEditor.SendMessage(UModelerMessage.MaterialChanged);
            }
            return matID;
        }
    }
}
