/*
 * Models a door or window piece that sits in a wall. Init reads the piece's handle and corner
 * transforms, measures its half length and width, builds a cut-out frame and registers it in
 * DWMng.dwObjs. Placement goes through FixDW, which asks DWMng for a wall edge, and then CalcHole,
 * whose legality check keeps the piece clear of the wall's ends and of the other pieces in that
 * edge's dws. That check decides whether each wall edge is remeshed with or without the hole. The
 * frame comes from GetHoulePointsV2, ArcVector3 and CreateFrame in that order, and ArcVector3
 * leaves segCout and arcHigh behind for GetPoly. Material slot 1 of the first child shows the
 * state: red for an illegal place, blue for selected, and the saved colour otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using LitJson;
using System;

/// <summary>
/// Lives on a child of the piece's root object: moving, scaling, rotating and destroying all act on
/// transform.parent, and the cut-out frame is parented there as well.
/// </summary>
public class DWinfo : SelecteUtil
{
    /// <summary>
    /// 是否是自动吸附
    /// </summary>
    public bool isAttchP;
    /// <summary>
    /// 门窗要依附的墙
    /// </summary>
    public DHEdge wall;
    /// <summary>
    /// 当前吸附的墙
    /// </summary>
    public DHEdge curAttach;
    /// <summary>
    /// dw物体自身 模型
    /// </summary>
    public GameObject dwOBJ;
    /// <summary>
    /// End handles under joint_parent; after any length change their distance is twice HalfLentgh.
    /// p2 and p3 are looked up only for dkm and skm, so they stay null for other models.
    /// </summary>
    public Transform p0, p1, p2, p3;
    /// <summary>
    /// Corner dummies under CL0 and CL1; the v2 to v3 spread is the piece's thickness, and SetWidth
    /// slides the pairs along the wall normal.
    /// </summary>
    private Transform v1, v2, v3, v4;
    /// <summary>
    /// 离地高度
    /// </summary>
    public float heightFromGround;
    /// <summary>
    /// 门窗高度    窗户为固定高度
    /// </summary>
    public float Height { get; private set; } = 2.4f;
    /// <summary>
    /// Read only by OnRotate for dkm, where it alternates between mirroring and turning.
    /// </summary>
    private bool isJX = true;

    /// <summary>
    /// Backing value of Width: measured in Init, then replaced by the wall's width in SetWidth.
    /// </summary>
    private float width;
    /// <summary>
    /// 周围的（门窗p0.p1)
    /// </summary>
    public List<Vector3> otherWDv3s = new List<Vector3>();

    /// <summary>
    /// Base model name, compared with dkm, skm and pw to choose per-model handling.
    /// </summary>
    public string name0;
    /// <summary>
    /// Zero selects the 12-segment arched frame, the arched outline in GetPoly and the ClickHole
    /// added in CreateFrame.
    /// </summary>
    public int goodID;
    /// <summary>
    /// Handed to the menu's tips data in OpenUI.
    /// </summary>
    public JsonData json;

    /// <summary>
    /// Extruded box made once by InitialHole, kept inactive under this object and rescaled together
    /// with the frame.
    /// </summary>
    private GameObject holeObj;
    /// <summary>
    /// Shared registry of frames made by InitialHole; OnDestroy takes this piece's frame out.
    /// </summary>
    public static List<GameObject> hole_frame = new List<GameObject>();
    /// <summary>
    /// Cut-out frame object under transform.parent; later InitialHole calls empty and refill it
    /// instead of making a new one.
    /// </summary>
    private GameObject holeFrame;


    /// <summary>
    /// 抠洞框
    /// </summary>
    private GameObject plane1;
    /// <summary>
    /// 距离墙的间距
    /// </summary>
    public static readonly float gap = 0.02f;
    /// <summary>
    /// 该物体半长
    /// </summary>
    public float HalfLentgh { get; private set; }
    /// <summary>
    /// 宽度
    /// </summary>
    public float Width { get { return width; } }
    /// <summary>
    /// Renderer of the first child; slot 1 of its materials carries the state colour, and oriCol
    /// keeps the starting colour so it can be restored.
    /// </summary>
    private SkinnedMeshRenderer meshRenderer;
    private Color32 oriCol;
    /// <summary>
    /// segCout and arcHigh are written by ArcVector3, with arcHigh after clamping. GetPoly reads
    /// them to choose between a rectangle and an arched outline.
    /// </summary>
    private int segCout;
    public float arcHigh;
    private Transform t;
    /// <summary>
    /// heightFromGround is set before InitialHole because ArcVector3 builds the frame at that
    /// height, and p0/p1 are set before HalfLentgh and the footprint use them. While wall is still
    /// null, the footprint uses DHConfig.wallWidth. Returns this so creation can be chained.
    /// </summary>
    public DWinfo Init(string _name, int _goodID, float _heightFromGround, string _holeName)
    {
        name0 = _name;
        goodID = _goodID;
        heightFromGround = _heightFromGround;
        p0 = transform.Find("joint_parent/p0").transform;
        p1 = transform.Find("joint_parent/p1").transform;
        // Only these two models carry the extra Dummy012 and Dummy011 handles.
        if (_name == "dkm" || _name == "skm")
        {
            p2 = p0.Find("CL0").Find("Dummy012");
            p3 = p1.Find("CL1").Find("Dummy011");
        }
        v1 = p0.Find("CL0/Dummy001");
        v2 = p1.Find("CL1/Dummy002");
        v3 = p1.Find("CL1/Dummy003");
        v4 = p0.Find("CL0/Dummy004");
        plane1 = transform.GetChild(0).gameObject;
        meshRenderer = plane1.GetComponent<SkinnedMeshRenderer>();
        // Saved so ChecklLegal and UnSelecte can undo the red and selection tints.
        oriCol = (Color32)meshRenderer.materials[1].color;
        // Handles 1.0 apart give a HalfLentgh of 0.5.
        HalfLentgh = Vector3.Distance(p0.position, p1.position) / 2f;
        // For pw only the z difference between v2 and v3 counts; every other model uses the full
        // 3D distance.
        if (name0 == "pw")
        {
            width = Math.Abs(v2.position.z - v3.position.z);
        }
        else
            width = Vector3.Distance(v2.position, v3.position);
        // goodID 0 gets an arched top of 12 segments with a 0.01 rise; any other id gets a flat
        // top of one segment.
        if (goodID == 0)
        {
            InitialHole(_holeName, 12, 0.01f);
        }
        else
        {
            InitialHole(_holeName, 1, 0f);
        }
        // Paired with the removal in OnDestroy.
        DWMng.dwObjs.Add(this);
        return this;
    }

    /// <summary>
    /// The null checks leave the handles without DWPointDrag when p0 or p1 were not assigned by the
    /// time Start runs.
    /// </summary>
    private void Start()
    {
        if (p0)
        { 
            p0.gameObject.AddComponent<DWPointDrag>().dWinfo = this;
        }
        if (p1)
        {
            p1.gameObject.AddComponent<DWPointDrag>().dWinfo = this;
        }
    }

    /// <summary>
    /// Updates lastEdge's list of pieces and remeshes each of its wall edges with or without this
    /// piece's hole. A null or different curEdge means the piece has left lastEdge, so it is
    /// removed and true is returned. The same edge on both sides runs ChecklLegal instead: a legal
    /// place adds the piece, and an illegal one removes it and returns false. lastEdge must not be
    /// null.
    /// </summary>
    public bool CalcHole(DHEdge lastEdge, DHEdge curEdge)
    {
        if (curEdge == null || lastEdge != curEdge)
        {
            lastEdge.dws.Remove(this);
            for (int i = 0; i < lastEdge.wallEdges.Count; i++)
            {
                lastEdge.wallEdges[i].ReMesh(this, false);
            }
            return true;
        }
        else
        {
            // The piece is added to dws before remeshing, so the new wall meshes include its hole.
            if (ChecklLegal(lastEdge))
            {
                lastEdge.dws.Add(this);
                for (int i = 0; i < lastEdge.wallEdges.Count; i++)
                {
                    lastEdge.wallEdges[i].ReMesh(this, true);
                }
                return true;
            }
            else
            {
                // An illegal place takes the hole out but leaves the piece where it is, already
                // tinted red by ChecklLegal.
                lastEdge.dws.Remove(this);
                for (int i = 0; i < lastEdge.wallEdges.Count; i++)
                {
                    lastEdge.wallEdges[i].ReMesh(this, false);
                }
                return false;
            }
        }
    }
    /// <summary>
    /// 合法性检查
    /// </summary>
    /// <param name="e">attach的墙</param>
    private bool ChecklLegal(DHEdge e)
    {
        // This is the closest the piece's centre may come to a wall end: half its length, one gap
        // and half a wall. HalfLentgh 0.5 with wallWidth 0.24 gives 0.5 + 0.02 + 0.12 = 0.64.
        float distalce = HalfLentgh + gap + DHConfig.wallWidth / 2;

        // Both distances are measured in the XZ plane, from the piece's centre to each end point
        // of the wall.
        if (e.p1.Distance(transform.position.x, transform.position.z) < distalce || e.p2.Distance(transform.position.x, transform.position.z) < distalce)
        {
            float dis = AnalyticGeometry2D.Point.Distance(e.p1, e.p2);
            // The wall is shorter than twice the limit, so the piece cannot fit at its current
            // length; it is shrunk to the wall length minus four gaps and one wall width. For a
            // 1.0 wall with width 0.24 that gives 1.0 - 0.08 - 0.24 = 0.68. The shrunk piece is
            // checked again, and no longer needs a shrink.
            if (dis < distalce *2f)
            {
                if (!SetLength(dis - gap * 4 - DHConfig.wallWidth))
                {
                    meshRenderer.materials[1].color = new Color32(250, 0, 0, 255);
                    return false;
                }
                // After the shrink, twice the limit equals the wall length minus two gaps, so the
                // recursion stops after one level. It can still fail when the centre is off the
                // wall's middle.
                return ChecklLegal(e);
            }
            // The wall is long enough here, so the piece is only too close to an end; it is tinted
            // red without being resized.
            meshRenderer.materials[1].color = new Color32(250, 0, 0, 255);
            return false;
        }

        // Rebuilt on every check from the end handles of every other piece on this wall, two
        // entries per piece.
        otherWDv3s.Clear();
        foreach (var dw in e.dws)
        {
            if (!dw.Equals(this))
            {
                otherWDv3s.Add(dw.p0.position);
                otherWDv3s.Add(dw.p1.position);
                // Two pieces overlap when their centres are closer than their half lengths plus
                // one gap. Halves of 0.5 and 0.4 need more than 0.92 between centres.
                if (Vector3.Distance(transform.position, dw.transform.position) < HalfLentgh + dw.HalfLentgh + gap)
                {
                    meshRenderer.materials[1].color = new Color32(250, 0, 0, 255);
                    return false;
                }
            }
        }
        // Passing both tests clears any earlier red tint.
        meshRenderer.materials[1].color = oriCol;
        return true;
    }
    /// <summary>
    /// Stricter variant of ChecklLegal with a 0.3 margin on both the end distance and the spacing,
    /// and no colour change. Near a wall end it always returns false, though on a wall shorter than
    /// twice the limit plus 0.2 it shrinks the piece first.
    /// </summary>
    private bool NewChecklLegal(DHEdge e)
    {
        float distalce = HalfLentgh + gap + DHConfig.wallWidth / 2;
        if (e.p1.Distance(transform.position.x, transform.position.z) < distalce + 0.3f || e.p2.Distance(transform.position.x, transform.position.z) < distalce + 0.3f)
        {
            float dis = AnalyticGeometry2D.Point.Distance(e.p1, e.p2);
            if (dis < distalce * 2f + 0.2f)
            {
                if (!SetLength(dis - gap * 4 - DHConfig.wallWidth))
                {
                    return false;
                }
            }
            return false;
        }
        foreach (var dw in e.dws)
        {
            if (!dw.Equals(this))
            {
                if (Vector3.Distance(transform.position, dw.transform.position) < HalfLentgh + dw.HalfLentgh + gap + 0.3f)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 获取多边形参数
    /// </summary>
    /// <param name="edge">当前墙体</param>
    /// <returns></returns>
    public Vector3[] GetPoly(DHEdge edge)
    {
        // Half thickness of the outline: the attached wall's half width, or the piece's own half
        // Width while it has no wall.
        float _w;
        if (wall == null)
        {
            _w = Width / 2;
        }
        else
        {
            _w = wall.width / 2;
        }
        // Midpoint of the handles; the outline is centred on it along the edge.
        var carcv3 = (p1.position + p0.position) / 2; ;
        // Bottom and top points are shifted along the 2D edge normal, whose y feeds world z, and
        // made relative to the edge centre. Heights are measured from the wall's mid-height: with
        // WallHeight 2.8, heightFromGround 0 and Height 2.4, the bottom sits at -1.4 and the top
        // at 1.0.
        var v1 = new Vector3(carcv3.x + edge.normal.normalized.x * _w - edge.xCenter, -DHConfig.WallHeight / 2 + heightFromGround, carcv3.z + edge.normal.normalized.y * _w - edge.zCenter);
        var v2 = new Vector3(carcv3.x + edge.normal.normalized.x * _w - edge.xCenter, Height - DHConfig.WallHeight / 2 + heightFromGround, carcv3.z + edge.normal.normalized.y * _w - edge.zCenter);
        // Edge direction in the XZ plane, used to step HalfLentgh to either side.
        var v3 = new Vector3(edge.p2.x - edge.p1.x, 0, edge.p2.y - edge.p1.y);
        // Only goodID 0 pieces whose frame has more than one segment and a non-zero rise get the
        // arc. All others return four corners in the order bottom, top, top, bottom.
        if (segCout == 1 || arcHigh == 0 || goodID != 0)
        {
            return new Vector3[] { v1 + v3.normalized * HalfLentgh, v2 + v3.normalized * HalfLentgh, v2 - v3.normalized * HalfLentgh, v1 - v3.normalized * HalfLentgh };
        }
        List<Vector3> points = new List<Vector3>();
        points.Add(v1 + v3.normalized * HalfLentgh);
        #region 弧
        // For the arc, the top corners drop by arcHigh and segCout - 1 inner points are lifted
        // onto a circle of radius GetR(arcHigh, half span). That circle's centre lies Height - r
        // above the bottom midpoint.
        float r1 = Vector3.Distance(p1.position, p0.position) / 2;
        float r = GetR(arcHigh, r1);
        Vector3 center = new Vector3(v1.x, v1.y + Height - r, v1.z);
        var pv1 = v2 + v3.normalized * HalfLentgh;
        var pv = new Vector3(pv1.x, pv1.y - arcHigh, pv1.z);
        points.Add(pv);


        var pv2 = v2 - v3.normalized * HalfLentgh;
        var pv4 = new Vector3(pv2.x, pv2.y - arcHigh, pv2.z);


        // Horizontal step between inner points: a 1.0 span with 12 segments steps about 0.083 at a
        // time, walking from one top corner towards the other.
        var length = 2 * r1 / segCout;
        for (int i = 1; i < segCout; i++)
        {
            var pv3 = pv - v3.normalized * length * i;
            // Each inner point's height is taken from the circle at its horizontal distance from
            // the arc centre.
            float yy1 = Mathf.Pow(r * r - (pv3.x - center.x) * (pv3.x - center.x) - (pv3.z - center.z) * (pv3.z - center.z), 0.5f) + center.y;
            float yy2 = Mathf.Pow(r * r - (pv3.z - center.z) * (pv3.z - center.z), 0.5f) + center.y;
            pv3 = new Vector3(pv3.x, yy1, pv3.z);

            points.Add(pv3);
        }

        // Closes the outline at the opposite top and bottom corners, for segCout + 3 points in
        // all.
        points.Add(pv4);
        points.Add(v1 - v3.normalized * HalfLentgh);
        #endregion
        return points.ToArray();
    }
    /// <summary>
    /// 设置门窗适应墙体宽度
    /// </summary>
    /// <param name="e"></param>
    public void SetWidth(DHEdge e)
    {
        // Half the difference between the wall width and the current width, applied to each side.
        // A 0.24 wall with Width 0.20 moves each corner pair 0.02, in opposite directions along
        // the normal.
        var leftP = (e.width - Width) / 2;
        var v = new Vector3(e.normal.normalized.x * leftP, 0, e.normal.normalized.y * leftP);

        // pw swaps the signs of both pairs compared with the other models.
        if (name0 == "pw")
        {
            v1.transform.position += v;
            v2.transform.position += v;
            v3.transform.position -= v;
            v4.transform.position -= v;
        }
        else
        {
            v1.transform.position -= v;
            v2.transform.position -= v;
            v3.transform.position += v;
            v4.transform.position += v;
        }
        width = e.width;
        // pw, and any piece without a model, stops after the corners move.
        if (dwOBJ == null || name0 == "pw")
            return;
        var s = GetComponent<BoxCollider>().size;
        // The old z scale cancels out, so the new z scale is Width over the collider's z size:
        // 0.24 over 0.12 gives 2 whatever the previous scale was.
        dwOBJ.transform.localScale = new Vector3(dwOBJ.transform.localScale.x, dwOBJ.transform.localScale.y, dwOBJ.transform.localScale.z * Width / (dwOBJ.transform.localScale.z * s.z));
    }
    /// <summary>
    /// Unlike SetLength, this leaves the collider, the model scale and DengBiLi alone. The handles
    /// move symmetrically about their midpoint and keep their direction, and an attached piece is
    /// then rechecked and refitted to its wall.
    /// </summary>
    public void InitLength(float l)
    {
        HalfLentgh = l / 2;

        var v3 = (p0.position + p1.position) / 2;
        p0.position = v3 + (p0.position - v3).normalized * HalfLentgh;
        p1.position = v3 + (p1.position - v3).normalized * HalfLentgh;
        #region 大摆锤抠洞框的大小
        if (holeFrame != null)
        {
            var s = holeFrame.GetComponent<BoxCollider>().size;
            // Frame x scale is the length over the collider's x size, times this object's x scale:
            // 1.2 over 1.0 at scale 1 gives 1.2.
            var y = l / s.x * transform.localScale.x;
            holeFrame.transform.localScale = new Vector3(y, holeFrame.transform.localScale.y, holeFrame.transform.localScale.z);
            if (holeObj)
            {
                holeObj.transform.localScale = new Vector3(y, holeObj.transform.localScale.y, holeObj.transform.localScale.z);
            }
        }
        #endregion
        if (wall != null)
        {
            CalcHole(wall, wall);
            SetWidth(wall);
        }
    }
    /// <summary>
    /// 设置门窗长度
    /// </summary>
    /// <param name="l"></param>
    /// <returns></returns>
    public bool SetLength(float l)
    {
        // Always returns true. The collider, the model scale, the handles and the frame all follow
        // the new length, and Polygon.DengBiLi is called last with it.
        var size = GetComponent<BoxCollider>().size;
        GetComponent<BoxCollider>().size = new Vector3(l, size.y, size.z);
        #region 调整cube的缩放
        if (dwOBJ != null)
        {
            var scale = dwOBJ.transform.localScale;
            // Runs before HalfLentgh changes, because the factor divides by the old length: going
            // from 1.0 to 0.68 multiplies the x scale by 0.68.
            dwOBJ.transform.localScale = new Vector3(scale.x * l / (HalfLentgh * 2), scale.y, scale.z);
        }
        #endregion
        HalfLentgh = l / 2;

        var v3 = (p0.position + p1.position) / 2;
        p0.position = v3 + (p0.position - v3).normalized * HalfLentgh;
        p1.position = v3 + (p1.position - v3).normalized * HalfLentgh;
        #region 大摆锤抠洞框的大小
        if (holeFrame != null)
        {
            var s = holeFrame.GetComponent<BoxCollider>().size;
            var y = l / s.x * transform.localScale.x;
            holeFrame.transform.localScale = new Vector3(y, holeFrame.transform.localScale.y, holeFrame.transform.localScale.z);
            if (holeObj)
            {
                holeObj.transform.localScale = new Vector3(y, holeObj.transform.localScale.y, holeObj.transform.localScale.z);
            }
        }
        #endregion


        Polygon.DengBiLi(this, name0, l);
        return true;

    }
    /// <summary>
    /// 设置门窗高度
    /// </summary>
    /// <param name="h"></param>
    public void SetHeight(float h)
    {
        #region 大摆锤抠洞框的大小
        // Only the frame's scale changes here. The frame points are not rebuilt, so the new Height
        // takes effect at the next ArcVector3, CreateFrame or GetPoly call.
        if (holeFrame!=null)
        {
            var s = holeFrame.GetComponent<BoxCollider>().size;
            var y = h / s.y * transform.localScale.y;
            // Parents whose names contain these digits get height over the collider's y size,
            // times this object's y scale; any other parent gets a fixed 0.96.
            if (holeFrame.transform.parent.name.Contains("61") || holeFrame.transform.parent.name.Contains("53476"))
            {
                holeFrame.transform.localScale = new Vector3(holeFrame.transform.localScale.x, y, holeFrame.transform.localScale.z);
            }
            else
            {
                holeFrame.transform.localScale = new Vector3(holeFrame.transform.localScale.x, 0.96f, holeFrame.transform.localScale.z);
            }
            if (holeObj)
            {
                holeObj.transform.localScale = new Vector3(y, holeObj.transform.localScale.y, holeObj.transform.localScale.z);
            }

        }
       #endregion
        Height = h;
    }
    /// <summary>
    /// 设置门窗离地高度
    /// </summary>
    /// <param name="h"></param>
    public void SetPos(float h,string name)
    {
        // The parent's y first goes to h, then nw clones drop 1.0 and pw clones 0.5, so h 0.9 on
        // an nw puts the parent at -0.1. heightFromGround stores h without that offset.
        var p = transform.parent.position;
        transform.parent.position = new Vector3(p.x, h, p.z);
        switch (name)
        {
            case "nw(Clone)":
                transform.parent.position = new Vector3(transform.parent.position.x, h-1f, transform.parent.position.z);
                break;
            case "pw(Clone)":
                transform.parent.position = new Vector3(transform.parent.position.x, h - 0.5f, transform.parent.position.z);
                break;
            default:
                break;
        }
        heightFromGround = h;
    }
    /// <summary>
    /// 设置门窗高度
    /// </summary>
    /// <param name="y"></param>
    public void SetHeightDoor(float y,string name)
    {
        
        // The y scale is the requested height over each model's reference height: a dkm at 2.1
        // gets 2.1 / 2.4 = 0.875. nw and pw scale the parent's third child instead, taking its z
        // from the parent's z scale. Unknown names change no scale, but SetHeight still runs.
        switch (name)
        {
            case "dkm(Clone)":
                transform.parent.localScale = new Vector3(transform.parent.localScale.x,y/2.4f,transform.parent.localScale.z);
                break;
            case "skm(Clone)":
                transform.parent.localScale = new Vector3(transform.parent.localScale.x, y / 2.27f, transform.parent.localScale.z);
                break;
            case "ym(Clone)":
                transform.parent.localScale = new Vector3(transform.parent.localScale.x, y / 2.3f, transform.parent.localScale.z);
                break;
            case "nw(Clone)":
                transform.parent.GetChild(2).localScale = new Vector3(transform.parent.GetChild(2).localScale.x, y / 1.24f, transform.parent.localScale.z);
                break;
            case "pw(Clone)":
                transform.parent.GetChild(2).localScale = new Vector3(transform.parent.GetChild(2).localScale.x, y / 2f, transform.parent.localScale.z);
                break;
            case "ld(Clone)":
                transform.parent.localScale = new Vector3(transform.parent.localScale.x, y / 2.3f, transform.parent.localScale.z);
                break;
            default:
                break;
        }
        SetHeight(y);
    }
    /// <summary>
    ///  增加0.05米待用
    /// </summary>
    /// <returns></returns>
    private Vector2[] GetHoulePointsV2()
    {
        // Footprint of the hole in the XZ plane: the handle segment pushed half a wall width to
        // each side. Handles at (0,0) and (1,0) with wallWidth 0.24 give (0,0.12), (1,0.12),
        // (1,-0.12) and (0,-0.12).
        Vector2 xy0 = new Vector2(p0.position.x, p0.position.z);
        Vector2 xy1 = new Vector2(p1.position.x, p1.position.z);

        Vector2 normal;
        // Turning the 2D direction 90° about z gives the perpendicular; once the piece is
        // attached, the wall's own width replaces the default.
        if (wall == null)
        {
            normal = (Quaternion.Euler(0, 0, 90) * (xy1 - xy0)).normalized * DHConfig.wallWidth / 2;
        }
        else
        {
            normal = (Quaternion.Euler(0, 0, 90) * (xy1 - xy0)).normalized * wall.width / 2;
        }
        return new Vector2[] { xy0 + normal, xy1 + normal, xy1 - normal, xy0 - normal };
    }
    /// <summary>
    /// 生成抠洞框
    /// </summary>
    /// <param name="name"></param>
    /// <param name="segNumber">转圈多少</param>
    /// <param name="arcHight">洞的弧度</param>
    /// <returns></returns>
    public GameObject InitialHole(string name = null, int segNumber = 1, float arcHight = 0)
    {
        // Builds or rebuilds the frame: the footprint first, then the point groups from
        // ArcVector3, then the meshes from CreateFrame. ArcVector3 also updates segCout and
        // arcHigh, which GetPoly depends on.
        Vector2[] v2S = GetHoulePointsV2();
        if (holeObj == null)
        {
            // Made on the first call only, and hidden from the start.
            holeObj = MeshGenerator.O_Extrude(v2S, 2.4f, DHConfig.wallMat3D, "holeBox");
            holeObj.SetActive(false);
            holeObj.transform.SetParent(transform);
        }

        List<Vector3> points = ArcVector3(v2S, segNumber, arcHight);

        if (holeFrame != null && holeFrame.transform.childCount > 0)
        {
            // One pass per existing child, each destroying child 0, so every old child is removed.
            for (int i = holeFrame.transform.childCount - 1; i >= 0; i--)
            {
                // DestroyImmediate matters here: a deferred Destroy would leave child 0 in place,
                // and every pass would hit the same child.
                DestroyImmediate(holeFrame.transform.GetChild(0).gameObject);
            }
        }

        // CreateFrame reuses holeFrame when it exists, so the emptied object is refilled.
        holeFrame = CreateFrame(points.ToArray(), name + "holeFrame");
        holeFrame.transform.SetParent(transform.parent);
        holeFrame.layer = LyMgr.L_WallLayer;
        hole_frame.Add(holeFrame);

        return holeFrame;
    }
    /// <summary>
    /// Radius of the circle through a chord of half length L whose arc rises H above it: r = (L² +
    /// H²) / (2H). L 0.5 and H 0.01 give 12.505, and L = H gives a semicircle of radius L. H must
    /// not be zero, which both callers check.
    /// </summary>
    float GetR(float H, float L)
    {
        var range = (L * L + H * H) / (2 * H);
        return range;
    }
    /// <summary>
    /// 获取弧形点
    /// </summary>
    /// <param name="v2s">点</param>
    /// <param name="segNumber">节数</param>
    /// <param name="arcHight">弧度</param>
    /// <returns></returns>
    private List<Vector3> ArcVector3(Vector2[] v2s, int segNumber = 1, float arcHight = 0f)
    {
        // Returns points in groups of four, each a quad for CreateFrame: the bottom, then the top,
        // then the two end quads. The top is one flat quad for a single segment, or one quad per
        // arc segment. One segment gives 16 points, while several segments with no rise give only
        // 12 and no top. Counts below one become 1.
        if (segNumber <= 0) segNumber = 1;
        List<Vector3> points = new List<Vector3>(segNumber * 2 + 4);
        Vector3 pv10 = new Vector3(v2s[0].x, heightFromGround, v2s[0].y);
        Vector3 pv11 = new Vector3(v2s[1].x, heightFromGround, v2s[1].y);
        Vector3 pv12 = new Vector3(v2s[2].x, heightFromGround, v2s[2].y);
        Vector3 pv13 = new Vector3(v2s[3].x, heightFromGround, v2s[3].y);

        points.Add(pv10);
        points.Add(pv11);
        points.Add(pv12);
        points.Add(pv13);
        // Top corners of the front face at the arc's springing height, Height - arcHight above the
        // bottom.
        Vector3 pv20 = new Vector3(v2s[0].x, heightFromGround + Height - arcHight, v2s[0].y);
        Vector3 pv21 = new Vector3(v2s[1].x, heightFromGround + Height - arcHight, v2s[1].y);
        Vector3 pv22 = new Vector3(v2s[2].x, heightFromGround + Height - arcHight, v2s[2].y);
        if (segNumber > 1 && arcHight > 0)
        {
            // The rise is capped at half the span, which is a semicircle; a 1.0 span allows at
            // most 0.5.
            if (arcHight > Vector3.Distance(pv20, pv21) / 2)
            {
                arcHight = Vector3.Distance(pv20, pv21) / 2;
            }

            float l1 = Vector3.Distance(pv20, pv21) / 2;
            float r = GetR(arcHight, l1);

            Vector3 mV3 = (pv20 + pv21) / 2;
            // The centre lies r - arcHight below the chord midpoint, so the arc peaks at the full
            // Height.
            Vector3 arcCenter = new Vector3(mV3.x, mV3.y - (r - arcHight), mV3.z);

            GameObject go = new GameObject("center");
            go.transform.position = arcCenter;
            go.transform.SetParent(transform);
            // pv21 in the frame of a helper object placed at the centre; the angle between
            // vertical and the chord end, doubled, is the arc's whole sweep.
            Vector3 cV3 = go.transform.InverseTransformPoint(pv21);

            float angleDelta = Mathf.Atan(new Vector2(cV3.x, cV3.z).magnitude / cV3.y) * 2;
            Vector3 spanDir = new Vector3(pv21.x - mV3.x, 0, pv21.z - mV3.z).normalized;

            // Starting angle above the horizontal, at the pv21 end. When the rise equals half the
            // span, r equals the half span and the sweep runs from 0 to 180°.
            float angle = Mathf.Asin((r - arcHight) / r);

            float hlinghtDelta = Vector3.Distance(pv21, pv22);
            // Offset across the wall's thickness, from the front top edge to the back one.
            Vector3 v2 = (pv22 - pv21).normalized * hlinghtDelta;

            // Each segment adds one quad: arc points at the current and next angle, each paired
            // with its copy on the far face.
            for (int i = 0; i < segNumber; i++)
            {
                // Arc points are built along the span direction and the world up axis.
                Vector3 pv30 = arcCenter + spanDir * (r * Mathf.Cos(angle)) + Vector3.up * (r * Mathf.Sin(angle));
                Vector3 pv40 = pv30 + v2;

                points.Add(pv30);
                points.Add(pv40);

                angle += (angleDelta / segNumber);

                Vector3 pv31 = arcCenter + spanDir * (r * Mathf.Cos(angle)) + Vector3.up * (r * Mathf.Sin(angle));
                Vector3 pv41 = pv31 + v2;

                points.Add(pv41);
                points.Add(pv31);
                
            }
        }
        else if (segNumber == 1)
        {
            // A flat top has no rise, so the end quads reach the full Height.
            arcHight = 0;
            points.Add(new Vector3(v2s[0].x, heightFromGround + Height, v2s[0].y));
            points.Add(new Vector3(v2s[1].x, heightFromGround + Height, v2s[1].y));
            points.Add(new Vector3(v2s[2].x, heightFromGround + Height, v2s[2].y));
            points.Add(new Vector3(v2s[3].x, heightFromGround + Height, v2s[3].y));
        }

        // End quads at the v2s[0]/v2s[3] side and the v2s[1]/v2s[2] side; CreateFrame tags these
        // last two groups WALL.
        points.Add(new Vector3(v2s[0].x, heightFromGround, v2s[0].y));
        points.Add(new Vector3(v2s[3].x, heightFromGround, v2s[3].y));
        points.Add(new Vector3(v2s[3].x, heightFromGround + Height - arcHight, v2s[3].y));
        points.Add(new Vector3(v2s[0].x, heightFromGround + Height - arcHight, v2s[0].y));
        points.Add(new Vector3(v2s[1].x, heightFromGround, v2s[1].y));
        points.Add(new Vector3(v2s[2].x, heightFromGround, v2s[2].y));
        points.Add(new Vector3(v2s[2].x, heightFromGround + Height - arcHight, v2s[2].y));
        points.Add(new Vector3(v2s[1].x, heightFromGround + Height - arcHight, v2s[1].y));

        // Stored for GetPoly; arcHigh keeps the capped value, or 0 for a single segment.
        segCout = segNumber;
        arcHigh = arcHight;
        return points;
    }
    /// <summary>
    /// 初始化抠洞框
    /// </summary>
    /// <param name="points"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private GameObject CreateFrame(Vector3[] points, string name)
    {
        GameObject go;
        // Each group of four points becomes a child quad with its own mesh, collider, renderer and
        // PolygonInfo. The first group is tagged FLOOR, the last two WALL and any in between roof;
        // the reversed index order flips which side faces out. A count that is not a multiple of
        // four returns null.
        if (holeFrame == null)
        {
            go = new GameObject(name);
        }
        else
        {
            go = holeFrame;
        }
        if (points.Length % 4 != 0)
        {
            return null;
        }
        int count = points.Length / 4; // 墙体被分为多少段
        // Vertices are made relative to the centre of all points, so each quad's pivot sits there.
        Vector3 center = AnalyticGeometry3D.CalcCenter(points); // 重定义中心点(x,y,z)
        for (int i = 0; i < points.Length; i++)
        {
            points[i] -= center;
        }

        go.transform.position = new Vector3(center.x, heightFromGround, center.z); // Mesh的枢轴点设置为墙体的中心
        for (int i = 0; i < count; i++)
        {
            GameObject go2 = new GameObject(name + i);
            Mesh mesh;
            List<Vector3> poly;
            #region
            if (i == 0)
            {
                mesh = new Mesh()
                {
                    vertices = new Vector3[]{
                    points[i],
                    points[i + 1],
                    points[i + 2],
                    points[i + 3]
                },
                    triangles = new int[] { 0, 1, 2, 0, 2, 3 }
                };

                poly = new List<Vector3>() { points[i], points[i + 1], points[i + 2], points[i + 3] };
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();

                go2.AddComponent<MeshFilter>().sharedMesh = mesh;
                go2.AddComponent<MeshCollider>().sharedMesh = mesh;
                go2.AddComponent<MeshRenderer>().material = DHConfig.wallMat3D;
                PolygonInfo p = go2.AddComponent<PolygonInfo>();
                p.polygon = poly;

                go2.transform.SetParent(go.transform, false);
                go2.transform.Translate(0, center.y - heightFromGround, 0); // 调节增加物体高度
                go2.tag = "FLOOR";
            }
            else if (i == count - 1)
            {
                mesh = new Mesh()
                {
                    vertices = new Vector3[]{
                    points[points.Length - 4],
                    points[points.Length - 3],
                    points[points.Length - 2],
                    points[points.Length - 1]
                },
                    triangles = new int[] { 2, 1, 0, 3, 2, 0 }
                };

                points[points.Length - 4].x = points[points.Length - 4].x*2;
                points[points.Length - 3].x = points[points.Length - 3].x * 2;
                points[points.Length - 2].x = -points[points.Length - 2].x * 2;
                points[points.Length - 1].x = -points[points.Length - 1].x * 2;

                poly = new List<Vector3>() { points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1] };
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();

                go2.AddComponent<MeshFilter>().sharedMesh = mesh;
                go2.AddComponent<MeshCollider>().sharedMesh = mesh;
                go2.AddComponent<MeshRenderer>().material = DHConfig.wallMat3D;
                PolygonInfo p = go2.AddComponent<PolygonInfo>();
                p.polygon = poly;

                go2.transform.SetParent(go.transform, false);
                go2.transform.Translate(0, center.y - heightFromGround, 0); // 调节增加物体高度
                go2.tag = "WALL";
            }
            else if (i == count - 2)
            {
                mesh = new Mesh()
                {
                    vertices = new Vector3[]{
                    points[points.Length - 8],
                    points[points.Length - 7],
                    points[points.Length - 6],
                    points[points.Length - 5]
                },
                    triangles = new int[] { 0, 1, 2, 0, 2, 3 }
                };

                 points[points.Length - 8].x = points[points.Length - 8].x * 2;
                 points[points.Length - 7].x = points[points.Length - 7].x * 2;
                 points[points.Length - 6].x = -points[points.Length - 6].x * 2;
                 points[points.Length - 5].x = -points[points.Length - 5].x * 2;

                poly = new List<Vector3>() { points[points.Length - 8], points[points.Length - 7], points[points.Length - 6], points[points.Length - 5] };
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();

                go2.AddComponent<MeshFilter>().sharedMesh = mesh;
                go2.AddComponent<MeshCollider>().sharedMesh = mesh;
                go2.AddComponent<MeshRenderer>().material = DHConfig.wallMat3D;
                PolygonInfo p = go2.AddComponent<PolygonInfo>();
                p.polygon = poly;

                go2.transform.SetParent(go.transform, false);
                go2.transform.Translate(0, center.y - heightFromGround, 0); // 调节增加物体高度
                go2.tag = "WALL";
            }
            else
            {
                mesh = new Mesh()
                {
                    vertices = new Vector3[]{
                        points[i * 4],
                        points[i * 4 + 1],
                        points[i * 4 + 2],
                        points[i * 4 + 3]
                    },
                    triangles = new int[] { 2, 1, 0, 3, 2, 0 }
                };

                poly = new List<Vector3>() { points[i * 4], points[i * 4 + 1], points[i * 4 + 2], points[i * 4 + 3] };
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();

                go2.AddComponent<MeshFilter>().sharedMesh = mesh;
                go2.AddComponent<MeshCollider>().sharedMesh = mesh;
                go2.AddComponent<MeshRenderer>().material = DHConfig.wallMat3D;
                PolygonInfo p = go2.AddComponent<PolygonInfo>();
                p.polygon = poly;

                go2.transform.SetParent(go.transform, false);
                go2.transform.Translate(0, center.y - heightFromGround, 0); // 调节增加物体高度
                go2.tag = "roof";
            }
            #endregion
        }

        // Added only on the first build and sized from the bottom quad: its first edge gives the
        // length, its second the thickness, Height the height, centred at half Height. It stays
        // disabled unless goodID is 0.
        if (go.GetComponent<BoxCollider>() == null)
        {
            var bc = go.AddComponent<BoxCollider>();
            bc.center = new Vector3(0, Height/2, 0);
            bc.size = new Vector3(Vector3.Distance(points[0], points[1]), Height, Vector3.Distance(points[1], points[2]));
            bc.enabled = false;
        }

        // goodID 0 frames get ClickHole once, with the handle distance and Height taken at that
        // moment and a zero rise.
        if (goodID == 0 && go.GetComponent<ClickHole>() == null)
        {
            go.GetComponent<BoxCollider>().enabled = true;
            var ch = go.AddComponent<ClickHole>();
            ch.width = Vector3.Distance(p0.position, p1.position);
            ch.hight = Height;
            ch.arcHight = 0;
            ch.dWinfo = this;
        }
        
        return go;
    }

    private void OnMouseDown()
    {
        // Clicks over UI are ignored.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        Cam.freezeCam = true;

        // Pressing on a piece that is already selected starts DWMng.FixDW as a coroutine, passing
        // the XZ offset from the ray hit to the piece's root.
        if (selectedObjs.Contains(this))
        {
            RaycastHit hit;
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity);
            SystemEvt.StartCoroutineAction.Invoke(DWMng.FixDW(this, new AnalyticGeometry2D.Point(transform.parent.position.x - hit.point.x, transform.parent.position.z - hit.point.z)));
        }
    }
 
    private void OnMouseDrag()
    {
        Cam.freezeCam = true;
    }

    
    private void OnMouseUp()
    {
        // Releasing over the GUI leaves the selection unchanged.
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }

        Selecte();

    }

    #region attach data

    public void FixDW(AnalyticGeometry2D.Point p = null)
    {

        // With no point given, the piece's own XZ position is used to look for a wall.
        if (p == null)
        {
            p = new AnalyticGeometry2D.Point(transform.position.x, transform.position.z);
        }
        // Attath returns the edge the piece was attached to, or null when none was found; in that
        // case the whole root is destroyed.
        var e = DWMng.Attath(this, p);
        if (e != null)
        {
            // Passing the same edge twice makes CalcHole run the legality check and then cut or
            // clear the hole.
            CalcHole(e, e);
            SetWidth(e);  // Make sure dw's Width Equals its wall's width.
        }
        else
            Destroy(transform.parent.gameObject);
    }
    #endregion
    public float GetLength()
    {
        // Needs curAttach to be set; the wall's 2D length is multiplied by a fixed factor of 930.
        float v = AnalyticGeometry2D.Point.Distance(curAttach.p1, curAttach.p2);
        return v * 930f;
    }

    public override void Selecte()
    {
        // A second click on a selected piece unselects it, except during a DWMng drag, when it is
        // selected again.
        if (selectedObjs.Contains(this) && !DWMng.drag)
        {
            UnSelecte();
            return;
        }
        // Clears every other selection first, so this piece ends up as the only one selected.
        SelecteUtil.UnSelecteAll();
        base.Selecte();
        OpenUI();
        p0.gameObject.SetActive(true);
        p1.gameObject.SetActive(true);
        meshRenderer.materials[1].color = new Color32(178, 194, 234, 255);
    }

    public override void UnSelecte()
    {
        // Undoes Selecte: hides the handles, restores the saved colour and closes the menu.
        base.UnSelecte();
        p0.gameObject.SetActive(false);
        p1.gameObject.SetActive(false);
        meshRenderer.materials[1].color = oriCol;
        CloseUI();
    }

    public override void Delete()
    {
        // Passing null makes CalcHole remove the piece from its wall and remesh that wall without
        // the hole before the root is destroyed.
        if (wall != null)
            CalcHole(wall, null);
        CloseUI();
        DestroyImmediate(transform.parent.gameObject);
    }

    private void OpenUI()
    {
        // No menu while dragging, or while the piece is not attached to a wall.
        if (DWMng.drag)
            return;
        if (curAttach == null)
        {
            return;
        }

        // The menu is built from json, offers rotate and delete, and opens offset by (100, 30)
        // pixels from the cursor.
        CommInter.OnOpenWindow(PanelName.UIMenu
            , new UIMenuData(new EnumList.TipsData(json), OnRotate, Delete, null, ShareFunction.TurnToUGUI(Input.mousePosition + new Vector3(100, 30, 0))), true, null
            , UIManager.UITrasType.DefUI);
    }
    private void CloseUI()
    {
        CommInter.OnCloseWindow(PanelName.UIMenu,true);
    }

    private void OnRotate()
    {
        // dkm alternates with each call: a mirror, then a turn, then a mirror again. Every other
        // model turns 180° about y on each call.
        if (name0 == "dkm")
        {
            if (isJX)
            {
                // The mirror flips only the parent's X scale.
                gameObject.transform.parent.localScale = new Vector3(-gameObject.transform.parent.localScale.x, gameObject.transform.parent.localScale.y, gameObject.transform.parent.localScale.z);
                isJX = false;
            }
            else
            {
                gameObject.transform.parent.Rotate(0, gameObject.transform.parent.rotation.y+180, 0);
                isJX = true;
            }
        }
        else
        {
            gameObject.transform.parent.Rotate(0, 180, 0);
        }
    }
    public override void OnDestroy()
    {
        // Removes the piece from DWMng's list, from the shared frame list, and from the dws of
        // both its wall and its current attachment, which may be different edges.
        base.OnDestroy();
        DWMng.dwObjs.Remove(this);
        hole_frame.Remove(holeFrame);
        if (wall != null)
        {
            wall.dws.Remove(this);
        }
        if (curAttach != null)
        {
            curAttach.dws.Remove(this);
        }
    }
}
