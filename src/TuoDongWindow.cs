/*
 * Selecting a door or window opens the product panel filled with its rounded size, angle and
 * height above ground, plus allowed ranges taken from the size measured at Start and from its
 * DWinfo. Edits from that panel come back through OnDWAttributeArg, which passes them to the
 * DWinfo found on the first child of the parent at selection. The handler is removed when the
 * panel closes.
 */
using UnityEngine;

/// <summary>
/// 门窗
/// </summary>
public class TuoDongWindow : ModelSelect
{
    private Transform silder;
    private Transform gaosilder;

    public DWinfo dwinfo;

    public Vector3 initSize = Vector3.one;
    Vector3 newinitSize = Vector3.one;

    /// <summary>
    /// Size measured once in Start; it sets the width minimum and the depth range.
    /// </summary>
    public Vector3 oriSize = Vector3.one;

    public override void Start()
    {
        base.Start();
        this.oriSize = GetSize(this.transform);
    }
    /// <summary>
    /// 鼠标按住物体时调用
    /// </summary> 
    private void OnMouseDown()
    {
        if (ShareFunction.CursorOnGUI || Input.GetKey(KeyCode.LeftShift))
            return;
        Selecte();
    }
    public override void Selecte()
    {
        // Read before anything else, because PropertyUI, called from OpenActionFunc, reads dwinfo
        // for the ranges.
        dwinfo = transform.parent.GetChild(0).GetComponent<DWinfo>();

        SelecteUtil.UnSelecteAll();
        base.Selecte();

        gameObject.GetComponent<OpenGLOutLine>().enabled = true;
        gameObject.GetComponent<OpenGLOutLine>().MGLType = StrokeMgr.GLType.STROKE;
        script.OverrideModelToolPlaneController.GetSelectObj(gameObject);
        OpenActionFunc();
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
        MessageInterface<MessageDef.OnYZAttribute>.msgHandler -= OnDWAttributeArg;
        CommInter.OnCloseWindow(PanelName.UIProduct, true);
        UIToolplane(null);
    }

    /// <summary>
    /// Empty override, so deleting through this component does nothing here.
    /// </summary>
    public override void Delete()
    {

    }

    protected override void PropertyUI(GameObject selectObj)
    {
        if (selectObj.CompareTag("model"))
        {
            if (!selectObj.GetComponent<ComebinMesheDemo>())
            {
                selectObj.AddComponent<ComebinMesheDemo>();
            }
            initSize = OGetSize(selectObj.transform);
            // offground is y times 1000, so y=0.9 gives 900. The upper bound for height and
            // offground is WallHeight*1000-30-heightFromGround*1000; with 2.8 and 0.9 that is
            // 2800-30-900=1870.
            MessageDef.OnYZAttribute arg = new MessageDef.OnYZAttribute()
            {
                curObj_ = selectObj,
                width = (int)Mathf.Round(initSize.x),
                depth = (int)Mathf.Round(initSize.z),
                hight = (int)Mathf.Round(initSize.y),
                angle = (int)Mathf.Round(selectObj.transform.eulerAngles.y),
                offground = (int)Mathf.Round(selectObj.transform.position.y * 1000f),
                arg_width = new Vector2((float)oriSize.x * 0.5f, dwinfo.GetLength()),
                arg_depth = new Vector2((float)oriSize.z * 0.5f, (float)oriSize.z * 1.5f),
                arg_hight = new Vector2(200, DHConfig.WallHeight * 1000 - 30 - dwinfo.heightFromGround * 1000),
                arg_offground = new Vector2(0, DHConfig.WallHeight * 1000 - 30 - dwinfo.heightFromGround * 1000),
            };
            CommInter.OnOpenWindow(PanelName.UIProduct, new UIProductData(selectObj, arg), true, null, UIManager.UITrasType.DefUI);
            // Removing before adding keeps exactly one subscription of this handler no matter how
            // often the item is selected.
            MessageInterface<MessageDef.OnYZAttribute>.msgHandler -= OnDWAttributeArg;
            MessageInterface<MessageDef.OnYZAttribute>.msgHandler += OnDWAttributeArg;
            MessageInterface<MessageDef.IsModel>.Dispatch(new MessageDef.IsModel() { arg_obj = selectObj });
            // GameObject.Find returns null if no object has that name, and .transform then throws.
            silder = GameObject.Find("lidi").transform.GetChild(0);
            gaosilder = GameObject.Find("gao").transform.GetChild(0);

            if (gaosilder != null && silder != null)
            {
                var control = silder.gameObject.AddComponent<AtrSilderControl>();
                control.si = gaosilder;
                //赋值窗户非常重要，关系到窗户形状是否正确，如果没有赋值将把初始值0差值导致窗户长宽错误
                if (selectObj.name.Contains("61") && !gaosilder.GetComponent<GaoSilder>())
                {
                    var gaocontrol = gaosilder.gameObject.AddComponent<GaoSilder>();
                    gaocontrol.si = silder;
                }
            }
        }
    }

    void OnDWAttributeArg(MessageDef.OnYZAttribute arg)
    {
        // Panel values are divided by 1000 before reaching DWinfo, so a width of 1200 becomes 1.2.
        // The hole is recomputed last, after length, height and position.
        dwinfo.SetLength(arg.width / 1000f);
        dwinfo.SetHeightDoor(arg.hight / 1000f, dwinfo.name);
        dwinfo.SetPos(arg.offground / 1000f, dwinfo.name);
        dwinfo.CalcHole(dwinfo.curAttach, dwinfo.curAttach);
    }
}
