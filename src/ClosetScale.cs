/*
 * Resizes a selected cabinet object from millimetre values sent by an attribute panel, then
 * re-lays out its named child boards, door fronts and drawers so that board thicknesses and edges
 * follow the new size. The constructor subscribes three message handlers and a selection listener.
 * Selection reports the current size in millimetres to a UICommonAttribute window.
 * SliderStatusEvtHdl brackets a drag through ReadyScale, and ScaleChanged feeds Scaling, which
 * sets localScale, keeps a datum corner fixed, settles the height against the floor layer and
 * calls ChildScaleChange. AdvParaSetting stores one advanced parameter and AdjustCabAdvParaAttr
 * applies it to children before recording it in CabinetData, with the drag flag, obj_size and the
 * static offGround shared between these paths.
 */
using System.Collections.Generic;
using UnityEngine;
using Alchemy;
using System;

/// <summary>
/// 柜体自由缩放
/// </summary>
public class ClosetScale
{
    /// <summary>
    /// Object captured by ReadyScale at drag start; the drag-end call releases this object's
    /// parent, so it must still be the same object then.
    /// </summary>
    private GameObject selectObj;
    /// <summary>
    /// Holder returned by ClosetTools.SetScaleParent at drag start, set back to null at drag end.
    /// </summary>
    private GameObject selectObjParent;
    /// <summary>
    /// Collider size in the cabinet's own local units. ReadyScale fills it from the data box,
    /// Scaling overwrites it from the selected object's collider on every change, and DoorScaling
    /// and SetObjLocation read it, so they see the size from the latest of those calls.
    /// </summary>
    private Vector3 obj_size;

    /// <summary>
    /// While false, ScaleChanged drops drag-type updates (arg_ison true); non-drag updates apply
    /// regardless.
    /// </summary>
    private bool drag = false;              //是否开始拖动拉动条
    public const float FLOORHEIGH = 0f;     //地面高度
    /// <summary>
    /// Millimetres above the floor. Static, so all instances share one value: Scaling stores what
    /// ResetPosByDatumPoint returns, and Selection sends it to the panel.
    /// </summary>
    public static float offGround = 0;      //离地高度


    public static bool isSliderChange = false;                  //是否是滑动条在发变化

    /// <summary>
    /// Handlers are added with +=, so every constructed instance adds its own subscriptions and
    /// each message then runs once per instance.
    /// </summary>
    public ClosetScale()
    {
        MessageInterface<MessageDef.OnEditorAttribute>.msgHandler += ScaleChanged;
        MessageInterface<MessageDef.OnEditorAttributeDrag>.msgHandler += SliderStatusEvtHdl;
        MessageInterface<MessageDef.ParaName>.msgHandler += AdvParaSetting;
        // Selection runs for any of these eight box types and then filters further by tag.
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.Board);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.ClosetCeil);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.ClosetFloor);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.Door);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.DoorFrame);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.Drawer);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.Frame);
        SelectionMgr.AddSelectionEvtListener(Selection, BoxType.GroupBoards);
    }

    /// <summary>
    /// 选中物体时打开属性面板
    /// </summary>
    /// <param name="obj"></param>
    private void Selection(GameObject obj)
    {
        // Objects carrying any of these four tags are ignored, so no attribute window opens for
        // them.
        switch (obj.tag)
        {
            case "ClosetQianDang":
            case "ClosetBoard":
            case "ClosetDingXian":
            case "ClosetJiaoXian":
                return;
        }

        BoxData boxData = ClosetTools.GetData(obj);
        MessageDef.OnEditorAttribute ocuparance = new MessageDef.OnEditorAttribute();
        ocuparance.angle = obj.transform.eulerAngles.y;

        // Collider size is in local units; multiplying by the object's scale and its immediate
        // parent's scale gives the world size. Only one parent level is folded in here, whereas
        // Scaling uses every ancestor through GetParentScale.
        var colliderSize = obj.GetComponent<BoxCollider>().size; //柜子的初始大小
        var scale = obj.transform.localScale; //放大的倍率
        if (obj.transform.parent != null)
        {
            var scaleParent = obj.transform.parent.localScale;
            scale.x *= scaleParent.x;
            scale.y *= scaleParent.y;
            scale.z *= scaleParent.z;
        }

        // Metres become millimetres. Example: collider x 0.6, localScale x 1.5 and parent x 1 give
        // 0.6 * 1000 * 1.5 = 900. Convert.ToInt32 rounds to the nearest integer, sending halves to
        // the even neighbour.
        ocuparance.width = Convert.ToInt32(colliderSize.x * 1000 * scale.x);
        ocuparance.depth = Convert.ToInt32(colliderSize.z * 1000 * scale.z);
        ocuparance.hight = Convert.ToInt32(colliderSize.y * 1000 * scale.y);
        ocuparance.offground = ClosetScale.offGround;

        // The resizeable values of the box data are scaled by the same factor of 1000 as the
        // sizes.
        ocuparance.arg_width = boxData.resizeableX * 1000;
        ocuparance.arg_depth = boxData.resizeableZ * 1000;
        ocuparance.arg_hight = boxData.resizeableY * 1000;
        // The frame's advanced parameter set is fetched fresh on each selection and passed as the
        // last window argument.
        MessageDef.ParaAttr frameStroyAttr = ClosetParameter.RefreshFrameParameter();

        CommInter.OnOpenWindow(PanelName.UICommonAttribute, new UICommonAttributeData(false, boxData.name,
            false, ocuparance, null, null, null, "0", frameStroyAttr));
    }

   /// <summary>
   /// 拖动拉动条
   /// </summary>
   /// <param name="dragStatus"></param>
    private void SliderStatusEvtHdl(MessageDef.OnEditorAttributeDrag dragStatus)
    {
        // arg_ison tells whether a drag is starting (true) or ending (false).
        ReadyScale(dragStatus.arg_ison);
    }

    /// <summary>
    /// Must be called with true before false. The true call records the pre-scale position,
    /// re-parents through SetScaleParent and reads obj_size; the false call releases the parent of
    /// the object captured at start. If that object has no parent at the end, reading
    /// transform.parent.gameObject throws.
    /// </summary>
    private void ReadyScale(bool status)
    {
        selectObj = SelectionMgr.selectedObj;
        drag = status;
        if (drag)
        {
            // Recording happens before SetScaleParent, so the stored position and size are those
            // from before any re-parenting.
            ClosetTools.RecordPosBefScale(selectObj); //记录操作前的位置和尺寸
            selectObjParent = ClosetTools.SetScaleParent(selectObj, true);
            GameObject box = ClosetTools.GetData(selectObj).box;
            // Size comes from the data box's collider. Scaling re-reads the selected object's
            // collider, so this value holds only until the first change.
            obj_size = box.GetComponent<BoxCollider>().size;
        }
        else
        {
            ClosetTools.SetScaleParent(selectObj.transform.parent.gameObject, false);
            selectObjParent = null;
        }
    }

    /// <summary>
    /// Example: a slider update (arg_ison true) arriving with no drag in progress is dropped; a
    /// typed value (arg_ison false) is applied every time.
    /// </summary>
    private void ScaleChanged(MessageDef.OnEditorAttribute attr)
    {
        if (attr.arg_ison)
        {
            if (!drag)
            {
                return;
            }
            Scaling(attr);
        }
        else
        {
            Scaling(attr);
        }
    }

    /// <summary>
    /// Converts the panel's millimetre width, height and depth into a localScale for which collider
    /// size times the whole scale chain equals the target. It then keeps the chosen datum corner in
    /// place and re-lays the children. Nothing happens when nothing is selected.
    /// </summary>
    private void Scaling(MessageDef.OnEditorAttribute attr)
    {
        if (SelectionMgr.selectedObj == null)
            return;
        GameObject obj = SelectionMgr.selectedObj;

        BoxCollider box_collider = obj.GetComponent<BoxCollider>();
        Vector3 obj_scale = obj.transform.localScale;
        Vector3 o_scale = Vector3.one;
        if (obj.transform.parent != null)
        {
            // Product of the parent's scale and every ancestor above it, excluding the object's
            // own scale; without a parent it stays (1,1,1).
            o_scale = GetParentScale(obj.transform.parent, obj.transform.parent.localScale);
        }
        // Overwrites what ReadyScale stored with the selected object's own collider size.
        obj_size = box_collider.size;
        // 缩放前box的大小
        float before_box_width = obj_scale.x * obj_size.x;
        float before_box_height = obj_scale.y * obj_size.y;
        float before_box_depth = obj_scale.z * obj_size.z;
        Vector3 before_box_scale = new Vector3(before_box_width, before_box_height, before_box_depth);

        // Example: depth 600 mm, collider z 0.5 and ancestor z scale 1 give 600 / 1000 / 0.5 / 1 =
        // 1.2. Collider size and ancestor scale must be non-zero on every axis.
        obj_scale.y = attr.hight / 1000f / obj_size.y / o_scale.y;
        obj_scale.x = attr.width / 1000f / obj_size.x / o_scale.x;
        obj_scale.z = attr.depth / 1000f / obj_size.z / o_scale.z;

        // The new scale is written before repositioning; the datum step below needs both the old
        // size and the new scale.
        obj.transform.localScale = obj_scale;

        // 缩放后box的大小
        Vector3 after_box_scale = obj.transform.localScale;
        // Both vectors become world values, but differently: before_box_scale is a full size
        // (scale times collider), while after_box_scale is a scale only, which
        // ResetPosByDatumPoint multiplies by obj_size itself.
        if (obj.transform.parent != null)
        {
            before_box_scale.x *= o_scale.x;
            before_box_scale.y *= o_scale.y;
            before_box_scale.z *= o_scale.z;

            after_box_scale.x *= o_scale.x;
            after_box_scale.y *= o_scale.y;
            after_box_scale.z *= o_scale.z;
        }

        // The datum point is looked up by the object's name in CabinetData.
        DatumPoint datumPoint = CabinetData.GetDatumPoint(obj.name);
        // Repositioning comes before ChildScaleChange because the children are placed relative to
        // the object's final position.
        offGround = ResetPosByDatumPoint(datumPoint, obj, before_box_scale, after_box_scale, obj_size, attr.offground);
        ChildScaleChange(obj, box_collider); //调整子物体
        // The returned millimetre height, which may have been measured or reset to 0, is kept both
        // in the static field and per object name.
        CabinetData.SetOffGround(obj.name, offGround); //记录离地高
        // Every scale change sets the object's auto-fixed flag to false in CabinetData.
        CabinetData.SetAutoFixed(obj.name, false);
    }

    /// <summary>
    /// 调整子物体大小
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="p_bc"></param>
    public static void ChildScaleChange(GameObject obj, BoxCollider p_bc)
    {
        //记录中心点（双开门，顶底装饰线通过pivot偏移修正。）
        Vector3 pos = obj.transform.position;
        // For names containing "双门", "双开" or "开门" the anchor is the collider centre in world space
        // rather than the pivot. For these names centerOffsetX is 0, because the centre offset is
        // already part of the anchor.
        if (obj.name.Contains("双门") || obj.name.Contains("双开") || obj.name.Contains("开门"))
        {
            pos = obj.transform.TransformPoint(obj.GetComponent<BoxCollider>().center);
        }

        // Full scale chain including the object's own localScale; for example own x 1.5 under a
        // parent x 2 gives 3.
        Vector3 parent_scale = GetParentScale(obj.transform, obj.transform.localScale);
        // The centre anchor already includes the collider centre offset; the pivot anchor does not.
        float centerOffsetX = (obj.name.Contains("双门") || obj.name.Contains("双开") || obj.name.Contains("开门")) ? 0f : p_bc.center.x * parent_scale.x;
        //1.记录特殊子物体的instanceID。
        int rightPanel = 0;
        // Instance IDs of the youceban, diban and diban-qian children; they stay 0 when absent.
        // The formulas below index oriChildScale with these IDs, so those children must exist and
        // have recorded scales whenever a board that uses them is present.
        int frontDown = 0;
        int backDown = 0;
        // If several children share one of these names, the last one found wins.
        foreach (Transform tf in obj.transform)
        {
            if (tf.name == "youceban")
            {
                rightPanel = tf.GetInstanceID();
            }
            if (tf.name == "diban")
            {
                backDown = tf.GetInstanceID();
            }
            if (tf.name == "diban-qian")
            {
                frontDown = tf.GetInstanceID();
            }
        }

        //2.根据特殊子物体的实际大小，联动其它子物体大小，（确保boardThickness / parent_scale为实际厚度，且boardThickness < 1）
        if (!CabinetData.CabinetObjsDic.ContainsKey(obj.name))
            return;
        // Per-child scales recorded before scaling, keyed by instance ID. Each new child scale
        // below is derived from these rather than from the current scale, so repeated calls do not
        // compound.
        Dictionary<int, Vector3> oldChildScaleDic = CabinetData.CabinetObjsDic[obj.name].oriChildScale;
        foreach (Transform tf in obj.transform)
        {
            int instanceID = tf.GetInstanceID();
            // Children without a recorded scale are left untouched.
            if (!oldChildScaleDic.ContainsKey(instanceID))
                continue;

            Vector3 boardThickness = oldChildScaleDic[instanceID];//各子物体厚度属性（缩放前）
            Vector3 now_localScale = tf.transform.localScale;
            Vector3 now_box_size = tf.GetComponent<BoxCollider>().size;

            // World thickness of the board, from its original scale, its current collider size and
            // the cabinet's scale chain.
            Vector3 boardRealThickness = Vector3.zero;//板的真实厚度
            boardRealThickness.x = boardThickness.x * now_box_size.x * parent_scale.x;
            boardRealThickness.y = boardThickness.y * now_box_size.y * parent_scale.y;
            boardRealThickness.z = boardThickness.z * now_box_size.z * parent_scale.z;
            // ClosetTools.GetMinAxisOfBoard picks one axis from the world thickness. On that axis
            // the original scale is divided by the cabinet scale, which keeps the board's world
            // thickness unchanged. Example: original x 0.018, collider x 1 and cabinet x 2 give
            // local 0.009, and 0.009 * 2 = 0.018 in world.
            MinAxis minAxis = ClosetTools.GetMinAxisOfBoard(boardRealThickness);
            if (minAxis == MinAxis.XAxis)
            {
                boardThickness.x = boardThickness.x / parent_scale.x;
            }
            else if (minAxis == MinAxis.YAxis)
            {
                boardThickness.y = boardThickness.y / parent_scale.y;
            }
            else if (minAxis == MinAxis.ZAxis)
            {
                boardThickness.z = boardThickness.z / parent_scale.z;
            }

            // Distance from a side board's centre to the cabinet centre: half the cabinet width
            // minus half the board width, both in world units. Example: collider x 1, cabinet x
            // 0.9 and a board 0.018 wide give 0.45 - 0.009 = 0.441.
            float childDisToParCenter = p_bc.size.x * parent_scale.x * 0.5f - boardThickness.x * now_box_size.x * parent_scale.x * 0.5f;
            if (tf.name == "youceban")
            {
                tf.transform.localScale = boardThickness;
                // youceban goes to the -right side of the anchor and zuoceban to the +right side.
                // When the anchor is the pivot, centerOffsetX shifts both by the collider's x
                // centre.
                tf.transform.position = pos - obj.transform.right * (childDisToParCenter - centerOffsetX);
            }
            if (tf.name == "zuoceban")
            {
                tf.transform.localScale = boardThickness;
                tf.transform.position = pos + obj.transform.right * (childDisToParCenter + centerOffsetX);
            }
            if (tf.name == "difengban")
            {
                // The width scale is rebuilt from the board's original scale s, the original
                // youceban x scale r and the cabinet scale p as (s*p + 2r*p - 2r) / p, since r / p
                // * p is r. Example: s 1, r 0.018 and p 2 give (2 + 0.072 - 0.036) / 2 = 1.018; at
                // p 1 the width stays s.
                boardThickness.x = (oldChildScaleDic[instanceID].x * parent_scale.x + oldChildScaleDic[rightPanel].x * parent_scale.x * 2
                    - oldChildScaleDic[rightPanel].x / parent_scale.x * parent_scale.x * 2) / parent_scale.x;
                // The depth scale is also divided by the cabinet z scale here, on top of any
                // division made above for the chosen axis.
                boardThickness.z = boardThickness.z / parent_scale.z;
                tf.transform.localScale = boardThickness;
                // Placed at the bottom. It moves down by half the cabinet height, minus half its
                // own height, plus the collider's y centre offset, and forward by half the cabinet
                // depth.
                tf.transform.position = pos - obj.transform.up * (parent_scale.y * p_bc.size.y * 0.5f - tf.transform.localScale.y * now_box_size.y * parent_scale.y * 0.5f + p_bc.center.y * parent_scale.y)
                    + obj.transform.forward * (parent_scale.z * p_bc.size.z * 0.5f);
            }
            if (tf.name == "dingban")
            {
                // Uses the same width rule as difengban; its position is left as it is.
                boardThickness.x = (oldChildScaleDic[instanceID].x * parent_scale.x + oldChildScaleDic[rightPanel].x * parent_scale.x * 2
                    - oldChildScaleDic[rightPanel].x / parent_scale.x * parent_scale.x * 2) / parent_scale.x;
                tf.transform.localScale = boardThickness;
            }
            if (tf.name == "beiban")
            {
                boardThickness.x = (oldChildScaleDic[instanceID].x * parent_scale.x + oldChildScaleDic[rightPanel].x * parent_scale.x * 2
                    - oldChildScaleDic[rightPanel].x / parent_scale.x * parent_scale.x * 2) / parent_scale.x;
                // Height follows the same pattern with the original diban (d) and diban-qian (f) y
                // scales: (b*p + 2d*p - 2d + f*p - f) / p, where b is the board's own original y
                // scale.
                boardThickness.y = (oldChildScaleDic[instanceID].y * parent_scale.y + oldChildScaleDic[backDown].y * parent_scale.y * 2
                    - oldChildScaleDic[backDown].y / parent_scale.y * parent_scale.y * 2 + oldChildScaleDic[frontDown].y * parent_scale.y
                    - oldChildScaleDic[frontDown].y / parent_scale.y * parent_scale.y)
                    / parent_scale.y;
                tf.transform.localScale = boardThickness;
                // Lowered from the anchor by half the cabinet height minus half its own height,
                // minus the original diban and diban-qian heights, so its lower edge sits that
                // stack above the cabinet bottom. It is pushed back by half the cabinet depth
                // minus half its own depth.
                tf.transform.position = pos
                      - obj.transform.up * (parent_scale.y * p_bc.size.y * 0.5f
                      - tf.transform.localScale.y * now_box_size.y * parent_scale.y * 0.5f
                      - (oldChildScaleDic[backDown].y / parent_scale.y * now_box_size.y * parent_scale.y)
                      - (oldChildScaleDic[frontDown].y / parent_scale.y * now_box_size.y * parent_scale.y))
                      - obj.transform.forward * (parent_scale.z * p_bc.size.z * 0.5f - tf.transform.localScale.z * now_box_size.z * 0.5f);
            }
            if (tf.name == "diban-qian")
            {
                // Width as for difengban; the height is divided by the cabinet y scale to keep its
                // world height.
                boardThickness.x = (oldChildScaleDic[instanceID].x * parent_scale.x + oldChildScaleDic[rightPanel].x * parent_scale.x * 2
                 - oldChildScaleDic[rightPanel].x / parent_scale.x * parent_scale.x * 2) / parent_scale.x;
                boardThickness.y = boardThickness.y / parent_scale.y;
                tf.transform.localScale = boardThickness;
                // Rests on the cabinet bottom (including the collider's y centre offset) and sits
                // flush with the +forward face: forward by half the cabinet depth minus half its
                // own depth.
                tf.transform.position = pos - obj.transform.up * (parent_scale.y * p_bc.size.y * 0.5f - tf.transform.localScale.y * now_box_size.y * parent_scale.y * 0.5f
                    + p_bc.center.y * parent_scale.y) + obj.transform.forward * (parent_scale.z * p_bc.size.z * 0.5f
                    - tf.transform.localScale.z * now_box_size.z * parent_scale.z * 0.5f);
            }
            if (tf.name == "diban")
            {
                boardThickness.x = (oldChildScaleDic[instanceID].x * parent_scale.x + oldChildScaleDic[rightPanel].x * parent_scale.x * 2
                   - oldChildScaleDic[rightPanel].x / parent_scale.x * parent_scale.x * 2) / parent_scale.x;
                tf.transform.localScale = boardThickness;
                // Rests on the bottom like diban-qian and is then raised by the original
                // diban-qian height, so it sits on top of it.
                tf.transform.position = pos - obj.transform.up * (parent_scale.y * p_bc.size.y * 0.5f - tf.transform.localScale.y * now_box_size.y * parent_scale.y * 0.5f
                   + p_bc.center.y * parent_scale.y - (oldChildScaleDic[frontDown].y / parent_scale.y * now_box_size.y * parent_scale.y));
            }
        }
    }

    /// <summary>
    /// 获取父物体的尺寸
    /// </summary>
    /// <param name="obj_trans"></param>
    /// <param name="obj_scale"></param>
    /// <returns></returns>
    private static Vector3 GetParentScale(Transform obj_trans, Vector3 obj_scale)
    {
        // Multiplies obj_scale by the localScale of every ancestor of obj_trans, recursing up to
        // the root. Example: 2 under a parent of 1.5 under a root of 1 returns 3. Callers pass
        // either an object's own scale or its parent's scale, which decides whether that object is
        // included.
        Vector3 scale = obj_scale;
        if (obj_trans.parent != null)
        {
            scale.x *= obj_trans.parent.localScale.x;
            scale.y *= obj_trans.parent.localScale.y;
            scale.z *= obj_trans.parent.localScale.z;

            return GetParentScale(obj_trans.parent, scale);
        }
        else
        {
            return scale;
        }
    }

    /// <summary>
    /// 根据基点重置物体坐标
    /// </summary>
    /// <param name="datumPoint"></param>
    /// <param name="obj"></param>
    /// <param name="o_scale"></param>
    /// <param name="obj_scale"></param>
    /// <param name="obj_size"></param>
    /// <param name="offGround"></param>
    /// <returns></returns>
    private static float ResetPosByDatumPoint(DatumPoint datumPoint, GameObject obj, Vector3 o_scale, Vector3 obj_scale, Vector3 obj_size, float offGround)
    {
        // o_scale receives the old world size, so these are old half extents. obj_scale receives
        // the new world scale, which is multiplied by obj_size to give the new half extents. The
        // transform's position is treated as the box centre.
        float min_obj_width = o_scale.x * 0.5f;
        float min_obj_depth = o_scale.z * 0.5f;
        float min_obj_hight = o_scale.y * 0.5f;

        float max_obj_width = obj_scale.x * obj_size.x * 0.5f;
        float max_obj_depth = obj_scale.z * obj_size.z * 0.5f;
        float max_obj_hight = obj_scale.y * obj_size.y * 0.5f;

        Vector3 o_pos = Vector3.zero;
        // Each case finds the datum corner of the old box along the transform's up, right and
        // forward axes, then places the new centre back from that same corner by the new half
        // extents, so the corner stays fixed. Example for DownLeftForward: old height 0.8 and new
        // height 1.0 put the corner at centre - up * 0.4 and the new centre at corner + up * 0.5,
        // so the centre rises 0.1 and the bottom stays put. A datum matching no case leaves the
        // position as it is.
        switch (datumPoint)
        {
            case DatumPoint.UpLeftForward: //左上前
                o_pos = obj.transform.position + obj.transform.up * min_obj_hight - obj.transform.right * min_obj_width + obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos - obj.transform.up * max_obj_hight + obj.transform.right * max_obj_width - obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.UpRightForward: //右上前
                o_pos = obj.transform.position + obj.transform.up * min_obj_hight + obj.transform.right * min_obj_width + obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos - obj.transform.up * max_obj_hight - obj.transform.right * max_obj_width - obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.UpLeftBack: //左上后
                o_pos = obj.transform.position + obj.transform.up * min_obj_hight - obj.transform.right * min_obj_width - obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos - obj.transform.up * max_obj_hight + obj.transform.right * max_obj_width + obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.UpRightBack: //右上后
                o_pos = obj.transform.position + obj.transform.up * min_obj_hight + obj.transform.right * min_obj_width - obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos - obj.transform.up * max_obj_hight - obj.transform.right * max_obj_width + obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.DownLeftForward: //左下前
                o_pos = obj.transform.position - obj.transform.up * min_obj_hight - obj.transform.right * min_obj_width + obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos + obj.transform.up * max_obj_hight + obj.transform.right * max_obj_width - obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.DownRihtForward: //右下前
                o_pos = obj.transform.position - obj.transform.up * min_obj_hight + obj.transform.right * min_obj_width + obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos + obj.transform.up * max_obj_hight - obj.transform.right * max_obj_width - obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.DownLeftBack: //左下后
                o_pos = obj.transform.position - obj.transform.up * min_obj_hight - obj.transform.right * min_obj_width - obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos + obj.transform.up * max_obj_hight + obj.transform.right * max_obj_width + obj.transform.forward * max_obj_depth;
                break;
            case DatumPoint.DownRightBack: //右下后
                o_pos = obj.transform.position - obj.transform.up * min_obj_hight + obj.transform.right * min_obj_width - obj.transform.forward * min_obj_depth;
                obj.transform.position = o_pos + obj.transform.up * max_obj_hight - obj.transform.right * max_obj_width + obj.transform.forward * max_obj_depth;
                break;
        }


        //判断物品底部有没与地面碰撞在
        RaycastHit hit;
        // Layer mask with only the "FloorLayer" bit set.
        var floorMark = (1 << LayerMask.NameToLayer("FloorLayer"));
        // Casts from the new centre along -up with no distance limit. When nothing on the floor
        // layer is hit, both the position and the passed offGround are left unchanged.
        if (Physics.Raycast(obj.transform.position, -obj.transform.up, out hit, Mathf.Infinity, floorMark))
        {
            // A hit distance more than 1 mm shorter than the new half height means the bottom is
            // below the floor, so offGround becomes 0 and y is set to the half height. Otherwise a
            // given offGround lifts the bottom that many millimetres: half height 1.0 and 100 mm
            // give y 1.1. The value -1 instead measures the current gap in millimetres and returns
            // it without moving the object. World y is written directly, so the floor is taken to
            // be at y 0.
            if (hit.distance - max_obj_hight < -0.001)
            {
                offGround = 0;
                Vector3 pos = obj.transform.position;
                pos.y = max_obj_hight + offGround / 1000;
                obj.transform.position = pos;
            }
            else if (offGround != -1f)
            {
                Vector3 pos = obj.transform.position;
                pos.y = max_obj_hight + offGround / 1000;
                obj.transform.position = pos;
            }
            else
            {
                //设定offGround的值
                offGround = (hit.distance - max_obj_hight) * 1000;
            }
        }

        // Scaling stores this millimetre value as the new static offGround.
        return offGround;
    }

    /// <summary>
    /// Updates the stored advanced parameter of the selected cabinet, then applies it; nothing
    /// happens without a selection.
    /// </summary>
    private void AdvParaSetting(MessageDef.ParaName paraName)
    {
        if (SelectionMgr.selectedObj == null)
            return;

        GameObject obj = SelectionMgr.selectedObj;
        // The parameter set is looked up by the cabinet's name.
        MessageDef.ParaAttr paraAttr = CabinetData.GetCabParaAttr(obj.name);
        MessageDef.AdvParameters advPara = paraName.arg_parame;
        //保存该面板设置
        foreach (KeyValuePair<MessageDef.AdvParameters, MessageDef.ParaName> kv in paraAttr.attrDic)
        {

            // Only the entry whose key equals the incoming parameter gets the new value. That
            // value is copied before AdjustCabAdvParaAttr clamps paraName, so it holds the
            // unclamped number.
            if (advPara == kv.Key)
            {
                kv.Value.arg_value = paraName.arg_value;
                Debug.Log("para.value: " + paraName.arg_value + " advPara: " + advPara);
            }

        }
        // The full dictionary is passed so that a branch can read other stored values, as
        // AngularLine reads KickingHeight.
        AdjustCabAdvParaAttr(obj, advPara, paraName, paraAttr.attrDic);
    }

    /// <summary>
    /// Applies one advanced parameter by finding the named direct children involved and changing
    /// their scale, position, active state or mesh. Sizes here use the cabinet's collider times its
    /// own localScale only, and millimetre inputs are divided by 1000. A branch that returns early
    /// also skips the final recording in CabinetData.
    /// </summary>
    private void AdjustCabAdvParaAttr(GameObject obj, MessageDef.AdvParameters advPara, MessageDef.ParaName paraName,
        Dictionary<MessageDef.AdvParameters, MessageDef.ParaName> attrDic)
    {
        BoxData boxData = ClosetTools.GetData(obj);
        Vector3 size = obj.GetComponent<BoxCollider>().size;
        Vector3 scale = obj.transform.localScale;
        // arg_value 0 shows youceban only, 1 shows zuoceban only, 2 shows both and 3 shows
        // neither. Other values change nothing but still trigger the refresh below.
        if (advPara == MessageDef.AdvParameters.SideState) //侧板显示状态
        {
            GameObject rightPanel = null, leftPanel = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "youceban")
                    rightPanel = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "zuoceban")
                    leftPanel = obj.transform.GetChild(i).gameObject;
            }
            // Both side panels must exist; otherwise nothing is changed or recorded.
            if (rightPanel == null || leftPanel == null)
                return;
            if (paraName.arg_value == 0)
            {
                if (!rightPanel.activeSelf)
                {
                    rightPanel.SetActive(true);
                }
                if (leftPanel.activeSelf)
                    leftPanel.SetActive(false);
            }
            else if (paraName.arg_value == 1)
            {
                if (rightPanel.activeSelf)
                    rightPanel.SetActive(false);
                if (!leftPanel.activeSelf)
                    leftPanel.SetActive(true);
            }
            else if (paraName.arg_value == 2)
            {
                if (!rightPanel.activeSelf)
                    rightPanel.SetActive(true);
                if (!leftPanel.activeSelf)
                    leftPanel.SetActive(true);
            }
            else if (paraName.arg_value == 3)
            {
                if (rightPanel.activeSelf)
                    rightPanel.SetActive(false);
                if (leftPanel.activeSelf)
                    leftPanel.SetActive(false);
            }
            // The frame parameters are rebuilt and broadcast so that listeners see the new panel
            // state.
            MessageDef.ParaAttr frameStroyAttr = ClosetParameter.RefreshFrameParameter();
            MessageInterface<MessageDef.ChangeAdvAttr>.Dispatch(new MessageDef.ChangeAdvAttr { arg_attr = frameStroyAttr });
        }
        else if (advPara == MessageDef.AdvParameters.AdjustInLeftSide)
        {
            // Changes the thickness of youceban and keeps it on the -right side; difengban only
            // contributes its depth to the placement.
            GameObject rightPanel = null, downPanel = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "youceban")
                    rightPanel = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban")
                    downPanel = obj.transform.GetChild(i).gameObject;
            }
            if (rightPanel == null || downPanel == null)
                return;
            Vector3 o_box_size = rightPanel.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale = rightPanel.transform.localScale;
            Vector3 o_box_size2 = downPanel.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale2 = downPanel.transform.localScale;
            // arg_value is cast to SideThickness. Eighteen, Twenty_Five and Thirty_Six give 0.018,
            // 0.025 and 0.036 m; for example 0.018 / cabinet x 1.2 / collider x 0.1 = 0.15. Any
            // other value keeps the current x scale.
            switch ((MessageDef.SideThickness)paraName.arg_value)
            {
                case MessageDef.SideThickness.Eighteen:
                    o_box_scale.x = 0.018f / scale.x / o_box_size.x;
                    break;
                case MessageDef.SideThickness.Twenty_Five:
                    o_box_scale.x = 0.025f / scale.x / o_box_size.x;
                    break;
                case MessageDef.SideThickness.Thirty_Six:
                    o_box_scale.x = 0.036f / scale.x / o_box_size.x;
                    break;
            }
            rightPanel.transform.localScale = o_box_scale;
            // The centre moves forward by half of (cabinet depth + difengban depth - panel depth)
            // and sideways by half of (cabinet width - panel width), both times the cabinet scale,
            // so the panel's outer face lines up with the cabinet side.
            Vector3 pos = obj.transform.position + obj.transform.forward * (size.z + o_box_scale2.z * o_box_size2.z - o_box_size.z * o_box_scale.z) * scale.z * 0.5f - obj.transform.right * (size.x - o_box_scale.x * o_box_size.x) * scale.x * 0.5f;
            rightPanel.transform.position = pos;
        }
        else if (advPara == MessageDef.AdvParameters.AdjustInRightSide)
        {
            // Mirror of the branch above, for zuoceban on the +right side.
            GameObject leftPanel = null, downPanel = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "zuoceban")
                    leftPanel = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban")
                    downPanel = obj.transform.GetChild(i).gameObject;
            }
            if (leftPanel == null || downPanel == null)
                return;
            Vector3 o_box_size = leftPanel.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale = leftPanel.transform.localScale;
            Vector3 o_box_size2 = downPanel.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale2 = downPanel.transform.localScale;
            switch ((MessageDef.SideThickness)paraName.arg_value)
            {
                case MessageDef.SideThickness.Eighteen:
                    o_box_scale.x = 0.018f / scale.x / o_box_size.x;
                    break;
                case MessageDef.SideThickness.Twenty_Five:
                    o_box_scale.x = 0.025f / scale.x / o_box_size.x;
                    break;
                case MessageDef.SideThickness.Thirty_Six:
                    o_box_scale.x = 0.036f / scale.x / o_box_size.x;
                    break;
            }
            leftPanel.transform.localScale = o_box_scale;
            Vector3 pos = obj.transform.position + obj.transform.forward * (size.z + o_box_scale2.z * o_box_size2.z - o_box_size.z * o_box_scale.z) * scale.z * 0.5f + obj.transform.right * (size.x - o_box_scale.x * o_box_size.x) * scale.x * 0.5f;
            leftPanel.transform.position = pos;
        }
        else if (advPara == MessageDef.AdvParameters.LowerCabinetHeight)  //下柜高度
        {
            // Only frame boxes use this value; for other types it is only recorded.
            if (boxData.type == BoxType.Frame)
            {
                // Clamped to 1600..2360 mm and then to the cabinet's own height. Example: a
                // cabinet 2.0 m high and a request of 2500 give 2360, then 2000.
                if (paraName.arg_value < 1600)
                    paraName.arg_value = 1600;
                if (paraName.arg_value > 2360)
                    paraName.arg_value = 2360;
                if (paraName.arg_value > (scale.y * size.y * 1000))
                    paraName.arg_value = (int)(scale.y * size.y * 1000);
                // FrameDataDic must already hold an entry for the cabinet's name.
                ClosetTools.FrameDataDic[obj.name].lowerCabHeight = paraName.arg_value;
            }
        }
        else if (advPara == MessageDef.AdvParameters.TopSealHeight) //盖顶高度
        {

        }
        else if (advPara == MessageDef.AdvParameters.CushionStructure) //垫脚结构
        {
            // No geometry changes here; the frame parameters are only refreshed and broadcast.
            MessageDef.ParaAttr frameStroyAttr = ClosetParameter.RefreshFrameParameter();
            MessageInterface<MessageDef.ChangeAdvAttr>.Dispatch(new MessageDef.ChangeAdvAttr { arg_attr = frameStroyAttr });
        }
        else if (advPara == MessageDef.AdvParameters.CushionHeight)  //垫脚高度
        {
            // Sets the height of difengban and of its -qian and -hou variants, after clamping the
            // value to 50..600 mm.
            GameObject difengban = null, difengban_qian = null, difengban_hou = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "difengban")
                    difengban = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban-qian")
                    difengban_qian = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban-hou")
                    difengban_hou = obj.transform.GetChild(i).gameObject;
            }
            if (paraName.arg_value < 50)
                paraName.arg_value = 50;
            if (paraName.arg_value > 600)
                paraName.arg_value = 600;
            // With neither difengban nor difengban-qian present, nothing is recorded. With only
            // difengban-qian present, no geometry changes but the value is still recorded.
            if (difengban == null && difengban_qian == null)
                return;
            if (difengban != null && difengban_qian == null)
            {
                Vector3 o_box_scale = difengban.transform.localScale;
                Vector3 o_box_size = difengban.GetComponent<BoxCollider>().size;
                // The height is set so that the world height equals the value; for example 100 mm,
                // collider y 1 and cabinet y 2 give 0.05.
                o_box_scale.y = paraName.arg_value / 1000f / o_box_size.y / scale.y;
                difengban.transform.localScale = o_box_scale;
                Vector3 o_pos = difengban.transform.position;
                // Bottom aligned with the cabinet bottom. Example: cabinet centre y 1.0 and height
                // 2.0 put the bottom at 0, so a 100 mm board is centred at 0.05.
                o_pos.y = obj.transform.position.y - scale.y * size.y * 0.5f + o_box_scale.y * o_box_size.y * scale.y * 0.5f;
                difengban.transform.position = o_pos;
            }
            else if (difengban != null && difengban_qian != null)
            {
                Vector3 o_box_scale = difengban.transform.localScale;
                Vector3 o_box_size = difengban.GetComponent<BoxCollider>().size;
                Vector3 o_box_scale2 = difengban_qian.transform.localScale;
                Vector3 o_box_size2 = difengban_qian.GetComponent<BoxCollider>().size;

                o_box_scale2.y = paraName.arg_value / 1000f / o_box_size2.y / scale.y;
                difengban_qian.transform.localScale = o_box_scale2;
                // difengban-hou gets the same scale and height as difengban-qian, so it must exist
                // whenever difengban-qian does.
                difengban_hou.transform.localScale = o_box_scale2;
                Vector3 o_pos = difengban_qian.transform.position;
                o_pos.y = obj.transform.position.y - scale.y * size.y * 0.5f + o_box_scale2.y * o_box_size2.y * scale.y * 0.5f;
                difengban_qian.transform.position = o_pos;

                Vector3 o_pos2 = difengban_hou.transform.position;
                o_pos2.y = obj.transform.position.y - scale.y * size.y * 0.5f + o_box_scale2.y * o_box_size2.y * scale.y * 0.5f;
                difengban_hou.transform.position = o_pos2;

                Vector3 o_pos3 = difengban.transform.position;
                // difengban keeps its own height and is moved so that its top lines up with the
                // top of difengban-qian.
                o_pos3.y = difengban_qian.transform.position.y + (o_box_scale2.y * o_box_size2.y - o_box_scale.y * o_box_size.y) * scale.y * 0.5f;
                difengban.transform.position = o_pos3;
            }

        }
        else if (advPara == MessageDef.AdvParameters.LeftColumn) //左列留缝
        {
            // Shortens youceban in depth to leave a gap. The total depth is the cabinet depth plus
            // the difengban depth.
            GameObject youceban = null, difengban = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "youceban")
                    youceban = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban")
                    difengban = obj.transform.GetChild(i).gameObject;
            }
            if (youceban == null || difengban == null)
                return;
            Vector3 o_box_size1 = youceban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale1 = youceban.transform.localScale;
            Vector3 o_box_size2 = difengban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale2 = difengban.transform.localScale;
            if (paraName.arg_value < 0)
                paraName.arg_value = 0;
            // Example: a total of 600 mm and a request of 700 clamp to 510, leaving a panel 90 mm
            // deep; negative requests become 0.
            int max = (int)((size.z + o_box_scale2.z * o_box_size2.z) * scale.z * 1000);
            if (paraName.arg_value > max - 90)
                paraName.arg_value = max - 90;
            // The panel's world depth becomes the total minus the gap.
            o_box_scale1.z = (max - paraName.arg_value) / 1000f / o_box_size1.z / scale.z;
            youceban.transform.localScale = o_box_scale1;
            // The panel's +forward face stays at half the total depth from the cabinet centre, so
            // the gap opens on the -forward side. Sideways it sits flush with the -right side, as
            // in AdjustInLeftSide.
            Vector3 pos = obj.transform.position + obj.transform.forward * (size.z + o_box_scale2.z * o_box_size2.z - o_box_size1.z * o_box_scale1.z) * scale.z * 0.5f
                - obj.transform.right * (size.x - o_box_scale1.x * o_box_size1.x) * scale.x * 0.5f;
            youceban.transform.position = pos;
        }
        else if (advPara == MessageDef.AdvParameters.RightColumn) //右列留缝
        {
            // Mirror of LeftColumn, for zuoceban on the +right side.
            GameObject zuoceban = null, difengban = null;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "zuoceban")
                    zuoceban = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "difengban")
                    difengban = obj.transform.GetChild(i).gameObject;
            }
            if (zuoceban == null || difengban == null)
                return;
            Vector3 o_box_size1 = zuoceban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale1 = zuoceban.transform.localScale;
            Vector3 o_box_size2 = difengban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale2 = difengban.transform.localScale;
            if (paraName.arg_value < 0)
                paraName.arg_value = 0;
            int max = (int)((size.z + o_box_scale2.z * o_box_size2.z) * scale.z * 1000);
            if (paraName.arg_value > max - 90)
                paraName.arg_value = max - 90;
            o_box_scale1.z = (max - paraName.arg_value) / 1000f / o_box_size1.z / scale.z;
            zuoceban.transform.localScale = o_box_scale1;
            Vector3 pos = obj.transform.position + obj.transform.forward * (size.z + o_box_scale2.z * o_box_size2.z - o_box_size1.z * o_box_scale1.z) * scale.z * 0.5f
                + obj.transform.right * (size.x - o_box_scale1.x * o_box_size1.x) * scale.x * 0.5f;
            zuoceban.transform.position = pos;
        }
        else if (advPara == MessageDef.AdvParameters.BothAvoidFootHeight) //两侧边避脚高度
        {
            // Clamped from 0 up to 100 mm less than the cabinet height, and only stored in the
            // frame data. The side meshes change when BothAvoidFootDepth runs, which reads this
            // value.
            if (paraName.arg_value < 0)
                paraName.arg_value = 0;
            if (paraName.arg_value > (size.y * scale.y * 1000 - 100))
                paraName.arg_value = (int)(size.y * scale.y * 1000 - 100);
            FrameData frameData = ClosetTools.GetFrameData(obj.name);
            frameData.avoidFootHeight = paraName.arg_value;
        }
        else if (advPara == MessageDef.AdvParameters.BothAvoidFootDepth) //两侧边避脚进深
        {
            // Rebuilds the meshes of youceban and zuoceban with a rectangular notch at the bottom
            // of the -z side. The notch is avoidFootHeight high and as deep as the clamped value.
            int right_AvoidFootDepth = 0, left_AvoidFootDepth = 0;
            GameObject youceban = null, zuoceban = null;
            FrameData frameData = ClosetTools.GetFrameData(obj.name);
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "youceban")
                    youceban = obj.transform.GetChild(i).gameObject;
                else if (obj.transform.GetChild(i).name == "zuoceban")
                    zuoceban = obj.transform.GetChild(i).gameObject;
            }
            if (youceban == null || zuoceban == null)
                return;
            Vector3 o_box_size1 = youceban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale1 = youceban.transform.localScale;
            Vector3 o_box_size2 = zuoceban.GetComponent<BoxCollider>().size;
            Vector3 o_box_scale2 = zuoceban.transform.localScale;

            Mesh mesh1 = youceban.GetComponent<MeshFilter>().mesh;
            Mesh mesh2 = zuoceban.GetComponent<MeshFilter>().mesh;
            // Both meshes are cleared first, so the new vertex array can be assigned without
            // conflicting with the old triangle indices.
            mesh1.Clear();
            mesh2.Clear();

            right_AvoidFootDepth = left_AvoidFootDepth = paraName.arg_value;
            if (right_AvoidFootDepth < 0)
                right_AvoidFootDepth = 0;
            // Depth is limited to the panel's world depth minus 90 mm, or to 0 when the panel is
            // 90 mm deep or less. Example: a 600 mm panel limits a request of 600 to 510.
            if (right_AvoidFootDepth > o_box_scale1.z * o_box_size1.z * scale.z * 1000 - 90)
            {
                if (o_box_scale1.z * o_box_size1.z * scale.z * 1000 - 90 <= 0.01f)
                    right_AvoidFootDepth = 0;
                else
                    right_AvoidFootDepth = (int)(o_box_scale1.z * o_box_size1.z * scale.z * 1000 - 90);
            }
            // Half extents of the panel's collider in its own local units.
            float x = o_box_size1.x * 0.5f;
            float y = o_box_size1.y * 0.5f;
            float z = o_box_size1.z * 0.5f;
            // Local y of the notch top: avoidFootHeight above the bottom, converted through the
            // panel's y scale. Example: half height 0.5, scale 2 and 100 mm give (-1 + 0.1) / 2 =
            // -0.45.
            float o_y1 = (-y * o_box_scale1.y + frameData.avoidFootHeight / 1000f) / o_box_scale1.y;
            // Local z of the notch wall, the clamped depth in from the -z face, converted the same
            // way.
            float o_z1 = (-z * o_box_scale1.z + right_AvoidFootDepth / 1000f) / o_box_scale1.z;
            // Seven outline points on the +x face, then the same seven on the -x face. The outline
            // runs from the top at +z down the +z edge, along the bottom to the notch, up to the
            // notch top, across to -z, and up to the top at -z.
            Vector3[] vertice1 = new[]{
                new Vector3(x,y,z),new Vector3(x,o_y1,z),new Vector3(x,-y,z),new Vector3(x,-y,o_z1),new Vector3(x,o_y1,o_z1),new Vector3(x,o_y1,-z),
                new Vector3(x,y,-z),new Vector3(-x,y,-z),new Vector3(-x,y,z),new Vector3(-x,o_y1,z),new Vector3(-x,-y,z),
                new Vector3(-x,-y,o_z1),new Vector3(-x,o_y1,o_z1),new Vector3(-x,o_y1,-z)
            };
            FrameLRboardMeshRender(mesh1, obj, vertice1);
            // The youceban result goes into left_AvoidFootDepth; below, the zuoceban result goes
            // into right_AvoidFootDepth.
            frameData.left_AvoidFootDepth = right_AvoidFootDepth;

            if (left_AvoidFootDepth < 0)
                left_AvoidFootDepth = 0;
            if (left_AvoidFootDepth > o_box_scale2.z * o_box_size2.z * scale.z * 1000 - 90)
            {
                if (o_box_scale1.z * o_box_size2.z * o_box_scale2.z * 1000 - 90 < 0.01f)
                    left_AvoidFootDepth = 0;
                else
                    left_AvoidFootDepth = (int)(o_box_scale2.z * o_box_size2.z * scale.z * 1000 - 90);
            }
            x = o_box_size1.x * 0.5f;
            y = o_box_size1.y * 0.5f;
            z = o_box_size1.z * 0.5f;
            o_y1 = (-y * o_box_scale2.y + frameData.avoidFootHeight / 1000f) / o_box_scale2.y;
            o_z1 = (-z * o_box_scale2.z + left_AvoidFootDepth / 1000f) / o_box_scale2.z;
            Vector3[] vertice2 = new[]{
                new Vector3(x,y,z),new Vector3(x,o_y1,z),new Vector3(x,-y,z),new Vector3(x,-y,o_z1),new Vector3(x,o_y1,o_z1),new Vector3(x,o_y1,-z),
                new Vector3(x,y,-z),new Vector3(-x,y,-z),new Vector3(-x,y,z),new Vector3(-x,o_y1,z),new Vector3(-x,-y,z),
                new Vector3(-x,-y,o_z1),new Vector3(-x,o_y1,o_z1),new Vector3(-x,o_y1,-z)
            };
            FrameLRboardMeshRender(mesh2, obj, vertice2);
            frameData.right_AvoidFootDepth = left_AvoidFootDepth;
            // The larger of the two clamped depths is the value that gets recorded.
            if (right_AvoidFootDepth > left_AvoidFootDepth)
                paraName.arg_value = right_AvoidFootDepth;
            else
                paraName.arg_value = left_AvoidFootDepth;
        }
        else if (advPara == MessageDef.AdvParameters.BothSidesAvoidFoot)
        {

        }
        else if (advPara == MessageDef.AdvParameters.TopCabHeight)
        {

        }
        else if (advPara == MessageDef.AdvParameters.KickingHeight) //踢脚高度
        {
            // Clamped to 50..200 mm and applied with the kick board shown.
            if (paraName.arg_value < 50)
                paraName.arg_value = 50;
            if (paraName.arg_value > 200)
                paraName.arg_value = 200;
            CornerBoardScaling(obj, paraName.arg_value, true);
        }
        else if (advPara == MessageDef.AdvParameters.AngularLine) //倒角线
        {
            // arg_value 0 hides the kick board and any other value shows it. Its height comes from
            // the stored KickingHeight entry, which must exist in attrDic.
            bool isShowCB = paraName.arg_value == 0 ? false : true;
            float yFix = attrDic[MessageDef.AdvParameters.KickingHeight].arg_value;
            CornerBoardScaling(obj, yFix, isShowCB);
        }
        else if (advPara == MessageDef.AdvParameters.Backplane) //背板
        {
            // Only the first child named beiban is toggled: shown for 0, hidden otherwise.
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                if (obj.transform.GetChild(i).name == "beiban")
                {
                    GameObject backPanel = obj.transform.GetChild(i).gameObject;
                    if (paraName.arg_value == 0)
                        backPanel.SetActive(true);
                    else
                        backPanel.SetActive(false);
                    break;
                }
            }
        }
        else if (advPara == MessageDef.AdvParameters.CornorCutWidth) //转角宽
        {

        }
        else if (advPara == MessageDef.AdvParameters.CornorCutDepth) //转角深
        {

        }
        // Records the value, possibly clamped, for every branch that did not return early,
        // including branches that change nothing else.
        CabinetData.SetCabAdvParameter(obj.name, advPara, paraName.arg_value);
    }

    /// <summary>
    /// 修正踢脚线
    /// </summary>
    /// <param name="obj">柜子对象</param>
    /// <param name="yFix">高度</param>
    private void CornerBoardScaling(GameObject obj, float yFix, bool isShowCB)
    {
        // Sets the height and visibility of diban-qian from yFix (mm), re-places diban and resizes
        // beiban around it, and re-lays the door fronts for double-door names. Depth placements
        // subtract the thickness of the first door panel and handle found, so the boards fit in
        // the depth those leave.
        Vector3 o_box_size = obj.GetComponent<BoxCollider>().size;
        Vector3 o_box_scale = obj.transform.localScale;

        // Door and handle size and scale start at zero, so when no door or handle is found they
        // take nothing off the depth.
        Vector3 o_box_scale1 = Vector3.one;
        Vector3 o_pos1 = Vector3.one;

        Vector3 o_box_size3 = Vector3.zero;
        Vector3 o_box_scale3 = Vector3.zero;
        Vector3 o_box_size4 = Vector3.zero;
        Vector3 o_box_scale4 = Vector3.zero;

        GameObject diban_qian = null;   //前地板
        GameObject beiban = null;       //背板
        GameObject diban = null;        //底板
        GameObject dingban = null;      //顶板

        GameObject pingmen = null;
        GameObject menban = null;
        GameObject pingmenhandle = null;


        GameObject choutimen = null;
        GameObject choutimenban = null;
        GameObject choutimenhandle = null;
        // These flags track whether a door panel and a handle are still wanted. After the first
        // pingbanmen or chouti_ child both are cleared, and each is set again only if its part was
        // not found, so later containers are searched only for the missing part.
        bool isMenban = true, isChoutiMenban = true;
        //遍历子级物体
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            if (obj.transform.GetChild(i).name == "dingban")  //如果是顶板
            {
                dingban = obj.transform.GetChild(i).gameObject;
            }
            else if (obj.transform.GetChild(i).name == "diban")//底板
            {
                diban = obj.transform.GetChild(i).gameObject;
            }
            else if (obj.transform.GetChild(i).name == "beiban")//背板
            {
                beiban = obj.transform.GetChild(i).gameObject;
            }
            else if (obj.transform.GetChild(i).name == "diban-qian")//前地板
            {
                diban_qian = obj.transform.GetChild(i).gameObject;
            }
            else if (obj.transform.GetChild(i).name.Contains("pingbanmen"))
            {
                if (isMenban || isChoutiMenban)
                {
                    //共同子物体
                    pingmen = obj.transform.GetChild(i).gameObject;
                    for (int j = 0; j < pingmen.transform.childCount; j++)
                    {
                        if (pingmen.transform.GetChild(j).name == "menban" && isMenban)
                        {
                            menban = pingmen.transform.GetChild(j).gameObject;
                        }
                        else if (pingmen.transform.GetChild(j).name.Contains("Handle") && isChoutiMenban)
                        {
                            pingmenhandle = pingmen.transform.GetChild(j).gameObject;
                        }
                    }

                    isMenban = isChoutiMenban = false;
                    if (menban != null)
                    {
                        o_box_size3 = menban.GetComponent<BoxCollider>().size;
                        o_box_scale3 = menban.transform.localScale;
                        // The panel's scale is multiplied by its container's scale to express it
                        // in cabinet units.
                        o_box_scale3.x = o_box_scale3.x * pingmen.transform.localScale.x;
                        o_box_scale3.y = o_box_scale3.y * pingmen.transform.localScale.y;
                        o_box_scale3.z = o_box_scale3.z * pingmen.transform.localScale.z;
                    }
                    else
                    {
                        isMenban = true;
                    }
                    if (pingmenhandle != null)
                    {
                        o_box_size4 = pingmenhandle.GetComponent<BoxCollider>().size;
                        o_box_scale4 = pingmenhandle.transform.localScale;
                        o_box_scale4.x = o_box_scale4.x * pingmen.transform.localScale.x;
                        o_box_scale4.y = o_box_scale4.y * pingmen.transform.localScale.y;
                        o_box_scale4.z = o_box_scale4.z * pingmen.transform.localScale.z;
                    }
                    else
                    {
                        isChoutiMenban = true;
                    }
                }
            }
            else if (obj.transform.GetChild(i).name.Contains("chouti_"))
            {
                if (isMenban || isChoutiMenban)
                {
                    //共同子物体
                    choutimen = obj.transform.GetChild(i).gameObject;
                    for (int j = 0; j < choutimen.transform.childCount; j++)
                    {
                        if (choutimen.transform.GetChild(j).name == "choutimenban" && isMenban)
                        {
                            menban = choutimen.transform.GetChild(j).gameObject;
                        }
                        else if (choutimen.transform.GetChild(j).name.Contains("Handle") && isChoutiMenban)
                        {
                            choutimenhandle = choutimen.transform.GetChild(j).gameObject;
                        }
                    }

                    isMenban = isChoutiMenban = false;
                    if (menban != null)
                    {
                        o_box_size3 = menban.GetComponent<BoxCollider>().size;
                        o_box_scale3 = menban.transform.localScale;
                        o_box_scale3.x = o_box_scale3.x * choutimen.transform.localScale.x;
                        o_box_scale3.y = o_box_scale3.y * choutimen.transform.localScale.y;
                        o_box_scale3.z = o_box_scale3.z * choutimen.transform.localScale.z;
                    }
                    else
                    {
                        isMenban = true;
                    }
                    if (choutimenhandle != null)
                    {
                        o_box_size4 = choutimenhandle.GetComponent<BoxCollider>().size;
                        o_box_scale4 = choutimenhandle.transform.localScale;
                        o_box_scale4.x = o_box_scale4.x * choutimen.transform.localScale.x;
                        o_box_scale4.y = o_box_scale4.y * choutimen.transform.localScale.y;
                        o_box_scale4.z = o_box_scale4.z * choutimen.transform.localScale.z;
                    }
                    else
                    {
                        isChoutiMenban = true;
                    }
                }
            }
        }

        // Without diban-qian nothing is changed.
        if (diban_qian == null) //没有底边无需操作
            return;
        //踢脚线扫描
        Vector3 diban_qian_size = diban_qian.GetComponent<BoxCollider>().size;
        if (isShowCB)
        {
            if (!diban_qian.activeSelf)
                diban_qian.SetActive(true);
            o_box_scale1 = diban_qian.transform.localScale;
            // yFix is in millimetres; for example 100 mm with collider y 1 and cabinet y 2 gives
            // 0.05.
            o_box_scale1.y = yFix / 1000 / diban_qian_size.y / o_box_scale.y;
            diban_qian.transform.localScale = o_box_scale1;
            // Bottom-aligned. A forward offset of half of (depth - door panel - handle - board
            // depth) puts its +forward face at half of (depth - door panel - handle) from the
            // centre.
            o_pos1 = obj.transform.position - obj.transform.up * (o_box_size.y - o_box_scale1.y * diban_qian_size.y) * o_box_scale.y * 0.5f  //虚拟底边的摆放
                     + obj.transform.forward * (o_box_size.z - o_box_size3.z * o_box_scale3.z - o_box_size4.z * o_box_scale4.z - o_box_scale1.z * diban_qian_size.z) * o_box_scale.z * 0.5f;
            diban_qian.transform.position = o_pos1;
        }
        else
        {
            if (diban_qian.activeSelf)
                diban_qian.SetActive(false);
        }

        //虚拟底板
        if (diban == null)
            return;
        // When present, diban is re-placed. It is lifted by yFix / 1000 above the bottom when the
        // kick board is shown, and otherwise rests on the bottom.
        BoxCollider diban_collider = diban.GetComponent<BoxCollider>();
        o_box_scale1 = diban.transform.localScale;
        if (isShowCB)
        {
            o_pos1 = obj.transform.position - obj.transform.up * (o_box_scale.y * o_box_size.y * 0.5f - o_box_scale1.y * diban_collider.size.y * 0.5f * o_box_scale.y  //虚拟底板的摆放
                     - yFix / 1000)
                     + obj.transform.forward * (o_box_size.z - o_box_size3.z * o_box_scale3.z - o_box_size4.z * o_box_scale4.z - o_box_scale1.z * diban_collider.size.z) * o_box_scale.z * 0.5f;
        }
        else
        {
            o_pos1 = obj.transform.position - obj.transform.up * (o_box_scale.y * o_box_size.y * 0.5f - o_box_scale1.y * diban_collider.size.y * 0.5f * o_box_scale.y)
                     + obj.transform.forward * (o_box_size.z - o_box_size3.z * o_box_scale3.z - o_box_size4.z * o_box_scale4.z - o_box_scale1.z * diban_collider.size.z) * o_box_scale.z * 0.5f;
        }
        diban.transform.position = o_pos1;

        // beiban needs dingban as well; without either, nothing further changes and the
        // double-door step is skipped.
        if (dingban == null || beiban == null)
            return;
        //背板
        BoxCollider dingban_collider = dingban.GetComponent<BoxCollider>();
        BoxCollider beiban_collider = beiban.GetComponent<BoxCollider>();
        o_box_scale1 = beiban.transform.localScale;
        if (isShowCB)
        {
            // With the kick board shown, the height fills the cabinet minus diban-qian, diban and
            // dingban; otherwise diban-qian is not subtracted.
            o_box_scale1.y = (o_box_scale.y * o_box_size.y - diban_qian.transform.localScale.y * diban_qian_size.y * o_box_scale.y - diban.transform.localScale.y * diban_collider.size.y * o_box_scale.y
                         - dingban.transform.localScale.y * dingban_collider.size.y * o_box_scale.y) / beiban_collider.size.y / o_box_scale.y;
            // Its top sits just below dingban, and it is pushed toward -forward by half of (depth
            // + door panel + handle - board depth).
            o_pos1 = obj.transform.position + obj.transform.up * (o_box_scale.y * o_box_size.y * 0.5f - o_box_scale1.y * beiban_collider.size.y * 0.5f * o_box_scale.y
                     - dingban.transform.localScale.y * dingban_collider.size.y * o_box_scale.y) - obj.transform.forward * (o_box_size.z + o_box_size3.z * o_box_scale3.z + o_box_size4.z * o_box_scale4.z - o_box_scale1.z * beiban_collider.size.z) * o_box_scale.z * 0.5f;
        }
        else
        {
            o_box_scale1.y = (o_box_scale.y * o_box_size.y - diban.transform.localScale.y * diban_collider.size.y * o_box_scale.y
                         - dingban.transform.localScale.y * dingban_collider.size.y * o_box_scale.y) / beiban_collider.size.y / o_box_scale.y;
            // Without the kick board only the depth offset is applied, so it is centred vertically
            // on the cabinet.
            o_pos1 = obj.transform.position - obj.transform.forward * (o_box_size.z + o_box_size3.z * o_box_scale3.z + o_box_size4.z * o_box_scale4.z - o_box_scale1.z * beiban_collider.size.z) * o_box_scale.z * 0.5f;
        }
        beiban.transform.localScale = o_box_scale1;
        beiban.transform.position = o_pos1;

        // Only names containing "双门" or "双开" re-lay doors; "开门" alone, which ChildScaleChange also
        // checks, does not.
        if (obj.name.Contains("双门") || obj.name.Contains("双开"))
        {
            CornerBoardScaling2(obj, yFix, isShowCB);
        }
    }

    /// <summary>
    /// Splits the door and drawer containers into two columns, orders each column from top to
    /// bottom, and fits their heights.
    /// </summary>
    private void CornerBoardScaling2(GameObject obj, float yFix, bool isShowCB)
    {
        List<Transform> allDoorList = new List<Transform>();
        List<Transform> doors_left = new List<Transform>();
        List<Transform> doors_right = new List<Transform>();

        GetLRDoorList(obj, allDoorList, doors_left, doors_right);
        Sorted(doors_left);
        Sorted(doors_right);

        AllDoorAndDrawerScaling(obj, yFix, doors_left, doors_right, isShowCB);
    }

    //获取所有门
    private void GetLRDoorList(GameObject obj, List<Transform> door_drawer, List<Transform> leftDoor, List<Transform> rightDoor)
    {
        // Starts below any real height, so the first door or drawer always passes the test below.
        float y_max = float.MinValue;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            if (obj.transform.GetChild(i).name.Contains("pingbanmen") || obj.transform.GetChild(i).name.Contains("chouti_"))
            {
                door_drawer.Add(obj.transform.GetChild(i));
                // A child at or within 0.001 of the highest y so far becomes or replaces
                // leftDoor[0] when it is higher or sits at the same x and z. A tie at a different
                // x or z (beyond 0.01) becomes rightDoor[0] if that slot is still empty, or
                // replaces it when x and z match.
                if ((obj.transform.GetChild(i).position.y > y_max) || ((Mathf.Abs(obj.transform.GetChild(i).position.y - y_max) < 0.001f))) //y坐标最大的一定为左门第一扇门
                {
                    if (leftDoor.Count == 0)
                    {
                        leftDoor.Add(obj.transform.GetChild(i));
                    }
                    else if ((obj.transform.GetChild(i).position.y > y_max) || (Mathf.Abs(obj.transform.GetChild(i).position.x - (leftDoor[0].position.x)) < 0.001f && Mathf.Abs(obj.transform.GetChild(i).position.z - (leftDoor[0].position.z)) < 0.001f))
                    {
                        leftDoor[0] = obj.transform.GetChild(i);
                    }
                    if (Mathf.Abs(obj.transform.GetChild(i).position.y - y_max) < 0.001f)
                    {
                        if (Mathf.Abs(obj.transform.GetChild(i).position.x - (leftDoor[0].position.x)) > 0.01f || Mathf.Abs(obj.transform.GetChild(i).position.z - (leftDoor[0].position.z)) > 0.01f)
                        {
                            if (rightDoor.Count == 0)
                            {
                                rightDoor.Add(obj.transform.GetChild(i));
                            }
                            else if (Mathf.Abs(obj.transform.GetChild(i).position.x - (rightDoor[0].position.x)) < 0.001f)
                            {
                                if (Mathf.Abs(obj.transform.GetChild(i).position.z - (rightDoor[0].position.z)) < 0.001f)
                                {
                                    rightDoor[0] = obj.transform.GetChild(i);
                                }
                            }
                        }
                    }
                    // y_max changes only when the child is at or above it, so it ends as the
                    // height of the highest door or drawer.
                    y_max = obj.transform.GetChild(i).position.y;
                }
            }
        }
        //再区分左右
        Vector3 o_scale = obj.transform.InverseTransformPoint(leftDoor[0].position);
        if (rightDoor.Count != 0)
        {
            Vector3 o_scale2 = obj.transform.InverseTransformPoint(rightDoor[0].position);
            if (o_scale.x > o_scale2.x)
            {
                Transform temp = leftDoor[0];
                leftDoor[0] = rightDoor[0];
                rightDoor[0] = temp;
            }
            // Remaining children within 0.001 of the right head in world x and z go to the right
            // column. Every other child whose name differs from both heads goes left, so name
            // comparisons decide what counts as a head.
            for (int i = 0; i < door_drawer.Count; i++)
            {
                if (Mathf.Abs(door_drawer[i].position.x - rightDoor[0].position.x) < 0.001f) //顶端
                {
                    if (Mathf.Abs(door_drawer[i].position.z - rightDoor[0].position.z) < 0.001f //前端
                        && door_drawer[i].name != rightDoor[0].name && door_drawer[i].name != leftDoor[0].name)
                    {
                        rightDoor.Add(door_drawer[i]);
                        continue;
                    }
                }
                if (door_drawer[i].name != leftDoor[0].name && door_drawer[i].name != rightDoor[0].name)
                {
                    leftDoor.Add(door_drawer[i]);
                }
            }
        }
        else
        {
            // Without a right head, every collected child is appended to the left list.
            for (int i = 0; i < door_drawer.Count; i++)
            {
                leftDoor.Add(door_drawer[i]);
            }
        }
    }
    //位置冒泡排序
    private void Sorted(List<Transform> list)
    {
        // Selection sort by world y, highest first: each pass finds the highest remaining item at
        // or after j and swaps it into j. Example: y 0.2, 0.8, 0.5 becomes 0.8, 0.5, 0.2. Ties
        // keep the earlier item because the comparison is strict, and an empty list is left as is.
        int index = -1;
        for (int j = 0; j < list.Count; j++)
        {
            float y_max = float.MinValue;
            for (int k = j; k < list.Count; k++)
            {
                if (list[k].position.y > y_max)
                {
                    y_max = list[k].position.y;
                    index = k;
                }
            }
            // Each pass over a non-empty range sets index at least once, since any finite y
            // exceeds float.MinValue.
            Transform temp = list[j];
            list[j] = list[index];
            list[index] = temp;
        }
    }

    private void AllDoorAndDrawerScaling(GameObject obj, float yFix, List<Transform> leftDoor, List<Transform> rightDoor, bool isShowCB)
    {
        // Lays out each column by giving every door one shared y scale and stacking the doors
        // downwards from the cabinet top.
        Vector3 o_box_size = obj.GetComponent<BoxCollider>().size;
        Vector3 o_box_scale = obj.transform.localScale;
        // Cabinet height in its parent's units: collider size times its own scale.
        float hight = o_box_size.y * o_box_scale.y;
        float doorHeight = 0;
        // The gap between the first two doors in the left column, centre distance minus half
        // heights. With fewer than two entries there the gap is 0.
        float gap = leftDoor.Count < 2 ? 0f : (leftDoor[0].position.y - leftDoor[1].position.y) - (leftDoor[0].localScale.y * leftDoor[0].GetComponent<BoxCollider>().size.y + leftDoor[1].localScale.y * leftDoor[1].GetComponent<BoxCollider>().size.y) * o_box_scale.y * 0.5f; //门之间的间距

        // With the kick board shown the factor is hight / hight = 1. Example otherwise: height
        // 2.0, yFix 100 and two left doors with a gap of 0.002 give doorHeight 1.896 and a factor
        // of about 1.0549.
        if (isShowCB)    //扫描地脚线
            doorHeight = hight;
        else
            doorHeight = hight - yFix / 1000 - leftDoor.Count * gap;

        // o_y replaces each door's y scale outright rather than multiplying into it; doorHeight
        // must not be 0.
        float o_y = hight / (doorHeight);
        Vector3 o_scale1 = Vector3.zero;
        Vector3 o_pos1 = Vector3.zero;
        for (int i = 0; i < leftDoor.Count; i++)
        {
            o_scale1 = leftDoor[i].localScale;
            o_scale1.y = o_y;
            leftDoor[i].localScale = o_scale1;

            o_pos1 = leftDoor[i].position;
            float z = 0;
            // z sums door heights in cabinet units. The first door uses only its own height, so
            // its top meets the cabinet top. A later door adds twice each earlier height plus 0.01
            // per earlier door, then its own height, which puts its top 0.005 (times the cabinet
            // scale) below the previous door's bottom.
            for (int j = 0; j <= i; j++)
            {
                Vector3 o_size = leftDoor[j].GetComponent<BoxCollider>().size;
                if (i == 0)
                    z += o_size.y * leftDoor[j].localScale.y;
                else if (j == i)
                    z += o_size.y * leftDoor[j].localScale.y;
                else
                    z += o_size.y * leftDoor[j].localScale.y * 2 + 0.01f;
            }
            // Only y changes; x and z keep their current world values.
            o_pos1.y = obj.transform.position.y + (o_box_size.y - z) * o_box_scale.y * 0.5f;
            leftDoor[i].position = o_pos1;
        }
        // The right column is laid out the same way, with the same factor.
        for (int i = 0; i < rightDoor.Count; i++)
        {
            o_scale1 = rightDoor[i].localScale;
            o_scale1.y = o_y;
            rightDoor[i].localScale = o_scale1;

            o_pos1 = rightDoor[i].position;
            float z = 0;
            for (int j = 0; j <= i; j++)
            {
                Vector3 o_size = rightDoor[j].GetComponent<BoxCollider>().size;
                if (i == 0)
                    z += o_size.y * rightDoor[j].localScale.y;
                else if (j == i)
                    z += o_size.y * rightDoor[j].localScale.y;
                else
                    z += o_size.y * rightDoor[j].localScale.y * 2 + 0.01f;
            }
            o_pos1.y = obj.transform.position.y + (o_box_size.y - z) * o_box_scale.y * 0.5f;
            rightDoor[i].position = o_pos1;
        }
    }

    /// <summary>
    /// 门放缩
    /// </summary>
    /// <param name="list"></param>
    /// <param name="obj"></param>
    /// <param name="zoomMtp"></param>
    private void DoorScaling(List<Transform> list, GameObject obj, float zoomMtp)
    {
        // Stacks one list the same way as AllDoorAndDrawerScaling, with a given y scale. It
        // measures the cabinet with the obj_size field and obj's localScale, so obj_size must hold
        // that cabinet's collider size.
        Vector3 o_scale = Vector3.zero;
        Vector3 o_pos = Vector3.zero;
        for (int i = 0; i < list.Count; i++)
        {
            o_scale = list[i].localScale;
            o_scale.y = zoomMtp;
            list[i].localScale = o_scale;

            o_pos = list[i].position;
            float z = 0;
            for (int j = 0; j <= i; j++)
            {
                Vector3 o_size = list[j].GetComponent<BoxCollider>().size;
                if (i == 0)
                    z += o_size.y * list[j].localScale.y;
                else if (j == i)
                    z += o_size.y * list[j].localScale.y;
                else
                    z += o_size.y * list[j].localScale.y * 2 + 0.01f;
            }
            o_pos.y = obj.transform.position.y + (obj_size.y - z) * obj.transform.localScale.y * 0.5f;
            list[i].position = o_pos;
        }
    }

    /// <summary>
    /// Sets world y so that the object rests attr.offground millimetres above y 0: half its height
    /// from obj_size and scale, plus attr.offground / 1000. For frame boxes, the half height of a
    /// child named "dingfengban-qian", scaled by the frame's y scale, is added when that child
    /// exists.
    /// </summary>
    private void SetObjLocation(GameObject obj, MessageDef.OnEditorAttribute attr, Vector3 scale)
    {
        BoxData boxData = ClosetTools.GetData(obj);
        if (boxData.type == BoxType.Frame)
        {
            //框体特殊处理
            Transform diban_qian = obj.transform.Find("dingfengban-qian");
            BoxCollider box_diban_qian = null;
            Vector3 diban_qian_size = Vector3.one;
            Vector3 before_box_scale = Vector3.zero;
            // Here diban_qian_size holds the child's localScale and before_box_scale holds its
            // collider size. Without that child before_box_scale stays zero, so the extra term
            // drops out.
            if (diban_qian != null)
            {
                box_diban_qian = diban_qian.GetComponent<BoxCollider>();
                diban_qian_size = diban_qian.localScale;
                before_box_scale = box_diban_qian.size;
            }

            Vector3 o_box_scale = obj.transform.localScale;
            float new_y = obj_size.y * scale.y * 0.5f + before_box_scale.y * diban_qian_size.y * 0.5f * o_box_scale.y + attr.offground / 1000;
            obj.transform.position = new Vector3(obj.transform.position.x, new_y, obj.transform.position.z);
        }
        else
        {
            // Other box types rest directly on the offset: half height plus the offset in metres.
            obj.transform.position = new Vector3(obj.transform.position.x, (obj_size.y * scale.y * 0.5f + attr.offground / 1000), obj.transform.position.z);
        }
    }
    /// <summary>
    /// 渲染框架两侧平面
    /// </summary>
    /// <param name="mesh"></param>
    /// <param name="obj"></param>
    /// <param name="vertices"></param>
    private void FrameLRboardMeshRender(Mesh mesh, GameObject obj, Vector3[] vertices)
    {
        // Ten rectangular faces, each written as two triangles with its own six vertices, so faces
        // share no vertex. They are the +z end, the upper and lower parts of the +x side, the -z
        // end above the notch, the notch wall, the upper and lower parts of the -x side, the top,
        // the bottom in front of the notch and the notch ceiling.
        mesh.vertices = new[]{
            vertices[0],vertices[8],vertices[10],vertices[10],vertices[2],vertices[0],vertices[6],vertices[0],vertices[1],vertices[1],vertices[5],vertices[6],
            vertices[1],vertices[2],vertices[3],vertices[3],vertices[4],vertices[1],vertices[7],vertices[6],vertices[5],vertices[5],vertices[13],vertices[7],
            vertices[4],vertices[3],vertices[11],vertices[11],vertices[12],vertices[4],vertices[8],vertices[7],vertices[13],vertices[13],vertices[9],vertices[8],
            vertices[9],vertices[12],vertices[11],vertices[11],vertices[10],vertices[9],vertices[6],vertices[7],vertices[8],vertices[8],vertices[0],vertices[6],
            vertices[2],vertices[10],vertices[11],vertices[11],vertices[3],vertices[2],vertices[4],vertices[12],vertices[13],vertices[13],vertices[5],vertices[4]
        };

        // One normal per vertex, taken from the cabinet's world axes; RecalculateNormals at the
        // end replaces them with normals computed from the triangles.
        mesh.normals = new[]{
            obj.transform.forward,obj.transform.forward,obj.transform.forward,obj.transform.forward,obj.transform.forward,obj.transform.forward,
            obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,
            obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,obj.transform.right,
            -obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,
            -obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,-obj.transform.forward,
            -obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,
            -obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,-obj.transform.right,
            obj.transform.up,obj.transform.up,obj.transform.up,obj.transform.up,obj.transform.up,obj.transform.up,
            -obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up,
            -obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up,-obj.transform.up
        };
        // Triangles are assigned after the vertices because Unity rejects indices beyond the
        // current vertex count; here they are simply 0..59 in order.
        mesh.triangles = new[] {
            0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11,
            12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23,
            24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35,
            36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47,
            48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59
        };
        // UVs come from ClosetTools.GetMeshUV and so depend on the vertices just set.
        mesh.uv = ClosetTools.GetMeshUV(mesh);
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Walks up the hierarchy past parents whose box type is Board and returns the first parent of
    /// another type, or null when the root is reached. ClosetTools.GetData must return data for
    /// each parent visited.
    /// </summary>
    private Transform FindParent(GameObject obj)
    {
        if (obj.transform.parent == null)
        {
            return null;
        }
        else
        {
            BoxData parentData = ClosetTools.GetData(obj.transform.parent.gameObject);
            if (parentData.type == BoxType.Board)
            {
                return FindParent(obj.transform.parent.gameObject);
            }
            else
            {
                return obj.transform.parent;
            }

        }
    }

    /// <summary>
    /// 获取柜体缩放值
    /// </summary>
    /// <param name="obj_scale"></param>
    /// <param name="obj_size"></param>
    /// <returns></returns>
    private static Vector3 GetCabinetScale(Vector3 obj_scale, Vector3 obj_size)
    {
        // Returns obj_scale as given; obj_size does not affect the result.
        return obj_scale;
    }

}
