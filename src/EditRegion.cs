/*
 * Lets the user split a flat polygon of a scene object into sub-regions by drawing edges on it in
 * a top-down 2D view. The constructor turns the object's PolygonInfo outline into closed 2D points
 * centred on the origin. Drawn lines and rectangles are snapped through Attach, added as typed
 * EdEdges to the inherited Region, and rebuilt into a PolyTreeNode tree. ReEntity then turns that
 * tree into edge and plane GameObjects under one parent. SetActive hooks input, render and
 * per-frame handlers and switches the camera and layers; Done unhooks them and turns the parent
 * back onto the original surface. Regions are kept by object name in a static registry, and the
 * drawing state is static and shared by all of them.
 */
using System;
using System.Collections.Generic;
using RegionAlgorism;
using UnityEngine;
using Object = UnityEngine.Object;
using Point = AnalyticGeometry2D.Point;
using Edge = AnalyticGeometry2D.Edge;
using AttachPoint = ClassDef.AttachPoint;
using MessageDef;

public class EditRegion : Region
{
    /// <summary>
    /// Source object of the PolygonInfo; it is read only by Equals and GetHashCode.
    /// </summary>
    readonly GameObject keyObj;
    /// <summary>
    /// Holds every edge, plane and extruded object of this region. It is a child of the source
    /// object but is placed in world space: at (0, 0.01, 0) and unrotated while editing, and back
    /// on the original surface after Done.
    /// </summary>
    public Transform parent;
    /// <summary>
    /// Centre of the original 3D polygon. The constructor subtracts it to flatten the outline, and
    /// Done adds it back to place the result.
    /// </summary>
    readonly Vector3 origCenter;
    readonly Vector3 origNormal;
    /// <summary>
    /// Stays forward for floors. For walls the constructor replaces it with the first edge
    /// direction, so Done can restore the turn about the normal as well as the normal itself.
    /// </summary>
    readonly Vector3 origUp = Vector3.forward;
    public readonly string key;
    /// <summary>
    /// Layer of the source object. Done puts planes and created objects back on it, and
    /// CreatExtrude uses it directly.
    /// </summary>
    readonly LayerMask oLayer;
    /// <summary>
    /// A tag of "WALL" switches on the extra flattening step that lines the first edge up with +Z.
    /// </summary>
    readonly string oTag;
    readonly PolygonInfo polygonInfo;
    /// <summary>
    /// Stays zero until the first click of a Free or Rect draw. Rect returns it to zero after each
    /// finished rectangle, but Free keeps it at once until CancelDraw.
    /// </summary>
    Enums.ClickTimes clickTimes;
    /// <summary>
    /// Flattened outline, closed so that its last point equals its first, with the orientation
    /// fixed in the constructor. OnObjClick tests mouse hits against it.
    /// </summary>
    public readonly List<Point> outPoly = new List<Point>();
    /// <summary>
    /// Root of the region tree. DrawPlane walks it recursively, and ReBuildPolyTree reloads it from
    /// the current edges.
    /// </summary>
    readonly PolyTreeNode polyTreeRoot = new PolyTreeNode();

    public bool Active { get; private set; }

    /// <summary>
    /// Keyed by GameObject name. Adding a name that is already present destroys the older object
    /// first.
    /// </summary>
    public readonly Dictionary<string, GameObject> createdObjs = new Dictionary<string, GameObject>();
    public HashSet<GameObject> planeObjs = new HashSet<GameObject>();
    HashSet<GameObject> lineObjs = new HashSet<GameObject>();
    /// <summary>
    /// Scratch lists for the refresh methods. The old objects are gathered here before new ones are
    /// drawn and are destroyed only afterwards.
    /// </summary>
    List<GameObject> linesToDel = new List<GameObject>();
    List<GameObject> planesToDel = new List<GameObject>();
    /// <summary>
    /// Set by Initial and cleared by Done.
    /// </summary>
    public static EditRegion curEditRg = null;
    /// <summary>
    /// Keyed by the source object's name. EditeRegion, Restore, GetSaveData and DeleteAll all go
    /// through it.
    /// </summary>
    public static Dictionary<string, EditRegion> allEdRegions = new Dictionary<string, EditRegion>();

    public static Enums.DrawType drawType = Enums.DrawType.None;

    static readonly float lineWidth = 0.015f;
    /// <summary>
    /// Counter for plane names. It restarts at zero on each refresh, so planes are named by their
    /// order in the tree walk.
    /// </summary>
    static int planeNum = 0;
    /// <summary>
    /// Start point of the line being drawn in Free mode, or the first corner in Rect mode.
    /// </summary>
    static EdPoint fstHitPoint = null;
    /// <summary>
    /// Snapped mouse position, refreshed every frame by EveryFrame while drawing. It is the preview
    /// end and the point a click commits.
    /// </summary>
    static EdPoint secHitPoint = null;


    //画轴吸附点
    static readonly float axisValue = 0.07f;
    /// <summary>
    /// This value and axisValue are only passed to Attach as its two snap thresholds.
    /// </summary>
    static readonly float pointValue = 0.0994f;
    /// <summary>
    /// Latest snap result from EveryFrame. DrawHight draws it as a square or as axis lines.
    /// </summary>
    static AttachPoint attachPoint = null;
    /// <summary>
    /// Half the side of the snap marker square, which makes the marker 0.08 across.
    /// </summary>
    static readonly float halfSize = 0.04f;

    /// <summary>
    /// Flattens the 3D polygon into the XZ plane. For example, with a floor square
    /// (0,0,0),(2,0,0),(2,0,2),(0,0,2) and a centre of (1,0,1), the rotation is the identity and
    /// the points become (-1,-1),(1,-1),(1,1),(-1,1). They may then be reversed and are closed with
    /// a fifth point.
    /// </summary>
    EditRegion(PolygonInfo info, bool flag)
    {
        outPoly.Clear();
        polygonInfo = info;
        keyObj = info.gameObject;
        origCenter = AnalyticGeometry3D.CalcCenter(info.polygon.ToArray());
        origNormal = info.polyNormal;
        key = info.name;
        oLayer = info.gameObject.layer;
        oTag = info.gameObject.tag;
        if (oTag == "WALL")
        {
            origUp = info.polygon[1] - info.polygon[0];
        }
        Material mat = info.GetComponent<MeshRenderer>().material;
        List<Vector3> pathP = new List<Vector3>(polygonInfo.polygon);
        for (int i = 0; i < pathP.Count; i++)
        {
            // Shifting to the centre first makes the rotations below turn about the polygon's own
            // middle.
            pathP[i] -= origCenter;
        }
        Quaternion rotation;
        // Turns the surface normal onto +Y, so every flattened point can keep its x and z and drop
        // its y.
        rotation = Quaternion.FromToRotation(origNormal, Vector3.up);
        for (int j = 0; j < pathP.Count; j++)
        {
            pathP[j] = rotation * pathP[j];
        }
        Vector3 aVec = pathP[1] - pathP[0];
        Quaternion aqt;
        // FromToRotation has no unique answer for exactly opposite vectors, so a first edge along
        // -Z gets an explicit 180 degree turn about Y.
        if (aVec.normalized == -Vector3.forward)
        {
            aqt = new Quaternion(0, 1, 0, 0);
        }
        else
        {
            aqt = Quaternion.FromToRotation(aVec, Vector3.forward);
        }
        for (int i = 0; i < pathP.Count; i++)
        {
            // Only walls get the second turn. The aqt computed above is unused for other tags.
            if (oTag == "WALL")
            {
                pathP[i] = aqt * pathP[i];
            }
            outPoly.Add(new Point(pathP[i].x, pathP[i].z));
        }
        // Makes the outline's signed area under Polygon.Area non-positive, so every region starts
        // with the same winding.
        if (Polygon.Area(outPoly) > 0)
        {
            outPoly.Reverse();
        }
        // Closes the ring so InitialRegion can build one edge from each pair of neighbouring
        // points, including the last edge back to the start.
        if (outPoly[0] != outPoly[outPoly.Count - 1])
        {
            outPoly.Add(outPoly[0]);
        }

        polyTreeRoot = new PolyTreeNode();
        if (flag) InitialRegion(outPoly); //第一次初始化要画初始多边形

        // The parent is named after the key so it can be found in the hierarchy. Its position is
        // set in world space at a small height above y = 0.
        parent = new GameObject("EditRegion_" + key).transform;
        parent.SetParent(info.gameObject.transform);
        parent.position = new Vector3(0, 0.01f, 0);
    }

    /// <summary>
    /// Builds one outLine edge from each neighbouring pair of the closed outline, so five points
    /// give four edges. It then adds the whole outline as the single child of the root.
    /// </summary>
    void InitialRegion(List<Point> outPoly) //第一次初始化
    {
        for (int i = 0; i < outPoly.Count - 1; i++)
        {
            EdPoint p1 = new EdPoint(outPoly[i].x, outPoly[i].y);
            EdPoint p2 = new EdPoint(outPoly[i + 1].x, outPoly[i + 1].y);
            EdEdge eg = new EdEdge(p1, p2, Enums.EdgeType.outLine);
            AddNonCrossEdge(eg);
        }

        polyTreeRoot.childs.Add(new PolyTreeNode(new List<Point>(outPoly)));
    }

    /// <summary>
    /// Adds the edge, then recalculates the wedges and the regions in that order, since CalcRegion
    /// works on the wedges.
    /// </summary>
    public void AddNonCrossEdgeAndCalcRegion(EdEdge edge)
    {
        AddNonCrossEdge(edge);
        CalcWeges();
        CalcRegion();
    }

    #region 创建修改打开 平面

    /// <summary>
    /// Has three paths. A plane made by a region reopens its owner; a name already in the registry
    /// reopens that region; anything else builds a new region, and that returns null when the
    /// object has no PolygonInfo.
    /// </summary>
    public static EditRegion EditeRegion(GameObject obj)
    {
        PlaneEditor pe = obj.GetComponent<PlaneEditor>();
        if (pe)
        {
            pe.editRegion.SetActive(true);
            return pe.editRegion;
        }
        if (allEdRegions.ContainsKey(obj.name))
        {
            allEdRegions[obj.name].SetActive(true);
            return allEdRegions[obj.name];
        }
        else
        {
            EditRegion er = Create(obj);
            er?.SetActive(true);
            return er;
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the name is already registered. EditeRegion checks first, but
    /// Restore does not.
    /// </summary>
    static EditRegion Create(GameObject obj, bool flag = true)
    {
        PolygonInfo info = obj.GetComponent<PolygonInfo>();
        if (info == null)
        {
            Debug.Log("No info..");
            return null;
        }
        // Passing flag as false skips drawing the first outline, for callers that add saved edges
        // instead.
        EditRegion er = new EditRegion(info, flag);
        allEdRegions.Add(obj.name, er);

        return er;
    }

    /// <summary>
    /// Acts only on a change of state. Opening hooks everything and redraws. Closing goes through
    /// Done. A repeated call with the same value does nothing, and regain is not read.
    /// </summary>
    void SetActive(bool b, bool regain = false)
    {
        if (!Active && b)
        {
            // Shuts down the other editor while this one is active. Done starts it again.
            Zenrovik.EditPloy.UModelerEditor.Instance.UnInitial();
            Active = b;

            Initial();
            ReEntity();

            MessageInterface<OnEditorInput>.msgHandler += OnInputMsg;
            InputEvt.LeftMouseBtnDown += _LeftMouseButtonDown;
            InputEvt.LeftMouseBtnUp += _LeftMouseButtonUp;
            // The ESC key is routed to the right-button handler, so it cancels the current
            // drawing.
            InputEvt.Key_ESC_Down += _RightMouseButtonDown;
            Alchemy.UFrame.OnPostREvt += DrawHight;
            InputEvt.updateEvt += EveryFrame;

            InitCamera();

            MessageInterface<OnCutting>.Dispatch(new OnCutting { arg_ison = true });

            if (PinHuaMgr.pinHuaObjParent != null)
            {
                PinHuaMgr.SetLayer((LayerMask)LyMgr.L_EditRegion);
            }
            // Created objects move onto the edit layer so they stay visible under the culling mask
            // set in InitCamera.
            foreach (KeyValuePair<string, GameObject> item in createdObjs)
            {
                item.Value.layer = LyMgr.L_EditRegion;
            }
        }
        else if (Active && !b)
        {
            Done();
        }
    }

    /// <summary>
    /// Putting the parent at the origin and unrotated makes the flattened coordinates equal world x
    /// and z. OnObjClick relies on this to compare raw hit points with outPoly.
    /// </summary>
    void Initial()
    {
        parent.position = new Vector3(0, 0.01f, 0);
        parent.localRotation = Quaternion.identity;
        curEditRg = this;
    }

    /// <summary>
    /// Turns the editor button off before closing, which Done itself does not do.
    /// </summary>
    public void OnDoneEditeBtn()
    {
        CommonUtils.SetEditorButton(false);
        Done();
    }

    /// <summary>
    /// Closes editing. It removes the edge objects but keeps the planes as the result. It returns
    /// layers, moves the parent back onto the source surface, and unhooks every handler that
    /// SetActive added.
    /// </summary>
    void Done()
    {
        Active = false;

        Zenrovik.EditPloy.UModelerEditor.Instance.Start();

        drawType = Enums.DrawType.None;
        MessageInterface<IsPavingMethodMode>.Dispatch(new IsPavingMethodMode() { arg_type = Enums.PavingMethodType.none });
        foreach (GameObject obj in lineObjs)
        {
            Object.Destroy(obj);
        }
        lineObjs.Clear();

        // Planes whose original normal lies within 80 degrees of straight down are passed through
        // MeshGenerator.T_Reverse.
        if (Vector3.Angle(origNormal, Vector3.down) < 80)
        {
            foreach (GameObject obj in planeObjs)
            {
                obj.layer = (int)oLayer;
                obj.AddComponent<ObjectMeta>();
                MeshGenerator.T_Reverse(obj);
            }
        }
        else
        {
            foreach (GameObject obj in planeObjs)
            {
                obj.layer = (int)oLayer;
                if (obj.GetComponent<ObjectMeta>() == null) //多面体情况贴图不丢失
                {
                    obj.AddComponent<ObjectMeta>();
                }
            }
        }

        SelecteUtil.UnSelecteAll();
        foreach (KeyValuePair<string, GameObject> item in createdObjs)
        {
            item.Value.layer = (int)oLayer;
        }
        // Sends the PinHuaMgr objects back to the floor layer, although SetActive moved them to
        // the edit layer only when pinHuaObjParent was set.
        PinHuaMgr.SetLayer((LayerMask)LyMgr.L_FloorLayer);

        parent.position = origCenter + polygonInfo.transform.position + origNormal.normalized * 0.005f; // 加0.005是怕和原来在同一平面所以偏移一点防止漏掉
        // This undoes the flattening done in the constructor. First local +Z is turned onto
        // origUp, which is Vector3.forward (no turn) for floors. Then the resulting up is turned
        // onto the original normal. Exactly opposite vectors get the inverse of the constructor's
        // flattening turn, which maps up back onto the original normal.
        Quaternion effectRotation = Quaternion.FromToRotation(Vector3.forward, origUp);
        Vector3 newForward = effectRotation * Vector3.up;
        if (newForward.normalized == -origNormal.normalized)
        {
            effectRotation = Quaternion.Inverse(Quaternion.FromToRotation(origNormal, Vector3.up)) * effectRotation;
        }
        else
        {
            effectRotation = Quaternion.FromToRotation(newForward, origNormal) * effectRotation;
        }
        parent.localRotation = effectRotation;

        CommonUtils.OnInputAllDestroy();
        MessageInterface<OnEditorInput>.msgHandler -= OnInputMsg;
        Alchemy.UFrame.OnPostREvt -= DrawHight;
        InputEvt.updateEvt -= EveryFrame;
        InputEvt.LeftMouseBtnDown -= _LeftMouseButtonDown;
        InputEvt.LeftMouseBtnUp -= _LeftMouseButtonUp;
        InputEvt.Key_ESC_Down -= _RightMouseButtonDown;

        MessageInterface<OnCutting>.Dispatch(new OnCutting { arg_ison = false });
        curEditRg = null;
    }

    /// <summary>
    /// Puts the object under this region's parent on the edit layer. Any earlier object with the
    /// same name is destroyed and replaced.
    /// </summary>
    public void AddObj(GameObject obj)
    {
        obj.transform.SetParent(parent);
        if (createdObjs.ContainsKey(obj.name))
        {
            Object.Destroy(createdObjs[obj.name]);
            createdObjs.Remove(obj.name);
        }
        obj.layer = LyMgr.L_EditRegion;
        createdObjs.Add(obj.name, obj);
    }
       
    #endregion

    void InitCamera()
    {
        // Culls every layer except the edit layer, so only this region's objects are drawn and
        // picked with the camera mask.
        Camera.main.cullingMask = 1 << LyMgr.L_EditRegion;
        Point p = Polygon.CalcCenter(outPoly);
        // Centres a top view over the outline and keeps the camera's current height.
        Cam.Top(new Vector3(p.x, Camera.main.transform.position.y, p.y));
        EnumList.viewMode = Enums.ViewType.TwoD;
    }

    /// <summary>
    /// Makes a clickable strip for one edge. The flat quad is rendered and the raised quad is used
    /// as the collider. The EdgeEditor gets the edge and this region.
    /// </summary>
    GameObject DrawEdge(EdEdge edge)
    {
        GameObject edgeObj = new GameObject("edges");
        List<Vector3[]> quads = Edge.GetQuad(edge.p1, edge.p2, lineWidth);
        Vector3[] vertices2D = quads[0]; //底部

        Vector3[] vertices3D = quads[1]; //底部增加物体高度后的

        // Vertices are moved relative to the quad's centre so that the transform position carries
        // the location.
        Vector3 pc = AnalyticGeometry3D.CalcCenter(vertices2D);
        for (int i = 0; i < vertices2D.Length; i++)
        {
            vertices2D[i] = vertices2D[i] - pc;

            vertices3D[i] = vertices3D[i] - pc;
        }

        // Only the object's height is forced to 0.05, while its x and z stay at the quad's centre.
        pc = new Vector3(pc.x, 0.05f, pc.z);
        edgeObj.transform.position = pc;
        edgeObj.layer = LyMgr.L_EditRegion;
        edgeObj.tag = "EditRegion_Edge";

        // Each edge gets its own copy of the material, so a change to one edge's material leaves
        // the others alone.
        edgeObj.AddComponent<MeshRenderer>().material = Object.Instantiate(Resources.Load<Material>("Materials/Gizm"));
        Mesh mesh2D = new Mesh
        {
            vertices = vertices2D,
            triangles = new[] { 0, 1, 2, 2, 3, 0 }
        };
        mesh2D.RecalculateBounds();
        mesh2D.RecalculateNormals();

        edgeObj.AddComponent<MeshFilter>().mesh = mesh2D;

        Mesh mesh3D = new Mesh
        {
            vertices = vertices3D,
            triangles = new[] { 0, 1, 2, 2, 3, 0 }
        };
        mesh3D.RecalculateBounds();
        mesh3D.RecalculateNormals();

        edgeObj.AddComponent<MeshCollider>().sharedMesh = mesh3D;

        EdgeEditor ee = edgeObj.AddComponent<EdgeEditor>();
        ee.e = edge;
        ee.editRegion = this;

        edgeObj.transform.parent = parent;

        lineObjs.Add(edgeObj);
        return edgeObj;
    }

    /// <summary>
    /// Marks all current planes for deletion, draws the tree again into planeObjs, then destroys
    /// only the marked planes. The new planes survive because they are never added to the list.
    /// </summary>
    void RefreshAllPlaneObjs()
    {
        planeNum = 0;
        foreach (GameObject planeObj in planeObjs)
        {
            planesToDel.Add(planeObj);
        }
        DrawPlane(polyTreeRoot);
        for (int l = 0; l < planesToDel.Count; l++)
        {
            Object.Destroy(planesToDel[l]);
            planeObjs.Remove(planesToDel[l]);
        }
        planesToDel.Clear();
    }

    /// <summary>
    /// Makes a plane for every tree node with a non-empty polygon, using that node's holes, and
    /// then recurses into its children.
    /// </summary>
    void DrawPlane(PolyTreeNode _polyTree)
    {
        if (_polyTree.poly != null && _polyTree.poly.Count != 0)
        {
            List<List<Point>> holds = new List<List<Point>>();
            var t = _polyTree.holesHash.GetEnumerator();
            while (t.MoveNext())
            {
                holds.Add(t.Current.Value);
            }

            // If the first edge of the first hole is a bodaLine, the plane gets the boda texture.
            bool _isFullBoda = false;
            if (holds.Count != 0)
            {
                // The lookup key is a new edge with the normal type. The stored edge that comes
                // back carries the real type.
                EdEdge edEdge = new EdEdge(holds[0][0], holds[0][1], Enums.EdgeType.normal);
                if (((EdEdge)allEdges[edEdge]).type == Enums.EdgeType.bodaLine)
                {
                    _isFullBoda = true;
                }
            }

            // Planes are named from the key plus a running index, so after a refresh the plane at
            // the same position in the walk gets the same name again.
            GameObject go = MeshGenerator.T_Plane(_polyTree.poly, holds, 0.01f, false, key + "_ER_Plane_" + planeNum++, DHConfig.wallMat3D);
            go.layer = LyMgr.L_EditRegion;
            go.tag = "EditRegion_PL";
            PlaneEditor editor = go.AddComponent<PlaneEditor>();
            editor.editRegion = this;
            editor.outPoly = _polyTree.poly;
            editor.holes = holds;
            go.transform.parent = parent;
            planeObjs.Add(go);
            // Picks the material in this order: the boda texture, then a material saved under this
            // plane's name, then the yao texture if the first outline edge is a yaoLine, then a
            // copy of the region's material saved under the key, then a default with no textures.
            if (_isFullBoda)
            {
                //赋值波打砖
                MatInfoEx matInfoEx = new MatInfoEx(new List<Texture>
                {
                    DHConfig.bodaTex
                }, go, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0.0f, 0.0f, 0.0f, 1, 0.6f, 0.6f);
                matInfoEx.matUVInfo.mainTexIds = new List<string>
                {
                    DHConfig.defaultBodaID.ToString()
                };
                matInfoEx.matUVInfo.programMapType = Enums.ProgramMapType.WuFengZhiPu;
                MatsUtil.SetMat(matInfoEx, go);
            }
            else if (MatsUtil.Get(go.name) != null)
            {
                MatsUtil.SetMat(MatsUtil.Get(go.name), go);
            }
            else
            {
                //底面第一条边为腰线创建一个腰线材质
                EdEdge edEdge = new EdEdge(_polyTree.poly[0], _polyTree.poly[1], Enums.EdgeType.normal);
                if (((EdEdge)allEdges[edEdge]).type == Enums.EdgeType.yaoLine)
                {
                    MatInfoEx matInfoEx = new MatInfoEx(new List<Texture>
                    {
                        DHConfig.yaoTex
                    }, go, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0.0f, 0.0f, 0.0f, 1, 0.6f, 0.6f);
                    matInfoEx.matUVInfo.mainTexIds = new List<string>
                    {
                        DHConfig.defaultYaoID.ToString()
                    };
                    matInfoEx.matUVInfo.programMapType = Enums.ProgramMapType.WuFengZhiPu;
                    MatsUtil.SetMat(matInfoEx, go);
                }

                else if (MatsUtil.Get(key) != null)
                {
                    MatsUtil.SetMat(new MatInfoEx(go, MatsUtil.Get(key)), go);
                }
                else
                {
                    MatsUtil.SetMat(new MatInfoEx((List<Texture>)null, go, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0.0f, 0.0f, 0.0f, 1, 0.6f, 0.6f), null);
                }
            }
            // Records the materials only after SetMat, so they are the ones just assigned.
            PlaneEditor pe = go.GetComponent<PlaneEditor>();
            pe.origMats = go.GetComponent<MeshRenderer>().materials;
        }

        if (_polyTree.childs != null)
        {
            for (int i = 0; i < _polyTree.childs.Count; i++)
            {
                DrawPlane(_polyTree.childs[i]);
            }
        }
    }

    /// <summary>
    /// Ignores clicks over the GUI. Otherwise it raycasts with no layer mask and passes any hit to
    /// OnObjClick.
    /// </summary>
    void _LeftMouseButtonDown()
    {
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            OnObjClick(hit);
        }
    }

    /// <summary>
    /// Selects a plane only when no drawing mode is active and HouseDeco.selecFlag is clear. The
    /// raycast is limited to the camera mask, which is the edit layer while editing.
    /// </summary>
    void _LeftMouseButtonUp()
    {
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }

        if (!HouseDeco.selecFlag)
        {
            if (drawType == Enums.DrawType.None)
            {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.MaxValue, Camera.main.cullingMask))
                {
                    if (hit.collider.CompareTag("EditRegion_PL"))
                    {
                        PlaneEditor pe = hit.collider.GetComponent<PlaneEditor>();
                        if (pe != null)
                        {
                            pe.Selecte();
                        }
                    }
                }
            }
        }


        // The flag is cleared on every mouse-up, even when the GUI check returns first.
        HouseDeco.selecFlag = false;
    }

    void _RightMouseButtonDown()
    {
        CancelDraw();
    }

    /// <summary>
    /// F3 flips axis snapping for all regions, and Space cancels any drawing. During Free or Rect
    /// drawing the ray hit is snapped against fstHitPoint each frame, and secHitPoint takes the
    /// snapped point or the raw hit.
    /// </summary>
    public void EveryFrame()
    {
        if (Input.GetKeyDown(KeyCode.F3))
        {
            RegionAlgorism.Region.axisAttach = !RegionAlgorism.Region.axisAttach;
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (drawType != Enums.DrawType.None) CancelDraw();
        }
        if (drawType == Enums.DrawType.Free || drawType == Enums.DrawType.Rect)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                attachPoint = Attach(new EdPoint(hit.point.x, hit.point.z), axisValue, pointValue, fstHitPoint);
                if (attachPoint == null)
                {
                    secHitPoint = new EdPoint(hit.point.x, hit.point.z);
                }
                else
                {
                    secHitPoint = new EdPoint(attachPoint.p);
                }
            }
        }
    }

    /// <summary>
    /// Hits outside the outline are rejected, and a tip is shown if a drawing mode is on. The hit's
    /// x and z act as flattened coordinates because the parent sits at the origin while editing.
    /// </summary>
    void OnObjClick(RaycastHit hit)
    {
        if (!Polygon.Contains(outPoly, new Point(hit.point.x, hit.point.z)))
        {
            if (drawType != Enums.DrawType.None) CommonUtils.SetTips(true, "请在区域内绘制");
            return;
        }
        switch (drawType)
        {
            case Enums.DrawType.Free:
                switch (clickTimes)
                {
                    // The first Free click snaps to a start point, and clickTimes moves to once.
                    case Enums.ClickTimes.zero:
                        clickTimes = Enums.ClickTimes.once;
                        AttachPoint vtx = Attach(new EdPoint(hit.point.x, hit.point.z), axisValue, pointValue, fstHitPoint);
                        if (vtx == null)
                        {
                            fstHitPoint = new EdPoint(hit.point.x, hit.point.z);
                        }
                        else
                        {
                            fstHitPoint = new EdPoint(vtx.p);
                        }
                        break;
                    case Enums.ClickTimes.once:
                        // Each later click commits the preview point from EveryFrame, not this
                        // hit, and skips a zero-length edge. The end becomes the next start, so
                        // clicks form a chain of edges.
                        if (fstHitPoint != null && secHitPoint != null && !fstHitPoint.Equals(secHitPoint))
                        {
                            EdPoint nextVtx = secHitPoint;

                            List<Edge> list = new List<Edge> { new EdEdge(fstHitPoint, nextVtx, Enums.EdgeType.normal) };

                            // The tree is rebuilt only when AddEdges reports a change, but the
                            // objects are redrawn either way.
                            if (AddEdges(list)) ReBuildPolyTree();
                            ReEntity();

                            fstHitPoint = nextVtx;
                        }

                        break;
                }
                break;
            case Enums.DrawType.Rect:
                switch (clickTimes)
                {
                    case Enums.ClickTimes.zero:
                        clickTimes = Enums.ClickTimes.once;
                        // The first corner snaps without a reference point, because there is no
                        // earlier point to align with.
                        AttachPoint vta = Attach(new EdPoint(hit.point.x, hit.point.z), axisValue, pointValue);
                        if (vta == null)
                        {
                            fstHitPoint = new EdPoint(hit.point.x, hit.point.z);
                        }
                        else
                        {
                            fstHitPoint = new EdPoint(vta.p);
                        }

                        // The rectangle preview is hooked on the first corner. It is unhooked on
                        // completion or in CancelDraw.
                        Alchemy.UFrame.OnPostREvt += DrawGLQuads;
                        break;
                    case Enums.ClickTimes.once:
                        // A second click that is not a legal rectangle is ignored, and the first
                        // corner is kept.
                        if (fstHitPoint != null && secHitPoint != null && fstHitPoint.RectLegal(secHitPoint))
                        {
                            clickTimes = Enums.ClickTimes.zero;
                            EdPoint p1 = new EdPoint(fstHitPoint.x, fstHitPoint.y);
                            EdPoint p2 = new EdPoint(secHitPoint.x, fstHitPoint.y);
                            EdPoint p3 = new EdPoint(secHitPoint.x, secHitPoint.y);
                            EdPoint p4 = new EdPoint(fstHitPoint.x, secHitPoint.y);

                            // p1 is repeated at the end so AddInsidePoly gets four edges from five
                            // points.
                            List<EdPoint> list = new List<EdPoint> { p1, p2, p3, p4, p1 };
                            AddInsidePoly(list);
                            Alchemy.UFrame.OnPostREvt -= DrawGLQuads;
                            fstHitPoint = null;
                            secHitPoint = null;
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Points built through this override are EdPoints, so the casts to EdPoint types elsewhere
    /// hold.
    /// </summary>
    public override Point NewPoint(Point p)
    {
        return new EdPoint(p.x, p.y);
    }

    public void ReBuildPolyTree()
    {
        polyTreeRoot.ReLoadAllPoly(this);
    }

    /// <summary>
    /// Makes one normal edge from each neighbouring pair, so n points give n minus 1 edges. A ring
    /// must therefore repeat its first point at the end.
    /// </summary>
    public void AddInsidePoly(List<EdPoint> _poly)
    {
        List<Edge> el = new List<Edge>(4);
        for (int i = 0; i < _poly.Count - 1; i++)
        {
            el.Add(new EdEdge(_poly[i], _poly[i + 1], Enums.EdgeType.normal));
        }
        if (AddEdges(el)) ReBuildPolyTree();
        ReEntity();
    }

    /// <summary>
    /// Refreshes the hash table, recalculates from all edges, rebuilds the tree and redraws. Each
    /// step uses the output of the one before it.
    /// </summary>
    public void ReCalcRegion()
    {
        RefreshHashTable();
        CalcWithEdges();
        ReBuildPolyTree();
        ReEntity();
    }

    public void ReEntity()
    {
        RefreshAllEdgesObjs();
        RefreshAllPlaneObjs();
    }

    /// <summary>
    /// Uses the same mark, redraw and delete order as RefreshAllPlaneObjs, with one strip for each
    /// stored edge.
    /// </summary>
    void RefreshAllEdgesObjs()
    {
        CommonUtils.OnInputAllDestroy();
        foreach (GameObject lineObj in lineObjs)
        {
            linesToDel.Add(lineObj);
        }
        foreach (KeyValuePair<Edge, Edge> pair in allEdges) //重新赋值
        {
            DrawEdge((EdEdge)pair.Value);
        }
        for (int i = 0; i < linesToDel.Count; i++)
        {
            Object.Destroy(linesToDel[i]);
            lineObjs.Remove(linesToDel[i]);
        }
        linesToDel.Clear();
    }

    /// <summary>
    /// Pieces made from a split edge keep the type of sampleEdge, so outline and border types
    /// survive splitting. Without a sample the new edge is normal.
    /// </summary>
    protected override void AddEdge(Point p1, Point p2, Edge sampleEdge)
    {
        EdEdge ed;
        if (sampleEdge == null)
        {
            ed = new EdEdge(p1, p2, Enums.EdgeType.normal);
        }
        else
        {
            ed = new EdEdge(p1, p2, ((EdEdge)sampleEdge).type);
        }
        AddNonCrossEdge(ed);
    }

    /// <summary>
    /// Resets all shared drawing state and unhooks both preview drawers. Removing a handler that
    /// was never added does nothing, so this is safe to call in any mode.
    /// </summary>
    void CancelDraw()
    {
        Debug.Log("结束绘制");
        drawType = Enums.DrawType.None;
        clickTimes = Enums.ClickTimes.zero;
        fstHitPoint = null;
        secHitPoint = null;
        attachPoint = null;
        CursorCtr.Apply(null, 0, 0);
        Alchemy.UFrame.OnPostREvt -= DrawGLQuads;
        Alchemy.UFrame.OnPostREvt -= DrawGLLine;
    }

    /// <summary>
    /// Besides destroying the objects, it deletes the saved material for each plane name, so later
    /// planes with those names fall back to other materials.
    /// </summary>
    void ClearEdgesAndPlans()
    {
        foreach (GameObject lineObj in lineObjs)
        {
            Object.Destroy(lineObj);
        }
        foreach (GameObject planeObj in planeObjs)
        {
            //去掉任何平面的贴图信息
            MatsUtil.Remove(planeObj.name);
            Object.Destroy(planeObj);
        }
        lineObjs.Clear();
        planeObjs.Clear();

        CommonUtils.OnInputAllDestroy();
    }

    /// <summary>
    /// The extruded object stays on the source layer, not the edit layer, and its local height is
    /// set to 0. An earlier object with the same name is destroyed and replaced.
    /// </summary>
    public GameObject CreatExtrude(List<Point> outPoly, List<List<Point>> holes, float _thicknes, Material mat = null, string name = "t_mesh")
    {
        GameObject go = MeshGenerator.T_Extrude(outPoly, holes, _thicknes, mat, "Extrude_" + name);
        go.layer = (int)oLayer;
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, 0, go.transform.localPosition.z);
        if (createdObjs.ContainsKey(go.name))
        {
            Object.Destroy(createdObjs[go.name]);
            createdObjs[go.name] = go;
        }
        else
        {
            createdObjs.Add(go.name, go);
        }
        return go;
    }

    /// <summary>
    /// Every edge is written as two consecutive points, each carrying the edge's type. Restore
    /// reads them back in pairs and drops an odd trailing point.
    /// </summary>
    public static Dictionary<string, List<PointInfo>> GetSaveData()
    {
        Dictionary<string, List<PointInfo>> dic = new Dictionary<string, List<PointInfo>>();
        var t = allEdRegions.GetEnumerator();
        while (t.MoveNext())
        {
            List<PointInfo> points = new List<PointInfo>();
            var kk = t.Current.Value.allEdges.GetEnumerator();

            while (kk.MoveNext())
            {
                string type = ((EdEdge)kk.Current.Value).type.ToString();
                points.Add(new PointInfo(kk.Current.Value.p1) { type = type });
                points.Add(new PointInfo(kk.Current.Value.p2) { type = type });
            }
            // Entries are keyed by registry name, which is the object name that Restore searches
            // for.
            dic.Add(t.Current.Key, points);
        }
        return dic;
    }

    /// <summary>
    /// Rebuilds regions from saved points and edge types without opening them. Each saved name is
    /// searched under HouseMng.Root, and the first match is used.
    /// </summary>
    public static void Restore(Dictionary<string, List<Point>> infos, Dictionary<string, List<Enums.EdgeType>> types)
    {
        var t = infos.GetEnumerator();
        while (t.MoveNext())
        {
            List<Transform> trs = new List<Transform>();
            //搜索
            HashSet<string> sh = new HashSet<string>
            {
                t.Current.Key
            };
            ShareFunction.FindChild(HouseMng.Root, sh, ref trs);
            if (trs.Count != 0)
            {
                // Passing flag as false skips the default outline, so only the saved edges are
                // added.
                EditRegion er = Create(trs[0].gameObject, false);
                if (er != null)
                {
                    er.Initial();

                    // The saved edges are the region's own, split and typed as they were: each goes
                    // back as it is, as the outline, border and band edges were first added.
                    int dw = t.Current.Value.Count / 2;
                    for (int j = 0; j < dw; j++)
                    {
                        er.AddNonCrossEdge(new EdEdge(t.Current.Value[j * 2], t.Current.Value[j * 2 + 1], types[t.Current.Key][j]));
                    }
                    // Recalculating builds the tree and objects. Done then places them on the
                    // original surface with the original layers.
                    er.ReCalcRegion();
                    er.Done();
                }
            }
        }
    }

    /// <summary>
    /// Empties the edges, tree, created objects, planes and their saved materials, then rebuilds
    /// and redraws the first outline. The region stays registered.
    /// </summary>
    public new void Clear()
    {
        base.Clear();
        polyTreeRoot.Clear();

        foreach (KeyValuePair<string, GameObject> item in createdObjs)
        {
            Object.Destroy(item.Value);
        }
        createdObjs.Clear();
        ClearEdgesAndPlans();
        InitialRegion(outPoly);
        ReEntity();
    }

    /// <summary>
    /// Clears like Clear but draws nothing again and destroys the parent, leaving the region
    /// unusable.
    /// </summary>
    void Delete()
    {
        base.Clear();
        ClearEdgesAndPlans();
        polyTreeRoot.Clear();
        foreach (KeyValuePair<string, GameObject> item in createdObjs)
        {
            Object.Destroy(item.Value);
        }
        createdObjs.Clear();

        if (parent != null)
            Object.Destroy(parent.gameObject);
    }

    /// <summary>
    /// Deletes every registered region and empties the registry. It then asks Unity to unload
    /// unused assets and forces a garbage collection.
    /// </summary>
    public static void DeleteAll()
    {
        foreach (KeyValuePair<string, EditRegion> item in allEdRegions)
        {
            item.Value.Delete();
        }
        allEdRegions.Clear();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    static void OnInputMsg(OnEditorInput arg)
    {

    }

    /// <summary>
    /// Switches to line drawing. The -= before += keeps exactly one DrawGLLine subscription however
    /// many times this is called.
    /// </summary>
    public static void ToggFreeDraw()
    {
        drawType = Enums.DrawType.Free;
        CommonUtils.SetTips(true, "按<color='red'> F3 </color>打开或关闭轴吸附");
        Alchemy.UFrame.OnPostREvt -= DrawGLLine;
        Alchemy.UFrame.OnPostREvt += DrawGLLine;
        CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0, 22);
    }

    /// <summary>
    /// Switches to rectangle drawing and drops the line preview. The rectangle preview is hooked on
    /// the first click.
    /// </summary>
    public static void ToggRect()
    {
        drawType = Enums.DrawType.Rect;
        CommonUtils.SetTips(true, "按<color='red'> F3 </color>打开或关闭轴吸附");
        Alchemy.UFrame.OnPostREvt -= DrawGLLine;
        CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0, 22);
    }

    /// <summary>
    /// Draws the preview strip from the start to the snapped point with immediate-mode GL during
    /// the render callback. It draws nothing until both points exist.
    /// </summary>
    static void DrawGLLine() //画以线绘制时的线
    {
        if (fstHitPoint != null && secHitPoint != null)
        {
            Vector2 v1 = new Vector2(fstHitPoint.x, fstHitPoint.y);
            Vector2 v2 = new Vector2(secHitPoint.x, secHitPoint.y);
            Vector3[] p = Edge.GetQuad(v1, v2, lineWidth)[0];
            DHConfig.matEdDrawLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.QUADS);
            for (int j = 0; j < p.Length; j++)
            {
                GL.Vertex3(p[j].x, p[j].y, p[j].z);
            }

            GL.End();
            GL.PopMatrix();
        }
    }

    /// <summary>
    /// Draws the four sides of the preview rectangle as strips. Its corners come from the x of one
    /// point and the y of the other.
    /// </summary>
    static void DrawGLQuads() //画以面绘制时的面
    {
        if (fstHitPoint != null && secHitPoint != null)
        {
            Vector2[] vectors = new[]
            {
                new Vector2(fstHitPoint.x, fstHitPoint.y), new Vector2(secHitPoint.x, fstHitPoint.y), new Vector2(secHitPoint.x, secHitPoint.y), new Vector2(fstHitPoint.x, secHitPoint.y)
            };
            Vector3[] p1 = Edge.GetQuad(vectors[0], vectors[1], lineWidth)[0];
            Vector3[] p2 = Edge.GetQuad(vectors[1], vectors[2], lineWidth)[0];
            Vector3[] p3 = Edge.GetQuad(vectors[2], vectors[3], lineWidth)[0];
            Vector3[] p4 = Edge.GetQuad(vectors[3], vectors[0], lineWidth)[0];

            List<Vector3[]> list = new List<Vector3[]>(4) { p1, p2, p3, p4 };
            DHConfig.matEdDrawLine.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.QUADS);
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    GL.Vertex3(list[i][j].x, list[i][j].y, list[i][j].z);
                }
            }

            GL.End();
            GL.PopMatrix();
        }
    }

    static void DrawHight() //画轴线
    {
        if (attachPoint == null) return;
        if (attachPoint.flag)
        {
            Vector2[] vectors = new[]
            {
                new Vector2(attachPoint.p.x + halfSize, attachPoint.p.y + halfSize), new Vector2(attachPoint.p.x + halfSize, attachPoint.p.y - halfSize), new Vector2(attachPoint.p.x - halfSize, attachPoint.p.y - halfSize), new Vector2(attachPoint.p.x - halfSize, attachPoint.p.y + halfSize)
            };
            Vector3[] p1 = Edge.GetQuad(vectors[0], vectors[1], 0.01f)[0];
            Vector3[] p2 = Edge.GetQuad(vectors[1], vectors[2], 0.01f)[0];
            Vector3[] p3 = Edge.GetQuad(vectors[2], vectors[3], 0.01f)[0];
            Vector3[] p4 = Edge.GetQuad(vectors[3], vectors[0], 0.01f)[0];

            List<Vector3[]> list = new List<Vector3[]>(4) { p1, p2, p3, p4 };
            DHConfig.matEdAttackPoint.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.QUADS);
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    GL.Vertex3(list[i][j].x, list[i][j].y, list[i][j].z);
                }
            }

            GL.End();
            GL.PopMatrix();
        }
        else
        {
            // X draws a line along world X at z = p.y, Y draws one along world Z at x = p.x, and
            // XY draws both.
            if (attachPoint.Axis == Enums.Axis.X)
            {
                Vector3 v13 = new Vector3(-10000, 0.01f, attachPoint.p.y);
                Vector3 v14 = new Vector3(10000, 0.01f, attachPoint.p.y);
                DHConfig.matEdAttackLine.SetPass(0);
                GL.PushMatrix();
                GL.Begin(GL.LINES);
                GL.Vertex(v13);
                GL.Vertex(v14);
                GL.End();
                GL.PopMatrix();
            }
            else if (attachPoint.Axis == Enums.Axis.Y)
            {
                Vector3 v13 = new Vector3(attachPoint.p.x, 0.01f, -10000);
                Vector3 v14 = new Vector3(attachPoint.p.x, 0.01f, 10000);
                DHConfig.matEdAttackLine.SetPass(0);
                GL.PushMatrix();
                GL.Begin(GL.LINES);
                GL.Vertex(v13);
                GL.Vertex(v14);
                GL.End();
                GL.PopMatrix();
            }
            else if (attachPoint.Axis == Enums.Axis.XY)
            {
                Vector3 v13 = new Vector3(-10000, 0.01f, attachPoint.p.y);
                Vector3 v14 = new Vector3(10000, 0.01f, attachPoint.p.y);
                Vector3 v15 = new Vector3(attachPoint.p.x, 0.01f, -10000);
                Vector3 v16 = new Vector3(attachPoint.p.x, 0.01f, 10000);
                DHConfig.matEdAttackLine.SetPass(0);
                GL.PushMatrix();
                GL.Begin(GL.LINES);
                GL.Vertex(v13);
                GL.Vertex(v14);
                GL.Vertex(v15);
                GL.Vertex(v16);
                GL.End();
                GL.PopMatrix();
            }
        }
    }

    /// <summary>
    /// Two regions are equal when they have the same source object, the same key and the same
    /// Active state.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is EditRegion region &&
               Active == region.Active &&
               EqualityComparer<GameObject>.Default.Equals(keyObj, region.keyObj) &&
               key == region.key;
    }

    /// <summary>
    /// Mixes the same three values as Equals, so the hash changes whenever Active flips.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = -755378844;
        hashCode = hashCode * -1521134295 + Active.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<GameObject>.Default.GetHashCode(keyObj);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(key);
        return hashCode;
    }
}
