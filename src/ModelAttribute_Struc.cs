/*
 * Shows and applies the size of a selected structural piece (types struct_ditai, struct_hengliang,
 * struct_zhuzi) through the UIAttrParts panel. GetAttributevalue stores the object, its
 * BoxCollider and its current scale in shared static fields. It then computes the collider's world
 * size in millimetres, fills three reused slider entries in X, Z, Y order with their limits, opens
 * the panel and subscribes OnAttr_Mess once. OnAttr_Mess turns slider values back into a local
 * scale relative to that recorded size, in Slider mode only. GetModelSize, in Scale mode only,
 * dispatches the shared value list again as an OnAttr message.
 */
using System.Collections.Generic;
using LitJson;
using script;
using script.common;
using UnityEngine;
using UnityEngine.EventSystems;

public class ModelAttribute_Struc
{
    /// <summary>
    /// Collider of curObj; it is taken only when a different object is selected, and its size is in
    /// local units.
    /// </summary>
    static BoxCollider boxCollider;

    static MessageDef.OnAttr onAttrParts;
    static MessageDef.OnAttrData onAttrDataX;
    static MessageDef.OnAttrData onAttrDataZ;
    static MessageDef.OnAttrData onAttrDataY;

    /// <summary>
    /// One list instance, cleared and refilled on each selection and shared by the panel data and
    /// by GetModelSize's message; it holds X, Z, Y in that order.
    /// </summary>
    static List<MessageDef.OnAttrData> m_onAttrData = new List<MessageDef.OnAttrData>(3);

    public static GameObject curObj = null;
    /// <summary>
    /// Local scale of curObj when it was selected; slider values are applied as multiples of it.
    /// </summary>
    static Vector3 curreScale = Vector3.one;

    public static RuningEnd runingEnd = RuningEnd.End;
    /// <summary>
    /// Chooses which path reacts: Slider lets OnAttr_Mess rescale, Scale lets GetModelSize
    /// dispatch.
    /// </summary>
    public static UseFunc useFunc = UseFunc.Slider;

    /// <summary>
    /// World size of curObj's collider in millimetres, including its scale at selection time.
    /// </summary>
    public static Vector3 colliderSize = Vector3.zero;

    public static void GetModelSize(AttrNameType attrName)
    {
        if (useFunc != UseFunc.Scale)
            return;

        MessageInterface<MessageDef.OnAttr>.Dispatch(new MessageDef.OnAttr() { arg_ison = true, arg_AttrData = m_onAttrData, arg_type = attrName });
    }

    public static void OnAttr_Mess(MessageDef.OnAttr arg)
    {
        Debug.Log(curObj);
        if (curObj == null || useFunc != UseFunc.Slider)
            return;
        // Entries are read by position, so the message must carry at least three values in the X,
        // Z, Y order that GetAttributevalue builds.
        float arg_x = arg.arg_AttrData[0].arg_value;
        float arg_z = arg.arg_AttrData[1].arg_value;
        float arg_y = arg.arg_AttrData[2].arg_value;

        // New scale is the requested size over the size at selection, times the scale at
        // selection. Example: collider 1 at scale 2 gives 2000 mm, so a slider value of 3000 gives
        // 3000 / 2000 * 2 = 3.
        float scale_x = (arg_x / colliderSize.x) * curreScale.x;
        float scale_z = (arg_z / colliderSize.z) * curreScale.z;
        float scale_y = (arg_y / colliderSize.y) * curreScale.y;

        curObj.transform.localScale = new Vector3(scale_x, scale_y, scale_z);
        if (arg.arg_type == AttrNameType.struct_hengliang)
        {
            // For struct_hengliang, y is set to the wall height less the collider's world height,
            // read after the new scale has been applied.
            float heightY = DHConfig.WallHeight  - curObj.transform.GetComponent<BoxCollider>().bounds.size.y;
            curObj.transform.position = new Vector3(curObj.transform.position.x, heightY, curObj.transform.position.z);
        }
    }

    public static void GetAttributevalue(AttrNameType attrName, GameObject obj_)
    {
        if (obj_ == null || obj_.transform.localScale == Vector3.zero)
            return;
        // No selection happens without a BoxCollider or while the pointer is over a UI element.
        if (obj_.GetComponent<BoxCollider>() == null || EventSystem.current.IsPointerOverGameObject())
            return;
        if (attrName == AttrNameType.struct_ditai
            || attrName == AttrNameType.struct_hengliang
            || attrName == AttrNameType.struct_zhuzi)
        {

            // A newly selected object drops the cached slider entries so fresh ones are built;
            // selecting the same object again reuses them.
            if (curObj != obj_)
            {
                boxCollider = obj_.GetComponent<BoxCollider>();
                curObj = obj_;
                onAttrParts = null;
                onAttrDataX = null;
                onAttrDataZ = null;
                onAttrDataY = null;
            }

            // World size in millimetres: collider size times local scale times 1000. Example: size
            // 1, scale 2 gives 2000. The scale is kept with it as the base that the slider scales.
            curreScale = obj_.transform.localScale;
            colliderSize = new Vector3(boxCollider.size.x * obj_.transform.localScale.x*1000, boxCollider.size.y * obj_.transform.localScale.y*1000, boxCollider.size.z * obj_.transform.localScale.z*1000);
            Vector3 mathf_size = new Vector3(Mathf.Round(colliderSize.x), Mathf.Round(colliderSize.y),
                Mathf.Round(colliderSize.z));
            m_onAttrData.Clear();

            if (onAttrParts == null)
                onAttrParts = new MessageDef.OnAttr();
            if (onAttrDataX == null)
                onAttrDataX = new MessageDef.OnAttrData();
            if (onAttrDataZ == null)
                onAttrDataZ = new MessageDef.OnAttrData();
            if (onAttrDataY == null)
                onAttrDataY = new MessageDef.OnAttrData();

            onAttrDataX.arg_onLock = true;
            onAttrDataX.arg_value = mathf_size.x;

            onAttrDataZ.arg_onLock = true;
            onAttrDataZ.arg_value = mathf_size.z;

            onAttrDataY.arg_onLock = true;
            onAttrDataY.arg_value = mathf_size.y;

            // Limits in millimetres: 100 to 30000 for the two horizontal sides and 100 to 5000 for
            // height.
            onAttrDataX.arg_minValue = 100f;
            onAttrDataX.arg_maxValue = 30000f;

            onAttrDataZ.arg_minValue = 100f;
            onAttrDataZ.arg_maxValue = 30000f;

            onAttrDataY.arg_minValue = 100f;
            onAttrDataY.arg_maxValue = 5000f;

            m_onAttrData.Add(onAttrDataX);
            m_onAttrData.Add(onAttrDataZ);
            m_onAttrData.Add(onAttrDataY);
            onAttrParts.arg_AttrData = m_onAttrData;
            CommInter.OnOpenWindow(PanelName.UIAttrParts, new UIAttrPartsData(onAttrParts, attrName));
            // Removing before adding keeps exactly one subscription, however often an object is
            // selected.
            MessageInterface<MessageDef.OnAttr>.msgHandler -= OnAttr_Mess;
            MessageInterface<MessageDef.OnAttr>.msgHandler += OnAttr_Mess;
        }
    }

    public enum RuningEnd
    {
        Runing,
        End
    }

    public enum UseFunc
    {
        Slider,
        Scale
    }
}
