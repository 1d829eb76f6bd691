/*
 * Selectable plane for the floor plan: selecting it highlights its material and opens a tip window
 * whose two callbacks add edges to editRegion. One callback offsets the outline polygon into a
 * ring of bodaLine edges; the other adds a thin yaoLine rectangle across the region's bounds. Both
 * finish by rebuilding the region's polygon tree and entities. Unselecting restores the emission
 * color and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaneEditor : SelecteUtil
{
    public Material[] origMats;

    public EditRegion editRegion;

    public List<AnalyticGeometry2D.Point> outPoly;

    public List<List<AnalyticGeometry2D.Point>> holes;

    public PlaneEditor()
    {

    }

    /// <summary>
    /// 创建UI
    /// </summary>
    private void CreateUI()
    {
        // The window opens 180 right and 40 down from the cursor in UGUI coordinates.
        Vector2 pos = ShareFunction.TurnToUGUI(Input.mousePosition) + new Vector3(180, -40, 0);
        CommInter.OnOpenWindow(PanelName.CommOneTips, new CommOneTipsData(pos, null, null, CreateBoda, YaoXian, null, null), true, null, UIManager.UITrasType.DefUI);
    }

    void CreateBoda()
    {
        // 把户型变为不选在中  
        UnSelecte();

        // A negative area is taken as reversed winding; outPoly is reversed in place so the -0.1
        // offset is applied to a consistently wound outline.
        if (Polygon.Area(outPoly) < 0)
        {
            outPoly.Reverse();
        }
        Vector2[] newPoly = Polygon.PolygonOffset(outPoly, -0.1f);
        List<EdPoint> edPoints = new List<EdPoint>();
        for (int i = 0; i < newPoly.Length; i++)
        {
            edPoints.Add(new EdPoint(newPoly[i]));
        }

        Wujiao(outPoly, edPoints);
    }

    void YouJiao(List<AnalyticGeometry2D.Point> outPoly, List<EdPoint> edPoints)
    {
    }

    void Wujiao(List<AnalyticGeometry2D.Point> outPoly, List<EdPoint> edPoints)
    {
        // Offsetting can change the vertex count; edges are added only when the offset polygon has
        // as many points as the outline.
        if (outPoly.Count == edPoints.Count)
        {
            List<EdEdge> edges = new List<EdEdge>(edPoints.Count * 2);
            for (int i = 0; i < edPoints.Count - 1; i++)
            {
                
                // Each edge joins point i to point i+1.
                edges.Add(new EdEdge(edPoints[i], edPoints[i+1], Enums.EdgeType.bodaLine));
            }

            for (int i = 0; i < edges.Count; i++)
            {
                editRegion.AddNonCrossEdgeAndCalcRegion(edges[i]);
            }

            // The tree and entities are rebuilt once, after all edges are in.
            editRegion.ReBuildPolyTree();
            editRegion.ReEntity();
        }
    }

    private void YaoXian()
    {
        var rect = editRegion.Rect();
        // The strip is 0.1 tall, starts 1.1 above the bottom of the bounds and is inset 0.005 at
        // each side: for x 0..4, y 0..3 the corners are (0.005,1.1), (3.995,1.1), (3.995,1.2),
        // (0.005,1.2).
        float miny = rect.yMin + 1.1f;
        float maxy = rect.yMin + 1.2f;
        EdPoint mM = new EdPoint(rect.xMin + 0.005f, miny);
        EdPoint mP = new EdPoint(rect.xMax - 0.005f, miny);
        EdPoint pP = new EdPoint(rect.xMax - 0.005f, maxy);
        EdPoint pM = new EdPoint(rect.xMin + 0.005f, maxy);
        List<EdEdge> lines = new List<EdEdge>
        {
            new EdEdge(mM, mP, Enums.EdgeType.yaoLine),
            new EdEdge(mP, pP, Enums.EdgeType.yaoLine),
            new EdEdge(pP, pM, Enums.EdgeType.yaoLine),
            new EdEdge(pM, mM, Enums.EdgeType.yaoLine),
        };

        for (int i = 0; i < lines.Count; i++)
        {
            editRegion.AddNonCrossEdgeAndCalcRegion(lines[i]);
        }

        editRegion.ReBuildPolyTree();
        editRegion.ReEntity();
    }

    public void DelUI()
    {
        CommInter.OnCloseWindow(PanelName.CommOneTips, true);
    }

    public override void Selecte()
    {
        // Selecting an already selected plane toggles it off; otherwise every other selection is
        // cleared first so only this plane is highlighted with its window open.
        if (SelecteUtil.selectedObjs.Contains(this))
        {
            UnSelecte();
        }
        else
        {
            SelecteUtil.UnSelecteAll();
            base.Selecte();
            CreateUI();
            GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0.3920847f, 0.5115405f, 0.7205882f));
        }
    }

    public override void UnSelecte()
    {
        base.UnSelecte();
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
        DelUI();
    }

    public override void Delete()
    {
        // Deleting only unselects; the plane is not removed here.
        UnSelecte();
    }
}
