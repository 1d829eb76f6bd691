/*
 * Drives a move and rotate gizmo for a selected model. Each handle transform is registered once in
 * a shared pool with its tool type and resting color. UpdateTool selects or clears the model and
 * shows the lazily created gizmo, FirstSort turns mouse input into hover highlighting and GameCtr
 * calls, and GameCtr runs press (0), drag (1) and release (2) for each tool type. A press stores a
 * grab offset and screen depth that the following drag steps read, so a drag must follow a press
 * on the same handle. Dragging the Y handle moves the model vertically, and dragging the R handle
 * turns it about the vertical axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class OperateTool
{
    /// <summary>
    /// Set while the cursor is over or dragging a handle, and cleared on exit or release.
    /// </summary>
    public static bool mouseOnTool = false;
    public enum ToolType
    {
        None,
        Bar,
        Back,
        Rtool,
        Ytool,
        Target,
    }
    /// <summary>
    /// Model the gizmo currently acts on; moves and rotations made with the handles are copied onto
    /// it.
    /// </summary>
    public static Transform selectModel;
    /// <summary>
    /// Maps each handle transform to its tool type and resting color; GetGame finds handles by type
    /// through this map.
    /// </summary>
    static Dictionary<Transform, LisbaryData> ObjectPool = new Dictionary<Transform, LisbaryData>();
    static GameObject active;
    public static Transform mInstanceToolBack;
    public static Transform YBar;
    public static Transform toolObj;
    /// <summary>
    /// Created from the GameTool prefab on first read and then cached, starting hidden; Back and
    /// the Y bar are looked up once at that point.
    /// </summary>
    public static GameObject Active
    {
        get
        {
            if (active == null)
            {
                active = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/GameTool"));
                active.name = "GameTool";
                mInstanceToolBack = Active.transform.Find("Back");
                YBar = active.transform.Find("target/Y");
                active.SetActive(false);
                Resources.UnloadUnusedAssets();
            }
            return active;
        }
    }
    /// <summary>
    /// The first registration for a transform wins, and later ones with the same key are ignored.
    /// </summary>
    static void Dispatch(Transform obj, LisbaryData arg)
    {
        if (!ObjectPool.ContainsKey(obj))
        {
            ObjectPool.Add(obj, arg);
        }
    }
    public static Action<Transform,LisbaryData> AddDispatch = Dispatch;
    public static Action<Transform, int> Exit = OnMouseExit;
    /// <summary>
    /// Highlights a handle only when the left button is up, the pointer is off the UI, and a ray
    /// from the cursor hits the Tool layer.
    /// </summary>
    public static void OnMouseEnter(Transform tras)
    {
        RaycastHit msg;
        if (!Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject() && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),out msg, Mathf.Infinity, 1 << LayerMask.NameToLayer("Tool")))
        {
            toolObj = tras;
            mouseOnTool = true;
           tras.GetComponent<Renderer>().material.SetColor("_Color", EnterCol);
               
          
            
        }
    }
    /// <summary>
    /// A registered handle gets its resting color back once the button is up and the pointer is off
    /// the UI; otherwise, when id is 1, it is set to the hover color.
    /// </summary>
    static void OnMouseExit(Transform tras,int id=0)
    {
        if (ObjectPool.ContainsKey(tras) && !Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            mouseOnTool = false;
            tras.GetComponent<Renderer>().material.color = ObjectPool[tras].InitColor;
        }else if (id == 1) {
            tras.GetComponent<Renderer>().material.SetColor("_Color", EnterCol);
        }
      
    }
    public static Color32 EnterCol=new Color32(9,255,000,200);
    /// <summary>
    /// tras must be in the pool or the lookup throws. The first block runs only on press and
    /// records grab data; the second applies each tool's behavior for the given state.
    /// </summary>
    public static void GameCtr(Transform tras, int state)
    {
        LisbaryData dt = ObjectPool[tras];
        if (state == 0)
        {
            switch (dt.toolType)
            {
                case ToolType.Ytool:
                    RaycastHit msgY;
                    // For Y, offset ends up as the root's position minus the cursor's world point
                    // at the hit's screen depth, and target keeps that depth so SetPos can rebuild
                    // the same point while dragging.
                    offset = RayHit(out msgY) ? msgY.point : Vector3.zero;
                    tras = GetGame(ToolType.None);
                    target = Camera.main.WorldToScreenPoint(offset);
                    Vector3 msg = new Vector3(Input.mousePosition.x, Input.mousePosition.y, target.z);          
                    offset = tras.position - Camera.main.ScreenToWorldPoint(msg);
                    break;
                case ToolType.Rtool:
                    RaycastHit msgR;
                    // For R, offset is the handle's position minus the hit point, so SetAngle aims
                    // from where the handle is rather than from where the cursor grabbed it.
                    offset = RayHit(out msgR) ? tras.position - msgR.point : Vector3.zero;
                    break;
                default:
                    break;
            }
        }
        switch (dt.toolType)
        {
            case ToolType.Rtool:
                switch (state)
                {
                    // Pressing R fades the handle to alpha 0, hides both handles, shows Target,
                    // Back and Bar, and clears the model's floor tool plane.
                    case 0:
                        Color32 col = dt.InitColor;
                        col.a = 0;
                        tras.GetComponent<Renderer>().material.color = col;
                        mouseOnTool = true;
                        GetGame(ToolType.Ytool).gameObject.SetActive(false);
                        GetGame(ToolType.Rtool).gameObject.SetActive(false);
                        GetGame(ToolType.Target).gameObject.SetActive(true);
                        GetGame(ToolType.Back).gameObject.SetActive(true);
                        GetGame(ToolType.Bar).gameObject.SetActive(true);
                        if (selectModel && selectModel.GetComponent<TuoDongFloor>())
                        {
                            selectModel.GetComponent<TuoDongFloor>().UIToolplane(null);
                        }
                        break;
                    case 1:
                        RaycastHit msg;
                        if (RayHit(out msg)) {
                            SetAngle(GetGame(ToolType.Target), msg);
                        }
                        break;
                    // Release reverses the press: the handles and Target return, Back and Bar
                    // hide, and the model's floor tool plane is restored.
                    case 2:
                        OnMouseExit(tras);
                        toolObj = null;
                        mouseOnTool = false;
                        GetGame(ToolType.Target).gameObject.SetActive(true);
                        GetGame(ToolType.Rtool).gameObject.SetActive(true);
                        GetGame(ToolType.Ytool).gameObject.SetActive(true);
                        GetGame(ToolType.Back).gameObject.SetActive(false);
                        GetGame(ToolType.Bar).gameObject.SetActive(false);

                        if (selectModel && selectModel.GetComponent<TuoDongFloor>())
                        {
                            selectModel.GetComponent<TuoDongFloor>().UIToolplane(selectModel.gameObject);
                        }

                        break;
                }
                break;
            case ToolType.Ytool:
                switch (state)
                {
                    case 0:
                        GetGame(ToolType.Rtool).gameObject.SetActive(false);
                        GetGame(ToolType.Back).gameObject.SetActive(false);
                        if (selectModel && selectModel.GetComponent<TuoDongFloor>())
                        {
                            selectModel.GetComponent<TuoDongFloor>().UIToolplane(null);
                        }
                        break;
                    case 1:
                        SetPos(tras);
                        break;
                    case 2:
                        GetGame(ToolType.Rtool).gameObject.SetActive(true);
                        GetGame(ToolType.Back).gameObject.SetActive(false);
                        if (selectModel && selectModel.GetComponent<TuoDongFloor>())
                        {
                            selectModel.GetComponent<TuoDongFloor>().UIToolplane(selectModel.gameObject);
                        }
                        break;
                }
                break;
            // Any state hides Back or Bar; GameToolMgr passes -1 to hide them at start.
            case ToolType.Bar:
            case ToolType.Back:
                tras.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Returns true unless the Back object exists and is active; an R press shows Back and the
    /// release hides it again.
    /// </summary>
    public static bool Flag()
    {
        if (mInstanceToolBack == null)
        {
            return true;
        }
        return !mInstanceToolBack.gameObject.activeSelf;
    }
    /// <summary>
    /// Returns the first pooled transform of the given type, or null when none is registered.
    /// </summary>
    static Transform GetGame(ToolType type)
    {
        List<Transform> list = new List<Transform>(ObjectPool.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (ObjectPool[list[i]].toolType == type)
            {
                return list[i];
            }
        }
        return null;
    }

    static bool RayHit(out RaycastHit hit)
    {
        return Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Tool"));
    }
    public static Vector3 offset = Vector3.zero;
    /// <summary>
    /// Yaw comes from the horizontal direction to the grab point as 180 minus the signed angle from
    /// down to that direction; for example, a direction of (1,0) gives 180 − 90 = 90.
    /// </summary>
    static void SetAngle(Transform tras, RaycastHit hit)
    {
        Vector3 toVector = hit.point + offset;
        Vector2 dir2 = new Vector2(toVector.x - tras.position.x, toVector.z - tras.position.z);
        float angle = 180f - Vector2.SignedAngle(Vector2.down, dir2);
        if (angle < 0)
        {
            angle = 360 + angle;
        }
        Vector3 r = tras.eulerAngles;
        r.x = r.z = 0;
        r.y = angle;

        // Snaps to within 5 degrees of the multiples of 45 from 0 to 315, so 47 becomes 45 while
        // 52 stays 52.
        for (int i = 0; i * 45 < 360; i++)
        {
            if (angle > i * 45 - 5 && angle < i * 45 + 5)
            {
                r.y = i * 45;
                break;
            }
        }
        var y = GetGame(ToolType.Ytool);
        // The Y handle is turned toward the camera, and its Euler angles are then reset to pitch
        // 90, with the Z angle it got used as yaw.
        y.LookAt(Camera.main.transform.position);
        y.eulerAngles = new Vector3(90, y.eulerAngles.z, 0);
        tras.eulerAngles = r;
        // The model takes the same yaw as the Target, and MergeDrag is told it moved.
        selectModel.eulerAngles = r;
        MergeDrag.DragCubeObj(selectModel.gameObject);
        y = null;
    }
    public static bool enterTool = false;
    public static float minDis = 0.01f;
    /// <summary>
    /// Only height changes: x and z come from the root, and y is clamped to the range minDis to
    /// WallHeight, so a drag to y = -0.5 gives 0.01.
    /// </summary>
    static void SetPos(Transform tras)
    {
        var Target = GetGame(ToolType.None);
     
        Vector3 msg = new Vector3(Input.mousePosition.x, Input.mousePosition.y, target.z);
        Vector3 v =  Camera.main.ScreenToWorldPoint(msg) + offset;
        v = new Vector3(Target.position.x, v.y, Target.position.z);
        if (v.y < minDis)
        {
            v.y = minDis;
        }
        else if(v.y> DHConfig.WallHeight)
        {
            v.y = DHConfig.WallHeight;
        }
        Target.position = v;
        selectModel.position = Target.position;
    }
    /// <summary>
    /// Passing null clears the selection, resets the hovered handle and hides the gizmo; passing a
    /// transform selects it and places the gizmo on it.
    /// </summary>
    public static void UpdateTool(Transform transform = null)
    {
        if (transform == null)
        {
            selectModel = null;
            OperateTool.enterTool = false;
            if (toolObj)
            {
                OnMouseExit(toolObj,1);
            }

            Active.SetActive(false);

        }
        else
        {
            selectModel = transform;
            Init(transform);
        }
    }

    /// <summary>
    /// The model needs a BoxCollider. The Y bar sits at twice the collider's height plus 0.6, so a
    /// size.y of 1 puts it at 2.6, and the target node copies the model's rotation.
    /// </summary>
    static void Init(Transform trans)
    {
        Active.SetActive(true);
        Vector3 temp = trans.GetComponent<BoxCollider>().size;
        YBar.transform.localPosition = new Vector3(0, temp.y * 2 + 0.6f, 0);
        Active.transform.position = trans.position;
        Active.transform.Find("target").eulerAngles = trans.eulerAngles;

    }
    /// <summary>
    /// Screen-space point whose z holds the press depth, reused by SetPos.
    /// </summary>
    private static Vector3 target = Vector3.zero;
    /// <summary>
    /// Order matters: a release is handled before the UI check, so it ends a drag even over the UI.
    /// With the button up, it raycasts to track and highlight the hovered R or Y handle, and a miss
    /// keeps the last handle so that handle can be reset. With the button down, enterTool still
    /// holds the last hover result and decides whether press or drag reaches GameCtr.
    /// </summary>
    public static void FirstSort()
    {
        if (Input.GetMouseButtonUp(0) && Active&& Active.activeSelf&&toolObj!=null)
        {
            GameCtr(toolObj, 2);
        }
        if (EventSystem.current.IsPointerOverGameObject()) { return; }
        if (Active && Active.activeSelf && !Input.GetMouseButton(0))
        {
            RaycastHit hit;
            enterTool = RayHit(out hit);
            toolObj = enterTool ? hit.collider.transform : toolObj;
            if (toolObj)
            {
                if (toolObj.name.Equals("R") || toolObj.name.Equals("Y"))
                {
                    if (toolObj.gameObject.layer == LayerMask.NameToLayer("Tool"))
                    {
                        if (enterTool)
                        {
                            OnMouseEnter(toolObj);
                        }
                        else if (!enterTool && !Input.GetMouseButton(0))
                        {
                            OnMouseExit(toolObj);
                        }
                    }
                }
            }

            return;
        }
        if (Active && Active.activeSelf && enterTool)
        {
            if (Input.GetMouseButtonDown(0)&&toolObj)
            {
                GameCtr(toolObj, 0);
            }
            else if (Input.GetMouseButton(0) && toolObj)
            {
                GameCtr(toolObj, 1);
            }
            return;
        }
    }
}
