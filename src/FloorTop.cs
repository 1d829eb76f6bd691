/*
 * Drives the toolbar above the floor view. Start binds every button, attaches hover tips to nine
 * tool buttons, and subscribes to Create_NewDrawInput; OnDestroy removes that subscription. Most
 * handlers first dispatch a WriteInCountly message with their CountlyType. They then forward to
 * UModelerEditor, to EditRegion while a region is being edited, or open a window through
 * CommInter. The view buttons switch between 2D or top view, 3D and roam through Mess.OnViewState
 * and recolour the pattern buttons. They do nothing while Cam.InAnimation is true. The text of
 * m_2dText also records which 2D submode On2DClicked should restore.
 */
using Zenrovik.EditPloy;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地面素材上方UI
/// </summary>
public class FloorTop : MonoBehaviour
{
    public GameObject m_inputGrid; //编辑多个框layou
    public Button m_huifuBtn; //恢复按钮
    public Button m_chexiaoBtn; //撤销按钮
    public Button m_cleanBtn; //清空
    public Button m_showBtn; //显示全部墙面

    /// <summary>
    /// Needs at least three entries: index 0 is 2D, 1 is 3D and 2 is roam.
    /// </summary>
    public Button[] m_PatternBtn;   //2D/3D/ROAM切换按钮

    public GameObject m_PatternObj;  //2D按钮泛出的view模式切换栏

    public Button m_pingmainBtn; //平面视图按钮
    public Button m_topmainBtn; //顶面视图按钮

    /// <summary>
    /// Its text is compared against "平面" and "顶面" in On2DClicked. Changing those labels here, in
    /// OnPingMain or in OnTopMain means changing that comparison too.
    /// </summary>
    public Text m_2dText;//修改2D按钮的文本

    //编辑工具切换
    public Button m_straightLineBtn; //任意线
    public Button m_rectangleBtn;//矩形
    public Button m_circleBtn;//圆形
    public Button m_circularArcBtn;//圆弧
    public Button m_stretchingBtn;//拉伸
    public Button m_loftingBtn;//放样
    public Button m_deviationBtn;//偏移
    public Button m_lightBeltBtn;//灯带
    public Button m_measureBgBtn;//标尺
    public Button m_referenceLineBgBtn;//参考线
    public Button m_materialbrushBgBtn;//材质刷

    public Button m_downloadBtn;//下载
    public Button m_drawingBgBtn;//图纸

    public Button m_AddLineBtn;//添加标线
    public Button m_ClensLineBtn;//清除标线
    public Button m_DetailedListBtn;//详细清单
    public Button m_ProcessingSheetBtn;//瓷砖加工单
    public Button m_ConstructionPlansBtn;//施工图
    public Button m_CadPlansBtn;//cad图纸

    void Start()
    {
        m_huifuBtn.onClick.AddListener(OnHuifu);
        m_chexiaoBtn.onClick.AddListener(OnCheXiao);
        m_cleanBtn.onClick.AddListener(OnClean);
        m_showBtn.onClick.AddListener(OnShow);

        // Each of these handlers passes a key ("2D", "3D" or "MY") to CommonUtils.m_textColor to
        // mark which mode button is active.
        m_PatternBtn[0].onClick.AddListener(On2DClicked);
        m_PatternBtn[1].onClick.AddListener(On3DClicked);
        m_PatternBtn[2].onClick.AddListener(OnMyClicked);

        m_pingmainBtn.onClick.AddListener(OnPingMain);
        m_topmainBtn.onClick.AddListener(OnTopMain);

        //编辑工具切换
        m_straightLineBtn.onClick.AddListener(OnStraightLine);
        m_rectangleBtn.onClick.AddListener(OnRectangleching);
        m_circleBtn.onClick.AddListener(OnCircle);
        m_circularArcBtn.onClick.AddListener(OnCircularArc);
        m_stretchingBtn.onClick.AddListener(OnStretching);
        m_loftingBtn.onClick.AddListener(OnLofting);
        m_deviationBtn.onClick.AddListener(OnDeviation);
        m_lightBeltBtn.onClick.AddListener(OnLightBelt);
        m_measureBgBtn.onClick.AddListener(OnMeasure);
        m_referenceLineBgBtn.onClick.AddListener(OnReference);
        m_materialbrushBgBtn.onClick.AddListener(OnMaterialBrush);

        m_downloadBtn.onClick.AddListener(OnDownLoad);
        m_drawingBgBtn.onClick.AddListener(OnDrawing);

        m_AddLineBtn.onClick.AddListener(OnAddLine);
        m_ClensLineBtn.onClick.AddListener(OnClensLine);
        m_DetailedListBtn.onClick.AddListener(OnDetailedList);
        m_ProcessingSheetBtn.onClick.AddListener(OnProcessingSheet);
        m_ConstructionPlansBtn.onClick.AddListener(OnConstruction);
        m_CadPlansBtn.onClick.AddListener(OnCadPlans);
        //Tips提示赋值

        SetTips(m_straightLineBtn.transform, "直线 ");
        // Only nine tool buttons get a tip here; the circle and arc buttons get none.
        SetTips(m_rectangleBtn.transform, "矩形");
        SetTips(m_stretchingBtn.transform, "拉伸");
        SetTips(m_loftingBtn.transform, "放样");
        SetTips(m_deviationBtn.transform, "偏移");
        SetTips(m_lightBeltBtn.transform, "灯带");
        SetTips(m_measureBgBtn.transform, "测量");
        SetTips(m_referenceLineBgBtn.transform, "参考线");
        SetTips(m_materialbrushBgBtn.transform, "材质刷");

        // msgHandler is a static member. Without the matching removal in OnDestroy it would keep a
        // delegate into this component after it is destroyed.
        MessageInterface<MessageDef.Create_NewDrawInput>.msgHandler += OnCreateNewInput;
    }
    private void OnDestroy()
    {
        MessageInterface<MessageDef.Create_NewDrawInput>.msgHandler -= OnCreateNewInput;
    }

    //任意线
    private void OnStraightLine()
    {
        // Each tool handler reports its CountlyType with CommIngType.none before doing anything
        // else. The report is sent even when the action that follows does nothing.
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_StraightLine , arg_commInyType  = CommIngType.none});
        // While a surface is being split into regions, the line tool draws the region's lines.
        if (EditRegion.curEditRg != null)
            EditRegion.ToggFreeDraw();
        else
            UModelerEditor.Instance.OnToggFreeDraw();
    }

    //矩形
    private void OnRectangleching()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Rectangle, arg_commInyType = CommIngType.none });
        // Same branching as the line tool: the rectangle goes to the region being edited if there
        // is one, otherwise to the modeller.
        if (EditRegion.curEditRg != null)
            EditRegion.ToggRect();
        else
            UModelerEditor.Instance.OnBtnRect();
    }
    //圆形
    private void OnCircle()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Circle, arg_commInyType = CommIngType.none });
        // The circle tool has no region branch and always goes to the modeller.
        UModelerEditor.Instance.OnDisk();
    }
    //圆弧
    private void OnCircularArc()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.CircularArc, arg_commInyType = CommIngType.none });
        UModelerEditor.Instance.OnArc();
    }
    //拉伸
    private void OnStretching()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Stretching, arg_commInyType = CommIngType.none });
        UModelerEditor.Instance.OnBtnExtrude();
    }
    //放样
    private void OnLofting()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Lofting, arg_commInyType = CommIngType.none });
        // After the report, lofting only logs its label.
        Debug.LogError("放样");
    }
    //偏移
    private void OnDeviation()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Deviation, arg_commInyType = CommIngType.none });
        UModelerEditor.Instance.OnOffset();
    }
    //灯带
    private void OnLightBelt()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_LightBelt, arg_commInyType = CommIngType.none });
        // Opens the light-belt settings window with no window data.
        CommInter.OnOpenWindow(PanelName.UILampBeltSetting);
    }
    //测量
    private void OnMeasure()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Measure, arg_commInyType = CommIngType.none });
        UModelerEditor.Instance.OnRuler();
    }
    //参考线
    private void OnReference()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_ReferenceLine, arg_commInyType = CommIngType.none });
        UModelerEditor.Instance.OnAuxiliary();
    }
    //材质刷
    private void OnMaterialBrush()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Materialbrush, arg_commInyType = CommIngType.none });
        // The eyedropper and brush of the house's surfaces; the modeller's brush paints its polygons.
        MatsUtil.Brush();
        UModelerEditor.Instance.OnBrush();
    }
    //下载
    private void OnDownLoad()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Download, arg_commInyType = CommIngType.none });
        Debug.LogError("下载");
    }
    //图纸
    private void OnDrawing()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Drawing, arg_commInyType = CommIngType.none });
        Debug.LogError("图纸");
    }
    //添加标线
    private void OnAddLine()
    {
        // Uses the same modeller call as the reference-line tool, but sends no WriteInCountly
        // report.
        UModelerEditor.Instance.OnAuxiliary();
    }
    //清除标线
    private void OnClensLine()
    {
        // Clears the auxiliary lines directly, with no report.
        Zenrovik.EditPloy.Auxiliary.Clear();
    }
    //详细清单
    private void OnDetailedList()
    {
        Debug.LogError("清单");
    }
    //瓷砖加工单
    private void OnProcessingSheet()
    {
        Debug.LogError("瓷砖加工单");
    }
    //施工图
    private void OnConstruction()
    {
        // Renders the top CAD picture with all five flags set and hands the texture to the
        // tile-plans window through its data object.
        Texture2D texture2D = OrderMgr.CreatTopCADPic(true, true, true, true, true);
        UICeramicTilePlansData mData = new UICeramicTilePlansData(texture2D);
        CommInter.OnOpenWindow(PanelName.UICeramicTilePlans, mData);
    }
    //cad图纸
    private void OnCadPlans()
    {
        Debug.LogError("CAD施工图"); }

    /// <summary>
    /// AddComponent adds a new BtnChangePanel on every call, so calling this twice on one button
    /// adds two.
    /// </summary>
    private void SetTips(Transform m_trans, string m_str)
    {
        Message_Deal.UISmallTips(m_str, m_trans);
        m_trans.gameObject.AddComponent<BtnChangePanel>();
    }

    /// <summary>
    /// Each time the toolbar is enabled in the ceiling state, it switches to top view.
    /// </summary>
    private void OnEnable()
    {
        if (EnumList.m_mainState == MainState.Ceiling)
        {
            // Set before OnTopMain, so the label reads "顶面" even when OnTopMain returns early
            // during a camera animation.
            m_2dText.text = "顶面";
            OnTopMain();
        }
    }

    private void OnPingMain()
    {
        // Clicks during a camera move are dropped without changing the label or the colours.
        if (Cam.InAnimation)
            return;

        m_2dText.text = "平面";
        Mess.OnViewState(Enums.ViewType.TwoD);
        // The 2D mode button is highlighted whichever 2D submode was chosen.
        CommonUtils.m_textColor("2D",m_PatternBtn, CommonUtils.SetColorType.SetBlue_Black);
    }

    private void OnTopMain()
    {
        if (Cam.InAnimation)
            return;
        m_2dText.text = "顶面";
        // Sends ViewType.Top, matching the top-view label.
        Mess.OnViewState(Enums.ViewType.Top);
        CommonUtils.m_textColor("2D", m_PatternBtn, CommonUtils.SetColorType.SetBlue_Black);
    }

    //2d/3d切换
    private void On2DClicked()
    {
        // The report is sent before the animation check, so it is counted even when the click is
        // then ignored.
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.TwoDMode, arg_commInyType = CommIngType.none });
        if (Cam.InAnimation)
            return;


        // The label picks the submode. If it holds any other text, no view message is sent and
        // only the colours change.
        if (m_2dText.text == "平面")
        {
            Mess.OnViewState(Enums.ViewType.TwoD);
        }
        else if(m_2dText.text == "顶面")
        {
            Mess.OnViewState(Enums.ViewType.Top);
        }
        CommonUtils.m_textColor("2D", m_PatternBtn, CommonUtils.SetColorType.SetBlue_Black);
    }

    private void On3DClicked()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.ThreeDMode, arg_commInyType = CommIngType.none });
        if (Cam.InAnimation) return;

        // The modeller is switched before the view-state message is broadcast.
        UModelerEditor.Switch3D(Enums.ViewType.ThreeD);
        Mess.OnViewState(Enums.ViewType.ThreeD);

        CommonUtils.m_textColor("3D", m_PatternBtn, CommonUtils.SetColorType.SetBlue_Black);
    }

    //漫游
    private void OnMyClicked()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.RoamMode, arg_commInyType = CommIngType.none });
        if (Cam.InAnimation) return;

        // Roam mode is ViewType.Free, and its colour key is "MY".
        UModelerEditor.Switch3D(Enums.ViewType.Free);
        Mess.OnViewState(Enums.ViewType.Free);
        
        CommonUtils.m_textColor("MY", m_PatternBtn, CommonUtils.SetColorType.SetBlue_Black);
    }

    //全部显示
    private void OnShow()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Show, arg_commInyType = CommIngType.none });
        Debug.LogError("显示");
    }
    //清空
    private void OnClean()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Cleans, arg_commInyType = CommIngType.none });

        // Only the YingZhuang state does any clearing; in every other state the click only sends
        // its report.
        switch (EnumList.m_mainState) 
        {
            case MainState.YingZhuang:
                if (EditRegion.curEditRg == null) 
                {
                    // With no region being edited, the editable polygon is deleted; otherwise only
                    // the current region is cleared.
                    EditablePoly.Delete();
                }
                else
                {
                  if(EditRegion.curEditRg!=null)  EditRegion.curEditRg.Clear();
                }
                break;
        }
    }
    //撤销
    private void OnCheXiao()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Revoke, arg_commInyType = CommIngType.none });
        Debug.LogError("撤销");
    }

    //恢复
    private void OnHuifu()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Y_Recovery, arg_commInyType = CommIngType.none });
        Debug.LogError("恢复");
    }


    private void OnCreateNewInput(MessageDef.Create_NewDrawInput arg)
    {
        bool m_ison = arg.arg_ison;
        // Index of the last existing row, or -1 when the grid is empty. For example, 3 children
        // give 2.
        int m_count = m_inputGrid.transform.childCount - 1;//计数

        if (m_ison)
        {
            // arg_values and arg_texts must each hold at least arg_count entries. With 3 rows and
            // arg_count 5, rows 0 to 2 are reused and rows 3 and 4 are created. m_count is read
            // once, so rows added in this loop do not count as existing.
            for (int i = 0; i < arg.arg_count; i++)
            {
                // Rows past arg_count are neither hidden nor changed, so they keep whatever state
                // an earlier message left them in.
                if (i <= m_count)
                {
                    Transform obj = m_inputGrid.transform.GetChild(i);
                    obj.gameObject.SetActive(true);
                    // Each row, whether reused or created from the "m_DrawInput" prefab, must have
                    // children named "m_DrawInput" (with a DrawInput) and "Text".
                    obj.Find("m_DrawInput").GetComponent<DrawInput>().text = arg.arg_values[i].ToString();
                    obj.Find("Text").GetComponent<Text>().text = arg.arg_texts[i].ToString();

                }
                else
                {
                    // New rows are parented to m_inputGrid so later messages reuse them.
                    GameObject tempObj = Singleton<UIManager>.Instance.AddPrefabs(m_inputGrid.transform, "m_DrawInput", Vector3.one);
                    tempObj.transform.Find("m_DrawInput").GetComponent<DrawInput>().text = arg.arg_values[i].ToString();
                    tempObj.transform.Find("Text").GetComponent<Text>().text = arg.arg_texts[i].ToString();
                }
            }
        }
        else
        {
            // Loops through m_count inclusive, so every child is hidden.
            for (int i = 0; i <= m_count; i++)
            {
                // Runs from 0 to m_count inclusive and hides every row. With no children m_count
                // is -1 and nothing runs.
                Transform obj = m_inputGrid.transform.GetChild(i);
                obj.gameObject.SetActive(false);
            }
        }
    }
}
