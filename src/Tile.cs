/*
 * Runs the tiling mode: StartTile stores the room polygon, switches to the 2D editor and hooks
 * per-frame dragging and outline drawing, and EndTile unhooks them and returns to 3D. Tiles made
 * by CreateTileObj sit on their own layer with a BoxCollider. A dragged tile follows a raycast
 * that skips that layer and snaps to the corners of the other tiles in a static set. StartPadding,
 * PrePadding and Padding preview and then lay a grid of copies of one tile. Boda and YaoXian add
 * border or band polygons with their own material to the active editable mesh.
 */
using System.Collections.Generic;
using Zenrovik.EditPloy;
using UnityEngine;
using Enums;
using System.Linq;

public class Tile
{
    public static GameObject dragObj = null;
    public static GameObject seltObj = null;
    public static GameObject tileSeltObj = null;
    //贴砖选择的砖大小
    public static Vector2 tileSize = new Vector2(0.6f, 0.6f);
    static Vector3[] objsPos;
    /// <summary>
    /// All layer bits except L_Tile; with L_Tile 8, for example, bit 8 (value 256) is cleared and
    /// every other bit kept.
    /// </summary>
    static readonly int m = ~(1 << LyMgr.L_Tile);
    /// <summary>
    /// Padding uses this to name new tiles, and ObjectMeta decrements it when a ceramic tile is
    /// destroyed.
    /// </summary>
    public static int num = 0;
    /// <summary>
    /// Camera culling mask minus the tile layer, so the drag raycast never lands on a tile.
    /// </summary>
    public static int MaskExcept
    {
        get
        {
            return Camera.main.cullingMask & m;
        }
    }
    public static bool Active { get; private set; } = false;
    public static bool firstTile = false;
    public static bool flag = false;
    private static SimplePolygon curPolygon = null;
    /// <summary>
    /// 放置点的集合
    /// </summary>
    static HashSet<GameObject> attachPoints = new HashSet<GameObject>();

    /// <summary>
    /// 进入贴砖模式
    /// </summary>
    /// <param name="simplePolygon"></param>
    public static void StartTile(SimplePolygon simplePolygon)
    {
        // Guard so a second call does not subscribe DrawPoly and EveryFrame twice.
        if (Active)
        {
            return;
        }
        Active = true;
        curPolygon = simplePolygon;
        Alchemy.UFrame.OnPostREvt += DrawPoly;
        MessageInterface<MessageDef.IsPavingMethodMode>.Dispatch(new MessageDef.IsPavingMethodMode { arg_type = Enums.PavingMethodType.freeMethod });
        //异形砖铺贴
        HouseDeco.aterialReplace = true;
        UModelerEditor.Switch2D(simplePolygon);
        InputEvt.updateEvt += EveryFrame;
        // The editor button gets EndTile as its callback, so the user leaves tiling mode from it.
        CommonUtils.SetEditorButton(true, EndTile);
    }

    /// <summary>
    /// 结束贴砖模式
    /// </summary>
    public static void EndTile()
    {
        if (!Active)
        {
            return;
        }
        Active = false;
        Alchemy.UFrame.OnPostREvt -= DrawPoly;
        // Clearing these stops ObjectMeta outlining and EveryFrame dragging once the mode ends.
        dragObj = null;
        seltObj = null;
        tileSeltObj = null;
        curPolygon = null;
        InputEvt.updateEvt -= EveryFrame;
        UModelerEditor.Switch3D(ViewType.ThreeD);
        CommonUtils.SetEditorButton(false, null);
        MessageInterface<MessageDef.IsPavingMethodMode>.Dispatch(new MessageDef.IsPavingMethodMode { arg_type = Enums.PavingMethodType.none });
    }
    /// <summary>
    /// Scratch buffers shared by the two DrawGird overloads, so corner arrays are not allocated on
    /// every render.
    /// </summary>
    private static readonly Vector2[] v2s = new Vector2[4];
    private static Vector3 girdCenter = new Vector3();
    private static Vector3[] girdP = new Vector3[4];

    static void EveryFrame()
    {
        // Only while a tile is dragged: the camera is frozen and the tile follows the cursor.
        if (dragObj != null)
        {
            Cam.freezeCam = true;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit2, float.PositiveInfinity, MaskExcept))
            {
                // Height comes from the hit point; only x and z get HouseDeco.offset. Snapping
                // runs after the move, so a nearby corner overrides the raw cursor position.
                dragObj.transform.position = new Vector3(hit2.point.x + HouseDeco.offset.x, hit2.point.y, hit2.point.z + HouseDeco.offset.z);

                AttachToPoint(dragObj);
            }
        }
    }

    public static void Boda()
    {
        // Needs tiling mode active, since curPolygon is cloned, and an active EditablePoly object.
        var plo = curPolygon.Clone();
        var target = plo.Clone();
        // The copy scaled by -0.15 is subtracted from the original, so plo keeps only the area the
        // scaled copy does not cover.
        target.Scale(-0.15f);
        plo.Subtract(target);
        plo.Optimize();
        // Lifted along the plane normal by the global offset plus 0.0003 so the new face sits just
        // off the source surface.
        plo.Translate(plo.Plane.Normal * (UModelerSettings.globalOffset + 0.0003f));

        EditablePoly.ActiveObj.EditableMesh.AddSplitPolygon(plo);
        // Material is set only when the mesh finds a polygon equal to plo; otherwise the mesh is
        // just recompiled.
        var picked = EditablePoly.ActiveObj.EditableMesh.FindEquivalentPolygon(plo);

        if (picked != null)
        {
            MatInfoEx mat = new MatInfoEx(new List<Texture>() { DHConfig.bodaTex }, EditablePoly.ActiveObj.gameObject);
            mat.matUVInfo.mainTexIds = new List<string>() { DHConfig.defaultBodaID.ToString() };
            mat.matUVInfo.programMapType = ProgramMapType.WuFengZhiPu;
            MatsUtil.SetMat(mat, EditablePoly.ActiveObj.gameObject, picked);
        }
        if (picked == null)
        {
            EditPolyEx.Context.CompileAll();
        }
    }

    public static void YaoXian()
    {
        using (new CanvasReconstructor())
        {
            // Every polygon of canvas 1 is read into list; canvas 1 is cleared below and the list
            // re-added on canvas 0, so its content moves to canvas 0.
            EditPolyEx.Context.EditableMesh.Canvas = 1;
            int count = EditPolyEx.Context.EditableMesh.GetPolygonCount();
            List<SimplePolygon> list = new List<SimplePolygon>();
            for (int i = 0; i < count; i++)
            {
                list.Add(EditPolyEx.Context.EditableMesh.GetPolygon(i));
            }
            var plo = curPolygon.Clone();
            // Two planes with a downward normal, at distances 0.8 and 0.95, cut the polygon into
            // three bands.
            var planeIn = new PlaneEx(Vector3.down, 0.8f);
            var planeOut = new PlaneEx(Vector3.down, 0.95f);
            List<Util.ClippingVertex> cvsIn = null;
            List<Util.ClippingVertex> removeCvs = null;
            // Splits the vertices into the side kept by planeIn (cvsIn) and the side cut off
            // (removeCvs).
            Util.ClipByPlane(plo.GetVertexList(), planeIn, out removeCvs, out cvsIn);

            SimplePolygon purePoly = null;
            SimplePolygon yaoPoly = null;
            SimplePolygon removePoly = null;
            // If either clip leaves one side empty, no bands are added and only the copied
            // polygons are re-added.
            if (cvsIn != null && removeCvs != null)
            {
                purePoly = new SimplePolygon(Util.FromClippingVerticesToVertices(cvsIn), null);
                removePoly = new SimplePolygon(Util.FromClippingVerticesToVertices(removeCvs), null);

                // The kept part is split again at planeOut: its kept side becomes purePoly, its
                // cut side yaoPoly, and they are appended with removePoly at indices count,
                // count+1 and count+2.
                Util.ClipByPlane(purePoly.GetVertexList(), planeOut, out removeCvs, out cvsIn);

                if (cvsIn != null && removeCvs != null)
                {
                    purePoly = new SimplePolygon(Util.FromClippingVerticesToVertices(cvsIn), null);
                    yaoPoly = new SimplePolygon(Util.FromClippingVerticesToVertices(removeCvs), null);
                    purePoly.Invert();
                    // Each band gets the same normal offset as in Boda.
                    purePoly.Translate(plo.Plane.Normal * (UModelerSettings.globalOffset + 0.0003f));
                    yaoPoly.Invert();
                    yaoPoly.Translate(plo.Plane.Normal * (UModelerSettings.globalOffset + 0.0003f));
                    removePoly.Invert();
                    removePoly.Translate(plo.Plane.Normal * (UModelerSettings.globalOffset + 0.0003f));

                    list.Add(purePoly);
                    list.Add(yaoPoly);
                    list.Add(removePoly);
                }
            }
            // Canvas 1 is emptied before switching to canvas 0, so its old polygons do not remain
            // there as well.
            EditPolyEx.Context.EditableMesh.Clear(1);
            EditPolyEx.Context.EditableMesh.Canvas = 0;
            for (int i = 0; i < list.Count; i++)
            {
                EditPolyEx.Context.EditableMesh.AddSplitPolygon(list[i]);
                // The waist band follows the copied faces and the upper band, at index count+1;
                // the band gets the waist material.
                if (i == count + 1)
                {
                    var picked = EditablePoly.ActiveObj.EditableMesh.FindEquivalentPolygon(list[i]);
                    if (picked != null)
                    {
                        MatInfoEx mat = new MatInfoEx(new List<Texture>() { DHConfig.yaoTex }, EditablePoly.ActiveObj.gameObject);
                        mat.matUVInfo.mainTexIds = new List<string>() { DHConfig.defaultYaoID.ToString() };
                        mat.matUVInfo.programMapType = ProgramMapType.WuFengZhiPu;
                        MatsUtil.SetMat(mat, EditablePoly.ActiveObj.gameObject, picked);
                    }
                }
            }
            EditPolyEx.Context.CompileAll();
        }
    }

    /// <summary>
    /// 创建瓷砖对象
    /// </summary>
    /// <param name="_tileProfile">瓷砖轮廓</param>
    /// <param name="_texture">瓷砖贴图</param>
    /// <returns></returns>
    public static GameObject CreateTileObj(Vector2[] _tileProfile, Texture _texture, string name = "t_mesh", Transform _trans = null)
    {

        // Instantiating the loaded material gives each tile its own copy, so setting colour and
        // texture leaves the shared asset unchanged.
        Material mat = UnityEngine.Object.Instantiate(Resources.Load("Materials/Mat")) as Material;
        mat.color = new Color32(235, 235, 235, 255);
        mat.mainTexture = _texture;
        // Extruded 0.01 deep; UVs are rebuilt from tileSize with centre alignment.
        GameObject texClone = MeshGenerator.O_Extrude(_tileProfile, 0.01f, mat, name);
        Mesh m = texClone.GetComponent<MeshFilter>().mesh;
        m.uv = MeshGenerator.T_BuildUV(m, tileSize, Vector2.zero, 0, AlignmentType.CenterCenter, false);
        // The BoxCollider is what raycasts, AttachToPoint and DrawGird read. The tag makes
        // ObjectMeta register the tile as a snap point in Start and unregister it on destroy, and
        // the tile layer keeps MaskExcept raycasts off it.
        texClone.AddComponent<BoxCollider>();
        texClone.AddComponent<ObjectMeta>();
        texClone.layer = LyMgr.L_Tile;
        texClone.tag = "YZ_ceramicTile";
        return texClone;
    }
    /// <summary>
    /// 开始排列
    /// </summary>
    public static void StartPadding(GameObject _obj)
    {
        tileSeltObj = _obj;
        // PrePadding then runs after each render until Padding or EndTilePading unsubscribes it.
        Alchemy.UFrame.OnPostREvt += PrePadding;
    }
    /// <summary>
    /// 预排列
    /// </summary>
    static void PrePadding()
    {
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit2, float.PositiveInfinity, Camera.main.cullingMask))
        {
            if (!tileSeltObj)
                return;
            Vector3 roomCen = tileSeltObj.transform.position;
            Vector2 offSet = new Vector2(hit2.point.x - roomCen.x, hit2.point.z - roomCen.z);
            // Counts round |offset| / tileSize to the nearest integer and add one for the
            // template's own cell. With tileSize 0.6, dx 1.0 gives (int)(1.67+0.5)+1 = 3 columns
            // and dz -0.2 gives (int)(0.33+0.5)+1 = 1 row.
            int x = (int)(Mathf.Abs(offSet.x / tileSize.x) + 0.5f) + 1;
            int z = (int)(Mathf.Abs(offSet.y / tileSize.y) + 0.5f) + 1;
            objsPos = new Vector3[x * z];
            // Local index filling objsPos; it hides the static num.
            int num = 0;
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < z; j++)
                {
                    // Cells step from the template toward the cursor. A zero offset gives a count
                    // of 1, so the branch it takes makes no difference.
                    if (offSet.x > 0)
                    {
                        if (offSet.y > 0)
                        {
                            objsPos[num++] = roomCen + new Vector3(i * tileSize.x, 0, j * tileSize.y);
                        }
                        else
                        {
                            objsPos[num++] = roomCen + new Vector3(i * tileSize.x, 0, -j * tileSize.y);
                        }
                    }
                    else
                    {
                        if (offSet.y > 0)
                        {
                            objsPos[num++] = roomCen + new Vector3(-i * tileSize.x, 0, j * tileSize.y);
                        }
                        else
                        {
                            objsPos[num++] = roomCen - new Vector3(i * tileSize.x, 0, j * tileSize.y);
                        }
                    }
                    // Each cell outline is drawn as soon as its position is stored, on every
                    // render the preview runs.
                    DrawGird(objsPos[num - 1]);
                }
            }
        }
    }
    /// <summary>
    /// 确认排列
    /// </summary>
    public static void Padding()
    {
        //计算四个点区域
        if (objsPos != null && objsPos.Length != 1)
        {
            // Reached only when the preview holds more than one cell. The template is copied and
            // destroyed, and each new tile below is instantiated from that copy and moved onto one
            // preview cell.
            GameObject firTileClone = UnityEngine.Object.Instantiate(tileSeltObj);
            UnityEngine.Object.DestroyImmediate(tileSeltObj);
            for (int j = 0; j < objsPos.Length; j++)
            {
                Vector2[] v2 = new Vector2[4];
                Vector3 V = new Vector3(tileSize.x / 2, 0, tileSize.y / 2);

                v2[0] = new Vector2(objsPos[j].x - V.x, objsPos[j].z - V.z);
                v2[1] = new Vector2(objsPos[j].x + V.x, objsPos[j].z - V.z);
                v2[2] = new Vector2(objsPos[j].x + V.x, objsPos[j].z + V.z);
                v2[3] = new Vector2(objsPos[j].x - V.x, objsPos[j].z + V.z);

                GameObject texClone = UnityEngine.Object.Instantiate(firTileClone);
                // Names come from the static counter, e.g. Tile5, Tile6. Each copy keeps the tag
                // and ObjectMeta, so it registers as a snap point in its own Start.
                texClone.name = "Tile" + num++;
                texClone.transform.position = objsPos[j];
            }
            // Untagging the temporary copy before DestroyImmediate makes its ObjectMeta.OnDestroy
            // skip the ceramic-tile branch, leaving Tile.num and the snap set untouched.
            firTileClone.tag = "Untagged";
            UnityEngine.Object.DestroyImmediate(firTileClone);
            Alchemy.UFrame.OnPostREvt -= PrePadding;
        }
        // Runs whether or not tiles were placed, so the preview always ends and objsPos is reset.
        EndTilePading();
    }
    /// <summary>
    /// 结束铺贴
    /// </summary>
    public static void EndTilePading()
    {
        Alchemy.UFrame.OnPostREvt -= PrePadding;
        tileSeltObj = null;
        objsPos = null;
    }
    /// <summary>
    /// 判断多边形是否在多边形内部
    /// </summary>
    /// <param name="_poly"></param>
    /// <param name="_points"></param>
    /// <returns></returns>
    static bool CheckInPoly(Vector2[] _poly, Vector2[] _points)
    {
        // Returns false at the first point outside _poly; an empty point array gives true.
        for (int j = 0; j < _points.Length; j++)
        {
            if (!Polygon.Contains(_poly, _points[j]))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 吸附到特定位置
    /// </summary>
    /// <param name="_obj">要吸附的物体</param>
    /// <param name="threshold">吸附范围</param>
    public static void AttachToPoint(GameObject _obj, float threshold = 0.1f)
    {
        Vector2[] v2 = new Vector2[4];
        Vector3 v3;
        v3 = new Vector3();
        // Footprint rectangle in x/z from the collider centre in world space and half its local
        // size; the transform's rotation and scale are not applied to the size.
        var collider = _obj.GetComponent<BoxCollider>();
        v3 = _obj.transform.TransformPoint(collider.center);
        Vector2 temp = new Vector2(v3.x, v3.z);
        Vector2 V = new Vector2(collider.size.x / 2, (collider.size.z) / 2);
        v2[0] = new Vector2(temp.x - V.x, temp.y - V.y);
        v2[1] = new Vector2(temp.x + V.x, temp.y - V.y);
        v2[2] = new Vector2(temp.x + V.x, temp.y + V.y);
        v2[3] = new Vector2(temp.x - V.x, temp.y + V.y);
        //如果放置点集合内含有自身则先去除
        if (attachPoints.Contains(_obj))
        {
            // Removing the tile first keeps it from snapping to its own corners; every path out
            // adds it back.
            attachPoints.Remove(_obj);
        }
        // HashSet order is unspecified, so when several neighbours are in range, whichever is
        // enumerated first wins.
        foreach (var point in attachPoints)
        {
            // Destroyed tiles compare as null in Unity and are only logged.
            if (point)
            {
                var c = point.GetComponent<BoxCollider>();
                Vector3 v3_t = point.transform.TransformPoint(c.center);
                Vector3 scale = c.size / 2;
                Vector2[] v2_t = new Vector2[4];
                v2_t[0] = new Vector2(v3_t.x - scale.x, v3_t.z - scale.z);
                v2_t[1] = new Vector2(v3_t.x + scale.x, v3_t.z - scale.z);
                v2_t[2] = new Vector2(v3_t.x + scale.x, v3_t.z + scale.z);
                v2_t[3] = new Vector2(v3_t.x - scale.x, v3_t.z + scale.z);
                for (int i = 0; i < v2_t.Length; i++)
                {
                    for (int j = 0; j < v2.Length; j++)
                    {
                        // A moving corner j within threshold of neighbour corner i moves the tile
                        // so corner j lands exactly on corner i, keeping y. Example: half size
                        // (0.3, 0.3), neighbour corner (1.0, 2.0), moving corner 0 at (1.05,
                        // 1.97): distance about 0.058 < 0.1, so the centre becomes (1.3, 2.3).
                        if (Vector2.Distance(v2_t[i], v2[j]) < threshold)
                        {
                            switch (j)
                            {
                                case 0:
                                    _obj.transform.position = new Vector3(v2_t[i].x + V.x, _obj.transform.position.y, v2_t[i].y + V.y);
                                    attachPoints.Add(_obj);
                                    return;
                                case 1:
                                    _obj.transform.position = new Vector3(v2_t[i].x - V.x, _obj.transform.position.y, v2_t[i].y + V.y);
                                    attachPoints.Add(_obj);
                                    return;
                                case 2:
                                    _obj.transform.position = new Vector3(v2_t[i].x - V.x, _obj.transform.position.y, v2_t[i].y - V.y);
                                    attachPoints.Add(_obj);
                                    return;
                                case 3:
                                    _obj.transform.position = new Vector3(v2_t[i].x + V.x, _obj.transform.position.y, v2_t[i].y - V.y);
                                    attachPoints.Add(_obj);
                                    return;
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.Log(point);
            }
        }
        // No corner in range: the tile stays where it was dragged and still becomes a snap target.
        attachPoints.Add(_obj);
    }
    /// <summary>
    /// 增加放置点
    /// </summary>
    /// <param name="_tileObj"></param>
    public static void AddAttachPoint(GameObject _tileObj)
    {
        // Adding the same object twice keeps one entry.
        attachPoints.Add(_tileObj);
    }
    /// <summary>
    /// 删除放置点
    /// </summary>
    /// <param name="_tileObj"></param>
    public static void DeleteAttachPoint(GameObject _tileObj)
    {
        if (attachPoints.Contains(_tileObj))
        {
            attachPoints.Remove(_tileObj);
        }
    }
    /// <summary>
    /// OnRenderObject函数中绘制Obj边框
    /// </summary>
    /// <param name="_obj"></param>
    public static void DrawGird(GameObject _obj)
    {
        // Called from ObjectMeta.OnRenderObject for the dragged or selected tile; draws four blue
        // quads along the edges of the collider's x/z rectangle in immediate-mode GL.
        GLUtil.Material.SetPass(0);
        GLUtil.Material.color = new Color32(88, 163, 243, 255);
        GL.PushMatrix();

        girdCenter = _obj.transform.TransformPoint(_obj.GetComponent<BoxCollider>().center);
        Vector3 V = _obj.GetComponent<BoxCollider>().size / 2;

        v2s[0] = new Vector2(girdCenter.x - V.x, girdCenter.z - V.z);
        v2s[1] = new Vector2(girdCenter.x + V.x, girdCenter.z - V.z);
        v2s[2] = new Vector2(girdCenter.x + V.x, girdCenter.z + V.z);
        v2s[3] = new Vector2(girdCenter.x - V.x, girdCenter.z + V.z);

        // Only the first element returned by Edge.GetQuad for each side is drawn.
        Vector3[] s1 = AnalyticGeometry2D.Edge.GetQuad(v2s[0], v2s[1], 0.02f, 0.1f)[0];
        Vector3[] s2 = AnalyticGeometry2D.Edge.GetQuad(v2s[1], v2s[2], 0.02f, 0.1f)[0];
        Vector3[] s3 = AnalyticGeometry2D.Edge.GetQuad(v2s[2], v2s[3], 0.02f, 0.1f)[0];
        Vector3[] s4 = AnalyticGeometry2D.Edge.GetQuad(v2s[3], v2s[0], 0.02f, 0.1f)[0];
        List<Vector3[]> objEdges = new List<Vector3[]>(4) { s1, s2, s3, s4 };
        GL.Begin(GL.QUADS);
        for (int i = 0; i < objEdges.Count; i++)
        {
            for (int j = 0; j < objEdges[i].Length; j++)
            {
                GL.Vertex3(objEdges[i][j].x, objEdges[i][j].y, objEdges[i][j].z);
            }
        }
        GL.End();
        GL.PopMatrix();
    }

    private static void DrawPoly()
    {
        // Subscribed to OnPostREvt by StartTile; draws curPolygon's edges as black lines and does
        // nothing when no polygon is set.
        if (curPolygon == null)
        {
            return;
        }
        GLUtil.Begin(GLType.LINES, false);
        GLUtil.Color = Color.black;
        for (int i = 0; i < curPolygon.GetEdgeCount(); i++)
        {
            var edge = curPolygon.GetEdge(i);
            GLUtil.DrawLine(curPolygon.GetVertex(edge.I0).pos, curPolygon.GetVertex(edge.I1).pos);
        }
        GLUtil.End();
    }




    /// <summary>
    /// 绘制预排列的网格边框
    /// </summary>
    /// <param name="center"></param>
    public static void DrawGird(Vector3 center)
    {
        // Yellow outline of one tileSize cell, raised 0.1 above the centre. Pairing i with (i+1) %
        // 4 closes the square with the edge from corner 3 back to corner 0.
        GLUtil.Material.SetPass(0);
        GLUtil.Material.color = new Color(1f, 1f, 0.1f, 1);
        Vector3 V = new Vector3(tileSize.x / 2, 0, tileSize.y / 2);
        girdP[0] = new Vector3(center.x - V.x, center.y + 0.1f, center.z - V.z);
        girdP[1] = new Vector3(center.x + V.x, center.y + 0.1f, center.z - V.z);
        girdP[2] = new Vector3(center.x + V.x, center.y + 0.1f, center.z + V.z);
        girdP[3] = new Vector3(center.x - V.x, center.y + 0.1f, center.z + V.z);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        for (int i = 0; i < girdP.Length; i++)
        {
            GL.Vertex(girdP[i]);
            GL.Vertex(girdP[(i + 1) % girdP.Length]);
        }
        GL.End();
        GL.PopMatrix();
    }
}
