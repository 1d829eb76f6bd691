/*
 * Runs the interactive 2D wall-drawing mode of a floor plan on top of the Region geometry base.
 * StartDraw and SetActive subscribe input and render handlers on the shared instance unique.
 * EveryFrame tracks the snapped hover point. The first left click fixes a start point, and each
 * later click or typed length commits a wall edge and chains on from its end, while Done ends a
 * chain or leaves the mode. Point and edge hooks create and destroy marker and wall GameObjects
 * under HouseMng.Draft2D. After edges change, CalcHouse groups room polygons under house outlines
 * in houseData and rebuilds the dimension-line vertices, which GL callbacks draw with the grid,
 * the live preview and the snap guides.
 */
using AnalyticGeometry2D;
using ClassDef;
using System;
using System.Collections.Generic;
using UnityEngine;
using RegionAlgorism;
using UnityEngine.UI;
using Enums;

/// <summary>
/// Subclass of Region that turns its point and edge events into scene objects; a single instance,
/// unique, is created by a static initializer and is the one every static entry point works on.
/// </summary>
public class DrawHouseUnit : Region
{
    /// <summary>
    /// 先初始化
    /// </summary>
    public DrawHouseUnit()
    {
        // The constructor runs while the static field unique is being initialized, before the
        // later static initializers such as axiskValue, pointValue and clickTimes have run, so it
        // must not read them; it only sets up config, the grid and the event hooks.
        DHConfig.Initial();

        List<Vector3> gridPlist = new List<Vector3>();
        float halfLength = 60;
        // halfLength 60 gives count = 60 * 4 + 1 = 241 steps of 0.5, so p runs from -60 to +60
        // inclusive.
        int count = (int)halfLength * 4 + 1;
        for (int i = 0; i < count; i++)
        {
            float p = i * 0.5f - halfLength;
            // Each step adds two vertex pairs that GL.LINES draws as segments: one along z at x =
            // p and one along x at z = p, giving 482 lines from 964 vertices at height -0.1.
            gridPlist.Add(new Vector3(p, -0.1f, halfLength));
            gridPlist.Add(new Vector3(p, -0.1f, -halfLength));
            gridPlist.Add(new Vector3(halfLength, -0.1f, p));
            gridPlist.Add(new Vector3(-halfLength, -0.1f, p));
        }
        gridPoint = gridPlist.ToArray();

        // These handlers mirror point and edge changes of the geometry into the GameObjects held
        // in points and walls.
        AddPointEvt = AddPointHdl;
        DelPointEvt = DelPointHdl;
        AddEdgeEvt = AddEdgeHdl;
        DelEdgeEvt = DelEdgeHdl;
    }

    #region -字段-

    /// <summary>
    /// 绘制类别
    /// </summary>
    public Enums.DrawType drawType;
    /// <summary>
    /// 长度输入框
    /// </summary>
    private static InputUtil input;

    /// <summary>
    /// True between SetActive(true) and SetActive(false); SetActive checks it so the handlers are
    /// subscribed at most once.
    /// </summary>
    public static bool Active { get; private set; } = false;

    /// <summary>
    /// 2倍画布棋盘(0.5一个棋盘)
    /// </summary>
    private Vector3[] gridPoint;

    /// <summary>
    /// Vertex pairs for the finished plan's dimension lines, rebuilt by CalcHouse and drawn by
    /// DrawSizeLine; null until the first CalcHouse and again after Clear.
    /// </summary>
    private Vector3[] sizeLinePoint;

    /// <summary>
    /// 第一次点击后的射线检测点
    /// </summary>
    private DHPoint fstHitPoint;

    /// <summary>
    /// 鼠标移动检测点
    /// </summary>
    private DHPoint secHitPoint;

    /// <summary>
    /// 限位点
    /// </summary>
    public ClassDef.AttachPoint attachPoint;

    /// <summary>
    /// Marker GameObject for each plan point, created by CreatePoint and destroyed by DelPointHdl.
    /// </summary>
    private Dictionary<DHPoint, GameObject> points = new Dictionary<DHPoint, GameObject>();

    /// <summary>
    /// Extruded wall GameObject for each edge, created by CreateWall and destroyed by DelEdgeHdl.
    /// </summary>
    private Dictionary<Edge, GameObject> walls = new Dictionary<Edge, GameObject>();

    /// <summary>
    /// One entry per house: the key is the wall-offset outline edges, the value the wall-offset
    /// edge loops of the rooms RefreshHouseData assigns to it. List keys compare by reference, so a
    /// lookup needs the same list instance.
    /// </summary>
    public readonly Dictionary<List<DHEdge>, List<List<DHEdge>>> houseData = new Dictionary<List<DHEdge>, List<List<DHEdge>>>();

    /// <summary>
    /// 单例
    /// </summary>
    public static DrawHouseUnit unique = new DrawHouseUnit();
    /// <summary>
    /// 限位精度
    /// </summary>
    public static float axiskValue = 1.0f / 10;
    /// <summary>
    /// 点吸附范围
    /// </summary>
    public static float pointValue = axiskValue * 1.4142135f;
    /// <summary>
    /// 点击次数
    /// </summary>
    private static Enums.ClickTimes clickTimes = Enums.ClickTimes.zero;
    /// <summary>
    /// 按输入长度绘制时的方向
    /// </summary>
    private Vector2 vector = Vector2.zero;
    /// <summary>
    /// 鼠标抬起，鼠标是否位移,鼠标移动检测
    /// </summary>
    private bool mouseMoved;

    /// <summary>
    /// 当前绘制墙的尺寸线
    /// </summary>
    private Vector3[] sl;

    #endregion

    #region -0.开始绘制函数-

    /// <summary>
    /// Does nothing outside the 2D view. The grid and size-line delegates are assigned with =,
    /// replacing any earlier handler, and SetActive(false) leaves them in place.
    /// </summary>
    public static void StartDraw()
    {
        if (EnumList.viewMode != Enums.ViewType.TwoD)
        {
            return;
        }

        SetActive(true);

        Alchemy.UFrame.DrawGridEvt = unique.DrawGrid;
        Alchemy.UFrame.DrawSizeLineEvt = unique.DrawSizeLine;
    }

    /// <summary>
    /// Only the false-to-true and true-to-false transitions act; a call with the current state does
    /// nothing, which keeps each += below matched by exactly one -=.
    /// </summary>
    public static void SetActive(bool b)
    {
        if (!Active && b == true)
        {
            Active = b;
            //绘制时关联输入框
            input = new InputUtil();
            input.SetParent(CommonUtils.SetCanvas());
            input.LabelText = string.Empty;
            //绘制类别
            unique.drawType = Enums.DrawType.Free;

            HouseMng.SetRoomUIActive(true);
            CursorCtr.Apply(Enums.CursorStyle.Draw);

            HouseMng.House3D.gameObject.SetActive(false);

            // Each session starts with no pending start point.
            clickTimes = Enums.ClickTimes.zero;

            InputEvt.updateEvt += unique.EveryFrame;

            Alchemy.UFrame.AttachHltEvt = unique.DrawHight;
            Alchemy.UFrame.DrawHouseLineEvt += unique.DrawGLLine;

            InputEvt.OnMouseMove += unique.UpdataInputUI;
            InputEvt.OnMouseMove += unique.CheckMoseMove;
            InputEvt.LeftMouseBtnDown += unique._LeftMouseButtonDown;
            // Esc, right click and Space all go to Done, which first ends an open chain and on a
            // second press leaves the mode.
            InputEvt.Key_ESC_Down += unique.Done;
            InputEvt.RightMouseBtnDown += unique.Done;
            InputEvt.KeypadEnterDown += unique.OnInput;
            InputEvt.ReturnDown += unique.OnInput;
            InputEvt.SpaceDown += unique.Done;

            // Opens the wall attribute panel, passing the current axisAttach setting that F3
            // toggles in EveryFrame.
            CommInter.OnOpenWindow(PanelName.UIWallAttr, new UIWallAttrData(true, WallThicknessType.OneHundredAndTwenty, axisAttach, false));
        }
        else if (Active && b == false)
        {
            Active = b;
            unique.drawType = Enums.DrawType.None;

            // Removes exactly the handlers added above; CancelDraw then resets click state and
            // deletes the input box.
            InputEvt.updateEvt -= unique.EveryFrame;

            Alchemy.UFrame.AttachHltEvt = null;
            Alchemy.UFrame.DrawHouseLineEvt -= unique.DrawGLLine;

            InputEvt.OnMouseMove -= unique.UpdataInputUI;
            InputEvt.OnMouseMove -= unique.CheckMoseMove;
            InputEvt.LeftMouseBtnDown -= unique._LeftMouseButtonDown;
            InputEvt.Key_ESC_Down -= unique.Done;
            InputEvt.RightMouseBtnDown -= unique.Done;
            InputEvt.KeypadEnterDown -= unique.OnInput;
            InputEvt.ReturnDown -= unique.OnInput;
            InputEvt.SpaceDown -= unique.Done;

            CommInter.OnCloseWindow(PanelName.UIWallAttr);

            unique.CancelDraw();
        }
    }
    #endregion

    #region -1.鼠标按下-
    /// <summary>
    /// 鼠标左键绘画
    /// </summary>
    private void _LeftMouseButtonDown()
    {
        // Clicks over UI are ignored so that pressing a canvas control does not also place a wall
        // point.
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }

        RaycastHit hitInfo;

        // This click ray uses the camera's culling mask, while the hover ray in EveryFrame only
        // hits the floor layer.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo,
            float.PositiveInfinity, Camera.main.cullingMask))
        {
            switch (drawType)
            {
                case Enums.DrawType.Free:
                    switch (clickTimes)
                    {
                        // First click: fix the start point, using the snapped point when Attach
                        // returns one, otherwise the raw hit with world x/z taken as plan x/y.
                        case Enums.ClickTimes.zero:
                            clickTimes = Enums.ClickTimes.once;

                            AttachPoint ap = Attach(new DHPoint(hitInfo.point.x, hitInfo.point.z), axiskValue, pointValue, fstHitPoint, null);

                            if (ap == null)
                            {
                                fstHitPoint = new DHPoint(hitInfo.point.x, hitInfo.point.z);
                            }
                            else
                            {
                                fstHitPoint = new DHPoint(ap.p);
                            }
                            break;
                        case Enums.ClickTimes.once:
                            // Later clicks commit a wall from the start point to the hover point
                            // EveryFrame last computed, then recompute houses. Nothing happens
                            // right after Done, because secHitPoint stays null until EveryFrame
                            // sees the mouse move.
                            if (fstHitPoint != null && secHitPoint != null && fstHitPoint != secHitPoint)
                            {
                                List<Edge> es = new List<Edge>();
                                es.Add(new DHEdge(fstHitPoint, secHitPoint, DHConfig.wallWidth, this));
                                AddEdges(es);
                                CalcHouse();
                                // The new start is the same DHPoint instance as the last end, so
                                // consecutive walls share their joint point and the walls chain.
                                fstHitPoint = secHitPoint;
                            }
                            break;
                    }

                    break;

            }
        }

    }
    #endregion

    #region -2.退出-
    /// <summary>
    /// 退出画布
    /// </summary>
    private void Done()
    {
        // With a chain in progress only the chain is dropped and the mode stays active, keeping
        // walls already committed; with no pending start point the whole drawing mode is left.
        if (clickTimes == Enums.ClickTimes.once)
        {
            clickTimes = Enums.ClickTimes.zero;
            fstHitPoint = null;
            secHitPoint = null;
            attachPoint = null;
        }
        else
        {
            SetActive(false);
        }
    }

    #endregion

    #region -3.每帧更新碰撞检测-

    private void EveryFrame()
    {
        // F3 toggles axis snapping at any moment while the mode is active.
        if (Input.GetKeyDown(KeyCode.F3))
        {
            axisAttach = !axisAttach;
        }

        // Hover tracking only runs while the mouse moves, so secHitPoint keeps its last value
        // while the mouse is still.
        if (drawType != Enums.DrawType.None && InputEvt.MouseMoveing)
        {
            RaycastHit hitInfo;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),
                out hitInfo, float.PositiveInfinity, 1 << LyMgr.L_FloorLayer))
            {
                // The start point is passed to Attach as well; with no match the raw floor hit is
                // used. attachPoint is kept so DrawHight can draw the guide lines.
                attachPoint = Attach(new DHPoint(hitInfo.point.x, hitInfo.point.z), axiskValue, pointValue, fstHitPoint);

                if (attachPoint == null)
                {
                    secHitPoint = new DHPoint(hitInfo.point.x, hitInfo.point.z);
                }
                else
                {
                    secHitPoint = new DHPoint(attachPoint.p);
                }
            }
        }

    }

    #endregion

    #region 重置
    /// <summary>
    /// 撤销画布
    /// </summary>
    private void CancelDraw()
    {
        // Resets all click state and deletes the input box; SetActive(false) calls this after the
        // handlers that use input have been removed.
        drawType = Enums.DrawType.None;
        clickTimes = Enums.ClickTimes.zero;
        fstHitPoint = null;
        secHitPoint = null;
        attachPoint = null;

        input.Del();
        input = null;

        CursorCtr.Apply(null as Texture2D, 0f, 0f);
    }

    public override void Clear()
    {
        // After the base geometry is cleared, the two root objects are destroyed (Unity defers
        // this to the end of the frame); point markers and walls are parented under Draft2D, so
        // they go with it, and the maps are emptied without per-entry Destroy calls.
        base.Clear();

        sizeLinePoint = null;
        if (HouseMng.Draft2D)
        {
            UnityEngine.Object.Destroy(HouseMng.Draft2D.gameObject);
        }
        if (HouseMng.House3D)
        {
            UnityEngine.Object.Destroy(HouseMng.House3D.gameObject);
        }

        points.Clear();
        walls.Clear();
        houseData.Clear();
    }
    #endregion

    #region 创建边
    /// <summary>
    /// 创建非相交边
    /// </summary>
    protected override void AddEdge(Point p1, Point p2, Edge sampleEdge)
    {
        // Override the base uses to make an edge between two points; the sample edge is ignored
        // and every such edge gets the configured wall width. The as casts yield null for points
        // that are not DHPoint.
        AddNonCrossEdge(new DHEdge(p1 as DHPoint, p2 as DHPoint, DHConfig.wallWidth, this));
    }
    #endregion

    #region 刷新数据结构
    /// <summary>
    ///点信息渲染和墙信息渲染
    /// </summary>
    public override void RefreshHashTable()
    {
        base.RefreshHashTable();

        // After the base refresh, both maps are swapped for new Dictionary copies holding the same
        // entries.
        walls = new Dictionary<Edge, GameObject>(walls);
        points = new Dictionary<DHPoint, GameObject>(points);
    }
    #endregion

    #region 修改墙体
    /// <summary>
    /// 删除墙体
    /// </summary>
    public void DelWall(List<Edge> es, bool reCalcRegion = true)
    {
        // Each edge is removed, then each endpoint left with no linked edges is deleted and any
        // other endpoint rechecks its colour. The count test depends on the edge already being
        // gone from linkedEdges, which DelEdgeHdl does.
        for (int i = 0; i < es.Count; i++)
        {
            DelEdge(es[i]);
            if (((DHPoint)es[i].p1).linkedEdges.Count == 0)
            {
                DelPoint(es[i].p1);
            }
            else
            {
                ((DHPoint)es[i].p1).pInfo.CheckColor();
            }
            if (((DHPoint)es[i].p2).linkedEdges.Count == 0)
            {
                DelPoint(es[i].p2);
            }
            else
            {
                ((DHPoint)es[i].p2).pInfo.CheckColor();
            }
        }

        // Pass false to delete several batches and recompute regions and houses once at the end.
        if (reCalcRegion)
        {
            ReCalcRegion();
            CalcHouse();
        }
    }
    #endregion

    #region 计算多边形房间

    /// <summary>
    /// 重新计算房间区域
    /// </summary>
    public void ReCalcRegion()
    {
        // Wedges are recomputed before regions, the same order AddNonCrossEdges uses.
        CalcWeges();
        CalcRegion();
    }

    #endregion

    #region 计算墙形
    /// <summary>
    /// 计算墙形.
    /// </summary>
    public void CalcHouse()
    {
        // houseData is rebuilt first, then HouseMng.RefreshHouses runs, and only after that are
        // the dimension lines rebuilt.
        RefreshHouseData();

        HouseMng.RefreshHouses();

        // This local list shadows the field sl, which holds only the live preview's size line.
        List<Vector3> sl = new List<Vector3>();

        for (int index = 0; index < outlineRegions.Count; index++)
        {
            List<Edge> es = new List<Edge>();
            // The bounding box starts at the first vertex, so each outline must have at least one
            // point.
            float maxX = outlineRegions[index][0].x;
            float minX = outlineRegions[index][0].x;
            float maxY = outlineRegions[index][0].y;
            float minY = outlineRegions[index][0].y;

            for (int i = 0; i < outlineRegions[index].Count; i++)
            {
                maxX = Mathf.Max(maxX, outlineRegions[index][i].x);
                minX = Mathf.Min(minX, outlineRegions[index][i].x);
                maxY = Mathf.Max(maxY, outlineRegions[index][i].y);
                minY = Mathf.Min(minY, outlineRegions[index][i].y);
                // (i + 1) % Count wraps the last vertex back to the first, closing the loop: for 4
                // vertices the edges are 0-1, 1-2, 2-3 and 3-0.
                es.Add(new Edge(outlineRegions[index][i], outlineRegions[index][(i + 1) % outlineRegions[index].Count]));
            }

            // The overall dimension lines sit slOffset outside the bounding box on each side; plan
            // y becomes world z and every line lies at height -0.1.
            float uiMaxX = maxX + DHConfig.slOffset;
            float uiMinX = minX - DHConfig.slOffset;
            float uiMaxY = maxY + DHConfig.slOffset;
            float uiMinY = minY - DHConfig.slOffset;

            #region 最左边
            // Each overall line contributes six vertices, three GL.LINES segments: the line itself
            // and a tick of half-length slct1 across each end. CreateSizeLineUI also gets the two
            // endpoints.
            Vector3 v31 = new Vector3(uiMinX, -0.1f, minY);
            Vector3 v32 = new Vector3(uiMinX, -0.1f, maxY);
            sl.Add(v31);
            sl.Add(v32);
            sl.Add(new Vector3(uiMinX - DHConfig.slct1, -0.1f, minY));
            sl.Add(new Vector3(uiMinX + DHConfig.slct1, -0.1f, minY));
            sl.Add(new Vector3(uiMinX - DHConfig.slct1, -0.1f, maxY));
            sl.Add(new Vector3(uiMinX + DHConfig.slct1, -0.1f, maxY));
            HouseMng.CreateSizeLineUI(v31, v32);
            #endregion
            #region 最右边
            Vector3 v21 = new Vector3(uiMaxX, -0.1f, minY);
            Vector3 v22 = new Vector3(uiMaxX, -0.1f, maxY);
            sl.Add(v21);
            sl.Add(v22);
            sl.Add(new Vector3(uiMaxX - DHConfig.slct1, -0.1f, minY));
            sl.Add(new Vector3(uiMaxX + DHConfig.slct1, -0.1f, minY));
            sl.Add(new Vector3(uiMaxX - DHConfig.slct1, -0.1f, maxY));
            sl.Add(new Vector3(uiMaxX + DHConfig.slct1, -0.1f, maxY));
            HouseMng.CreateSizeLineUI(v21, v22);
            #endregion
            #region 上边
            Vector3 v11 = new Vector3(maxX, -0.1f, uiMinY);
            Vector3 v12 = new Vector3(minX, -0.1f, uiMinY);
            sl.Add(v11);
            sl.Add(v12);
            sl.Add(new Vector3(maxX, -0.1f, uiMinY - DHConfig.slct1));
            sl.Add(new Vector3(maxX, -0.1f, uiMinY + DHConfig.slct1));
            sl.Add(new Vector3(minX, -0.1f, uiMinY - DHConfig.slct1));
            sl.Add(new Vector3(minX, -0.1f, uiMinY + DHConfig.slct1));
            HouseMng.CreateSizeLineUI(v11, v12);
            #endregion
            #region 最下边
            Vector3 v41 = new Vector3(maxX, -0.1f, uiMaxY);
            Vector3 v42 = new Vector3(minX, -0.1f, uiMaxY);
            sl.Add(v41);
            sl.Add(v42);
            sl.Add(new Vector3(maxX, -0.1f, uiMaxY - DHConfig.slct1));
            sl.Add(new Vector3(maxX, -0.1f, uiMaxY + DHConfig.slct1));
            sl.Add(new Vector3(minX, -0.1f, uiMaxY - DHConfig.slct1));
            sl.Add(new Vector3(minX, -0.1f, uiMaxY + DHConfig.slct1));
            HouseMng.CreateSizeLineUI(v41, v42);
            #endregion


            // Per-wall dimensions are only made for exactly axis-aligned edges, compared with
            // float ==; diagonal edges get none.
            for (int j = 0; j < es.Count; j++)
            {
                if (es[j].p1.x == es[j].p2.x)
                {
                    // A vertical edge running toward smaller y is measured on the right,
                    // InnerOutsideDis inside uiMaxX; one running toward larger y goes on the left.
                    // Each end is pulled in by half the wall width: from y = 3 to y = 0 with width
                    // 0.2 the line runs 2.9 to 0.1.
                    if (es[j].p1.y > es[j].p2.y)
                    {

                        Vector3 v1 = new Vector3(uiMaxX - DHConfig.InnerOutsideDis,
                            -0.1f, es[j].p1.y - DHConfig.wallWidth / 2);
                        Vector3 v2 = new Vector3(uiMaxX - DHConfig.InnerOutsideDis,
                            -0.1f, es[j].p2.y + DHConfig.wallWidth / 2);
                        sl.Add(v1);
                        sl.Add(v2);

                        HouseMng.CreateSizeLineUI(v1, v2);

                        // Ticks of half-length slct2 across each end of the wall's dimension line.
                        sl.Add(new Vector3(uiMaxX - DHConfig.InnerOutsideDis - DHConfig.slct2, -0.1f, es[j].p1.y - DHConfig.wallWidth / 2));
                        sl.Add(new Vector3(uiMaxX - DHConfig.InnerOutsideDis + DHConfig.slct2, -0.1f, es[j].p1.y - DHConfig.wallWidth / 2));

                        sl.Add(new Vector3(uiMaxX - DHConfig.InnerOutsideDis - DHConfig.slct2, -0.1f, es[j].p2.y + DHConfig.wallWidth / 2));
                        sl.Add(new Vector3(uiMaxX - DHConfig.InnerOutsideDis + DHConfig.slct2, -0.1f, es[j].p2.y + DHConfig.wallWidth / 2));
                    }
                    else
                    {
                        Vector3 v1 = new Vector3(uiMinX + DHConfig.InnerOutsideDis,
                            -0.1f, es[j].p1.y + DHConfig.wallWidth / 2);
                        Vector3 v2 = new Vector3(uiMinX + DHConfig.InnerOutsideDis,
                            -0.1f, es[j].p2.y - DHConfig.wallWidth / 2);
                        sl.Add(v1);
                        sl.Add(v2);

                        HouseMng.CreateSizeLineUI(v1, v2);

                        sl.Add(new Vector3(uiMinX + DHConfig.InnerOutsideDis - DHConfig.slct2, -0.1f, es[j].p1.y + DHConfig.wallWidth / 2));
                        sl.Add(new Vector3(uiMinX + DHConfig.InnerOutsideDis + DHConfig.slct2, -0.1f, es[j].p1.y + DHConfig.wallWidth / 2));

                        sl.Add(new Vector3(uiMinX + DHConfig.InnerOutsideDis - DHConfig.slct2, -0.1f, es[j].p2.y - DHConfig.wallWidth / 2));
                        sl.Add(new Vector3(uiMinX + DHConfig.InnerOutsideDis + DHConfig.slct2, -0.1f, es[j].p2.y - DHConfig.wallWidth / 2));
                    }
                }
                else if (es[j].p1.y == es[j].p2.y)
                {
                    // Horizontal edges: one running toward smaller x is measured near uiMinY, one
                    // toward larger x near uiMaxY, again shortened by half the wall width at each
                    // end.
                    if (es[j].p1.x > es[j].p2.x)
                    {
                        Vector3 v1 = new Vector3(es[j].p1.x - DHConfig.wallWidth / 2,
                            -0.1f, uiMinY + DHConfig.InnerOutsideDis);
                        Vector3 v2 = new Vector3(es[j].p2.x + DHConfig.wallWidth / 2,
                            -0.1f, uiMinY + DHConfig.InnerOutsideDis);
                        sl.Add(v1);
                        sl.Add(v2);

                        HouseMng.CreateSizeLineUI(v1, v2);

                        sl.Add(new Vector3(es[j].p1.x - DHConfig.wallWidth / 2, -0.1f, uiMinY + DHConfig.InnerOutsideDis - DHConfig.slct2));
                        sl.Add(new Vector3(es[j].p1.x - DHConfig.wallWidth / 2, -0.1f, uiMinY + DHConfig.InnerOutsideDis + DHConfig.slct2));

                        sl.Add(new Vector3(es[j].p2.x + DHConfig.wallWidth / 2, -0.1f, uiMinY + DHConfig.InnerOutsideDis - DHConfig.slct2));
                        sl.Add(new Vector3(es[j].p2.x + DHConfig.wallWidth / 2, -0.1f, uiMinY + DHConfig.InnerOutsideDis + DHConfig.slct2));
                    }
                    else
                    {
                        Vector3 v1 = new Vector3(es[j].p1.x + DHConfig.wallWidth / 2,
                            -0.1f, uiMaxY - DHConfig.InnerOutsideDis);
                        Vector3 v2 = new Vector3(es[j].p2.x - DHConfig.wallWidth / 2,
                            -0.1f, uiMaxY - DHConfig.InnerOutsideDis);
                        sl.Add(v1);
                        sl.Add(v2);

                        HouseMng.CreateSizeLineUI(v1, v2);

                        sl.Add(new Vector3(es[j].p1.x + DHConfig.wallWidth / 2, -0.1f, uiMaxY - DHConfig.InnerOutsideDis - DHConfig.slct2));
                        sl.Add(new Vector3(es[j].p1.x + DHConfig.wallWidth / 2, -0.1f, uiMaxY - DHConfig.InnerOutsideDis + DHConfig.slct2));

                        sl.Add(new Vector3(es[j].p2.x - DHConfig.wallWidth / 2, -0.1f, uiMaxY - DHConfig.InnerOutsideDis - DHConfig.slct2));
                        sl.Add(new Vector3(es[j].p2.x - DHConfig.wallWidth / 2, -0.1f, uiMaxY - DHConfig.InnerOutsideDis + DHConfig.slct2));

                    }
                }
            }

        }

        // The whole array is replaced at once; DrawSizeLine reads it every frame.
        sizeLinePoint = sl.ToArray();

    }
    #endregion

    /// <summary>
    /// Each house is keyed by its wall-offset outline; each room is offset the same way and then
    /// placed under a house.
    /// </summary>
    public void RefreshHouseData()
    {
        houseData.Clear();
        for (int i = 0; i < outlineRegions.Count; i++)
        {
            houseData.Add(Polygon.T_WallOffset(outlineRegions[i], allEdges), new List<List<DHEdge>>());
        }

        // With one house every room goes to it without a containment test. With several, each room
        // is tested against every house and added to each one that contains it, so a room can end
        // up under several houses or none.
        if (houseData.Count == 1)
        {
            // The enumerator is moved onto the single entry before Current is read.
            var ie = houseData.GetEnumerator(); ie.MoveNext();
            for (int j = 0; j < regions.Count; j++)
            {
                ie.Current.Value.Add(Polygon.T_WallOffset(regions[j], allEdges));
            }

        }
        else
        {
            for (int j = 0; j < regions.Count; j++)
            {
                List<DHEdge> single = Polygon.T_WallOffset(regions[j], allEdges);
                var ie = houseData.GetEnumerator();
                while (ie.MoveNext())
                {
                    if (Polygon.Contains(ie.Current.Key, single))
                    {
                        ie.Current.Value.Add(single);
                    }
                }
            }
        }
    }
    #region 点事件管理
    /// <summary>
    /// Factory for points the base creates, making them DHPoint; the casts to DHPoint in the
    /// handlers below assume this.
    /// </summary>
    public override Point NewPoint(Point p)
    {
        return new DHPoint(p.x, p.y);
    }
    /// <summary>
    /// Point-added hook: gives the point its marker object.
    /// </summary>
    private void AddPointHdl(Point point)
    {
        CreatePoint(point as DHPoint);
    }
    /// <summary>
    /// Point-removed hook: a point without a marker is ignored.
    /// </summary>
    private void DelPointHdl(Point p)
    {
        if (points.ContainsKey(p as DHPoint))
        {
            UnityEngine.Object.Destroy(points[p as DHPoint]);
            points.Remove(p as DHPoint);
        }
    }

    /// <summary>
    /// 添加边到各个数据结构中
    /// </summary>
    private void AddEdgeHdl(Edge edge)
    {
        // Edge-added hook: build the wall mesh, register the edge on both endpoints, and let each
        // endpoint's PointUnit recheck its colour.
        CreateWall(edge as DHEdge);
        ((DHPoint)edge.p1).linkedEdges.Add(edge);
        ((DHPoint)edge.p2).linkedEdges.Add(edge);
        ((DHPoint)edge.p1).pInfo.CheckColor();
        ((DHPoint)edge.p2).pInfo.CheckColor();
    }
    /// <summary>
    /// Edge-removed hook, the reverse of AddEdgeHdl: unlinks the edge from both endpoints and
    /// destroys its wall if one exists. It neither recolours nor deletes the endpoints; DelWall
    /// does that.
    /// </summary>
    private void DelEdgeHdl(Edge edge)
    {
        ((DHPoint)edge.p1).linkedEdges.Remove(edge);
        ((DHPoint)edge.p2).linkedEdges.Remove(edge);
        if (walls.ContainsKey(edge))
        {
            UnityEngine.Object.Destroy(walls[edge]);
            walls.Remove(edge);
        }
    }

    #endregion

    #region 生成顶点和墙体
    /// <summary>
    /// 创建点
    /// </summary>
    private void CreatePoint(DHPoint point)
    {
        // Loads the marker prefab from Resources on each call and places it at plan (x, y) as
        // world (x, PointHight, y).
        GameObject pointObj= UnityEngine.Object.Instantiate(Resources.Load("Model/Point1") as GameObject);
        // Names follow the current marker count, so after a deletion a new name can repeat an
        // existing one.
        pointObj.name = "Point" + points.Count;
        pointObj.transform.localPosition = new Vector3(point.x, DHConfig.PointHight, point.y);
        pointObj.layer = LyMgr.L_WallLayer;
        pointObj.tag = "WALL";
        pointObj.transform.SetParent(HouseMng.Draft2D);
        // AddComponent and the GetComponent below return the same PointUnit, so point and marker
        // then reference each other.
        var pt=pointObj.AddComponent<PointUnit>();
        pt.p = point;
        point.pInfo = pointObj.GetComponent<PointUnit>();
        point.pInfo.dHUnit= this;
        points.Add(point, pointObj);
    }
    /// <summary>
    /// 创建墙体
    /// </summary>
    private void CreateWall(DHEdge edge)
    {
        // The first entry from GetQuad is the wall footprint; its world x/z corners become the 2D
        // outline extruded to WallHeight.
        Vector3[] va = Edge.GetQuad(edge.p1, edge.p2, edge.width, 0f)[0];
        Vector2[] vaa = new Vector2[va.Length];
        for (int i = 0; i < va.Length; i++)
        {
            vaa[i] = new Vector2(va[i].x, va[i].z);
        }
        GameObject go = MeshGenerator.O_Extrude(vaa,DHConfig.WallHeight,DHConfig.wallMat2D,"Wall" + walls.Count);
        edge.instanceObj = go;
        // The layer here comes from the name WallLayer, while point markers use LyMgr.L_WallLayer.
        go.layer = LayerMask.NameToLayer("WallLayer");
        go.tag = "WALL";
        go.transform.SetParent(HouseMng.Draft2D);
        var mm= go.AddComponent<EdgeUnit>();
        mm.e = edge;
        var eu = go.GetComponent<EdgeUnit>();
        eu.dHUnit = this;
        walls.Add(edge, go);
    } 
    #endregion

    /// <summary>
    /// 大的横向或竖向
    /// </summary>
    public float OrthographicSize()
    {
        // Half the larger side of the plan's bounds: for an 8 by 5 plan this returns 4.
        Rect r = Rect();
        return Math.Max(r.height, r.width) / 2;
    }

    //点是否在某个房间内
    public int CheckWhichRoomIn(Vector3 point)
    {

        // Returns the index of the first room whose polygon contains the point, or -1 when there
        // are no regions or no room contains it.
        if (regions == null)
        {
            return -1;
        }

        for (int i = 0; i < regions.Count; i++)
        {

            // World x/z is tested as plan x/y, on a copy of the room closed by its first point.
            if (Polygon.Contains(new List<Point>(regions[i]) { regions[i][0] }, new Point(point.x, point.z)))//判断鼠标所在是哪一个多边形
            {
                return i;
            }
        }

        return -1;
    }

    //获取点所在房屋及房间的编号
    public Point CheckIndex(Vector3 point)
    {
        // Returns (house index, room index) packed in a Point, counting houseData and its room
        // lists in enumeration order; null when no room contains the point. It reads the shared
        // instance unique rather than this.
        int index = 0;
        foreach (var item in DrawHouseUnit.unique.houseData)
        {
            if (Polygon.Contains(item.Key, point))
            {
                int j = 0;
                //根据某点来判断是哪一个square  
                while (j < item.Value.Count)
                {
                    if (Polygon.Contains(item.Value[j], point))
                    {
                        return new Point(index, j);
                    }
                    j++;
                }
            }
            // index advances for every house, including one that contains the point but has no
            // matching room, and the search goes on with the next house.
            index++;
        }
        return null;
    }
    public void AddNonCrossEdges(List<DHEdge> edges)
    {
        // Adds every edge first and recomputes wedges and regions once; houseData and size lines
        // are not rebuilt here.
        for (int i = 0; i < edges.Count; i++)
        {
            AddNonCrossEdge(edges[i]);
        }
        CalcWeges();
        CalcRegion();
    }


    /// <summary>
    /// 检测某个房间的多边形
    /// </summary>
    public List<Point> CheckRoomPoly(Vector3 point,out Point index)
    {
        // Same search as CheckIndex; on a hit it also returns the room's vertices, taken as p1 of
        // each edge in loop order. The local points list shadows the points field.
        int p = 0;
        foreach (var item in DrawHouseUnit.unique.houseData)
        {
            if (Polygon.Contains(item.Key, point))//判断鼠标所在是哪一个多边形
            {

                int j = 0;
                //根据某点来判断是哪一个square  
                while (j < item.Value.Count)
                {

                    if (Polygon.Contains(item.Value[j], point))
                    {
                        index = new Point(p, j);
                        List<Point> points = new List<Point>(item.Value[j].Count);
                        for (int k = 0; k < item.Value[j].Count; k++)
                        {
                            points.Add(item.Value[j][k].p1);
                        }
                        return points;

                    }
                    j++;
                }
            }

            p++;
        }

        index = null;
        return null;
    }


    #region 不重要的只管画就行了


    #region 每帧显示画线
    /// <summary>
    /// 画地板线
    /// </summary>
    public void DrawGLLine()
    {
        // Draws only while a segment is pending: a filled quad for the wall being drawn and then
        // its size line. Immediate-mode GL has to run during rendering, which is why this is
        // hooked to DrawHouseLineEvt.
        if (fstHitPoint != null && secHitPoint != null && !fstHitPoint.Equals(secHitPoint))
        {
            Vector3[] va = Edge.GetQuad(fstHitPoint, secHitPoint, DHConfig.wallWidth, 0f)[0];

            // The size line is kept in the field sl so UpdataInputUI can place the input box next
            // to it.
            sl = DHEdge.GetSizeLine(fstHitPoint, secHitPoint, 0f);

            DHConfig.matDrawLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.QUADS);
            for (int index = 0; index < va.Length; index++)
            {
                GL.Vertex(va[index]);
            }
            GL.End();

            DHConfig.sizeLineMat.SetPass(0);
            GL.Begin(GL.LINES);
            for (int j = 0; j < sl.Length - 1; j++)
            {
                GL.Vertex(sl[j]);
            }
            GL.End();
            GL.PopMatrix();
        }
        else
        {
            // With no pending segment the input box is moved to DHConfig.min.
            input.Position = DHConfig.min;
        }
    }
    
    private void UpdataInputUI()
    {
        if (sl == null)
        {
            input.Position = DHConfig.min;
        }
        else if (fstHitPoint != null && secHitPoint != null && !fstHitPoint.Equals(secHitPoint))
        {
            // The box goes at the screen position of size-line vertex 6, 37.5 px to the left, so
            // sl needs at least seven entries. The text is the length times 1000, rounded: 3.2456
            // shows as 3246. SelectALL lets typed digits replace it.
            input.Position = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(sl[6]) - new Vector3(37.5f, 0, 0));
            input.InputText = ((int)Math.Round(1000 * Point.Distance(fstHitPoint, secHitPoint))).ToString();
            input.SelectALL();
        }
    }
    private void CheckMoseMove()
    {
        // Marks that the next Enter should take its direction from the current preview.
        mouseMoved = true;
    }

    /// <summary>
    /// 按输入的长度绘制墙体
    /// </summary>
    private void OnInput()
    {
        if (fstHitPoint != null && secHitPoint != null && !fstHitPoint.Equals(secHitPoint))
        {
            // The direction is read from the preview only if the mouse moved since the last entry;
            // otherwise the previous one is reused, so repeated Enter keeps extending the chain
            // the same way.
            if (mouseMoved)
            {
                this.vector = new Vector2(secHitPoint.x - fstHitPoint.x, secHitPoint.y - fstHitPoint.y);
                mouseMoved = false;
            }
            int typedLength;
            if (this.vector != Vector2.zero && int.TryParse(input.InputText, out typedLength))
            {
                // The typed value is in thousandths of a plan unit: direction (3, 4) with 2500
                // typed gives (0.6, 0.8) * 2.5 = (1.5, 2.0). A negative number reverses the
                // direction; 0 leaves vector zero, so later entries are skipped until the mouse
                // moves again.
                this.vector = this.vector.normalized * (typedLength / 1000f);
                DHPoint temp = new DHPoint(fstHitPoint.x + vector.x, fstHitPoint.y + vector.y);

                //限位射线
                ClassDef.AttachPoint ap = Attach(temp, axiskValue, pointValue);
                List<Edge> es;
                // The typed end point is snapped with no reference point; the snapped or raw end
                // becomes the next start.
                if (ap == null)
                {
                    es = new List<Edge>();
                    es.Add(new DHEdge(fstHitPoint, temp, DHConfig.wallWidth, this));
                    AddEdges(es);

                    fstHitPoint = temp;
                }
                else
                {
                    es = new List<Edge>();
                    es.Add(new DHEdge(fstHitPoint, new DHPoint(ap.p), DHConfig.wallWidth, this));
                    AddEdges(es);

                    fstHitPoint = new DHPoint(ap.p);
                }
                CalcHouse();
            }

        }
        // The text is reselected even when no wall was added.
        input.SelectALL();
    }
    #endregion



    #region 2DGL画辅助线
    #region 画棋盘
    /// <summary>
    /// Draws the grid built in the constructor as vertex pairs; there is no matrix push, so it uses
    /// whatever matrices the caller set.
    /// </summary>
    public void DrawGrid()
    {
        DHConfig.gridMat.SetPass(0);
        GL.Begin(GL.LINES);
        for (int i = 0; i < gridPoint.Length; i++)
        {
            GL.Vertex(gridPoint[i]);
        }
        GL.End();
    }
    #endregion

    #region 画尺寸线
    public void DrawSizeLine()
    {
        // Nothing to draw before the first CalcHouse or after Clear.
        if (sizeLinePoint == null)
        {
            return;
        }
        DHConfig.sizeLineMat.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        for (int i = 0; i < sizeLinePoint.Length; i++)
        {
            GL.Vertex(sizeLinePoint[i]);
        }
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// Draws long guide lines through the snap point; nothing is drawn when there is no snap or its
    /// flag is set.
    /// </summary>
    public void DrawHight()
    {
        if (attachPoint == null)
        {
            return;
        }
        if (attachPoint.flag)
        {
            return;
        }
        // Axis.X draws a line along world x at z = p.y, Axis.Y one along z at x = p.x, and Axis.XY
        // both; each spans -10000 to 10000 at height 0.01.
        if (attachPoint.Axis == Axis.X)
        {
            DHConfig.matAttackLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.LINES);
            GL.Vertex3(-10000, 0.01f, attachPoint.p.y);
            GL.Vertex3(10000, 0.01f, attachPoint.p.y);
            GL.End();
            GL.PopMatrix();
        }
        else if (attachPoint.Axis == Axis.Y)
        {
            DHConfig.matAttackLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.LINES);
            GL.Vertex3(attachPoint.p.x,0.01f,-10000);
            GL.Vertex3(attachPoint.p.x, 0.01f, 10000);
            GL.End();
            GL.PopMatrix();
        }
        else if (attachPoint.Axis == Axis.XY)
        {
            DHConfig.matAttackLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.LINES);
            GL.Vertex3(-10000, 0.01f, attachPoint.p.y);
            GL.Vertex3(10000, 0.01f, attachPoint.p.y);
            GL.Vertex3(attachPoint.p.x, 0.01f, -10000);
            GL.Vertex3(attachPoint.p.x, 0.01f, 10000);
            GL.End();
            GL.PopMatrix();
        }
    }
    #endregion
    #endregion
    #endregion
}
