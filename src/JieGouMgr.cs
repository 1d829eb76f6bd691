/*
 * Places box-shaped structural parts in a 3D house scene and records them. CreateJieGou hands off
 * to CreateBuJian, which builds a unit box from six planes under a lazily created parent. For a
 * new part, CreateBuJian starts the UpdatePosition coroutine, which snaps the part to the floor
 * point under the mouse each frame, and hooks TemUpdate into InputEvt.updateEvt to end that
 * follow. The statics obj, coro, moveing and jieGouDrag hold one in-progress part at a time, so a
 * later CreateBuJian call overwrites them. JieGouObjOrder snapshots the parent's children into
 * JieGouList as strings, ScaleMgr stretches a hengliang between two walls, and mRoation positions
 * and draws a rotation handle.
 */
using System.Collections;
using System.Collections.Generic;
using script.common;
using UnityEngine;
using UnityEngine.EventSystems;
public class JieGouMgr
{
    /// <summary>
    /// Backing field for JieGouParent; read it through the property so that a missing parent is
    /// created on demand.
    /// </summary>
    private static GameObject jieGouParent;
    public enum JieGouType
    {
        zhuzi,
        hengliang,
        ditai,
        hole,
        none
    }
    public enum DragType
    {
        DRAG_POINT, NONE
    }
    public static DragType dragType = DragType.NONE;
    /// <summary>
    /// Handle of the running UpdatePosition coroutine, kept so TemUpdate can stop it on cancel.
    /// </summary>
    private static Coroutine coro;
    /// <summary>
    /// True while the newest part follows the mouse; UpdatePosition loops on it and TemUpdate
    /// clears it.
    /// </summary>
    private static bool moveing = false;
    /// <summary>
    /// The part most recently built by CreateBuJian; UpdatePosition and TemUpdate both act on this
    /// one object.
    /// </summary>
    private static GameObject obj;

    /// <summary>
    /// Created under HouseMng.Root the first time it is read while empty. After CleanData's Destroy
    /// takes effect, Unity reports the object as null, so the next read makes a fresh parent.
    /// </summary>
    public static GameObject JieGouParent
    {
        get
        {
            if (jieGouParent == null)
            {
                jieGouParent = new GameObject("JieGouParent");
                jieGouParent.transform.SetParent(HouseMng.Root);
            }
            return jieGouParent;
        }

        set
        {
            jieGouParent = value;
        }
    }

    /// <summary>
    /// Filled only by JieGouObjOrder, which clears it first; keys are child indices written as
    /// strings.
    /// </summary>
    public static Dictionary<string, JieGouOrderInfo> JieGouList = new Dictionary<string, JieGouOrderInfo>();
    /// <summary>
    /// Overwritten for every face in CreateBuJian, so it ends as the JieGouDrag on the last face
    /// built (plane5); UpdatePosition selects the part through it.
    /// </summary>
    private static JieGouDrag jieGouDrag = null;
    /// <summary>
    /// The handle transform mRoation reads; mRoation only acts when this is named "rotation".
    /// </summary>
    public static Transform mTrans;

    /// <summary>
    /// Mode flag: ScaleMgr acts only when it is 0, and mRoation rotates the selected part when it
    /// is 1 and otherwise places the handle.
    /// </summary>
    public static int mState = 0;
    public enum PingXingAxis
    {
        x, z, none
    }
    /// <summary>
    /// Axis ScaleMgr casts its wall rays along; ScaleMgr sets it to z before each use.
    /// </summary>
    public static PingXingAxis _pingXingAxis = PingXingAxis.none;

    /// <summary>
    /// Clears the drag list and destroys the parent along with every part under it. The read of
    /// JieGouParent in the check creates an empty parent if none exists, and that parent is then
    /// destroyed.
    /// </summary>
    public static void CleanData()
    {
        if (JieGouParent)
        {
            JieGouRayline.dragList.Clear();
            GameObject.Destroy(JieGouParent);
        }
    }

    /// <summary>
    /// Rebuilds JieGouList from the parent's direct children. Position and rotation are world
    /// values and scale is local, all stored through float.ToString.
    /// </summary>
    public static void JieGouObjOrder()
    {
        if (!JieGouParent)
            return;
        JieGouList.Clear();
        int count = JieGouParent.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = JieGouParent.transform.GetChild(i);
            // Children without JieGouInfo are skipped but still use up their index, so keys can
            // have gaps: if child 0 lacks the component and child 1 is a part, the only key is
            // "1".
            if (!child.GetComponent<JieGouInfo>())
                continue;
            JieGouOrderInfo info = new JieGouOrderInfo();
            info.px = child.position.x.ToString();
            info.py = child.position.y.ToString();
            info.pz = child.position.z.ToString();
            info.rx = child.eulerAngles.x.ToString();
            info.ry = child.eulerAngles.y.ToString();
            info.rz = child.eulerAngles.z.ToString();
            info.sx = child.localScale.x.ToString();
            info.sy = child.localScale.y.ToString();
            info.sz = child.localScale.z.ToString();
            if (child.GetComponent<JieGouInfo>())
            {
                info.goodID = child.GetComponent<JieGouInfo>().goodID;
            }
            // The type is read from the name, which CreateBuJian builds as the type plus a number.
            // zhuzi is tested first, and a name with none of the three substrings leaves
            // jiegouType unset.
            if (child.name.Contains("zhuzi"))
            {
                info.jiegouType = "zhuzi";
            }
            else if (child.name.Contains("hengliang"))
            {
                info.jiegouType = "hengliang";
            }
            else if (child.name.Contains("ditai"))
            {
                info.jiegouType = "ditai";
            }
            if (!JieGouList.ContainsKey(i.ToString()))
            {
                JieGouList.Add(i.ToString(), info);
            }
        }
    }

    /// <summary>
    /// Works only in 3D view. Hides DrawHouseUnit and the JIEGOU engine visibility before building;
    /// UpdatePosition restores that visibility on placement and TemUpdate restores it on cancel.
    /// </summary>
    public static void CreateJieGou(JieGouType type)
    {
        if (EnumList.viewMode != Enums.ViewType.ThreeD)
            return;
        DrawHouseUnit.SetActive(false);
        MEventType.gLType = MEventType.GLType.RAY_DIS;
        MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.JIEGOU, false);
        // hole goes to DWMng.WallHole instead of a box. none is passed on as the name "none",
        // which falls to the default switch case and stays a unit cube.
        if (type != JieGouType.hole)
        {
            CreateBuJian(type.ToString());
        }
        else
        {
            DWMng.WallHole();
        }
    }
    /// <summary>
    /// Builds the part: a root holding the JieGouInfo, a disabled outline and the collider, with
    /// six child face planes. With regain set, the part is only built and parented; otherwise it
    /// also starts following the mouse.
    /// </summary>
    public static GameObject CreateBuJian(string name, bool regain = false)
    {
        obj = new GameObject(name);
        MeshFilter mf = obj.AddComponent<MeshFilter>();
        obj.AddComponent<JieGouInfo>();
        OpenGLOutLine gl = obj.AddComponent<OpenGLOutLine>();
        gl.enabled = false;
        BoxCollider box = obj.AddComponent<BoxCollider>();
        // The root sits on the ignore-raycast layer while every face is on L_JieGou. Raycasts
        // masked to L_JieGou, such as SetPosition's attach call, therefore meet the faces rather
        // than the root box.
        obj.layer = LyMgr.L_IgnoreRaycast;
        // A unit collider centred at y 0.5 spans y 0 to 1, so the part's pivot is its bottom face;
        // ScaleMgr relies on this when it sets a beam's height.
        box.size = Vector3.one;
        box.center = new Vector3(0, 0.5f, 0);
        // Unit square centred on the origin, used as the outline of every face.
        List<Vector2> pl = new List<Vector2>();
        pl.Add(new Vector2(-0.5f, -0.5f));
        pl.Add(new Vector2(0.5f, -0.5f));
        pl.Add(new Vector2(0.5f, 0.5f));
        pl.Add(new Vector2(-0.5f, 0.5f));

        GameObject plane = MeshGenerator.T_Plane(pl, 1, false, "1", MatsUtil.StdMat);
        plane.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane.transform.SetParent(obj.transform);
        // Named from the child count just after parenting, so the faces become name1 through
        // name6, and each name still contains the type.
        plane.name = name + obj.transform.childCount;
        plane.layer = LyMgr.L_JieGou;
        jieGouDrag = plane.AddComponent<JieGouDrag>();
        plane.AddComponent<ObjectDrag>();
        PolygonInfo pi = plane.GetComponent<PolygonInfo>();
        // Each face drops the PolygonInfo that T_Plane gives it; the later faces repeat this.
        Object.Destroy(pi);

        // plane and plane1 are built flat, with the second T_Plane argument set to 1 and 0; the
        // next four faces are turned upright.
        GameObject plane1 = MeshGenerator.T_Plane(pl, 0, true, "1", MatsUtil.StdMat);
        plane1.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane1.transform.SetParent(obj.transform);
        plane1.name = name + obj.transform.childCount;
        plane1.layer = LyMgr.L_JieGou;
        jieGouDrag = plane1.AddComponent<JieGouDrag>();
        plane1.AddComponent<ObjectDrag>();
        PolygonInfo pi1 = plane1.GetComponent<PolygonInfo>();
        Object.Destroy(pi1);

        GameObject plane2 = MeshGenerator.T_Plane(pl, 0.5f, true, "1", MatsUtil.StdMat);
        plane2.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane2.transform.SetParent(obj.transform);
        plane2.name = name + obj.transform.childCount;
        plane2.layer = LyMgr.L_JieGou;
        plane2.transform.rotation = Quaternion.AngleAxis(90, Vector3.right);
        // World position is set directly because the root is still at the origin with no rotation
        // and unit scale here. plane2 to plane5 sit at z -0.5, z 0.5, x 0.5 and x -0.5, half way
        // up the unit box.
        plane2.transform.position = new Vector3(0, 0.5f, -0.5f);
        jieGouDrag = plane2.AddComponent<JieGouDrag>();
        plane2.AddComponent<ObjectDrag>();
        PolygonInfo pi2 = plane2.GetComponent<PolygonInfo>();
        Object.Destroy(pi2);

        GameObject plane3 = MeshGenerator.T_Plane(pl, 0.5f, true, "1", MatsUtil.StdMat);
        plane3.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane3.transform.SetParent(obj.transform);
        plane3.name = name + obj.transform.childCount;
        plane3.layer = LyMgr.L_JieGou;
        plane3.transform.rotation = Quaternion.AngleAxis(-90, Vector3.right);
        plane3.transform.position = new Vector3(0, 0.5f, 0.5f);
        jieGouDrag = plane3.AddComponent<JieGouDrag>();
        plane3.AddComponent<ObjectDrag>();
        PolygonInfo pi3 = plane3.GetComponent<PolygonInfo>();
        Object.Destroy(pi3);

        GameObject plane4 = MeshGenerator.T_Plane(pl, 0.5f, true, "1", MatsUtil.StdMat);
        plane4.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane4.transform.SetParent(obj.transform);
        plane4.name = name + obj.transform.childCount;
        plane4.layer = LyMgr.L_JieGou;
        plane4.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        plane4.transform.position = new Vector3(0.5f, 0.5f, 0);
        jieGouDrag = plane4.AddComponent<JieGouDrag>();
        plane4.AddComponent<ObjectDrag>();
        PolygonInfo pi4 = plane4.GetComponent<PolygonInfo>();
        Object.Destroy(pi4);

        GameObject plane5 = MeshGenerator.T_Plane(pl, 0.5f, true, "1", MatsUtil.StdMat);
        plane5.GetComponent<MeshRenderer>().material.color = ColorMgr.cubeColor;
        plane5.transform.SetParent(obj.transform);
        plane5.name = name + obj.transform.childCount;
        plane5.layer = LyMgr.L_JieGou;
        plane5.transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward);
        plane5.transform.position = new Vector3(-0.5f, 0.5f, 0);
        jieGouDrag = plane5.AddComponent<JieGouDrag>();
        plane5.AddComponent<ObjectDrag>();
        PolygonInfo pi5 = plane5.GetComponent<PolygonInfo>();
        Object.Destroy(pi5);

        // Scale sets the type's default size, and texture tiling follows it: zhuzi takes the wall
        // height, ditai becomes 1 by 0.1 by 1.4, and hengliang is 0.25 square in section with its
        // length on z, the axis ScaleMgr later stretches.
        switch (name)
        {
            case "zhuzi":
                plane2.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 3);
                plane3.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 3);
                plane4.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 3);
                plane5.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 3);
                // The zhuzi side faces get a full Euler rotation that replaces the one set at
                // creation, and their textures tile three times vertically.
                plane4.transform.rotation = Quaternion.Euler(90, 0, 90);
                plane5.transform.rotation = Quaternion.Euler(90, 0, -90);
                obj.transform.localScale = new Vector3(1, DHConfig.WallHeight, 1);
                break;
            case "ditai":
                plane.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 2);
                plane1.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 2);
                plane2.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 0.14f);
                plane3.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 0.14f);
                plane4.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.1f, 1.5f);
                plane5.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.1f, 1.5f);
                obj.transform.localScale = new Vector3(1, 0.1f, 1.4f);
                break;
            case "hengliang":
                plane.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 3);
                plane1.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 3);
                plane2.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 0.2f);
                plane3.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 0.2f);
                plane4.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 3);
                plane5.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.2f, 3);
                obj.transform.localScale = new Vector3(0.25f, 0.25f, 1);
                break;
            default:
                break;

        }
        // Named from the parent's child count before the part joins, e.g. "zhuzi3" when three
        // children exist; JieGouObjOrder and ScaleMgr find the type in this name.
        obj.name = name + JieGouParent.transform.childCount;
        obj.transform.SetParent(JieGouParent.transform);
        obj.tag = "JieGou";
        // A new part gets a drag-point outline, and then the coroutine and TemUpdate run until
        // placement or cancel.
        if (!regain)
        {
            obj.GetComponent<OpenGLOutLine>().m_type = true;
            obj.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT_DRAGPOINT;
            obj.GetComponent<OpenGLOutLine>().CabinetType = StrokeMgr.CabinetType.HOME_DESIGN;
            moveing = true;
            coro = SystemEvt.StartCoroutineCorouDelgate(UpdatePosition());
        }
        else
        {
            moveing = false;
        }
        // TemUpdate is added only when regain is false, and is removed only by cancelling or by
        // selecting this part.
        if (!regain)
            InputEvt.updateEvt += TemUpdate;
        return obj;
    }

    /// <summary>
    /// Runs every update while a new part follows the mouse. A right click or Escape away from the
    /// UI cancels: the coroutine is stopped before its selection step, the part is destroyed and
    /// JIEGOU visibility is restored.
    /// </summary>
    static void TemUpdate()
    {
        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
        {
            // A pointer over the UI returns early, which also skips the selection check below for
            // this frame.
            if (EventSystem.current.IsPointerOverGameObject())
                return;
            moveing = false;
            InputEvt.updateEvt -= TemUpdate;
            SystemEvt.StopCoroutineCorouDelgate(coro);
            Debug.Log("释放结构体");
            GameObject.Destroy(obj);
            MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.JIEGOU, true);
        }
        // Once JieGouDrag reports this part as selected, the follow ends: moveing goes false and
        // the handler unhooks, leaving the coroutine to finish on its own.
        if (JieGouDrag.lastEelecObj == obj)
        {
            if (EventSystem.current.IsPointerOverGameObject())
                return;
            moveing = false;
            InputEvt.updateEvt -= TemUpdate;
        }
    }
    /// <summary>
    /// Moves the part to the mouse each frame after rendering. Once moveing is false, the loop
    /// still finishes its pending SetPosition. It then exits, selects the part through jieGouDrag,
    /// builds its eight points, waits one frame and restores JIEGOU visibility.
    /// </summary>
    static IEnumerator UpdatePosition()
    {
        while (moveing)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
            SetPosition(obj, Vector3.zero);
        }
        jieGouDrag.Selecte();
        MergeDrag.CreateParentTran(ClickModeType.JieGou);
        MergeDrag.CreateEightPoints(ClickModeType.JieGou, obj);
        yield return null;
        MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.JIEGOU, true);
        SystemEvt.StopCorouttineAction(UpdatePosition());
    }

    /// <summary>
    /// Casts a mouse ray against the floor layer only; on a miss the part stays where it is. The
    /// hit plus offset is used with y forced to 0, so the offset's y is ignored.
    /// AttachMgr.AttachCtr then gets the part with a wall and L_JieGou mask, its forward axis and
    /// 0.3.
    /// </summary>
    public static void SetPosition(GameObject obj, Vector3 offset)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LyMgr.L_FloorLayer))
        {
            Vector3 size = obj.GetComponent<JieGouInfo>().Size;
            Vector3 tempVe = hit.point + offset;
            tempVe.y = 0;
            obj.transform.position = tempVe;
            AttachMgr.AttachCtr(obj, 1 << LyMgr.L_WallLayer | 1 << LyMgr.L_JieGou, obj.transform.forward, true, 0.3f);
        }
    }

    /// <summary>
    /// For a hengliang in mState 0, casts rays from its pivot both ways along its forward axis
    /// against the layer named WallLayer and, when both rays hit, spans the beam between the two
    /// hits.
    /// </summary>
    public static void ScaleMgr(Transform trans, RaycastHit hit)
    {
        if (trans.name.Contains("hengliang"))
        {
            if (mState == 0)
            {
                Vector3 pos1 = Vector3.zero;
                Vector3 pos2 = Vector3.zero;
                //互相垂直的面方向全部计算
                _pingXingAxis = PingXingAxis.z;
                if (_pingXingAxis == PingXingAxis.z)
                {
                    // The incoming hit is not used; the parameter only serves as the out slot of
                    // each cast.
                    if (Physics.Raycast(trans.position, trans.forward, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("WallLayer")))
                    {
                        pos1 = hit.point;
                    }
                    if (Physics.Raycast(trans.position, -trans.forward, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("WallLayer")))
                    {
                        pos2 = hit.point;
                    }
                }
                else if (_pingXingAxis == PingXingAxis.x)
                {
                    if (Physics.Raycast(trans.position, trans.right, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("WallLayer")))
                    {
                        pos1 = hit.point;
                    }
                    if (Physics.Raycast(trans.position, -trans.right, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("WallLayer")))
                    {
                        pos2 = hit.point;
                    }
                }

                // Vector3.zero stands for no hit, so a wall point exactly at the origin counts as
                // a miss. Nothing changes while the mouse is on OperateTool.
                if (pos1 != Vector3.zero && pos2 != Vector3.zero && !OperateTool.mouseOnTool)
                {
                    Vector3 size = trans.localScale;
                    // Example: hits at z -2 and z 3 give length 5 and a centre at z 0.5; the
                    // unit-long z extent, scaled to 5, then ends on both walls.
                    float length = Vector3.Distance(pos1, pos2);
                    Vector3 pos = (pos1 + pos2) / 2;
                    // The collider's world height is subtracted from the wall height so the top
                    // sits flush with the wall top, since the pivot is the bottom. A wall height
                    // of 2.8 and a 0.25 beam put the pivot at 2.55.
                    pos.y = DHConfig.WallHeight - trans.GetComponent<BoxCollider>().bounds.size.y;
                    trans.localScale = new Vector3(size.x, size.y, length);
                    MergeDrag.CreateEightPoints(ClickModeType.JieGou, trans.gameObject);
                    trans.position = pos;
                    OperateTool.UpdateTool(trans);
                    // When the selected part is a hengliang in 3D view, with the cursor off the
                    // GUI and runingEnd at 0, GetModelSize runs with useFunc set to Scale, and
                    // useFunc is left as Slider afterwards.
                    if (JieGouDrag.lastEelecObj != null && JieGouDrag.lastEelecObj.name.Contains("hengliang") && EnumList.viewMode == Enums.ViewType.ThreeD && !ShareFunction.CursorOnGUI && ModelAttribute_Struc.runingEnd == 0)
                    {
                        ModelAttribute_Struc.useFunc = ModelAttribute_Struc.UseFunc.Scale;
                        ModelAttribute_Struc.GetModelSize(AttrNameType.struct_hengliang);
                        ModelAttribute_Struc.useFunc = ModelAttribute_Struc.UseFunc.Slider;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 绘制旋转组件
    /// </summary>
    public static void mRoation(Transform terrian)
    {
        // Acts only for a handle named rotation in 3D or top view, with an active handle parent
        // and a selected part. Callers must already have opened a GL primitive with GL.Begin,
        // since GL.Vertex is only valid inside one.
        if (mTrans && mTrans.name == "rotation" && (EnumList.viewMode == Enums.ViewType.ThreeD || EnumList.viewMode == Enums.ViewType.Top))
        {
            if (mTrans.parent.gameObject.activeSelf)
            {
                Vector3 pos1 = Vector3.zero, pos2 = Vector3.zero;
                if (JieGouDrag.lastEelecObj)
                {
                    GameObject go = JieGouDrag.lastEelecObj;
                    if (mState == 1)
                    {
                        // mState 1: the handle's position goes through the UI camera to screen
                        // space, then back to a world point 100 units deep from the main camera,
                        // flattened to the part's height. The part looks at that point and its yaw
                        // drops by 90, so its local +x points at the handle with pitch and roll
                        // zeroed.
                        pos1 = mTrans.position;
                        var camera = GameObject.Find("UIRoot").transform.Find("UI Camera").GetComponent<Camera>();
                        pos1 = RectTransformUtility.WorldToScreenPoint(camera, pos1);
                        pos1 = Camera.main.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, 100));
                        pos1.y = go.transform.position.y;
                        go.transform.LookAt(pos1);
                        var tempVe = go.transform.eulerAngles;
                        go.transform.eulerAngles = new Vector3(0, tempVe.y - 90, 0);

                        // Converted into terrian's space for the GL line; pos2 stays at zero on
                        // this path.
                        pos1 = terrian.InverseTransformPoint(pos1);
                    }
                    else
                    {
                        // Otherwise the handle is placed beside the part: pos1 is five half-widths
                        // along the collider's local x at its top. For example, centre (0,0.5,0)
                        // and size 1 give (2.5,1,0), which is projected to the screen and turned
                        // into UGUI coordinates.
                        Vector3 tempce = go.GetComponent<BoxCollider>().center;
                        Vector3 tempsi = go.GetComponent<BoxCollider>().size / 2;
                        pos1 = new Vector3(tempce.x + tempsi.x * 5, tempce.y + tempsi.y, tempce.z);
                        pos2 = new Vector3(tempce.x + tempsi.z, tempce.y + tempsi.y, tempce.z);
                        mTrans.localPosition = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(go.transform.TransformPoint(pos1)));
                    }
                    // Both paths add a blue segment from pos1 to pos2.
                    GL.Color(Color.blue);
                    GL.Vertex(pos1);
                    GL.Vertex(pos2);
                }
            }
        }
    }
}
