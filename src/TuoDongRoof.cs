/*
 * Moves ceiling items in top view only. A press casts the cursor ray against every layer the main
 * camera renders, stores the offset and selects the item. A drag keeps x and z at hit plus offset
 * with y fixed at the wall height, and a left-button release over the roof or floor layer records
 * the transform in history. Types 61 and 64 also register with LightingBoxValueManager.
 */
using UnityEngine;

public class TuoDongRoof : ModelSelect
{

    Vector3 offset;
    float m_sizeY;
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc)
        {
            m_sizeY = bc.size.y;
        }
        switch (m_type)
        {
            case "61"://吊顶
            case "64"://灯带
                LightingBoxValueManager.AddLight(gameObject, m_type);
                break;
            default:
                break;
        }

    }
    private void OnMouseDown()
    {
        // Set before the GUI and Shift check, so it is set even when the press is then ignored.
        Cam.freezeCam = true;
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        RaycastHit hitInfo;
        if (EnumList.tihuan == EnumList.TiHuanMaterial.NO && EnumList.viewMode == Enums.ViewType.Top)
        {
            // This item's own collider can be hit too, so the offset may come from a point on the
            // item itself.
            if (!OperateTool.mouseOnTool)
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity, Camera.main.cullingMask))
                {
                    offset = transform.position - hitInfo.point;
                    Selecte();
                }
        }
        // Set on every press that passes the GUI and Shift check, whatever the view.
        MergeDrag.targetObject = gameObject;
    }
    public override void Selecte()
    {
        SelecteUtil.UnSelecteAll();
        base.Selecte();
        OpenActionFunc();

        gameObject.GetComponent<OpenGLOutLine>().enabled = true;
        // Uses the drag-point stroke type, unlike the floor, wall and window items, and shows the
        // operate tool at once.
        gameObject.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT_DRAGPOINT;
        OperateTool.UpdateTool(transform);

        script.OverrideModelToolPlaneController.GetSelectObj(gameObject);
    }
    public override void UnSelecte()
    {
        base.UnSelecte();
        OnCloseActionFunc();
        gameObject.GetComponent<OpenGLOutLine>().enabled = false;
        script.OverrideModelToolPlaneController.SType = script.OverrideModelToolPlaneController.ToolSelect.None;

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

    private void OnMouseDrag()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        Cam.freezeCam = true;
        RaycastHit hitInfo;
        if (EnumList.tihuan == EnumList.TiHuanMaterial.NO && Input.GetMouseButton(0) && EnumList.viewMode == Enums.ViewType.Top)
        {
            if (!OperateTool.mouseOnTool)
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity, Camera.main.cullingMask))
                {
                    var point = hitInfo.point + offset;
                    // The offset's y is dropped: a hit at (3,0,2) with an offset of (0.2,0.5,-0.1)
                    // gives (3.2, WallHeight, 1.9).
                    transform.position = new Vector3(point.x, DHConfig.WallHeight, point.z);
                    OperateTool.UpdateTool(transform);
                }
        }
    }
    private void OnMouseUp()
    {
        // This checks that the left button was just released.
        if (EnumList.tihuan == EnumList.TiHuanMaterial.NO && Input.GetMouseButtonUp(0) && EnumList.viewMode == Enums.ViewType.Top)
        {
            // There is no GUI check here, so a release over the UI still records history if the
            // ray hits.
            var mask = 1 << LayerMask.NameToLayer("RoofLayer") | 1 << LayerMask.NameToLayer("FloorLayer");
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
            {
                ModelInfo modelInfo = transform.GetComponent<ModelInfo>();
                HistroyRecodMgr.RecodData(name, null, modelInfo.info.json, "1", null, transform.position, transform.localScale, transform.eulerAngles, modelInfo.info.type, HistroyRecodMgr.MgrType.normal);
            }
        }
    }
}
