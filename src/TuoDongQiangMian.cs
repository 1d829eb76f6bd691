/*
 * Places a wall-mounted item on whichever wall the cursor ray hits, turning it so its forward axis
 * lines up with the wall normal. While ID is 0 the item follows the cursor every frame through
 * Update. The first left click sets ID to 1 and OnMouseDown moves it to 2, after which only drags
 * started on a wall move it. Start builds four child markers from the collider bounds, and a1 is
 * the anchor kept on the hit point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TuoDongQiangMian : ModelSelect
{
    /// <summary>
    /// Item position minus the wall hit point at press time.
    /// </summary>
    Vector3 offset;
    /// <summary>
    /// Becomes down only when a press hits a wall; OnMouseDrag moves the item only while it is
    /// down.
    /// </summary>
    private MouseEvent mouseEvent = MouseEvent.up;
    /// <summary>
    /// 0 means follow the cursor, 1 means the first click happened, 2 means drags may move the
    /// item.
    /// </summary>
    public int ID;
    enum MouseEvent
    {
        down,
        up,
    }

    public string m_type;
    // Use this for initialization
    public override void Start()
    {
        base.Start();

        // The bounds are the collider's world-space axis-aligned bounds, and the markers are
        // placed from them in world space.
        InitMgr(transform.gameObject, transform.gameObject.GetComponent<Collider>().bounds.center, transform.gameObject.GetComponent<Collider>().bounds.size);

        switch (m_type)
        {
            case "62":
                LightingBoxValueManager.AddLight(gameObject, m_type);
                break;
            default:
                break;
        }
    }
    private void OnMouseDown()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        if (EnumList.viewMode != Enums.ViewType.TwoD && EnumList.viewMode != Enums.ViewType.Top)//当前视图模式
        {
            if (EnumList.payProject == EnumList.PayProjec.NONE && EnumList.tihuan == EnumList.TiHuanMaterial.NO)
            {
                var wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
                RaycastHit hitInfo;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, wallLayer))
                {
                    mouseEvent = MouseEvent.down;
                    offset = transform.position - hitInfo.point;
                    // a1 is moved to the press point, so a1 minus the item position equals minus
                    // offset. On a drag, hit plus offset then puts a1 back on the new hit, and the
                    // later correction is zero while the rotation is unchanged.
                    var pointNormal = transform.Find("a1");
                    pointNormal.position = hitInfo.point;
                    Selecte();
                }
            }
        }
        // Runs even when the checks above fail, so any press moves ID from 1 to 2 and enables
        // dragging.
        if (ID == 1) ID = 2;
    }
    public override void Selecte()
    {

        if (fllowMouse.Invoke() || OperateTool.mouseOnTool)
            return;
        SelecteUtil.UnSelecteAll();
        base.Selecte();
        OpenActionFunc();

        gameObject.GetComponent<OpenGLOutLine>().enabled = true;
        gameObject.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE;

        script.OverrideModelToolPlaneController.GetSelectObj(gameObject);
    }
    public override void UnSelecte()
    {
        base.UnSelecte();
        OnCloseActionFunc();
        gameObject.GetComponent<OpenGLOutLine>().enabled = false;
        script.OverrideModelToolPlaneController.SType = script.OverrideModelToolPlaneController.ToolSelect.None;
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
    void Update()
    {
        FllowMouse();
    }
    /// <summary>
    /// Runs only when there is no child a0, so existing markers are kept. a0 and a1 sit at the
    /// centre plus and minus half the z size, a2 and a3 at minus and plus half the x size; for
    /// centre (0,1,0) and size (2,1,0.1), a1 lands at (0,1,-0.05) and a3 at (1,1,0).
    /// </summary>
    void InitMgr(GameObject obj, Vector3 origin, Vector3 size)
    {
        if (obj.transform.Find("a0") == null)
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject point = new GameObject("a" + i.ToString());
                point.transform.SetParent(obj.transform);
            }


            GameObject cp0 = obj.transform.Find("a0").gameObject;
            GameObject cp1 = obj.transform.Find("a1").gameObject;
            GameObject cp2 = obj.transform.Find("a2").gameObject;
            GameObject cp3 = obj.transform.Find("a3").gameObject;


            Vector3 np0 = new Vector3(origin.x, origin.y, origin.z + size.z / 2);
            Vector3 np1 = new Vector3(origin.x, origin.y, origin.z - size.z / 2);
            Vector3 np2 = new Vector3(origin.x - size.x / 2, origin.y, origin.z);
            Vector3 np3 = new Vector3(origin.x + size.x / 2, origin.y, origin.z);

            cp0.transform.position = np0;
            cp1.transform.position = np1;
            cp2.transform.position = np2;
            cp3.transform.position = np3;
        }

    }
    public void FllowMouse()
    {
        if (EventSystem.current.IsPointerOverGameObject() || Input.GetKey(KeyCode.LeftShift))
            return;

        if (ID == 0)
        {
            // The click that ends following returns before the ray is cast, so the item stays
            // where the last frame put it.
            if (Input.GetMouseButtonDown(0))
            {
                ID = 1;
                return;
            }
            if (EnumList.viewMode == Enums.ViewType.TwoD || EnumList.viewMode == Enums.ViewType.Top)//判断当前视图模式
                return;
            else if (EnumList.payProject != EnumList.PayProjec.NONE) return;
            else if (EnumList.tihuan != EnumList.TiHuanMaterial.NO) return;
            var wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, wallLayer))
            {
                Vector3 normal = hitInfo.normal;
                Vector3 objForward = transform.forward;

                // Vector3.Angle is unsigned, so the direction of the turn comes from the value
                // ShareFunction.AngleDir returns.
                float angle = Vector3.Angle(normal, objForward);
                float i = ShareFunction.AngleDir(normal, objForward, Camera.main.transform.up);
                transform.rotation = Quaternion.Euler(transform.rotation.x, transform.eulerAngles.y + angle * i, transform.rotation.z);
                transform.position = hitInfo.point + offset;

                var pointNormal = transform.Find("a1").position;//记录鼠标点的位置
                // Shifts the item by the gap between the hit and the a1 marker so that a1 lands on
                // the hit point, then keeps y at 0.01 or above. Example: a hit at (0,1.2,5) with
                // a1 at (0,1.2,4.9) moves the item by (0,0,0.1).
                Vector3 objPos = transform.position + hitInfo.point - pointNormal;
                if (objPos.y < 0.01f)
                    objPos.y = 0.01f;
                if (ID == 0)
                    transform.position = objPos;
            }

        }
    }
    void OnMouseDrag()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        if (EnumList.viewMode == Enums.ViewType.TwoD || EnumList.viewMode == Enums.ViewType.Top)//判断当前视图模式
            return;
        else if (EnumList.payProject != EnumList.PayProjec.NONE) return;
        else if (EnumList.tihuan != EnumList.TiHuanMaterial.NO) return;
        if (ID == 2 && mouseEvent == MouseEvent.down)
        {
            var wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, wallLayer))
            {

                Vector3 normal = hitInfo.normal;
                Vector3 objForward = transform.forward;

                float angle = Vector3.Angle(normal, objForward);
                float i = ShareFunction.AngleDir(normal, objForward, Camera.main.transform.up);
                transform.rotation = Quaternion.Euler(transform.rotation.x, transform.eulerAngles.y + angle * i, transform.rotation.z);
                transform.position = hitInfo.point + offset;

                var pointNormal = transform.Find("a1").position;//记录鼠标点的位置
                Vector3 objPos = transform.position + hitInfo.point - pointNormal;
                if (objPos.y < 0.01f)
                    objPos.y = 0.01f;

                transform.position = objPos;

                // Stays YES until OnMouseUp resets it.
                EnumList.model_M = EnumList.Model_m.YES;
            }
        }
    }

    void OnMouseUp()
    {
        if (EnumList.viewMode != Enums.ViewType.TwoD && EnumList.viewMode != Enums.ViewType.Top)//判断当前视图模式
        {
            if (EnumList.payProject == EnumList.PayProjec.NONE && EnumList.tihuan == EnumList.TiHuanMaterial.NO && mouseEvent == MouseEvent.down)
            {
                // The drop is recorded only when the release ray also hits the floor or wall layer.
                // Otherwise mouseEvent stays down.
                var floorLayer = (1 << LayerMask.NameToLayer("FloorLayer")) | (1 << LayerMask.NameToLayer("WallLayer"));
                RaycastHit rayInfo;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out rayInfo, Mathf.Infinity, floorLayer))
                {
                    mouseEvent = MouseEvent.up;
                    ModelInfo modelInfo = transform.GetComponent<ModelInfo>();
                    HistroyRecodMgr.RecodData(name, null, modelInfo.info.json, "1", null, transform.position, transform.localScale, transform.eulerAngles, modelInfo.info.type, HistroyRecodMgr.MgrType.normal);
                }
            }
        }
        EnumList.model_M = EnumList.Model_m.NO;
    }
}
