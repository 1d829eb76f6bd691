/*
 * Drives one wall object in the 2D plan view. A mouse release selects or deselects the wall:
 * selecting tints its material, opens the wall editor and property panels, and subscribes the
 * static OnwallAttr handler, which CloseUI removes again on deselect. Selection is shared through
 * SelecteUtil's selectedObjs, so selecting one wall first clears all the others. Split and Delete
 * are passed to the editor panel and change the house through DrawHouseUnit. OnwallAttr applies
 * the panel's depth to whichever edge the message carries and re-extrudes that wall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using AnalyticGeometry2D;
public class EdgeUnit : SelecteUtil
{
    /// <summary>
    /// 墙体数据
    /// </summary>
    public DHEdge e;

    /// <summary>
    /// 管理器对象的引用
    /// </summary>
    public DrawHouseUnit dHUnit;

    private Material mat;

    private bool foucus;

    private void Start()
    {
        // Renderer.material gives this object its own material instance, so recoloring affects
        // only this wall.
        mat = GetComponent<MeshRenderer>().material;
    }

    #region 点击交互

    private void OnMouseEnter()
    {
        if (DrawHouseUnit.unique.drawType != 0 || ShareFunction.CursorOnGUI)
        {
            return;
        }
    }

    private void OnMouseExit()
    {
        if (DrawHouseUnit.unique.drawType != 0 || ShareFunction.CursorOnGUI)
        {
            return;
        }
    }

    private void OnMouseUp()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        if (DrawHouseUnit.unique.drawType == 0)
        {
            Selecte();
        }
    }

    private void OnMouseDrag()
    {
        // Returns only when the select tool is not active and the pointer is over UI; in every
        // other case a drag freezes the camera.
        if (DrawHouseUnit.unique.drawType != 0 && EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        Cam.freezeCam = true;
    }
    #endregion

    #region 方法

    /// <summary>
    /// 根据边数据重建墙体网格
    /// </summary>
    public void ReBuildMesh()
    {
        // The outline is taken from the quad's X and Z, using the wall's own e.width.
        Vector3[] quad = AnalyticGeometry2D.Edge.GetQuad(e.p1, e.p2, e.width, 0)[0];
        // Plan outline taken from the quad's X and Z components, to be extruded upward by the wall
        // height.
        Vector2[] shape = new Vector2[quad.Length];
        for (int i = 0; i < quad.Length; i++)
        {
            shape[i] = new Vector2(quad[i].x, quad[i].z);
        }
        // Only X and Z move to the midpoint; the object's current height is kept.
        gameObject.transform.position = new Vector3((e.p1.x + e.p2.x) / 2, gameObject.transform.position.y, (e.p1.y + e.p2.y) / 2);
        gameObject.GetComponent<MeshFilter>().mesh = MeshGenerator.Ms_Extrude(shape, DHConfig.WallHeight, "t_mesh");
        gameObject.GetComponent<MeshCollider>().sharedMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
    }

    public override void Selecte()
    {
        // Selecting a wall that is already selected toggles it off instead.
        if (selectedObjs.Contains(this))
        {
            UnSelecte();
            return;
        }
        UnSelecteAll();
        base.Selecte();
        OpenUI();
        mat.color = new Color32(150, 165, 200, 220);
    }

    public override void UnSelecte()
    {
        base.UnSelecte();
        mat.color = DHConfig.wallMat2D.color;
        CloseUI();
    }

    public override void Delete()
    {
        // Each opening's parent object is destroyed before the wall itself is removed.
        foreach (DWinfo item in e.dws)
        {
            Destroy(item.gameObject.transform.parent.gameObject);
        }
        UnSelecte();
        DrawHouseUnit.unique.DelWall(new List<AnalyticGeometry2D.Edge>() { e }, true);
    }

    /// <summary>
    /// 从中点拆分墙体
    /// </summary>
    public void Split()
    {
        // For example, a wall from (0,0) to (4,0) becomes (0,0)-(2,0) and (2,0)-(4,0), both ending
        // on the same mid instance. The casts require e's endpoints to be DHPoint.
        DHPoint mid = new DHPoint((e.p1.x + e.p2.x) / 2, (e.p1.y + e.p2.y) / 2);
        AnalyticGeometry2D.Edge first = new DHEdge((DHPoint)e.p1, mid, e.width, e.drawHouseUnit);
        AnalyticGeometry2D.Edge second = new DHEdge(mid, (DHPoint)e.p2, e.width, e.drawHouseUnit);
        // The old wall is removed and the halves are added, then CalcHouse recomputes the house
        // from the new edges.
        dHUnit.DelWall(new List<AnalyticGeometry2D.Edge>() { e }, false);
        dHUnit.AddEdges(new List<AnalyticGeometry2D.Edge>() { first, second });
        dHUnit.CalcHouse();
    }

    /// <summary>
    /// 打开墙体属性面板
    /// </summary>
    private void OpenUI()
    {
        CommInter.OnOpenWindow(PanelName.UIEditorWall,
            new UIEditorWallData(ShareFunction.TurnToUGUI(Input.mousePosition + new Vector3(100, 30, 0)), null, Split, Delete),
            true, null, UIManager.UITrasType.DefUI);
        // Sizes go to the panel in millimetres; for example, a 3.2 m wall shows 3200.
        CommInter.OnOpenWindow(PanelName.UIWall,
            new UIWallData((int)Mathf.Round(e.Length * 1000), (int)Mathf.Round(DHConfig.WallHeight * 1000), (int)Mathf.Round(e.width * 1000), EnumList.IsWall.commWall, e),
            true, null, UIManager.UITrasType.DefUI);
        MessageInterface<MessageDef.OnwallAttr>.msgHandler += OnwallAttr;
    }

    /// <summary>
    /// 修改墙体厚度
    /// </summary>
    private static void OnwallAttr(MessageDef.OnwallAttr arg)
    {
        // Only the depth is applied, converted from millimetres back to metres (240 becomes 0.24)
        // before the house data and mesh are refreshed.
        float width = arg.arg_depht / 1000f;
        arg.e.width = width;
        DrawHouseUnit.unique.RefreshHouseData();
        HouseMng.RefreshHouses();
        Vector3[] quad = AnalyticGeometry2D.Edge.GetQuad(arg.e.p1, arg.e.p2, arg.e.width, 0)[0];
        Vector2[] shape = new Vector2[quad.Length];
        for (int i = 0; i < quad.Length; i++)
        {
            shape[i] = new Vector2(quad[i].x, quad[i].z);
        }
        Mesh mesh = MeshGenerator.Ms_Extrude(shape, DHConfig.WallHeight, arg.e.instanceObj.name);
        arg.e.instanceObj.GetComponent<MeshFilter>().mesh = mesh;
        arg.e.instanceObj.GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    /// <summary>
    /// 关闭墙体属性面板
    /// </summary>
    private void CloseUI()
    {
        CommInter.OnCloseWindow(PanelName.UIEditorWall, true);
        CommInter.OnCloseWindow(PanelName.UIWall, true);
        MessageInterface<MessageDef.OnwallAttr>.msgHandler -= OnwallAttr;
    }

    private void Focus(bool b)
    {
        // mat is fetched here too, in case Focus runs before Start.
        if (mat == null)
        {
            mat = GetComponent<MeshRenderer>().material;
        }
        foucus = b;
        if (foucus)
        {
            mat.color = new Color32(150, 165, 200, 220);
        }
        else
        {
            mat.color = DHConfig.wallMat2D.color;
        }
    }
    #endregion
}
