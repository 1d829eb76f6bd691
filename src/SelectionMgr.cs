/*
 * Handles mouse and keyboard selection of cabinets and boards each frame through UFrame.UpdateEvt.
 * A left press raycasts the Board (and in closet mode Closet) layers and picks a target, filtering
 * by project type. It then stores the target in static fields that other classes read
 * (selectedObj, selectedFrame, selectedCupboard), draws bounds lines, guide lines and an outline,
 * and raises SelectingObjEvt along with the per-BoxType callbacks registered through
 * AddSelectionEvtListener. While selected, the object and its children sit on layer 0 with their
 * old layers saved in layerSaver; release restores them and shows the open-door UI for doors.
 * Objects arriving from YiGui_BanJianDownLoad are placed at the mouse's floor or wall point and
 * selected the same way.
 */
using Alchemy;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using script.common;
using UnityEngine.EventSystems;

public class SelectionMgr {

    public delegate void SelectionCallback(GameObject selection);
    /// <summary>
    /// Listeners per BoxType are called in the order they were added; door and drawer listeners
    /// receive every door or drawer found under a selected closet, not only the clicked object.
    /// </summary>
    private static Dictionary<BoxType, List<SelectionCallback>> dicCallback = new Dictionary<BoxType, List<SelectionCallback>>();

    private static SelectionMgr instance;
    /// <summary>
    /// The constructor assigns this, so it refers to the most recently constructed manager.
    /// </summary>
    public static SelectionMgr Instance {
        get {
            return instance;
        }
        set {
            instance = value;
        }
    }

    public Vector3 oriPosition;
    public bool relocation;
    public bool couldSelected;
    /// <summary>
    /// Set after a loaded object is placed so the next press is handled even over UI; cleared on
    /// mouse release.
    /// </summary>
    public bool isLoadedObj;

    public static GameObject selectedObj;
    public static GameObject lastSelectedObj;
    public static GameObject selectedFrame;
    public static GameObject selectedCupboard;

    public static Action<GameObject> SelectingObjEvt;

    /// <summary>
    /// 1 between a left press and its release; LoadedObjEvtHdl destroys any object that arrives
    /// while it is 0.
    /// </summary>
    private int mouseState = 0;
    private float fix = 0f;

    // 预先导入  为了解决 橱柜里有多种判断方式并存的情况     
    public bool couldAddHandle = true;

    /// <summary>
    /// Objects placed from downloads, kept so Clear can destroy them.
    /// </summary>
    public List<GameObject> allObjs = new List<GameObject>();

    public SelectionMgr() {
        instance = this;
    }

    /// <summary>
    /// Removes each handler before adding it, so calling this more than once does not subscribe
    /// twice.
    /// </summary>
    public void InitialSelectionMgr() {
        UFrame.UpdateEvt -= UpdateEvtHdl;
        YiGui_BanJianDownLoad.LoadedObjEvt -= LoadedObjEvtHdl;
        SystemEvt.CleanData -= Clear;
        UFrame.UpdateEvt += UpdateEvtHdl;
        YiGui_BanJianDownLoad.LoadedObjEvt += LoadedObjEvtHdl;
        SystemEvt.CleanData += Clear;
    }
    public void UnInitialSelectionMgr()
    {
        UFrame.UpdateEvt -= UpdateEvtHdl;
        CommonUtils.SetDel(false, null, EnumList.IsDel.none);

        YiGui_BanJianDownLoad.LoadedObjEvt -= LoadedObjEvtHdl;
        SystemEvt.CleanData -= Clear;
        BoundsLine.CancelAllDraw();
        SpaceGuideLine.ClearLine();
    }

    /// <summary>
    /// Creates the list for a type on first use; registering the same callback twice makes it run
    /// twice.
    /// </summary>
    public static void AddSelectionEvtListener(SelectionCallback callback, BoxType type) {
        if (dicCallback.ContainsKey(type)) {
            dicCallback[type].Add(callback);
        } else {
            dicCallback.Add(type, new List<SelectionCallback>());
            dicCallback[type].Add(callback);
        }
    }

    // 每帧检测
    private void UpdateEvtHdl() {
        AttachMgr.dragDir = AttachMgr.GetInputDirection();

        #region  删除---------
        // GetKey stays true while the key is held; Destroy takes effect at frame end, after which
        // selectedObj tests false and the branch stops.
        if (Input.GetKey(KeyCode.Delete) && selectedObj) {
            BoxData bd = null;
            if (ClosetTools.dicClosets.ContainsKey(selectedObj)) {
                bd = ClosetTools.dicClosets[selectedObj];
            }
            // A door frame's clone is unregistered and destroyed with it, so a door pair is always
            // deleted together.
            if (bd != null && bd.type == BoxType.DoorFrame && bd.hasClone) {
                ClosetTools.dicClosets.Remove(bd.hasClone);
                GameObject.Destroy(bd.hasClone);
            }
            ClosetTools.dicClosets.Remove(selectedObj);
            GameObject.Destroy(selectedObj);
        }
        #endregion

        #region------------ behavior of mouse-----------------
        // Scrolling hides the delete button and the open-door UI; a right click hides only the
        // delete button.
        if (Input.mouseScrollDelta.y != 0) {
            CommonUtils.SetDel(false, null, EnumList.IsDel.none);
            UI_OpenDoor.Show(false, UI_OpenDoor.ShowPos.MousePos);
        }
        if (Input.GetMouseButtonDown(1)) {
            CommonUtils.SetDel(false, null, EnumList.IsDel.none);
        }
        // Press is handled before release, so a press and release in the same frame both run in
        // that order.
        PointDown();
        PointUp();
        #endregion------------
    }

    void DelCreateObj(GameObject gameObject) {
        GameObject.Destroy(gameObject);
        CommonUtils.SetDel(false, null, EnumList.IsDel.none);
    }

    private void PointDown() {

#region----------------Enter point down-----------------
        if (Input.GetKeyDown(KeyCode.Mouse0)) {	// 鼠标按下
            fix = 0f;
            mouseState = 1;

            if (!ShareFunction.CursorOnGUI) {		// 鼠标是否经过UI？			
                ClosetDrag.isRotate = true;
            }
            ClosetDrag.isAttached = false;
            if (EventSystem.current.IsPointerOverGameObject() && !isLoadedObj) {	// 如果鼠标经过UI 而且 不是加载物体
                return;
            }
            Define.SelectStatus _status = Define.selectModel;
            int _layerMask = 0;
            // Board mode only picks boards; other modes also pick whole closets.
            if (_status == Define.SelectStatus.Board) {
                _layerMask = (1 << LayerMask.NameToLayer("Board"));
            }
            else {
                _layerMask = (1 << LayerMask.NameToLayer("Board") | 1 << LayerMask.NameToLayer("Closet"));
            }
            Ray ray1 = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray1, out hit, Mathf.Infinity, _layerMask)) {
                // 如果获取了 模块数据 将显示出删除按钮--------
                switch (hit.collider.tag) {
                    // Parts with these tags only get a delete button bound to that collider's
                    // object and return before the selection changes.
                    case "ClosetQianDang":
                    case "ClosetBoard":
                    case "ClosetDingXian":
                    case "ClosetJiaoXian":
                        /*	橱柜的 侧地板 或 背板	*/
                        CommonUtils.SetDel(
                            true,
                            delegate () { DelCreateObj(hit.collider.gameObject); },
                            EnumList.IsDel.none
                            );
                        return;
                    default: break;
                }
                // ------------------------------------





                couldSelected = false;
                // Project filtering uses the parent's data when the hit has a parent, otherwise
                // the hit's own data.
                BoxData bd = ClosetTools.GetData(hit.collider.gameObject);
                if (hit.transform.parent) {
                    BoxData parBd = ClosetTools.GetData(hit.transform.parent.gameObject);
                    bool flag = IsSelectedInDifModel(parBd);
                    if (flag) {
                        return;
                    }
                }
                else {
                    bool flag = IsSelectedInDifModel(bd);
                    if (flag) {
                        return;
                    }
                }
                if (_status == Define.SelectStatus.Board) {
                    selectedObj = hit.collider.gameObject;
                }
                else {
                    Transform hitEobj = hit.collider.transform.parent;
                    if (hitEobj) {
                        // In closet mode a child with its own non-default BoxType is selected
                        // itself; an untyped child selects its parent.
                        if (bd.type != default(BoxType))
                        {
                            selectedObj = hit.collider.gameObject;
                        }
                        else {
                            selectedObj = hitEobj.gameObject;
                        }
                    }
                    else {
                        selectedObj = hit.collider.gameObject;
                    }
                }



                // Saved position at press.
                oriPosition = selectedObj.transform.position;	//保存初始位置，用于恢复

                JieGouDrag.lastEelecObj = selectedObj;

                // 获取悬挂值 ： 
                ClosetScale.offGround = CabinetData.GetOffground(selectedObj.name);

                // Restores the previous selection's layers before the new selection's layers are
                // saved and zeroed.
                if (lastSelectedObj != null) {
                    ChangeChildsLayer(lastSelectedObj, false);
                }
                ChangeChildsLayer(selectedObj, false);



                // 选中 模块 将增加变色 .线条 旋转标志
                if (Message_Deal.m_selectModel) {
                    // 管线准备选中
                    if (BoundsLine.dicPrepare.ContainsKey(selectedObj)) {
                        BoundsLine.dicPrepare.Remove(selectedObj);
                    }
                    else {
                        BoundsLine.DrawLine(selectedObj, Color.blue);
                    }
                    ClosetTools.AddTopLineCabinet(selectedObj.name, selectedObj);
                    // 结束准备选中
                }
                else {
                    BoundsLine.CancelAllDraw();
                    BoundsLine.DrawLine(selectedObj, Color.blue);
                }
                ClosetTools.AddTopLineCabinet(selectedObj.name, selectedObj);
                // Starts a fresh record and moves the selection and its children to layer 0, which
                // is outside the Board and Closet masks used by these raycasts.
                layerSaver.Clear();
                ChangeChildsLayer(selectedObj, true);
                if (SelectingObjEvt != null) {
                    SelectingObjEvt(selectedObj);
                }
                SpaceGuideLine.AddLine(selectedObj, SpaceGuideLine.LineDir.All);

                // 判断是否为 前挡脸
                BoxType bt = ClosetTools.GetData(selectedObj).type;
                // A Frame becomes selectedFrame, which FrameDoorCreator reads when doors arrive; a
                // KitchenBox updates selectedCupboard and leaves the YiMenMgr UI as it is.
                if (bt == BoxType.Frame) {
                    selectedFrame = selectedObj;
                    YiMenMgr.UImgr(true);
                }
                else if (bt == BoxType.KitchenBox) {
                    selectedCupboard = selectedObj;
                }
                else {
                    YiMenMgr.UImgr(false);
                }




                #region -------------判断 是否选中了 门----顺便开始处理开门的验证-------

                bool isDoor = false;
                if (bt == BoxType.Door) {
                    isDoor = true;
                }
                // 先生成一个空的 单件选中效果
                BoxData _bd = ClosetTools.GetData(selectedObj);
                // Opens the attribute panel first with empty data, then with this object's name
                // and door flag.
                CommInter.OnOpenWindow(PanelName.UICommonAttribute, new UICommonAttributeData(true, null, false, null, null, null, null, "0", null), true, null, UIManager.UITrasType.DefUI);
                CommInter.OnOpenWindow(PanelName.UICommonAttribute, new UICommonAttributeData(false, _bd.name, isDoor, null, null, null, null, "0", null), true, null, UIManager.UITrasType.DefUI);

                // Lists are rebuilt on every press by substring match on child collider names.
                UI_OpenDoor.doorList.Clear();
                UI_OpenDrawer.drawerList.Clear();
                List<GameObject> hasDealedObj = new List<GameObject>();
                if (_status == Define.SelectStatus.Closet) {	// 模块操作
                    BoxCollider[] _list = selectedObj.transform.GetComponentsInChildren<BoxCollider>();
                    for (int i = 0; i < _list.Length; i++) {
                        if (_list[i].name.Contains("pingbanmen") || _list[i].name.Contains("Door")) {
                            UI_OpenDoor.doorList.Add(_list[i].gameObject);
                        }
                        if (_list[i].name.Contains("chouti_")) {
                            UI_OpenDrawer.drawerList.Add(_list[i].gameObject);
                        }
                    }
                    // 管理为多开时 就不再判断节点处理情况   但要区分是开门或者 开抽屉			
                    if (UI_OpenDoor.doorList.Count > 1 || UI_OpenDrawer.drawerList.Count > 1) {
                        couldAddHandle = false;
                    }

                    // 这个地方 超级复杂   
                    // 多门操作（判断多门个数） ： 必须同时出现的 两种判断方式 ：Door 门判断  和  ZDY + Cabinet  判断
                    // 在下面遍历 所选中的元素时， 当且仅当 需要响应 上述两种判断方式时 (② ①)   ① 开始响应或执行分派任务
                    // 而当 不需响应当前方式时 ②  则 不执行任务分派
                    if (dicCallback.ContainsKey(BoxType.Door)) {
                        // Each Door listener is called for every door found; hasDealedObj records
                        // them so the type dispatch below can skip them.
                        foreach (SelectionCallback item in dicCallback[BoxType.Door]) {  // 遍历 方式 多门
                            for (int i = 0; i < UI_OpenDoor.doorList.Count; i++) {
                                item(UI_OpenDoor.doorList[i]);
                                if (!hasDealedObj.Contains(UI_OpenDoor.doorList[i])) {
                                    hasDealedObj.Add(UI_OpenDoor.doorList[i]);
                                }
                            }
                        }
                    }
                    // 这个地方 超级复杂    
                    // 多门操作（判断多门个数） ： 必须同时出现的 两种判断方式 ：Door 门判断  和  ZDY + Cabinet  判断
                    // 在下面遍历 所选中的元素时， 当且仅当 需要响应 上述两种判断方式时   ①  如果需要分配任务 ，则让其执行
                    // 而当 不需响应当前方式时        则 不执行任务分派
                    if (dicCallback.ContainsKey(BoxType.Drawer)) {
                        foreach (SelectionCallback item in dicCallback[BoxType.Drawer]) {
                            for (int i = 0; i < UI_OpenDrawer.drawerList.Count; i++) {
                                item(UI_OpenDrawer.drawerList[i]);
                                if (!hasDealedObj.Contains(UI_OpenDrawer.drawerList[i])) {
                                    hasDealedObj.Add(UI_OpenDrawer.drawerList[i]);
                                }
                            }
                        }
                    }
                }
                // The flag is reset for each listener, so a selectedObj already passed to a door
                // or drawer listener is not passed again.
                if (dicCallback.ContainsKey(bt)) {
                    bool flag = true;
                    foreach (SelectionCallback item in dicCallback[bt]) {
                        flag = true;
                        foreach (GameObject gObj in hasDealedObj) {
                            if (selectedObj == gObj) {
                                flag = false;
                            }
                        }
                        if (flag) {
                            item(selectedObj);
                        }
                    }
                }
                couldAddHandle = true;
               
                #endregion -------------判断是否选中了 门----顺便开始处理开门的验证-------
                OpenGLOutLine outLine = null;
                // The outline applies only outside the bounds-line model mode and is added to
                // objects that are neither doors nor drawers; its draw style depends on the
                // BoxType.
                if (!Message_Deal.m_selectModel) {
                    if(selectedObj != null && _bd.type != BoxType.Door && _bd.type != BoxType.Drawer)
                    {
                        if (!selectedObj.GetComponent<OpenGLOutLine>())
                            selectedObj.AddComponent<OpenGLOutLine>();
                        outLine = selectedObj.GetComponent<OpenGLOutLine>();
                        outLine.m_type = true;
                        outLine.MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT;
                        outLine.CabinetType = StrokeMgr.CabinetType.HOME_CUSTOMIZATION;
                        outLine.enabled = true;
                    }
                    switch (bt)
                    {
                        case BoxType.Pillar:
                        case BoxType.ClosetCeil:
                        case BoxType.ClosetFloor:
                        case BoxType.Frame: outLine.DrawLineWay = StrokeMgr.DrawLineWay.Vertex; break;
                        case BoxType.Board: outLine.DrawLineWay = StrokeMgr.DrawLineWay.Center; break;
                        case BoxType.GroupBoards: outLine.DrawLineWay = StrokeMgr.DrawLineWay.Center; break;
                        default: break;
                    }
                }
            }
            else {// 点击 空白区域的 处理
                
                // A press on empty space hides the selection UI, restores layers and clears the
                // selection.
                UI_OpenDoor.Show(false, UI_OpenDoor.ShowPos.MousePos);
                BoundsLine.CancelAllDraw();
                CommInter.OnCloseWindow(PanelName.UICommonAttribute, true);
                SpaceGuideLine.ClearLine();

                ChangeChildsLayer(selectedObj, false);
                selectedObj = null;
                JieGouDrag.lastEelecObj = null;
            }
            // Also stays null after an empty click, so the next selection has no previous layers
            // to restore.
            lastSelectedObj = selectedObj;
        }
        #endregion
    }

    private void PointUp() {
#region-------------- Enter point up-------------------------
        if (Input.GetMouseButtonUp(0)) {
            // Release turns on relocation and restores the selection's layers.
            relocation = true;	//开启归为效果
            couldSelected = false;



            UI_OpenDoor.Show(false, UI_OpenDoor.ShowPos.MousePos);

            ChangeChildsLayer(selectedObj, false);
            // 判断是否生成 开抽屉 按钮  只有 抽屉 才能开抽屉
            if (selectedObj) {
                // Only objects registered in dicClosets as Door get the open-door UI at the mouse.
                if (ClosetTools.dicClosets.ContainsKey(selectedObj)) {
                    BoxData _bd = ClosetTools.dicClosets[selectedObj];
                    BoxType _bt = _bd.type;
                    switch (_bt) {
                        case BoxType.Door:
                            UI_OpenDoor.Show(true, UI_OpenDoor.ShowPos.MousePos);
                            break;
                        default:
                            UI_OpenDoor.Show(false, UI_OpenDoor.ShowPos.MousePos);
                            break;
                    }
                }
                ClosetDoorMgr.ShowDoor();
            }
           
            mouseState = 0;
            isLoadedObj = false;
        }
        #endregion
    }
    /// <summary>
    /// Returns true to ignore a click: kitchen parts are ignored in the YiGui project, and closet
    /// parts (ceil, floor, frame, board groups, pillar, lintel) are ignored in the ChuGui project.
    /// </summary>
    bool IsSelectedInDifModel(BoxData bd) {
        if (bd.type == BoxType.KitchenBox || bd.type == BoxType.KitchenCeil) {
            if (EnumList.payProject == EnumList.PayProjec.YiGui) {
                return true;
            }
        }
        if (bd.type == BoxType.ClosetCeil || bd.type == BoxType.ClosetFloor || bd.type == BoxType.Frame
            || bd.type == BoxType.GroupBoards || bd.type == BoxType.Pillar || bd.type == BoxType.Lintel) {
            if (EnumList.payProject == EnumList.PayProjec.ChuGui) {
                return true;
            }
        }
        return false;
    }






    /// <summary>
    /// 异步完成物体导入后，选中对象
    /// </summary>
    /// 相关 ： YiGui_BanJianDownLoad
    private void LoadedObjEvtHdl(GameObject obj) {
        // A download that finishes after the button is released is discarded.
        if (mouseState == 0) {
            GameObject.Destroy(obj);
            return;
        }
        if (!obj) { return; }
        // Puts the object at the mouse's floor or wall point, then raises it by half its height so
        // it rests on the surface, e.g. a 0.8 tall object goes up 0.4.
        obj.transform.position = GetMouse3DPos();
        Vector3 pos = obj.transform.position;
        pos.y += obj.GetBoundSize(Quaternion.identity).y / 2;
        obj.transform.position = pos;


        // Layers are set up before the selection logic below reads them.
        ObjLoadCplAndPointUp(obj);
        // ------------------
        ChangeChildsLayer(selectedObj, false);
        selectedObj = obj;
        #region------------赋值---------------
        if (Message_Deal.m_selectModel) {
            BoundsLine.DrawLine(selectedObj, Color.blue);
        }
        else {
            BoundsLine.CancelAllDraw();
            BoundsLine.DrawLine(selectedObj, Color.blue);
        }
        layerSaver.Clear();
        ChangeChildsLayer(selectedObj, true);
        SelectingObjEvt(obj);
        SpaceGuideLine.AddLine(obj, SpaceGuideLine.LineDir.All);
        #endregion
        // Placement of a loaded object counts as a press for UI checks until the next release.
        isLoadedObj = true;
		// 可进行 删除 或 其它操作
        allObjs.Add(obj);
    }

    /// <summary>
    /// Board children go to Board, and the root goes to a layer picked by its BoxType; unlisted
    /// types only log a debug message.
    /// </summary>
    private void ObjLoadCplAndPointUp(GameObject obj) {
        BoxData bd = ClosetTools.GetData(obj);
        if (bd.boards != null) {
            foreach (var item in bd.boards) {
                // Skips boards whose object has been destroyed.
                if (!item.Key) {
                    continue;
                }
                item.Value.box.layer = LayerMask.NameToLayer("Board");
            }
        }

        switch (bd.type) {
            case BoxType.Frame:
                bd.box.layer = LayerMask.NameToLayer("Frame");
                break;
            case BoxType.ClosetCeil:
            case BoxType.ClosetFloor:
            case BoxType.GroupBoards:
            case BoxType.Lintel:
            case BoxType.KitchenBox:
            case BoxType.KitchenCeil:
                bd.box.layer = LayerMask.NameToLayer("Closet");
                break;
            case BoxType.Board:
            case BoxType.Drawer:
            case BoxType.Door:
            case BoxType.Pillar:
                bd.box.layer = LayerMask.NameToLayer("Board");
                break;
            default:
                UFrame.ZDebug("该 物体类型 没有定义 Layer 处理______", bd.box);
                break;
        }
    }




    #region ---获取 鼠标位置----
    /// <summary>
    /// Casts against FloorLayer and WallLayer only; with no hit the default RaycastHit gives
    /// Vector3.zero.
    /// </summary>
    public static Vector3 GetMouse3DPos() {
        Ray ray1 = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        Physics.Raycast(ray1, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer") | 1 << LayerMask.NameToLayer("WallLayer"));
        return hit.point;
    }
    #endregion

    // --获取鼠标位置物体----
    public static RaycastHit GetHitFromMouse(string layer) {
        // With no hit on the given layer, the returned RaycastHit is the default value with a null
        // collider.
        RaycastHit hit;
        Ray ray1 = Camera.main.ScreenPointToRay(Input.mousePosition);
        Physics.Raycast(ray1, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(layer));

        return hit;
    }
    #region -----修改子物体层---递归---
    /// <summary>
    /// Maps each object to its layer from before selection.
    /// </summary>
    private Dictionary<GameObject, int> layerSaver = new Dictionary<GameObject, int>();
    /// <summary>
    /// With save true it records unrecorded layers and sets them to 0 down the hierarchy; with
    /// false it restores only recorded objects. Children with children are visited again as the
    /// root of a recursive call.
    /// </summary>
    private void ChangeChildsLayer(GameObject obj, bool save) {
        if (!obj) {
            return;
        }
        if (save) {
            if (!layerSaver.ContainsKey(obj)) {
                layerSaver.Add(obj, obj.layer);
            }
            obj.layer = 0;
        }
        else {
            if (layerSaver.ContainsKey(obj)) {
                obj.layer = layerSaver[obj];
            }
        }
        foreach (Transform item in obj.transform) {
            if (save) {
                layerSaver.Add(item.gameObject, item.gameObject.layer);
                item.gameObject.layer = 0;
            }
            else {
                if (layerSaver.ContainsKey(item.gameObject)) {
                    item.gameObject.layer = layerSaver[item.gameObject];
                }
            }
            if (item.transform.childCount > 0) {
                ChangeChildsLayer(item.gameObject, save);
            }
        }
    }
    #endregion


    /// <summary>
    /// Destroys loaded objects only in the YiGui project or the 3D view; otherwise they stay in
    /// allObjs.
    /// </summary>
    private void Clear() {
        if (EnumList.payProject == EnumList.PayProjec.YiGui || EnumList.viewMode == Enums.ViewType.ThreeD) {
            foreach (var item in allObjs) {
                GameObject.Destroy(item);
            }
            allObjs.Clear();

        }
    }

}
