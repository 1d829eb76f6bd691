/*
 * Rectangle drawing tool that can round its corners. SetPropertie reads typed input: with the
 * first input field selected it only switches fields. With the second, it parses "width,depth"
 * into fresh properties, rebuilds the base if it is still being drawn, and returns to the first
 * field. AddRoundedCorners bevels every corner of the outline with BevelTool, sizing the bevel
 * from the shortest side and the cornerLength fraction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    [ToolAttribute(EToolGroup.Drawing,
                    true,
                    "",
                    shortcutModifiers = EventModifiers.Control,
                    shortcutKeycode = KeyCode.R,
                    displayName = "Rectangle",
                    desc =
                    @"Draws a rectangle by dragging the mouse to set two corners.

<b>Steps</b>
1. Go to Rectangle Tool under Primitive Shapes.
2. Drag a mouse to set two corner points on any plane.
3. Release LMB.
4. If necessary, adjust Width, Height or Corner Length properties.
5. Press SPACE to confirm the rectangle.If you want to cancel the rectangle, Press ESC.

<b>Interface</b>
• <b>LMB Drag</b> - Draws a rectangle.
• <b>SPACE</b> - Confirms the rectangle.
• <b>ESC</b> - Cancels the rectangle.",
                    docwebsite = "https://docs.example/drawingtools.html#rectangle-tool",
                    priority = 2)]
    public class RoundedRectangleTool : RectangleTool
    {
        private bool flag;

        private BevelToolProperties bevelProperties_;

        public RoundedRectangleTool() { }

        public void OnEnable()
        {
            this.SetProperties(typeof(RoundedRectangleToolProperties));
        }

        public override void SetPropertie(string str_)
        {
            // Any field index other than 0 or 1 leaves the call without effect.
            if (UInput.SelectedIndex == 0)
            {
                UInput.Switch();
          
                return;
            }
            if (UInput.SelectedIndex == 1)
            {
                // A new properties instance replaces the old one even when parsing fails, and then
                // width and depth keep whatever the new instance starts with.
                this.properties_ = new RoundedRectangleToolProperties();
                ((RoundedRectangleToolProperties)this.properties_).SetProperties(str_);
                // While the base is still being drawn, the rectangle is rebuilt at the new size
                // before the change is announced.
                if (this.stage_ == EShapeStage.DrawBase)
                {
                    base.OnLMBDownForRectangle();
                }
                this.OnPropertiesChanged();
                UInput.Switch(0);
                return;
            }
        }

        public override void OnInputRefresh()
        {
            flag = false;
        }
        float FindShortestLength(List<Vertex> vertices) {
            // Sides include the closing one from the last vertex back to the first; an empty list
            // returns this sentinel.
            float shortest = 3e+10f;
            for (int i = 0; i < vertices.Count; i++) {
                int j = (i + 1) % vertices.Count;
                float dist = Vector3.Distance(vertices[i].pos, vertices[j].pos);
                if (dist < shortest) {
                    shortest = dist;
                }
            }
            return shortest;
        }
        protected override List<Vertex> AddRoundedCorners(List<Vertex> shapeVertices)
        {

            RoundedRectangleToolProperties prop = Properties<RoundedRectangleToolProperties>();

            // Rounding is skipped when cornerLength is zero or no segments are requested, and the
            // outline is returned unchanged.
            if (!Comparer.IsEquivalent(prop.cornerLength, 0.0f) && prop.cornerSegment > 0)
            {
                // Every outline vertex is selected, so the bevel rounds all corners.
                ElementSet selectedVertices = ElementSet.Create();

                for (int i = 0; i < shapeVertices.Count; i++)
                    selectedVertices.AddVertex(shapeVertices[i]);

                BevelTool.BevelInitializer initializer = new BevelTool.BevelInitializer();
                VertexDict vertDict = new VertexDict();

                // A temporary polygon registers the vertices in a VertexDict so the bevel
                // initializer can group their edges.
                SimplePolygon polygon = new SimplePolygon(shapeVertices, null, false, EPolygonFlag.None);

                for (int i = 0; i < polygon.GetVertexCount(); i++)
                    vertDict.AddVertex(polygon, i);

                List<BevelTool.EdgeGroup> edgeGroups = initializer.Init(selectedVertices, vertDict);

                // Created once and reused on later calls.
                if (bevelProperties_ == null)
                {
                    bevelProperties_ = ScriptableObject.CreateInstance(typeof(BevelToolProperties)) as BevelToolProperties;
                }

                // Lerping from half the shortest side toward zero by 1 - cornerLength works out to
                // half the shortest side times cornerLength. For example, a 2 by 1 rectangle with
                // cornerLength 0.4 gets Lerp(0.5, 0, 0.6) = 0.2.
                bevelProperties_.width = Mathf.Lerp(FindShortestLength(shapeVertices) * 0.5f, 0.0f, (1.0f - prop.cornerLength));
                bevelProperties_.segments = prop.cornerSegment;
                bevelProperties_.profile = 0.675f;
                BevelTool.BevelResult bevelResult = BevelTool.Bevel(new BevelTool.BevelContext(bevelProperties_, null, edgeGroups));
                // Only a single beveled polygon is accepted, and its outer loop becomes the new
                // outline; any other result falls back to the input vertices.
                if (bevelResult.originalCloneDict.Count == 1)
                {
                    foreach (var dict in bevelResult.originalCloneDict)
                        return dict.Value.Segments.GetOutsideLoop().vertices;
                    return shapeVertices;
                }
            }
            return shapeVertices;
		}
    }

    public class RoundedRectangleToolProperties : RectangleToolProperties
    {
        [TooltipAttribute("The length of the rounded corners. The rounded corners are only applied as this is more than 0.0.\nThe value between 0.0f and 1.0f.")]
        public float cornerLength = 0.0f;
        [TooltipAttribute("The segment number of the corner.\nThe value between 1 and 32.")]
        public int cornerSegment = 8;
        public RoundedRectangleToolProperties() { }

        public override void OnValidate()
        {
            // Keeps values in the ranges the tooltips state before the base class validates.
            cornerLength = Mathf.Clamp(cornerLength, 0.0f, 1.0f);
            cornerSegment = Mathf.Clamp(cornerSegment, 1, 32);
            base.OnValidate();
        }

        internal bool SetProperties(string str_)
        {
            float xv = 0, zv = 0;
            // Input must be exactly two comma-separated numbers, parsed with the current culture,
            // and each is divided by 1000. So "1200,800" sets width 1.2 and depth 0.8, while
            // anything else returns false and changes nothing.
            if (str_.Contains(","))
            {
                
                var strs = str_.Split(',');
                if (strs.Length == 2 && float.TryParse(strs[0],out xv) && float.TryParse(strs[1],out zv))
                {
                    this.width = xv / 1000;
                    this.depth = zv / 1000;
                    return true;
                }       
            }
            return false;
        }

    }
}
