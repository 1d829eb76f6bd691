/*
 * Moves selected cabinet parts in the scene while the left mouse button is held, snapping them to
 * cabinets, frames, boards, walls and the floor, and resizing them to fit. A mode message turns
 * the per-frame handler on for the YiGui and ChuGui modes and off for other modes except YiZhuang.
 * Selection events record the grabbed object and the cursor offsets that later frames subtract, so
 * the part does not jump. UpdateHdl branches on Define.selectModel and the part's BoxType,
 * raycasts against named layers, writes the new transform and asks SpaceAlgrim to resize; parts
 * that hit no cabinet fall back to NormalMoving. On release, PointUpEvtHdl sets the parent from
 * what lies under the cursor, and a part flagged too large is pushed aside by a short coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using script.common;
using UnityEngine;
using Alchemy;
using Type = System.Type;
using UnityEngine.EventSystems;


public class ClosetDrag
{
    /// <summary>
    /// Object being dragged. The selection event sets it and mouse release clears it, so the drag
    /// block in UpdateHdl runs only between those two events.
    /// </summary>
    private GameObject dragObj;

    /// <summary>
    /// Set together with oldObjP on the first Closet-mode frame after SelectionMgr.relocation.
    /// Later frames move a parented floor piece by the cursor's travel from this point.
    /// </summary>
    private Vector3 oldCloP;//上次的移动平面中的位置
    private Vector3 oldObjP;//上次物体的位置
    private Vector3 lastCloP;//上次移动平面的位置

    //最初点击模型时模型与鼠标点击位置的相对位置,在地面及平面移动时模型跟随鼠标不影响偏移
    private Vector3 relativePosGround;
    /// <summary>
    /// Filled only when a Board is selected in Board mode and the Closet-layer pick under the mouse
    /// succeeds; otherwise it keeps its previous value.
    /// </summary>
    private Vector3 relativePosBoard;

    private Vector3 hitTrans = Vector3.zero;


    /// <summary>
    /// initialHitObjPos and hitObjTrans record the object under the cursor at mouse-down. Once that
    /// object has moved more than 0.01 units, moveAction latches true until the next mouse-down.
    /// </summary>
    private Vector3 initialHitObjPos;

    public static bool isRotate;

    private RaycastHit firstHit;

    private static Transform hitObjTrans;

    private static bool moveAction;

    /// <summary>
    /// Set when a GroupBoards piece is taller than the free space found and cannot adapt on all
    /// axes. It is read and cleared on mouse release, and then objToMove is pushed aside.
    /// </summary>
    private bool sizeTooLarge;

    private GameObject objToMove;

    /// <summary>
    /// Compared with the layer of the wall or floor hit in NormalMoving. When it differs,
    /// relativePosGround is recomputed so the part keeps a cursor offset taken on the new surface.
    /// </summary>
    private int layer;

    /// <summary>
    /// Bitmask with one bit per layer, combining the Closet and Board layers. For example, if
    /// Closet were layer 10 and Board layer 11, the mask would be 1&lt;&lt;10 | 1&lt;&lt;11 = 3072.
    /// </summary>
    private LayerMask closet_board_mask = 1 << LayerMask.NameToLayer("Closet") | 1 << LayerMask.NameToLayer("Board");

    public ClosetDrag()
    {
        // The subscription lasts for the life of the instance; the per-frame handlers are attached
        // separately in ModeSwitch.
        MessageInterface<MessageDef.OnEditeDefine>.msgHandler += this.ModeSwitch;
    }

    /// <summary>
    /// Three outcomes: the two closet modes attach handlers and initialise selection, YiZhuang
    /// changes nothing, and any other mode detaches handlers and uninitialises selection.
    /// </summary>
    void ModeSwitch(MessageDef.OnEditeDefine define)
    {
        switch (define.arg_type)
        {
            case Define.DefaultType.YiGui:
            case Define.DefaultType.ChuGui:
                // Removing before adding keeps each handler subscribed once, even when the same
                // mode message arrives again.
                EvtListenerStatus(false);
                EvtListenerStatus(true);
                CommonUtils.SetLog("进入 衣柜&橱柜");
                SelectionMgr.Instance.InitialSelectionMgr();
                break;
            // Leaves the current subscriptions as they were, so dragging stays active or inactive
            // as before.
            case Define.DefaultType.YiZhuang:
                break;
            default:
                EvtListenerStatus(false);
                CommonUtils.SetLog("退出 衣柜&橱柜");
                SelectionMgr.Instance.UnInitialSelectionMgr();
                break;
        }
    }

    /// <summary>
    /// Adds or removes the same three handlers as a set. Removing a C# delegate that is not
    /// attached does nothing, which lets ModeSwitch call the false branch first.
    /// </summary>
    private void EvtListenerStatus(bool start)
    {
        if (start)
        {
            UFrame.UpdateEvt += this.UpdateHdl;
            UFrame.DestroyEvt += this.DestroyEvtHdl;
            SelectionMgr.SelectingObjEvt += this.SelectingObjEvtHdl;
        }
        else
        {
            UFrame.UpdateEvt -= this.UpdateHdl;
            UFrame.DestroyEvt -= this.DestroyEvtHdl;
            SelectionMgr.SelectingObjEvt -= this.SelectingObjEvtHdl;
        }
    }

    /// <summary>
    /// Runs when the selection manager reports a newly picked object. The offsets taken here run
    /// from the object's centre to the cursor's 3D point at the moment of picking.
    /// </summary>
    private void SelectingObjEvtHdl(GameObject obj)
    {
        this.dragObj = obj;
        //初始化相对位置
        relativePosGround = SelectionMgr.GetMouse3DPos() - dragObj.transform.position;
        if (Define.selectModel == Define.SelectStatus.Board)
        {
            if (ClosetTools.GetData(dragObj).type == BoxType.Board)
            {
                // For boards the offset is measured on the cabinet surface under the cursor; the
                // Board-mode drag later subtracts it from each new hit point.
                RaycastHit hit = SelectionMgr.GetHitFromMouse("Closet");
                if (hit.collider)
                    relativePosBoard = hit.point - dragObj.transform.position;
            }
        }
    }

    /// <summary>
    /// Finalises a drop. Locked parts keep their parent and ceiling strips are left untouched. The
    /// other listed types are re-parented from a fresh cursor raycast, and types not listed keep
    /// their parent.
    /// </summary>
    public static void PointUpEvtHdl(GameObject obj, GameObject attachObj=null)
    {
        BoxData data = ClosetTools.GetData(obj);
        if (data.lockSizePos)
            return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        switch (data.type)
        {
            case BoxType.ClosetCeil:
                break;
            case BoxType.ClosetFloor:
                RaycastHit hit;
                // A floor piece becomes a child of the Frame under the cursor, or a root object
                // when none is hit, so afterwards it moves with that frame.
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 
                                                1 << LayerMask.NameToLayer("Frame")))
                {
                    obj.transform.SetParent(hit.collider.transform);
                }
                else
                    obj.transform.SetParent(null);

                break;
            case BoxType.Drawer:
            case BoxType.Door:
            case BoxType.GroupBoards:
            case BoxType.Lintel:
                //设置吸附关系
                if(isAttached && attachObj!=null)
                {
                    obj.transform.SetParent(attachObj.transform);
                }
                if(!isAttached)
                    obj.transform.SetParent(null);
                // This Closet-layer raycast runs after the attach step. When it hits, its collider
                // becomes the parent; when it misses, the part ends with no parent.
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity,
                                                1 << LayerMask.NameToLayer("Closet")))
                {
                    obj.transform.SetParent(hit.collider.transform);
                }
                else
                    obj.transform.SetParent(null);
                break;
                //默认都不设置吸附关系
        }
    }

    /// <summary>
    /// Public flag that PointUpEvtHdl consults when choosing between attachObj and no parent.
    /// </summary>
    public static bool isAttached = false;

    /// <summary>
    /// Called each frame while subscribed, and the order of steps matters. Release is handled first
    /// so dragObj is cleared before the drag block. Mouse-down then records the pick, the drag
    /// block positions the part, and the final release block handles an oversize part.
    /// </summary>
    private void UpdateHdl()
    {
        // When dragging is switched to NotAllow while a download-move is pending, the previous
        // selection model is restored and the pending flag is cleared.
        if (YiGuiViewCtr.dragAble == YiGuiViewCtr.drag_a.NotAllow 
            && YiGui_BanJianDownLoad.isMove == true)
        {
            Define.selectModel = YiGui_BanJianDownLoad.OldModel;
            YiGui_BanJianDownLoad.isMove = false;
        }


        // Clicks over UI never reach the scene; a release is still processed.
        if (EventSystem.current.IsPointerOverGameObject() && !Input.GetKeyUp(KeyCode.Mouse0))
            return;

        // Only the two pay projects for these cabinet types get dragging; any other project value
        // ends the frame here.
        if (EnumList.payProject != EnumList.PayProjec.ChuGui && EnumList.payProject != EnumList.PayProjec.YiGui)
        {
            return;
        }
        // dragObj is cleared on the release frame, so no drag positioning runs on that frame. The
        // position set on the last held frame is what PointUpEvtHdl parents, with attachObj left
        // null.
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            if (dragObj)
                PointUpEvtHdl(dragObj);

            dragObj = null;
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            moveAction = false;
            // Picks through the Closet and Board layers at press time. A miss leaves the static
            // hitObjTrans at its previous value.
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out firstHit, float.MaxValue, closet_board_mask))
            {
                initialHitObjPos = firstHit.transform.position;
                hitObjTrans = firstHit.transform;
            }
        }
        if (dragObj)
        {
            // While ClosetTools.isCouldDrag is false, the held part stays where it is for that
            // frame.
            if (!ClosetTools.isCouldDrag)
            {
                return;
            }

            // Detects the first frame on which the picked transform has really moved, by more than
            // 0.01 units. Only then is the blue outline redrawn, so a click without motion leaves
            // the outline unchanged.
            if((hitObjTrans != null) && Vector3.Distance(hitObjTrans.position, initialHitObjPos) > 0.01f&&!moveAction)
            {
                moveAction = true;
                if (Message_Deal.m_selectModel == true)
                {
                    BoundsLine.CancelAllDraw();
                    BoundsLine.DrawLine(dragObj, Color.blue);
                }
            }
            

            var data = ClosetTools.GetData(dragObj);
            // Boards are unlocked whenever the drag block runs, so the lock check below never
            // stops a board.
            if (data.type == BoxType.Board)
                data.lockSizePos = false;
            if (data.lockSizePos)
                return;


            Vector3 mousePos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit cabinetHit;

            if (Define.selectModel == Define.SelectStatus.Board)//吸附板件
            {
                CommonUtils.SetLog("这里" + Define.selectModel);

                // When the cursor is off every cabinet, the part moves freely over the wall or
                // floor instead.
                if (!Physics.Raycast(ray, out cabinetHit, Mathf.Infinity,
                                                1 << LayerMask.NameToLayer("Closet")))//射线未碰撞到柜子上
                {
                    NormalMoving(data.type);

                    return;
                }

                // cabinetHalfSize and cabinetScale describe the hit cabinet; the door case uses
                // them to find the front face.
                BoxCollider box = cabinetHit.transform.GetComponent<BoxCollider>();
                Vector3 cabinetHalfSize = box.size * 0.5f;
                Vector3 cabinetScale = cabinetHit.transform.localScale;

                // RangeCalculate also fills SpaceAlgrim.SAS, which the board and door cases read.
                // A null result skips the frame without moving the part.
                CheckData checkData = SpaceAlgrim.RangeCalculate(dragObj);
                if (checkData == null)
                    return;

                dragObj.transform.rotation = cabinetHit.transform.rotation;
                // The thinnest axis of the board's original size sets the drag direction: a board
                // thin along X slides sideways, and one thin along Y slides up and down.
                MinAxis minAxis = ClosetTools.GetMinAxisOfBoard(data.oriSize);
                RaycastHit lHit = checkData.lHit;
                RaycastHit rHit = checkData.rHit;
                switch (data.type)
                {
                    case BoxType.Board:
                        //左右移动
                        if (minAxis == MinAxis.XAxis)
                        {
                            Quaternion cabinetRot = cabinetHit.transform.rotation;

                            // Positions are rotated into the cabinet's frame with the inverse
                            // flag. The x is replaced by the hit point minus the grab offset, and
                            // the result is rotated back. For example, hit x 1.40 and offset x
                            // 0.10 put the board centre at x 1.30, inside the space found.
                            Vector3 boardCenter = SpaceAlgrim.SAS.pos.RoByMtx(cabinetRot, true);
                            Vector3 hitPoint = cabinetHit.point.RoByMtx(cabinetRot, true);
                            Vector3 relativePos = relativePosBoard.RoByMtx(cabinetRot, true);

                            boardCenter.x = hitPoint.x - relativePos.x;

                            dragObj.transform.position = boardCenter.RoByMtx(cabinetRot);
                        }
                        //上下移动
                        else if (minAxis == MinAxis.YAxis)
                        {
                            // The horizontal position comes from the parent, so a shelf stays at
                            // its parent's x and z while its height follows the cursor minus the
                            // grab offset.
                            Vector3 parentPos = dragObj.transform.parent.position;
                            parentPos.y = cabinetHit.point.y - relativePosBoard.y;
                            dragObj.transform.position = parentPos;
                        }
                        // Resize uses the range that RangeCalculate found before the move.
                        SpaceAlgrim.Resize(checkData, checkData.box.transform.rotation);
                        return;
                    case BoxType.Door:

                        dragObj.transform.rotation = cabinetHit.transform.rotation;

                        Vector3 pos = cabinetHit.transform.position;

                        // Puts the door on the cabinet's front face: the centre plus forward times
                        // half the collider depth times the scale. A cabinet 0.6 deep at scale 1
                        // gives 0.3 forward.
                        pos = pos + cabinetHit.transform.forward * cabinetHalfSize.z * cabinetScale.z;
                        pos.y = cabinetHit.point.y;
                        dragObj.transform.position = pos;

                        // The door is first placed at the cursor height so RangeCalculate finds
                        // the space there. Its height is then replaced by the centre height of
                        // that space.
                        CheckData dataCheck = SpaceAlgrim.RangeCalculate(dragObj);
                        SpaceAndSize sas = SpaceAlgrim.SAS;
                        pos.y = sas.pos.y;
                        dragObj.transform.position = pos;

                        SpaceAlgrim.Resize(checkData, checkData.box.transform.rotation);
                        return;
                    case BoxType.Drawer:
                        //计算板件居中
                        float dX = lHit.point.x + (rHit.point.x - lHit.point.x) / 2;

                        // dX is the midpoint between the left and right range hits, so 0.2 and 1.0
                        // give 0.6. dY follows the cursor.
                        float dY = cabinetHit.point.y;
                        Vector3 boundBoxSize = dragObj.GetComponent<BoxCollider>().bounds.size;
                        // Inside the limits the drawer is resized. Outside them, a miss of at most
                        // 0.15 snaps to the limit, while a larger miss clears maxLock and keeps
                        // the cursor height. With upLimit 1.5, a cursor at 1.6 snaps to 1.5 but
                        // one at 1.7 stays at 1.7. Outside the limits the drawer also keeps its
                        // current x.
                        if (dY < data.upLimit && dY > data.downLimt)
                        {
                            SpaceAlgrim.Resize(checkData, cabinetHit.transform.rotation);
                        }
                        else
                        {
                            float promit = 0.15f;
                            if (dY > data.upLimit)
                            {
                                if (Mathf.Abs(dY - data.upLimit) > promit)
                                    data.maxLock = false;
                                else
                                    dY = data.upLimit;
                            }
                            if (dY < data.downLimt)
                            {
                                if (Mathf.Abs(dY - data.downLimt) > promit)
                                    data.maxLock = false;
                                else
                                    dY = data.downLimt;
                            }
                            dX = dragObj.transform.position.x;
                        }
                        // Depth is taken from the cabinet centre's world z; x and y are also world
                        // values here, not cabinet-frame ones.
                        float dZ = cabinetHit.transform.position.z;
                        dragObj.transform.position = new Vector3(dX, dY, dZ);
                        return;
                }
            }
            else if (Define.selectModel == Define.SelectStatus.Closet)//吸附柜子
            {
                switch (data.type)
                {
                    case BoxType.ClosetCeil:
                    case BoxType.ClosetFloor:
                    {
                        CommonUtils.SetLog("这里" + data.type);

                        // Floor pieces look only for frames. Ceiling strips also accept closets,
                        // so they can sit on top of a closet as well.
                        int hitLayer = data.type == BoxType.ClosetFloor
                            ? 1 << LayerMask.NameToLayer("Frame")
                            : 1 << LayerMask.NameToLayer("Frame") | 1 << LayerMask.NameToLayer("Closet");

                        bool isCabinet = Physics.Raycast(ray, out cabinetHit, Mathf.Infinity, hitLayer);

                            // A hit on a collider tagged ClosetCeil counts as no cabinet: the part
                            // gets its configured scale back and moves freely.
                            if (!isCabinet || cabinetHit.collider.tag == "ClosetCeil")//射线未碰撞到柜子上
                        {

                                ReturnOrigionScale(dragObj);

                            NormalMoving(data.type);

                            return;
                        }

                            dragObj.transform.rotation = cabinetHit.transform.rotation;

                            // cabinetRot equals the hit cabinet's rotation, which was assigned on
                            // the previous line.
                            Quaternion cabinetRot = dragObj.transform.rotation;

                        //柜体碰撞的包围盒
                        BoxCollider box = dragObj.GetComponent<BoxCollider>();

                        //碰撞到的柜子缩放
                        Vector3 cabinetScale = box.transform.localScale;
                            //板件大小
                            Vector3 dragHSize  = box.size ;
                        //拖动的物体位置
                        Vector3 dragObjPos = dragObj.transform.position;

                            // hitInfoPoint and cabinetPos are in the cabinet's rotated frame.
                            // cabinetScale and dragHSize above belong to the dragged part's own
                            // collider and transform, not to the hit cabinet.
                            Vector3 hitInfoPoint = cabinetHit.point.RoByMtx(cabinetRot, true);
                        Vector3 cabinetPos = cabinetHit.transform.position.RoByMtx(cabinetRot, true);

                        //boardpos位置设置为射线碰撞到的平面的中心
                            Vector3 boardpos = cabinetHit.point;
                        // boardpos starts at the hit point at the cabinet's centre height. It then
                        // steps back along the cabinet's forward by half the dragged part's scaled
                        // depth.
                        boardpos.y = cabinetHit.transform.position.y;
                        boardpos -= cabinetHit.transform.forward * cabinetScale.z * dragHSize.z * 0.5f;

                        // This branch runs for ClosetFloor, because the outer case admits only
                        // ClosetFloor and ClosetCeil.
                        if (data.type!=BoxType.ClosetCeil)//如果拖动的是吊边板
                        {
                            // A floor piece gets its x in one of three ways. Right after a
                            // relocation while parented, it keeps its current x. When unparented,
                            // it jumps to boardpos. Otherwise it follows the cursor's travel since
                            // the anchor: with oldCloP.x 1.0, oldObjP.x 1.2 and a hit at 1.3, x
                            // becomes 1.5 before the rotation into the cabinet frame.
                            if (SelectionMgr.Instance.relocation && dragObj.transform.parent != null)//如果解除绑定
                            {
                                hitInfoPoint.x = dragObj.transform.position.RoByMtx(cabinetRot, true).x;
                            }
                            else if (dragObj.transform.parent == null)//如果没有绑定
                            {
                                dragObj.transform.position = boardpos;
                                    }
                            else
                            {
                                        hitInfoPoint.x = (cabinetHit.point - oldCloP + oldObjP).RoByMtx(cabinetRot, true).x;

                            }
                        }
                        else
                        {
                            //只限制y坐标
                            Vector3 dragObjPosFor = dragObj.transform.position;
                            // A ceiling strip takes only the cabinet's centre height here; the
                            // switch below chooses its final height.
                            dragObjPosFor.y = cabinetHit.transform.position.y;
                            dragObj.transform.position = dragObjPosFor;
                        }
                        bool bResize = true;
                        //判断碰撞到的物体的上方是不是地柜，如果是地柜则不让放置
                        boardpos.y = cabinetHit.point.y;
                        RaycastHit upHitInfo;
                        int layerMask2 = 1 << LayerMask.NameToLayer("Closet");
                        // Casts straight down from the hit height. If the closet found below is a
                        // floor piece, a dragged floor piece jumps onto that piece's position, and
                        // no resize follows for either type.
                        if (Physics.Raycast(boardpos, Vector3.down, out upHitInfo, Mathf.Infinity, layerMask2))
                        {
                            BoxData upHitInfoDate = ClosetTools.GetData(upHitInfo.collider.gameObject);
                            if (upHitInfoDate.type == BoxType.ClosetFloor)
                            {
                                if (data.type != BoxType.ClosetCeil)
                                {
                                    dragObj.transform.position = upHitInfo.transform.position;
                                }
                                    bResize = false;
                            }
                            
                        }

                        //拖动的物体的相关参数
                        CheckData dataCheck = SpaceAlgrim.RangeCalculate(dragObj);

                        // Cursor hits within 0.018 units of the cabinet's left or right boundary
                        // take the wall-snap path instead of the normal limits.
                        const float proimit = 0.018f;

                        Boundary boundary2 = ClosetTools.GetCabinetBoundary(cabinetHit.collider.gameObject);


                        if (cabinetHit.point.x >= boundary2.B_Right - proimit || cabinetHit.point.x <= boundary2.B_Left + proimit)
                        { 
                            RaycastHit hitInfo2;

                            // Casts from the part's front face back toward the wall. On a wall
                            // hit, the back face sits on the wall and the part moves half its
                            // width beyond the boundary on the cursor's side. It is also raised to
                            // at least half its height. The frame ends here whether or not the
                            // wall is hit.
                            if(Physics.Raycast(dragObj.transform.position+ dragObj.transform.forward*dragHSize.z * cabinetScale.z *0.5f, -dragObj.transform.forward, out hitInfo2, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
                            {
                                Vector3 pos2 = hitInfo2.point + dragObj.transform.forward * dragHSize.z * cabinetScale.z * 0.5f;
                                if (cabinetHit.point.x >= boundary2.B_Right - proimit)
                                {
                                    pos2.x = cabinetHit.point.x + dragHSize.x * cabinetScale.x * 0.5f;
                                }
                                else if (cabinetHit.point.x <= boundary2.B_Left + proimit)
                                {
                                    pos2.x = cabinetHit.point.x - dragHSize.x * cabinetScale.x * 0.5f;
                                }
                                if (dragObj.transform.position.y < dragHSize.y * cabinetScale.y * 0.5f)
                                {
                                    pos2.y = dragHSize.y * cabinetScale.y * 0.5f;
                                }
                                dragObj.transform.position = pos2;
                            }
                            return;
                        }

                        // The cabinet-frame x is kept when strictly between the limits, and equal
                        // limits pin it. Otherwise it is clamped, resize is turned off, and
                        // maxLock is cleared when the miss exceeds 0.3. With leftLimit 0.5 and x
                        // 0.1 the miss is 0.4, so maxLock is cleared and x becomes 0.5.
                        if (hitInfoPoint.x < data.rightLimit && hitInfoPoint.x > data.leftLimit)
                        {
                            
                        }
                        else
                        {
                            if (data.rightLimit == data.leftLimit)
                            {
                                hitInfoPoint.x = data.leftLimit;
                                    
                            }
                            else
                            {
                                bResize = false;
                                float promit = 0.3f;
                                if (hitInfoPoint.x < data.leftLimit)
                                {
                                    if (Mathf.Abs(hitInfoPoint.x - data.leftLimit) > promit)
                                        data.maxLock = false;
                                    hitInfoPoint.x = data.leftLimit;
                                }
                                if (hitInfoPoint.x > data.rightLimit)
                                {
                                    if (Mathf.Abs(hitInfoPoint.x - data.rightLimit) > promit)
                                        data.maxLock = false;
                                    hitInfoPoint.x = data.rightLimit;
                                }
                            }
                        }

                        // The default height is the current one; the switch below overrides it per
                        // type.
                        float dragObjPos_Y = dragObj.transform.position.y;

                            Vector3 cabinetCenterPos = cabinetHit.transform.gameObject.GetCabinetCenter(new ClosetGeometryTool());
                            // Depth in the cabinet frame comes from boardpos, which is the hit
                            // point stepped back by half the part's depth.
                            float dragObjPos_Z = boardpos.RoByMtx(cabinetRot, true).z;

                            BoxData hitInfoData = ClosetTools.GetData(cabinetHit.collider.gameObject);
                            Transform difengban = cabinetHit.collider.transform.Find("difengban");
                            Vector3 ceilhscale = Vector3.one;
                            Vector3 ceilhsize = Vector3.zero;
                            Vector3 floorhscale = Vector3.one;
                            Vector3 floorhsize = Vector3.zero;
                            Vector3 cabinetLocalScale = cabinetHit.transform.localScale;
                            // The offground values read from CabinetData are divided by 1000
                            // below, so a value of 100 adds 0.1 units to a height.
                            CabinetInfo hitCabinetInfo = CabinetData.GetCabinetInfo(cabinetHit.collider.name);

                        switch (data.type)
                        {
                            case BoxType.ClosetFloor:
                                // A floor piece gets a computed height only on a Frame; on any
                                // other hit type its height stays 0.
                                dragObjPos_Y = 0;
                                    if (hitInfoData.type == BoxType.Frame)
                                    {
                                        if (difengban != null)
                                        {
                                            floorhscale = difengban.localScale;
                                            floorhsize = difengban.GetComponent<BoxCollider>().size;
                                        }

                                        // If a closet lies under boardpos, the floor piece stacks
                                        // on it. Its height is half its own height, plus that
                                        // closet's scaled height (including the closet parent's y
                                        // scale), plus both offground terms. A part 0.8 tall at
                                        // scale 1 on a closet 0.7 tall, with zero offsets, ends at
                                        // y 1.1.
                                        if (Physics.Raycast(boardpos, Vector3.down,out upHitInfo, Mathf.Infinity, layerMask2))
                                        {


                                            Vector3 upCabinetScl = Vector3.one;
                                        if (upHitInfo.transform.parent != null)
                                        {
                                            upCabinetScl = upHitInfo.transform.parent.localScale;
                                        }
                                        float upCabinetHeight = (upHitInfo.collider as BoxCollider).size.y
                                                            * upHitInfo.transform.localScale.y * upCabinetScl.y;
                                        dragObjPos_Y = dragHSize.y * cabinetScale.y * 0.5f +
                                                       upCabinetHeight + ClosetScale.offGround / 1000f + hitCabinetInfo.offground / 1000f;
                                        }
                                        else if (dragObj.transform.parent == null)
                                        {
                                            // With nothing below and no parent, the piece rests on
                                            // the ground at half its height plus the offground
                                            // terms.
                                            dragObjPos_Y = dragHSize.y * cabinetScale.y * 0.5f 
                                                + ClosetScale.offGround / 1000f + hitCabinetInfo.offground / 1000f;
                                        }
                                        else
                                        {
                                            //地脚线
                                            float _offGround = CabinetData.GetOffground(dragObj.transform.parent.name)/1000f;
                                            // A parented piece also multiplies by the hit
                                            // cabinet's y scale. It uses the offground of its
                                            // parent's CabinetData entry instead of the hit
                                            // cabinet's.
                                            dragObjPos_Y = dragHSize.y * cabinetScale.y * 0.5f * cabinetLocalScale.y
                                                + ClosetScale.offGround / 1000f + _offGround;
                                        }
                                    }
                                break;
                            case BoxType.ClosetCeil:

                                    //碰撞到的柜子的吊边板的尺寸参数
                                    Transform ceiling1 = cabinetHit.collider.transform.Find("dingfengban-qian");
                                    // A ceiling strip reads the size of the hit cabinet's
                                    // dingfengban-qian and difengban children when present.
                                    // Missing children leave zero size and unit scale.
                                    dragObjPos_Y = 0;
                                if (ceiling1 != null)
                                {
                                    ceilhscale = ceiling1.localScale;
                                    ceilhsize = ceiling1.GetComponent<BoxCollider>().size;
                                }
                                if (difengban != null)
                                {
                                    floorhscale = difengban.localScale;
                                    floorhsize = difengban.GetComponent<BoxCollider>().size;
                                }
                                    //判断碰撞到的柜子的上方是否有物体
                                    layer = 1 << LayerMask.NameToLayer("Closet");
                                RaycastHit upDateHitInfo;
                                Vector3 dragObjPosUp = cabinetHit.point;
                                // The probe starts at three times the hit height and looks down,
                                // so it finds the first closet met from above that spot. With a
                                // hit at y 1.0, the ray starts at 3.0.
                                dragObjPosUp.y = cabinetHit.point.y * 3;
                                bool bhit = Physics.Raycast(dragObjPosUp, Vector3.down, out upDateHitInfo, Mathf.Infinity, layer);

                                //上方不为空则吸附到上方
                                Vector3 upCabinetScl2 = Vector3.one;
                                Vector3 parentScale2 = Vector3.one;
                                if (dragObj.transform.parent != null)
                                {
                                    parentScale2 = dragObj.transform.parent.localScale;
                                }
                                // Any hit except another ceiling strip or a kitchen part counts as
                                // a base. The strip sits on its top: centre y, plus half its
                                // scaled height, plus half the strip's own height, scaled by the
                                // strip's parent when there is one.
                                if (bhit && upDateHitInfo.collider.tag != "ClosetCeil"
                                                    && upDateHitInfo.collider.tag != "KitchenBox"
                                                    && upDateHitInfo.collider.tag != "KitchenCeil")
                                {
                                    if (upDateHitInfo.transform.parent != null)
                                    {
                                        upCabinetScl2 = upDateHitInfo.transform.parent.localScale;
                                    }
                                    CabinetInfo cabinfo = CabinetData.CabinetObjsDic[upDateHitInfo.collider.name];
                                        float ptemp = upDateHitInfo.transform.localScale.y;

                                    if (dragObj.transform.parent == null)
                                    {
                                     dragObjPos_Y = upDateHitInfo.transform.position.y
                                                    + (upDateHitInfo.collider as BoxCollider).size.y * 0.5f * upDateHitInfo.transform.localScale.y * upCabinetScl2.y
                                                    + dragHSize.y * cabinetScale.y * 0.5f;
                                    }
                                    else
                                    {
                                        dragObjPos_Y = upDateHitInfo.transform.position.y
                                                        + (upDateHitInfo.collider as BoxCollider).size.y * 0.5f * upDateHitInfo.transform.localScale.y * upCabinetScl2.y
                                                        + dragHSize.y * cabinetScale.y * 0.5f* parentScale2.y ;
                                    }
                                }
                                else
                                {
                                    if (dragObj.transform.parent == null)
                                    {
                                        // For a Frame taller than 2.4 units in scaled height, the
                                        // strip goes to the bottom when the cursor is below y 2,
                                        // and to the top otherwise. The break skips the height
                                        // tests below.
                                        if (cabinetHit.collider.tag == "Frame")
                                            if ((cabinetHit.collider as BoxCollider).size.y * cabinetHit.transform.localScale.y > 2.4)
                                            {
                                                if (cabinetHit.point.y < 2)
                                                {
                                                    dragObjPos_Y = dragHSize.y * cabinetScale.y * 0.5f +hitCabinetInfo.offground/1000f;
                                                }
                                                else
                                                {
                                                dragObjPos_Y = (cabinetHit.collider as BoxCollider).size.y * cabinetLocalScale.y
                                                               - dragHSize.y * cabinetScale.y * 0.5f + hitCabinetInfo.offground / 1000f;
                                                }

                                                break;
                                            }
                                        // Otherwise the cursor height picks the end. A cursor
                                        // below the cabinet height minus the strip height puts the
                                        // strip at the bottom; above that, it goes on top of the
                                        // cabinet and its ceiling child. For example, a cabinet
                                        // 2.0 tall, a strip 0.2 tall and a cursor at 1.9 give the
                                        // top position.
                                        if (cabinetHit.point.y <
                                            (cabinetHit.collider as BoxCollider).size.y * cabinetHit.transform.localScale.y
                                            - dragHSize.y * cabinetScale.y)
                                        {

                                            dragObjPos_Y = dragHSize.y * cabinetScale.y * 0.5f + hitCabinetInfo.offground / 1000f;
                                        }
                                        else

                                        {
                                            dragObjPos_Y = cabinetHit.transform.position.y
                                                            + (cabinetHit.collider as BoxCollider).size.y * 0.5f * cabinetLocalScale.y
                                                            + ceilhsize.y *ceilhscale.y* cabinetLocalScale.y
                                                            + dragHSize.y * cabinetScale.y * 0.5f;
                                        }
                                    }
                                    else
                                    {
                                        // A parented strip sits on the hit cabinet's top, with its
                                        // own half height scaled by its parent's y.
                                        dragObjPos_Y = cabinetHit.transform.position.y
                                                            + (cabinetHit.collider as BoxCollider).size.y * 0.5f * cabinetLocalScale.y
                                                            + dragHSize.y * cabinetScale.y * 0.5f * parentScale2.y ;
                                    }
                                }

                                break;
                        }

                            // The chosen x, y and z are in the cabinet frame and are rotated back
                            // to world space in one step.
                            dragObj.transform.position =       new Vector3(hitInfoPoint.x,
                                                                     dragObjPos_Y, dragObjPos_Z).
                                                              RoByMtx(cabinetRot);

                        // The anchor for cursor-relative moves is stored only on the frame after a
                        // relocation. The flag is then cleared, so later frames reuse the same
                        // anchor.
                        if (SelectionMgr.Instance.relocation)
                        {
                                oldCloP = cabinetHit.point;
                                oldObjP = dragObj.transform.position;
                            }

                            lastCloP = cabinetHit.point;

                        SelectionMgr.Instance.relocation = false;

                        //调整吊边板的位置
                        if (data.type == BoxType.ClosetCeil)
                        {
                            // Ceiling strips are pushed away from closet neighbours that are
                            // closer than half their width.
                            CheckClosetCeil(dragObj, dragHSize*0.5f,cabinetScale);
                        }
                        //如果尺寸为0，且允许自适应大小，则由客户端参数控制板件大小

                        CabinetInfo cabinetInfo = CabinetData.GetCabinetInfo(dragObj.name);
                        // Resize runs only for non-ceiling parts whose CabinetData entry has
                        // fixedScale 0 and isAutoFixed set, and only when no clamp or stacking
                        // step turned it off this frame.
                        if (data.type != BoxType.ClosetCeil && cabinetInfo.fixedScale == 0 && cabinetInfo.isAutoFixed && bResize)
                        {
                                SpaceAlgrim.Resize(dataCheck, dataCheck.box.transform.rotation);
                        }
                    }
                        return;
                    case BoxType.GroupBoards:
                    //中立板、层板、背板联动拉伸、拖拽，计算拉伸时的板件缩放大小
                    {
                        //丢弃物体判断
                         if (!Physics.Raycast(ray, out cabinetHit, Mathf.Infinity,
                            1 << LayerMask.NameToLayer("Closet")))//射线未碰撞到柜子上
                        {
                            // With no closet under the cursor, the piece is shown as not fitting.
                            // Doors come back, the outline turns red, the scale is restored and
                            // the piece follows the wall or floor.
                            sizeTooLarge = false;

                            //显示移动的板件显示的门
                            ClosetDoorMgr.ShowDoor();
                            BoundsLine.DrawLine(dragObj, Color.red);

                            ReturnOrigionScale(dragObj);

                            NormalMoving(data.type);

                            return;
                        }

                       

                        //隐藏碰撞板件所属的柜体的门
                        ClosetDoorMgr.HideDoor(cabinetHit.transform.gameObject);

                        // Inside the cabinet, the piece takes the cursor's x and y in the cabinet
                        // frame and the cabinet centre's depth.
                        Quaternion cabinetRot = cabinetHit.transform.rotation;
                        //板旋转
                        dragObj.transform.rotation = cabinetRot;
                        //板件包围盒
                        Vector3 bSize = dragObj.GetComponent<BoxCollider>().size;

                        Vector3 bl_Scale = dragObj.transform.localScale;

                            Vector3 cCenter = cabinetHit.transform.position.RoByMtx(cabinetRot, true);
                            Vector3 hitPoint = cabinetHit.point.RoByMtx(cabinetRot, true);

                            Vector3 boardpos = cCenter;
                        boardpos.x = hitPoint.x;
                        boardpos.y = hitPoint.y;

                        float ccHeight = (cabinetHit.collider as BoxCollider).size.y * 0.5f;
                        // Caps the height 0.1 below the cabinet top. A centre at 1.0 with a half
                        // height of 1.0 at scale 1 gives a cap of 1.9, so a hit at 1.95 is placed
                        // at 1.9.
                        float cylimt = cabinetHit.transform.position.y + ccHeight * cabinetHit.transform.localScale.y - 0.1f;
                        if(hitPoint.y >= cylimt)
                        {
                            boardpos.y = cylimt;
                        }

                        //碰撞后板件放在击中点
                        dragObj.transform.position = boardpos.RoByMtx(cabinetRot);

                        //拖动板件所在的范围
                         CheckData dataCheck = SpaceAlgrim.RangeCalculate(dragObj);

                            // After RangeCalculate, boardpos becomes the centre of the free space;
                            // the name checks below then overwrite single axes of it.
                            boardpos = SpaceAlgrim.SAS.pos;

                        Vector3 dbScale = dragObj.GetComponent<BoxCollider>().size;

                        //这里需要重新计算 板子是否刚刚好
                        //如果板子高度大于了x轴高度，则变成蓝色
                        float dsHeight = dbScale.y;
                             SpaceAndSize _sas = SpaceAlgrim.SAS;
                        // A piece taller than the free space is kept in objToMove and flagged too
                        // large, unless it adapts on all three axes. A piece that fits within 0.02
                        // units of the space height also snaps to the space centre.
                        if (dsHeight > _sas.space.y)
                        {
                            objToMove = dragObj;

                            AutoAdaptAxis autoAdaptAxis = CabinetData.GetAutoAdaptAxis(dragObj.name);

                            if( autoAdaptAxis == AutoAdaptAxis.xyz_Axis)
                            {
                                BoundsLine.DrawLine(dragObj, Color.blue);
                                sizeTooLarge = false;
                                }
                                else
                                {
                                BoundsLine.DrawLine(dragObj, Color.red);
                                sizeTooLarge = true;
                                       }

                              }
                          else
                              {
                            if(dbScale.y<= SpaceAlgrim.SAS.space.y)
                            {
                                if (0.02f + dbScale.y > SpaceAlgrim.SAS.space.y)
                                {
                                    dragObj.transform.position = SpaceAlgrim.SAS.pos;
                                    BoundsLine.DrawLine(dragObj, Color.blue);
                                    sizeTooLarge = false;
                                }
                                else
                                {
                                    BoundsLine.DrawLine(dragObj, Color.blue);
                                    sizeTooLarge = false;
                                }
                            }
                            else
                            {
                                BoundsLine.DrawLine(dragObj, Color.blue);
                                sizeTooLarge = false;
                            }
                              }

                        //柜子与墙壁侧边的距离需与拖拽板件与它的平面距离一致
                        const float proimit = 0.018f;
                           Boundary boundary = ClosetTools.GetCabinetBoundary(cabinetHit.collider.gameObject);

                        // The same wall snap as for floor pieces, using the board's own scale; the
                        // frame ends here.
                        if (cabinetHit.point.x >= boundary.B_Right - proimit|| cabinetHit.point.x <= boundary.B_Left + proimit)
                        {
                            RaycastHit hitInfo;

                            if (Physics.Raycast(dragObj.transform.position + dragObj.transform.forward * bSize.z * bl_Scale.z * 0.5f, -dragObj.transform.forward, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
                            {
                                boardpos = hitInfo.point + dragObj.transform.forward * bSize.z * bl_Scale.z * 0.5f;
                                if (cabinetHit.point.x >= boundary.B_Right - proimit)
                                {
                                    boardpos.x = cabinetHit.point.x + bSize.x * bl_Scale.x * 0.5f;
                                }
                                else if (cabinetHit.point.x <= boundary.B_Left + proimit)
                                {
                                    boardpos.x = cabinetHit.point.x - bSize.x * bl_Scale.x * 0.5f;
                                }
                                if (dragObj.transform.position.y < bSize.y * bl_Scale.y * 0.5f)
                                {
                                    boardpos.y = bSize.y * bl_Scale.y * 0.5f;
                                }
                                dragObj.transform.position = boardpos;
                            }
                            return;
                        }

                        //板子是层板、背板、或者是一个小物品
                        if (data.name.Contains("层板"))
                        {
                            // Names containing 层板, and any name without 中立板, follow the cursor
                            // height, clamped by testing the current position against upLimit and
                            // downLimt. Names containing 中立板 take the cursor x and the cabinet
                            // centre depth instead.
                            boardpos.y = hitPoint.y;
                            if (dragObj.transform.position.y > data.upLimit)
                            {
                                boardpos.y = data.upLimit;
                            }
                            else if (dragObj.transform.position.y < data.downLimt)
                            {
                                boardpos.y = data.downLimt;
                            }
                        }
                        else if (data.name.Contains("中立板"))
                        {
                            boardpos.x = hitPoint.x;
                            boardpos.z = cCenter.z;
                        }
                        else
                        {
                            boardpos.y = hitPoint.y;
                            if (dragObj.transform.position.y > data.upLimit)
                            {
                                boardpos.y = data.upLimit;
                            }
                            else if (dragObj.transform.position.y < data.downLimt)
                            {
                                boardpos.y = data.downLimt;
                            }
                        }

                        // Only 中立板 positions are in the cabinet frame and get rotated back; the
                        // others assign boardpos without rotation.
                        if (data.name.Contains("中立板")) //由于不能改变中立板的角度因此需要对位置进行计算
                        {
                            dragObj.transform.position = boardpos.RoByMtx(cabinetRot);
                        }
                        else
                        {
                            dragObj.transform.position = boardpos;
                        }

                        //resize板件，但因为中立板的原因，需要判断位置是否处于区域内
                        //中立板无法resize，因此需要单独判断
                        //柜体与中立板及层版都相交，但resize只需要考虑侧板和顶底板
                        //中立板/层板不受影响
                        bool bResize = CheckIsResizeByRegion(ray);

                        //如果瞄准的是门，resize忽略掉
                        RaycastHit hitInfo2;
                        // Resize is skipped in three cases: the cursor is near a cabinet side, the
                        // first closet under the cursor is another group board, or the hit object
                        // is a Frame.
                        if (Physics.Raycast(ray, out hitInfo2, Mathf.Infinity,
                                                                1 << LayerMask.NameToLayer("Closet")))
                        {
                            BoxData hitInfo2Data = ClosetTools.GetData(hitInfo2.transform.gameObject);

                            if (hitInfo2Data.type == BoxType.GroupBoards)
                            {
                                bResize = false;
                            }
                        }

                        //如果碰撞的物体是柜子的层板、侧板、顶底板，resize忽略掉
                        BoxData hitInfoData = ClosetTools.GetData(cabinetHit.collider.gameObject);
                        if (hitInfoData.type == BoxType.Frame)
                        {
                            bResize = false;
                        }

                        if (bResize)
                            SpaceAlgrim.Resize(dataCheck, dataCheck.box.transform.rotation);
                    }
                        return;
                    case BoxType.Lintel:
                        {
                            //丢弃物体判断
                            int layerMask = 1 << LayerMask.NameToLayer("Closet");
                            // Without a closet under the cursor, the lintel turns red, gets its
                            // scale back and moves freely.
                            if (!Physics.Raycast(ray, out cabinetHit, Mathf.Infinity, layerMask))//射线未碰撞到柜子上
                            {
                                sizeTooLarge = false;

                                BoundsLine.DrawLine(dragObj, Color.red);

                                ReturnOrigionScale(dragObj);

                                NormalMoving(data.type);

                                return;
                            }
                            //板旋转
                            dragObj.transform.rotation = cabinetHit.transform.rotation;
                            //碰撞到的顶板包围盒
                            BoxCollider collider = cabinetHit.collider as BoxCollider;
                            //碰撞到的顶板缩放
                            Vector3 hitCeillingLocalScale = cabinetHit.transform.localScale;
                            //碰撞到的顶板实际大小
                            Vector3 hitCeillingSize = collider.size;

                            //拖动板件的包围盒
                            BoxCollider dragCollider = dragObj.GetComponent<BoxCollider>();
                            //拖动板件实际大小
                            Vector3 dragColliderSize = dragCollider.size;
                            //拖动板件缩放(inspector上看到的大小)
                            Vector3 dragObjLocalScale = dragObj.transform.localScale;

                            //碰撞到物体父物体缩放
                            Vector3 hitObjParentLScale = Vector3.one;
                            // When the lintel has a parent, the hit object's scale multiplies the
                            // lintel's size; otherwise unit scale is used.
                            if (dragObj.transform.parent != null)
                            {
                                hitObjParentLScale = hitCeillingLocalScale;
                            }
                            // cPos is the lintel's target. It sits in front of the hit object by
                            // half of each depth, and is top-aligned by moving up half the hit
                            // height minus half the lintel height. A hit 0.6 deep and 0.1 tall,
                            // with a lintel 0.02 deep and 0.08 tall at unit scales, gives 0.31
                            // forward and 0.01 up.
                            Vector3 cPos = cabinetHit.transform.position + cabinetHit.transform.forward *  (hitCeillingLocalScale.z * hitCeillingSize.z * 0.5f + hitObjParentLScale.z * dragObjLocalScale.z * dragColliderSize.z * 0.5f)
                                                                           + cabinetHit.transform.up * (hitCeillingLocalScale.y * hitCeillingSize.y * 0.5f - hitObjParentLScale.y * dragObjLocalScale.y * dragColliderSize.y * 0.5f);

                            //顶板与碰撞物体中心点对齐
                            dragObj.transform.position = cabinetHit.transform.position;
                            // The lintel sits at the hit object's centre only while RangeCalculate
                            // measures the space; afterwards it moves to cPos.
                            CheckData dataCheck = SpaceAlgrim.RangeCalculate(dragObj);

                            float dragObjHeightHalf = 0;
                            layerMask = 1 << LayerMask.NameToLayer("Board");
                            //判断碰撞到的物体的上方是不是立板或层板，如果是立板或层板则先不让其归位（放置到中心），后面再让其归位
                            //向上检测是否发射碰撞射线
                            RaycastHit upHitInfo;
                            // A board above cPos raises the lintel by that board's full scaled
                            // height. A board to the right moves the lintel so its right edge
                            // touches that board.
                            if (Physics.Raycast(cPos, Vector3.up, out upHitInfo, Mathf.Infinity, layerMask))
                            {
                                dragObjHeightHalf = (upHitInfo.collider as BoxCollider).size.y * upHitInfo.transform.localScale.y;
                            }
                            //判断拖动物体是否碰到了立板或层板，如果碰到了则让拖动物体的center与立板或层板对齐
                            RaycastHit rightHitInfo;
                            if (Physics.Raycast(cPos, cabinetHit.transform.right, out rightHitInfo, Mathf.Infinity, layerMask))
                            {
                                cPos = rightHitInfo.point - cabinetHit.transform.right * (dragObjLocalScale.x * hitObjParentLScale.x * dragColliderSize.x * 0.5f);
                                //确定了cpos的最终位置，那么就可以决定dragObj的最终位置了
                            }
                            cPos.y += dragObjHeightHalf;//回位
                            dragObj.transform.position = cPos;

                            bool bResize = CheckIsResizeByRegion(ray);

                            if (bResize)
                                SpaceAlgrim.Resize(dataCheck, dataCheck.box.transform.rotation);

                        }
                        // Lintel uses break rather than return, so the frame goes on to the
                        // release check.
                        break;

                    // Frames, pillars and kitchen parts do not snap to cabinets here; they only
                    // follow the wall or floor.
                    case BoxType.Frame:
                    case BoxType.Pillar:
                    case BoxType.KitchenBox:
                    case BoxType.KitchenCeil:
                        CommonUtils.SetLog("这里" + data.type);
                        NormalMoving(data.type);
                        break;
                }
            }
        }

        // Runs on the release frame, after PointUpEvtHdl; only a piece flagged too large is moved.
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            if(sizeTooLarge == true)
            {
                sizeTooLarge = false;

                if (objToMove != null)
                {

                    Vector3 boundSize = objToMove.GetBoundSize(objToMove.transform.rotation); //将物体size和自身旋转还原，否则会导致旋转时判断得到错误的size
                    // The push runs along z by the bound depth divided by 1.2, turned about the
                    // vertical by a random whole angle from -30 to 29 degrees. A depth of 0.6
                    // gives 0.5 units.
                    Vector3 offset = new Vector3(0, 0, boundSize.z / 1.2f);

                    Matrix4x4 matrix4X4 = Matrix4x4.Rotate(Quaternion.AngleAxis((float)new System.Random().Next(-30, 30), Vector3.up));
                    offset = (Vector3)(matrix4X4 * offset);

                    BoxCollider box = objToMove.GetComponent<BoxCollider>();

                    Vector3 _objpos = objToMove.transform.position;

                    //判断物体坐标修正
                    if (objToMove.transform.parent != null)
                    {
                        // A piece whose centre is below half its scaled height is lifted to that
                        // height before the push. For a parented piece, the test also multiplies
                        // in the parent's y scale.
                        if (objToMove.transform.position.y < box.size.y * 0.5f * objToMove.transform.localScale.y * objToMove.transform.parent.localScale.y)
                        {
                            _objpos.y = box.size.y * 0.5f * objToMove.transform.localScale.y;

                            objToMove.transform.position = _objpos;
                        }
                    }
                    else  if (objToMove.transform.position.y < box.size.y * 0.5f*objToMove.transform.localScale.y)
                    {
                        _objpos.y = box.size.y * 0.5f * objToMove.transform.localScale.y;

                        objToMove.transform.position = _objpos;
                    }
                    //播放位移动画
                    SystemEvt.StartCoroutineAction(SmoothMoveTo(objToMove, offset, 0.05f));
                }
            }
        }
    }

    /// <summary>
    /// 检查吊顶板是否碰撞到左右门
    /// </summary>
    /// <param name="dragObj"></param>
    void CheckClosetCeil(GameObject dragObj, Vector3 drag_hsize, Vector3 drag_scale)
    {
        // Casts left and right along the strip's own axis on the Closet layer; a miss keeps the
        // distance at float.MaxValue, so that side never triggers. A near left neighbour takes
        // precedence over the right. With a half width of 0.5 and a hit 0.3 to the left, the strip
        // moves so its left edge lands on the hit point.
        int layer = 1 << LayerMask.NameToLayer("Closet");
        RaycastHit leftH, rightH;
        float leftd = float.MaxValue, rightd = float.MaxValue;
        if (Physics.Raycast(dragObj.transform.position, -dragObj.transform.right, out leftH, Mathf.Infinity, layer))
        {
            leftd = Vector3.Distance(leftH.point, dragObj.transform.position);
        }
        if (Physics.Raycast(dragObj.transform.position, dragObj.transform.right, out rightH, Mathf.Infinity, layer))
        {
            rightd = Vector3.Distance(rightH.point, dragObj.transform.position);
        }

        if (leftd < drag_hsize.x * drag_scale.x)
        {
            dragObj.transform.position = leftH.point + dragObj.transform.right * drag_hsize.x * drag_scale.x;
        }
        else if(rightd< drag_hsize.x * drag_scale.x)
        {
            dragObj.transform.position = rightH.point - dragObj.transform.right * drag_hsize.x * drag_scale.x;
        }
    }

    /// <summary>
    /// 返回原始尺寸
    /// </summary>
    /// <param name="dragObj"></param>
    void ReturnOrigionScale(GameObject dragObj)
    {
        // Parts without a CabinetData entry, or without isAutoFixed, keep their current scale.
        if (CabinetData.CabinetObjsDic.ContainsKey(dragObj.name))
        {
            
            CabinetInfo cabinetInfo = CabinetData.CabinetObjsDic[dragObj.name];
            //仅处理锁定尺寸锁的物体
            if (cabinetInfo.isAutoFixed)
            {
                dragObj.transform.localScale = new Vector3(cabinetInfo.xScale, cabinetInfo.yScale, cabinetInfo.zScale);
            }
        }
    }

    /// <summary>
    /// 检查是否进行resize操作
    /// </summary>
    /// <param name="ray"></param>
    bool CheckIsResizeByRegion(Ray ray)
    {
        // Returns true unless the cursor's first closet hit lies within 0.01 of either side,
        // measured in that object's local x. Without parent scaling, a collider 1.0 wide has sides
        // at ±0.5, so a hit at local x 0.495 blocks resize. With no hit the answer is true.
        bool bResize = true;
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity,
                                                1 << LayerMask.NameToLayer("Closet")))
        {
            BoxData hitInfoData = ClosetTools.GetData(hitInfo.collider.gameObject);
            BoxCollider collider = hitInfo.collider as BoxCollider;

            Vector3 hitCeillingLocalScale = hitInfo.transform.localScale;

            //求柜体左右侧板的局部坐标(避免旋转后求不到X方向的真实宽度)
            Vector3 leftpos = hitInfo.transform.position + hitInfo.transform.right * collider.size.x * hitCeillingLocalScale.x * 0.5f;
            Vector3 rightpos = hitInfo.transform.position - hitInfo.transform.right * collider.size.x * hitCeillingLocalScale.x * 0.5f;

            leftpos = hitInfo.transform.InverseTransformPoint(leftpos);
            rightpos = hitInfo.transform.InverseTransformPoint(rightpos);
            hitInfo.point = hitInfo.transform.InverseTransformPoint(hitInfo.point);
            if (hitInfo.point.x > leftpos.x - 0.01f
                    || hitInfo.point.x < rightpos.x + 0.01f)
            {
                bResize = false;
            }
        }

        return bResize;
    }

    /// <summary>
    /// 平滑移动动画
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="vector3"></param>
    /// <param name="time"></param>
    IEnumerator SmoothMoveTo(GameObject obj, Vector3 vector3, float time)
    {
        // Each frame moves by speed times frame time until the covered length reaches the
        // requested length, so the last step can overshoot by up to one frame's movement. A length
        // of 0.5 over 0.05 seconds is 10 units per second, about 0.17 per frame at 60 frames per
        // second, so three frames. A zero vector ends at once. The offset is added to
        // localPosition.
        Vector3 speed = vector3 / time;
        float distance = vector3.magnitude;
        while (distance > 0)
        {
            yield return null;
            Vector3 offset = speed * Time.deltaTime;
            obj.transform.localPosition += offset;
            distance -= offset.magnitude;
        }
    }

    /// <summary>
    /// Free movement when no cabinet is targeted. A hit on the Wall or Floor layer chooses between
    /// the layer-9 and layer-8 branches; other hits or no hit leave the part where it is.
    /// </summary>
    void NormalMoving(BoxType dragObjType)
    {
        RaycastHit hitInfo;
        int layerMask = 1 << LayerMask.NameToLayer("WallLayer") | 1 << LayerMask.NameToLayer("FloorLayer");
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, float.MaxValue, layerMask))
        {
            return;
        }

        // Re-bases the grab offset when the cursor crosses onto a surface on another layer, so the
        // part does not jump by the old offset.
        if (layer != hitInfo.collider.gameObject.layer)
        {
            layer = hitInfo.collider.gameObject.layer;
            relativePosGround = SelectionMgr.GetMouse3DPos() - dragObj.transform.position;
        }


        if (hitInfo.collider.gameObject.layer == 9) //地面
        {
            {

                GameObject earth = GameObject.Find("/Earth");
                //获取射线触发点坐标，并减去相对位置坐标
                var clickPos = SelectionMgr.GetMouse3DPos();
                var position = clickPos - relativePosGround;
                float cf_H = 0; //吊边板的厚度

                

                // Frames add the height of their dingfengban-qian child, when present, to the
                // lift.
                if (dragObjType == BoxType.Frame)
                {
                    Transform tCf = dragObj.transform.Find("dingfengban-qian");
                    if (tCf)
                    {
                        cf_H = tCf.gameObject.GetBoundSize(Quaternion.identity).y;
                    }
                }

                float dragObjHeight = dragObj.GetComponent<BoxCollider>().size.y * dragObj.transform.localScale.y;
                // The bottom rests on the click point: y is click y plus half of (height plus that
                // child's height) plus offGround/1000. A height of 2.0, a child of 0.1, an
                // offGround of 100 and a click at 0 give 1.15.
                float objPosY = clickPos.y + (dragObjHeight + cf_H) * 0.5f;
                position = new Vector3(position.x, objPosY + ClosetScale.offGround / 1000f, position.z);

                if (dragObjType == BoxType.ClosetCeil)//板件是吊边板设置位置
                    position.y = dragObj.transform.position.y;

                dragObj.transform.position = position;

                int attachLayer = 1 << LayerMask.NameToLayer("Closet")
                                | 1 << LayerMask.NameToLayer("Frame")
                                | 1 << LayerMask.NameToLayer("WallLayer");

                switch (dragObjType)
                {
                    case BoxType.ClosetCeil:
                    {
                            // Ceiling strips keep their height but are raised when it is below one
                            // unit above the Earth object. If offGround is 650 or less, they go to
                            // the computed floor height instead.
                            float earthPosY = earth.transform.position.y + 1.0f;
                            if (dragObj.transform.position.y < earthPosY)
                            {
                                position.y = earthPosY;
                                if (ClosetScale.offGround <= 650f)
                                {
                                    position.y = objPosY + ClosetScale.offGround / 1000f;
                                }
                                dragObj.transform.position = position;
                            }
                            else
                            {
                                dragObj.transform.position = position;
                            }
                        }
                        // Each listed type then goes through AttachMgr.AttachCtr2 with the Closet,
                        // Frame and Wall layers and 0.2. Other types, such as drawers or doors,
                        // are placed without it.
                        AttachMgr.AttachCtr2(dragObj, attachLayer, 0.2f);
                        break;
                    case BoxType.ClosetFloor:
                    case BoxType.Frame:
                    case BoxType.GroupBoards:
                    case BoxType.Pillar:
                    case BoxType.KitchenBox:
                    case BoxType.KitchenCeil:
                        //将物体重置到地面上
                        AttachMgr.AttachCtr2(dragObj, attachLayer, 0.2f);
                        break;
                }
            }
        }
        else if (hitInfo.collider.gameObject.layer == 8)//墙壁
        {
            // On this branch the part is set at y 0, then lifted along its own up by half its
            // scaled height plus offGround/1000, and attached the same way.
            var position = SelectionMgr.GetMouse3DPos() - relativePosGround;
            position.y = 0;

            BoxCollider box = dragObj.GetComponent<BoxCollider>();

            dragObj.transform.position = position + dragObj.transform.up * (box.size.y * 0.5f * dragObj.transform.localScale.y + ClosetScale.offGround / 1000f);
            int attachLayer = 1 << LayerMask.NameToLayer("Closet")
                | 1 << LayerMask.NameToLayer("Frame")
                | 1 << LayerMask.NameToLayer("WallLayer");
            AttachMgr.AttachCtr2(dragObj, attachLayer, 0.2f);
        }
        else return;

    }


    /// <summary>
    /// Removes the frame handlers when UFrame reports destruction; ModeSwitch attaches them again
    /// on the next closet mode.
    /// </summary>
    void DestroyEvtHdl()
    {
        UFrame.UpdateEvt -= this.UpdateHdl;
		UFrame.DestroyEvt -= this.DestroyEvtHdl;
    }
}
