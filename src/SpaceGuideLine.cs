/*
 * Draws red guide lines from the corners of one chosen object's BoxCollider to whatever
 * SpaceAlgrim.RayCheck reports along each axis, and shows each measured length in an InputField on
 * the canvas. AddLine stores the target and its axes in the static LineData. Each time
 * UFrame.OnPostREvt fires, OnPostRHdl runs the per-axis DrawLineDir methods: they pick box
 * corners, cast from them, and pass each hit to DrawLineAndText, which draws the line, places the
 * label and returns the distance. Distances from the latest pass are kept in the static distData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alchemy;
using script.common;
using System;

public class SpaceGuideLine
{
    public enum LineDir
    {
        X,
        Y,
        Z,
        All
    }

    //绘制属性
    private class LineData
    {
        public GameObject start;
        public LineDir[] dir;
        /// <summary>
        /// Six labels used in pairs: 0 and 1 for X, 2 and 3 for Y, 4 and 5 for Z, the first of each
        /// pair for the first corner's line.
        /// </summary>
        public InputField[] ipTexts;

        /// <summary>
        /// Reuses the canvas child named SizeText as the label parent, creating it when absent;
        /// DrawLineAndText looks this parent up by the same name, so the name must match.
        /// </summary>
        public LineData()
        {
            ipTexts = new InputField[6];
            Transform fp = CommonUtils.SetCanvas().Find("SizeText");
            if (!fp)
            {
                GameObject tmpParent = new GameObject();
                tmpParent.name = "SizeText";
                fp = tmpParent.transform;
                fp.SetParent(CommonUtils.SetCanvas());
                fp.localScale = Vector3.one;
                fp.localPosition = Vector3.zero;
                fp.SetAsFirstSibling();
            }
            for (int i = 0; i < ipTexts.Length; i++)
            {
                // Each LineData makes six new copies of the Resources prefab, hidden until a
                // measurement shows them; Destory removes them but leaves SizeText in place.
                ipTexts[i] = GameObject.Instantiate(Resources.Load<InputField>("UIComp/InputField"));
                ipTexts[i].transform.SetParent(fp.transform);
                ipTexts[i].gameObject.SetActive(false);
                ipTexts[i].transform.localScale = Vector3.one;
            }
        }

        public void SetTextsShow(bool show)
        {
            foreach (var item in ipTexts)
            {
                item.gameObject.SetActive(show);
            }
        }

        public void Destory()
        {
            foreach (var item in ipTexts)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
    }

    /// <summary>
    /// ld, cam and canvasRect are static, so every SpaceGuideLine instance shares one target; cam
    /// and canvasRect are filled lazily by OnPostRHdl.
    /// </summary>
    private static LineData ld;
    private static Camera cam;
    private static RectTransform canvasRect;

    public class LineDist
    {
        public List<float> xList;
        public List<float> yList;
        public List<float> zList;
    }

    /// <summary>
    /// Each list is replaced on each pass with 0 to 2 distances; an axis not drawn keeps its
    /// previous list, and a list stays null until its axis is first drawn.
    /// </summary>
    public static LineDist distData = new LineDist();

    private static int mask = 1048321;

    static Material lineMat;//L线材质
    /// <summary>
    /// Each construction adds another OnPostRHdl handler and replaces the shared lineMat with a new
    /// copy of the Resources material.
    /// </summary>
    public SpaceGuideLine()
    {
        UFrame.OnPostREvt += OnPostRHdl;
        lineMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>("UIComp/Line"));
    }

 
    /// <summary>
    /// 添加绘制对象
    /// </summary>
    /// <param name="start">要绘制物体对象</param>
    /// <param name="_dir">方向</param>
    public static void AddLine(GameObject start, params LineDir[] _dir)
    {
        // Clearing first keeps one target at a time: the old labels are destroyed before the new
        // LineData creates six more.
        ClearLine();
        ld = new LineData();
        ld.start = start;
        ld.dir = _dir;
    }
    /// <summary>
    /// 清除绘制对象
    /// </summary>
    public static void ClearLine()
    {
        if (ld != null)
        {
            ld.Destory();
            ld = null;
        }
    }
    /// <summary>
    /// 立即刷新选中物体的距离数据
    /// </summary>
    public static void RefreshDrawLineDataImd(LineDir dir)
    {
        // Uses SelectionMgr.selectedObj with null labels, so no label changes; All matches no case
        // and leaves distData as it was. Once a distance reaches 0.001, cam and canvasRect are
        // used, so OnPostRHdl must have run at least once before this.
        switch (dir)
        {
            case LineDir.X:
                distData.xList = DrawLineDirX(SelectionMgr.selectedObj, mask, null, null);
                break;
            case LineDir.Y:
                distData.yList = DrawLineDirY(SelectionMgr.selectedObj, mask, null, null);
                break;
            case LineDir.Z:
                distData.zList = DrawLineDirZ(SelectionMgr.selectedObj, mask, null, null);
                break;
        }
    }
    #region 生命周期
    private void OnPostRHdl()
    {
        if (!cam) cam = Camera.main;
        if (!canvasRect)
            canvasRect = CommonUtils.SetCanvas().GetComponent<RectTransform>();
        if (ld != null)
        {
            // Unity's null check also catches a destroyed target; clearing here removes its labels
            // so they don't stay at their last position.
            if (!ld.start)
            {
                ClearLine(); return;
            }
            GameObject mGameObj = ld.start;
            LineDir[] mLineDir = ld.dir;
            // Each entry draws once, so All together with another axis measures that axis twice in
            // one pass.
            foreach (var _dir in mLineDir)
            {
                switch (_dir)
                {
                    case LineDir.X:
                        distData.xList = DrawLineDirX(mGameObj, mask, ld.ipTexts[0], ld.ipTexts[1]);
                        break;
                    case LineDir.Y:
                        distData.yList = DrawLineDirY(mGameObj, mask, ld.ipTexts[2], ld.ipTexts[3]);
                        break;
                    case LineDir.Z:
                        distData.zList = DrawLineDirZ(mGameObj, mask, ld.ipTexts[4], ld.ipTexts[5]);
                        break;
                    case LineDir.All:
                        distData.xList = DrawLineDirX(mGameObj, mask, ld.ipTexts[0], ld.ipTexts[1]);
                        distData.yList = DrawLineDirY(mGameObj, mask, ld.ipTexts[2], ld.ipTexts[3]);
                        distData.zList = DrawLineDirZ(mGameObj, mask, ld.ipTexts[4], ld.ipTexts[5]);
                        break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// 绘制X方向的2条相对的L线
    /// </summary>
    /// <param name="start"></param>
    /// <param name="mask"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <returns>距离集合</returns>
    private static List<float> DrawLineDirX(GameObject start, int mask, InputField t1, InputField t2)
    {
        BoxCollider bl = start.GetComponent<BoxCollider>();
        Quaternion rotation = start.transform.rotation;
        Vector3 v3 = bl.size / 2;
        Vector3 scale = start.transform.localScale;
        Vector3 markS = start.transform.TransformPoint(bl.center);
        // Start1 is the +right, +up, +forward corner and Start2 mirrors only the right term.
        // Example: size (2,4,6), center zero, scale 1, unrotated object at the origin gives Start1
        // (1,2,3) and Start2 (-1,2,3).
        Vector3 Start1 = markS + start.transform.right * v3.x * scale.x + start.transform.up * v3.y * scale.y + start.transform.forward * v3.z * scale.z;
        Vector3 Start2 = markS - start.transform.right * v3.x * scale.x + start.transform.up * v3.y * scale.y + start.transform.forward * v3.z * scale.z;
        CheckData chk1 = SpaceAlgrim.RayCheck(Start1, mask, rotation);
        CheckData chk2 = SpaceAlgrim.RayCheck(Start2, mask, rotation);

        List<float> dits = new List<float>();

        // The first corner reads rHit and the second lHit; a miss hides that label and adds
        // nothing, so the list has 0 to 2 entries, the first corner's first, and a hit under 0.001
        // adds 0.
        if (chk1.rHit.collider)
        {
            float dist = DrawLineAndText(Start1, chk1.rHit.point, rotation, LineDir.X, t1);
            dits.Add(dist);
        }
        else if (t1) t1.gameObject.SetActive(false);
        if (chk2.lHit.collider)
        {
            float dist = DrawLineAndText(Start2, chk2.lHit.point, rotation, LineDir.X, t2);
            dits.Add(dist);
        }
        else if (t2) t2.gameObject.SetActive(false);
        return dits;
    }
    /// <summary>
    /// 绘制Y方向的2条相对的L线
    /// </summary>
    /// <param name="start"></param>
    /// <param name="mask"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <returns>距离集合</returns>
    private static List<float> DrawLineDirY(GameObject start, int mask, InputField t1, InputField t2)
    {
        BoxCollider bl = start.GetComponent<BoxCollider>();
        Quaternion rotation = start.transform.rotation;
        Vector3 v3 = bl.size / 2;
        Vector3 scale = start.transform.localScale;
        Vector3 markS = start.transform.TransformPoint(bl.center);
        Vector3 Start1 = markS + start.transform.right * v3.x * scale.x + start.transform.up * v3.y * scale.y + start.transform.forward * v3.z * scale.z;
        // Mirrors the up term instead, giving (1,-2,3) in the DrawLineDirX example; uHit and dHit
        // are read.
        Vector3 Start2 = markS + start.transform.right * v3.x * scale.x - start.transform.up * v3.y * scale.y + start.transform.forward * v3.z * scale.z;
        CheckData chk1 = SpaceAlgrim.RayCheck(Start1, mask, rotation);
        CheckData chk2 = SpaceAlgrim.RayCheck(Start2, mask, rotation);

        List<float> dits = new List<float>();

        if (chk1.uHit.collider)
        {
            float dist = DrawLineAndText(Start1, chk1.uHit.point, rotation, LineDir.Y, t1);
            dits.Add(dist);
        }
        else if (t1) t1.gameObject.SetActive(false);
        if (chk2.dHit.collider)
        {
            float dist = DrawLineAndText(Start2, chk2.dHit.point, rotation, LineDir.Y, t2);
            dits.Add(dist);
        }
        else if (t2) t2.gameObject.SetActive(false);
        return dits;
    }
    /// <summary>
    /// 绘制Z方向的2条相对的L线
    /// </summary>
    /// <param name="start"></param>
    /// <param name="mask"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <returns>距离集合</returns>
    private static List<float> DrawLineDirZ(GameObject start, int mask, InputField t1, InputField t2)
    {
        BoxCollider bl = start.GetComponent<BoxCollider>();
        Quaternion rotation = start.transform.rotation;
        Vector3 v3 = bl.size / 2;
        Vector3 scale = start.transform.localScale;
        Vector3 markS = start.transform.TransformPoint(bl.center);
        Vector3 Start1 = markS + start.transform.right * v3.x * scale.x + start.transform.up * v3.y * scale.y + start.transform.forward * v3.z * scale.z;
        Vector3 Start2 = markS + start.transform.right * v3.x * scale.x + start.transform.up * v3.y * scale.y - start.transform.forward * v3.z * scale.z;
        CheckData chk1 = SpaceAlgrim.RayCheck(Start1, mask, rotation);
        CheckData chk2 = SpaceAlgrim.RayCheck(Start2, mask, rotation);

        List<float> dits = new List<float>();

        // In Z the first label is hidden on every pass and only the corner with the mirrored
        // forward term is drawn from bHit, so the list holds at most one entry.
        if (t1)
        {
            t1.gameObject.SetActive(false);
        }
        if (chk2.bHit.collider)
        {
            float dist = DrawLineAndText(Start2, chk2.bHit.point, rotation, LineDir.Z, t2);
            dits.Add(dist);
        }
        else if (t2) t2.gameObject.SetActive(false);
        return dits;
    }

    /// <summary>
    /// 绘制L线,文字,返回该方向上的距离
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="rotation"></param>
    /// <param name="dir"></param>
    /// <param name="iptxt"></param>
    /// <returns></returns>
    private static float DrawLineAndText(Vector3 start, Vector3 end, Quaternion rotation, LineDir dir, InputField iptxt)
    {
        float dist = 0;
        Vector3 toMinus = new Vector3();
        Vector3 fromMinus = new Vector3();

        // The axis comparison below reads the coordinates after RoByMtx with the object's
        // rotation; they are mapped back with the false flag before drawing.
        start = SpaceAlgrim.RoByMtx(start, rotation);
        end = SpaceAlgrim.RoByMtx(end, rotation);

        #region 计算绘制线段的方向和距离
        switch (dir)
        {
            case LineDir.X:
                dist = Mathf.Abs(start.x - end.x);
                // toMinus gets the point with the larger coordinate on the axis and fromMinus the
                // smaller: x values 3 and 1 give dist 2, with the label midpoint at 2. All matches
                // no case, so dist stays 0 and the method returns early.
                toMinus = start.x > end.x ? start : end;
                fromMinus = start.x < end.x ? start : end;
                break;
            case LineDir.Y:
                dist = Mathf.Abs(start.y - end.y);
                toMinus = start.y > end.y ? start : end;
                fromMinus = start.y < end.y ? start : end;
                break;
            case LineDir.Z:
                dist = Mathf.Abs(start.z - end.z);
                toMinus = start.z > end.z ? start : end;
                fromMinus = start.z < end.z ? start : end;
                break;
        }
        if (dist < 0.001f)
        {
            if (iptxt) iptxt.gameObject.SetActive(false);
            return 0;
        }
        #endregion

        start = SpaceAlgrim.RoByMtx(start, rotation, false);
        end = SpaceAlgrim.RoByMtx(end, rotation, false);

        #region 绘制
        // Immediate-mode GL line in world coordinates with pass 0 of lineMat, which only exists
        // once a SpaceGuideLine has been constructed.
        lineMat.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        GL.Vertex(start);
        GL.Vertex(end);
        GL.End();
        #endregion

        #region 更新文字信息
        Vector3 centerV3 = SpaceAlgrim.RoByMtx(((toMinus - fromMinus) / 2 + fromMinus), rotation, false);
        Vector3 pot = cam.WorldToScreenPoint(centerV3);
        // Pixels become fractions of the screen, then offsets from the canvas centre: with a
        // 1920×1080 screen and canvas, pixel (1440, 540) becomes (0.75, 0.5) and then (480, 0); z
        // keeps the depth from the camera.
        Vector3 canvasScreenPoint = new Vector3(pot.x / Screen.width, pot.y / Screen.height, 0);
        Rect canvasSize = canvasRect.rect;
        Vector3 canvasPoint = new Vector3(canvasScreenPoint.x * canvasSize.width - canvasSize.width / 2, canvasScreenPoint.y * canvasSize.height - canvasSize.height / 2, pot.z);
        if (iptxt)
        {
            iptxt.gameObject.SetActive(true);
            // Scaled by 1000 and rounded to a whole number, so 0.4567 shows as 457.
            iptxt.text = (dist * 1000.0f).ToString("0");
           
            // Reparenting under SizeText makes localPosition relative to that parent, which the
            // LineData constructor placed at the canvas origin.
            iptxt.transform.SetParent(CommonUtils.SetCanvas().Find("SizeText").transform);
            iptxt.transform.localPosition = canvasPoint;
        }
        #endregion

        return dist;
    }
}
