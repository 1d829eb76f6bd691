/*
 * Handles selecting and dragging a structural model in 2D view; the script sits on a child and
 * acts on its parent, which carries OpenGLOutLine and JieGouInfo. Mouse down records the offset
 * from the floor hit and selects. Selecting clears other selections, outlines the parent, enables
 * the delete button and the structure layer, restores the parallel axis from JieGouInfo, and loads
 * attributes by name type. Dragging moves the parent through JieGouMgr.SetPosition unless a
 * drag-point handle is active, and mouse up attaches the operate tool. UnSelecte and Delete undo
 * this and clear lastEelecObj.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> 结构模型选中
/// </summary>
public class JieGouDrag : ModelSelect
{
    /// <summary>
    /// Parent of the currently selected structural model, or null after UnSelecte.
    /// </summary>
    public static GameObject lastEelecObj;
    /// <summary>
    /// Parent position minus the floor hit at mouse down, passed to JieGouMgr.SetPosition on every
    /// drag step.
    /// </summary>
    Vector3 offset = Vector3.zero;
    public override void Start()
    {

    }

    void OnMouseDown()
    {
        if (EventSystem.current.IsPointerOverGameObject() || OperateTool.enterTool)
        {
            return;
        }
        if (EnumList.viewMode != Enums.ViewType.TwoD)
        {
            return;
        }
        RaycastHit hit;
        // If the ray misses the floor, the offset from the previous press is kept.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LyMgr.L_FloorLayer))
        {
            offset = transform.parent.position - hit.point;
        }
        Selecte();
    }
    public override void Selecte()
    {
        SelecteUtil.UnSelecteAll();
        lastEelecObj = transform.parent.gameObject;
        lastEelecObj.GetComponent<OpenGLOutLine>().enabled = true;
        lastEelecObj.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT_DRAGPOINT;
        base.Selecte();   
        OpenUI();       
        // 开启结构 
        MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.JIEGOU, true);
        string axis = transform.parent.GetComponent<JieGouInfo>().axis;
        // An empty axis leaves JieGouMgr's current axis untouched, and any value other than "z"
        // maps to x.
        if (axis != string.Empty)
        {
            if (axis == "z")
            {
                JieGouMgr._pingXingAxis = JieGouMgr.PingXingAxis.z;
            }
            else
            {
                JieGouMgr._pingXingAxis = JieGouMgr.PingXingAxis.x;
            }
        }
        // Checks the name of this child, not the parent; the first match wins, and a name matching
        // none loads no attributes.
        if (name.Contains("zhuzi"))
        {
            ModelAttribute_Struc.GetAttributevalue(AttrNameType.struct_zhuzi, transform.parent.gameObject);
        }
        else if (name.Contains("hengliang"))
        {
            ModelAttribute_Struc.GetAttributevalue(AttrNameType.struct_hengliang, transform.parent.gameObject);
        }
        else if (name.Contains("ditai"))
        {
            ModelAttribute_Struc.GetAttributevalue(AttrNameType.struct_ditai, transform.parent.gameObject);
        }
    }
    public override void UnSelecte()
    {
        base.UnSelecte();
        CloseUI();
        JieGouRayline.keyModel = JieGouRayline.KeyModel.canle;
        transform.parent.GetComponent<OpenGLOutLine>().enabled = false;        
        lastEelecObj = null;
    }
    void OpenUI()
    {
        CommonUtils.SetDel(true, Delete, EnumList.IsDel.huxing_jiegou);
    }
    void CloseUI()
    {
        CommonUtils.CloseAttr(AttrNameType.struct_zhuzi);
        CommonUtils.SetDel(false,null, EnumList.IsDel.none);
        OperateTool.UpdateTool(null);
        StrokeMgr.UnabelText();
    }

    public override void Delete()
    {
        UnSelecte();
        // UnSelecte runs first, so the UI and the static reference are cleared before the parent
        // is destroyed.
        Destroy(transform.parent.gameObject);
    }
    void OnMouseDrag()
    {
        if (EventSystem.current.IsPointerOverGameObject() || OperateTool.enterTool)
        {
            return;
        }
        // A DragType of NONE means no resize handle is being dragged; JieGouDragPointMgr sets it
        // on press and clears it on release.
        if (EnumList.viewMode == Enums.ViewType.TwoD  && JieGouMgr.dragType == JieGouMgr.DragType.NONE)
        {           
            JieGouMgr.SetPosition(transform.parent.gameObject, offset);
        }
    }
    void OnMouseUp()
    {
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }
        if (EnumList.viewMode == Enums.ViewType.TwoD)
        {
            OperateTool.UpdateTool(transform.parent);
            transform.parent.GetComponent<OpenGLOutLine>().enabled = true;
            transform.parent.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT_DRAGPOINT;
        }
    }
}
