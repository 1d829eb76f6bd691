/*
 * Moves a selected floor item by casting the cursor ray onto the floor layer. A press stores the
 * offset from the hit to the item, each drag places the item at the new hit plus that offset, and
 * the release selects it and records its transform in history. Static flags shared by every
 * instance link these steps: Selecte and UnSelecte set or clear mouseUp and mouseFirstDown, which
 * gate dragging and the hover outline.
 */
using UnityEngine;

/// <summary>
/// Floor-standing item that the user can select and drag across the floor. Dragging only happens
/// outside top view, with no pay project (module) active and when not in material-replacement mode.
/// </summary>
public class TuoDongFloor : ModelSelect
{
    /// <summary>
    /// Shared by all instances; while true, hovering over other items leaves their outline
    /// unchanged.
    /// </summary>
    public static bool mouseFirstDown = false;
    /// <summary>
    /// Starts false and first becomes true in OnMouseUp, so an item moves only on drags after one
    /// release on it.
    /// </summary>
    private bool mouseDown = false;
    public static bool mouseUp = false;
    public static bool _isRender = false;
    /// <summary>
    /// Example: an item at (2,0,3) and a press hit at (1.5,0,3.2) give (0.5,0,-0.2); a drag hit at
    /// (4,0,1) then puts the item at (4.5,0,0.8).
    /// </summary>
    private Vector3 offset;
    /// <summary>
    /// Static; while set to cameraMoveing, OnMouseDrag leaves the item in place.
    /// </summary>
    public static CameraMove cameraMove = CameraMove.None;
    public enum CameraMove
    {
        None, cameraMoveing
    }

    // Use this for initialization
    public override void Start()
    {
        GetComponent<BoxCollider>().enabled = false;
        base.Start();

        switch (m_type)
        {
            // Only type "63" registers the item with LightingBoxValueManager.
            case "63":
                LightingBoxValueManager.AddLight(gameObject, m_type);
                break;
            default:
                break;
        }
    }
    public void OnMouseEnter()
    {
        if (!mouseFirstDown)
            gameObject.GetComponent<OpenGLOutLine>().enabled = true;
    }
    public void OnMouseDown()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        mouseFirstDown = true;
        RaycastHit hit;
        if (EnumList.viewMode != Enums.ViewType.Top && EnumList.payProject == EnumList.PayProjec.NONE && EnumList.tihuan == EnumList.TiHuanMaterial.NO)
        {
            var floorLayerMask = 1 << LyMgr.L_FloorLayer;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, floorLayerMask))
            {
                // The offset is updated only when fllowMouse reports false; otherwise the previous
                // offset stays.
                if (!fllowMouse.Invoke())
                {
                    offset = transform.position - hit.point;
                }
            }
        }
        // Set even when the view or mode checks fail, as long as the GUI and Shift checks passed.
        MergeDrag.targetObject = gameObject;
    }
    public void OnMouseDrag()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift)||OperateTool.mouseOnTool)
            return;
        if (EnumList.viewMode != Enums.ViewType.Top && EnumList.payProject == EnumList.PayProjec.NONE && EnumList.tihuan == EnumList.TiHuanMaterial.NO)
        {
            if (mouseDown && !fllowMouse.Invoke())
            {
                RaycastHit hit;
                var floorLayerMask = 1 << LyMgr.L_FloorLayer;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, floorLayerMask) && OperateTool.Flag())
                {
                    mouseDown = true;
                    if (cameraMove == CameraMove.cameraMoveing)
                        return;


                    // mouseUp is set by Selecte, so an item that is not selected does not move.
                    if (mouseUp)
                    {

                        transform.position = hit.point + offset;
                        ModelAttach.AttachInfo attachInfo = ModelAttach.ATC(transform, 1 << LyMgr.L_WallLayer | 1 << LyMgr.L_JieGou, 0.212f, false);
                        EnumList.model_M = EnumList.Model_m.YES;
                        // UptoTop can then replace hit plus offset by placing the item on another
                        // item under the cursor.
                        UptoTop();
                    }
                }
                OperateTool.UpdateTool(null);
            }
        }
        // model_M is reset on every drag call, so the YES set during a move lasts only until this
        // line.
        EnumList.model_M = EnumList.Model_m.NO;
    }
    public void OnMouseUp()
    {
        // Set before the check below, so that check always passes.
        mouseDown = true;
        mouseFirstDown = false;

        if (EnumList.viewMode != Enums.ViewType.Top && EnumList.payProject == EnumList.PayProjec.NONE && EnumList.tihuan == EnumList.TiHuanMaterial.NO)
        {
            if (mouseDown)
            {
                if (!_isRender)//如果不是开启效果图状态下
                    Selecte();
                RaycastHit hitInfo;
                var floorLayerMask = 1 << LyMgr.L_FloorLayer;
                // History is recorded only when the release ray hits the floor, OperateTool.Flag()
                // allows it and fllowMouse reports false.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity, floorLayerMask) && OperateTool.Flag() && !fllowMouse.Invoke())
                {
                    CameraMY.ChangeEumeValue();
                    mouseDown = true;
                    ModelInfo modelInfo = transform.GetComponent<ModelInfo>();
                    HistroyRecodMgr.RecodData(transform.name, null, modelInfo.info.json, "1", null, transform.position, transform.localScale, transform.eulerAngles, modelInfo.info.type, HistroyRecodMgr.MgrType.normal);
                }
                if (!_isRender)//如果不是开启效果图状态下
                {
                    OperateTool.UpdateTool(this.gameObject.transform);
                }
            }
        }

        EnumList.model_M = EnumList.Model_m.NO;
    }
    public void OnMouseExit()
    {
        if (!mouseFirstDown)
            gameObject.GetComponent<OpenGLOutLine>().enabled = false;
    }

    public override void Selecte()
    {
        if (fllowMouse.Invoke() || OperateTool.mouseOnTool)
            return;
        SelecteUtil.UnSelecteAll();
        base.Selecte();
        mouseFirstDown = true;
        mouseUp = true;
        OpenActionFunc();

        gameObject.GetComponent<OpenGLOutLine>().enabled = true;
        gameObject.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE;

        script.OverrideModelToolPlaneController.GetSelectObj(gameObject);
    }
    public override void UnSelecte()
    {
        mouseUp = false;
        mouseFirstDown = false;
        base.UnSelecte();
        OnCloseActionFunc();
        gameObject.GetComponent<OpenGLOutLine>().enabled = false;
        OperateTool.UpdateTool(null);
    }
    private void OpenActionFunc()
    {
        PropertyUI(gameObject);
        UIToolplane(gameObject);
    }
    private void OnCloseActionFunc()
    {
        CommInter.OnCloseWindow(PanelName.UIProduct, true);
        UIToolplane(null);
    }
    void UptoTop()
    {
        // Casts against the Jiaju_floor layer; a hit on this same item is ignored so it cannot be
        // placed onto itself.
        int floorLayerMask = 1 << LyMgr.L_Jiaju_floor;
        RaycastHit hitInfo;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity, floorLayerMask) && hitInfo.collider.gameObject != transform.gameObject)
            transform.position = hitInfo.point;
    }
}
