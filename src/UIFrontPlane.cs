/*
 * Lets the user pick a wall from a top-down view before switching to a front view. OnInit, run
 * from Start, makes the main camera orthographic above the house centre, hides the closet-view
 * drag widgets and hooks RayCheck into the per-frame input event. RayCheck highlights walls under
 * the cursor and records a left-clicked wall, which enables the confirm button. SureFront and
 * CancleFront each unhook RayCheck, show the widgets again, return the clicked wall to grey and
 * close the panel. SureFront also places a perspective camera at half wall height, while
 * CancleFront reports which closet view to return to.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFrontPlane : UIBase
{
    public Button m_sureBtn; //确定按钮
    public Button m_cancleBtn; //取消按钮
    GameObject overObj; //移动到上面的物体
    GameObject clickObj; //点击的物体
    /// <summary>
    /// Starts at 0 and becomes 1 on the first left-click on a wall; nothing in this class sets it
    /// back to 0, so after that click hover tinting skips the picked wall.
    /// </summary>
    public int clickState; //点击状态 0 没有 1点击
    /// <summary>
    /// Told which closet view stays when the front view is left; by default it keeps it in
    /// EnumList.yiGuiView.
    /// </summary>
    public static System.Action<EnumList.YiGuiView> IsPatternEvt = view => EnumList.yiGuiView = view;
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();
        // Stays disabled until RayCheck records a clicked wall, so the button cannot reach
        // SureFront without one.
        m_sureBtn.interactable = false;
        m_sureBtn.onClick.AddListener(OnSure);
        m_cancleBtn.onClick.AddListener(OnCancle);
        OnInit();
    }
    void OnInit()
    {
        //摄像机设置
        Camera.main.orthographic = true; //正交
        Camera.main.orthographicSize = 15.0f; //设置大小
        // Depth-only clearing at depth 0 draws this camera over cameras of lower depth; both exit
        // paths restore Color clearing and depth -1.
        Camera.main.clearFlags = CameraClearFlags.Depth; //删除方式
        Camera.main.depth = 0; //深度
        Camera.main.transform.position = DrawHouseUnit.unique.Center(DHConfig.WallHeight); //位置
        Camera.main.transform.eulerAngles = new Vector3(90, 0, 0);//设置角度

        //移动按钮ctrl
        if (!Camera.main.GetComponent<YiGuiCamerCtr>())
        {
            Camera.main.gameObject.AddComponent<YiGuiCamerCtr>();
        }
        //视角摄像头旋转大小设置
        if (YiGuiViewCtr.dragRect) YiGuiViewCtr.dragRect.SetActive(false);
        if (YiGuiViewCtr.dragBar) YiGuiViewCtr.dragBar.SetActive(false);
        if (YiGuiViewCtr.topCamera) YiGuiViewCtr.topCamera.SetActive(false);

        // Runs RayCheck each time InputEvt.updateEvt fires; both exit paths remove it before
        // closing the panel, so a close that skips them leaves it subscribed.
        InputEvt.updateEvt += RayCheck;
    }
    void OnCancle() //设置为正常视角
    {
        CancleFront();
    }
    void OnSure() //视角
    {
        SureFront();
    }
    /// <summary>
    /// 正面视角
    /// </summary>
    public void SureFront()
    {
        InputEvt.updateEvt -= RayCheck;

        //摄像机设置
        Camera.main.orthographic = false; //透视
        Camera.main.clearFlags = CameraClearFlags.Color; //删除方式
        Camera.main.depth = -1; //深度
        Camera.main.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);//设置角度
        Vector3 center = DrawHouseUnit.unique.Center(DHConfig.WallHeight); //中点
        // Puts the camera at mid wall height, e.g. a WallHeight of 2.8 gives y 1.4, looking along
        // +Z with the zero rotation set above.
        center.y = DHConfig.WallHeight / 2;
        Camera.main.transform.position = center; //位置 

        //视角摄像头旋转大小设置
        if (YiGuiViewCtr.topCamera) YiGuiViewCtr.topCamera.SetActive(true);
        if (YiGuiViewCtr.dragRect) YiGuiViewCtr.dragRect.SetActive(true);
        if (YiGuiViewCtr.dragBar) YiGuiViewCtr.dragBar.SetActive(true);

        // Reuses an existing top camera by resetting it to an orthographic straight-down view over
        // the centre and adding YiGuiCamerCtr once; otherwise a new one is built.
        if (!YiGuiViewCtr.topCamera)
        {
            YiGuiViewCtr.topCamera = YiGuiViewCtr.CreateTopCam(DrawHouseUnit.unique.Center(DHConfig.WallHeight), Vector3.zero);
        }
        else
        {
            //启用
            YiGuiViewCtr.topCamera.SetActive(true);
            YiGuiViewCtr.topCamera.GetComponent<Camera>().orthographic = true;
            YiGuiViewCtr.topCamera.transform.position = DrawHouseUnit.unique.Center(DHConfig.WallHeight);
            YiGuiViewCtr.topCamera.transform.eulerAngles = new Vector3(90, 0, 0);
            if (!YiGuiViewCtr.topCamera.GetComponent<YiGuiCamerCtr>())
            {
                YiGuiViewCtr.topCamera.AddComponent<YiGuiCamerCtr>();
            }
        }
        m_sureBtn.interactable = false;
        // Returns the picked wall's material at index 5 to the neutral grey (120,120,120) before
        // the panel closes.
        if (clickObj)
        {
            clickObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(120, 120, 120, 255));
        }
        OnClose();
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void CancleFront()
    {
        InputEvt.updateEvt -= RayCheck;
        Camera.main.clearFlags = CameraClearFlags.Color; //删除方式
        Camera.main.depth = -1; //深度
        //视角摄像头旋转大小设置
        if (YiGuiViewCtr.topCamera) YiGuiViewCtr.topCamera.SetActive(true);
        if (YiGuiViewCtr.dragRect) YiGuiViewCtr.dragRect.SetActive(true);
        if (YiGuiViewCtr.dragBar) YiGuiViewCtr.dragBar.SetActive(true);

        if (clickObj)
        {
            clickObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(120, 120, 120, 255));
        }
        //正面视图没关闭
        if (YiGuiViewCtr.stateValue==1)
        {
            IsPatternEvt.Invoke(EnumList.YiGuiView.SanD);
        }
        else if(YiGuiViewCtr.stateValue == 0)
        {
            IsPatternEvt.Invoke(EnumList.YiGuiView.Top);
        }
        OnClose();
    }
    /// <summary>
    /// 射线检测
    /// </summary>
    void RayCheck()
    {
        // Blocks closet-view dragging on every frame while this panel is open.
        YiGuiViewCtr.dragAble = YiGuiViewCtr.drag_a.NotAllow;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The mask limits the ray to the "WallLayer" layer, so only objects on it can be hovered
        // or picked.
        bool isHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer"));
        if (isHit)
        {
            overObj = hit.transform.gameObject;//移动到 上面的物体
            if (Input.GetMouseButtonDown(0))//左键
            {
                // Returns the previous pick to grey before the new wall is painted blue
                // (62,130,247).
                if (clickObj)
                {
                    clickObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(120, 120, 120, 255));
                }
                clickState = 1;
                clickObj = hit.transform.gameObject;//点击物体
                m_sureBtn.interactable = true;
                clickObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(62, 130, 247, 255));
            }
            // The hover tint (159,195,255) goes on the hovered wall unless it is the picked one,
            // so the picked wall keeps its blue; with nothing picked, any hovered wall is tinted.
            if (clickObj && clickObj != overObj)
            {
                overObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(159, 195, 255, 255));
            }
            else if (clickState == 0)
            {
                overObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(159, 195, 255, 255));
            }
        }
        else if (clickState == 0 && overObj)
        {
            overObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(120, 120, 120, 255));
        }
        else if (clickState == 1 && clickObj && overObj != clickObj)
        {
            overObj.GetComponent<Renderer>().materials[5].SetColor("_Color", new Color32(120, 120, 120, 255));
        }
    }
    void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIFrontPlane, true);
    }
}
