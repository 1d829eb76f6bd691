/*
 * Sets up the toolbar canvas at start. It adds components to its direct children by name, hides
 * the tool grid so that BuyDetail can show the paid tools, and wires the house-type, tracing, CAD,
 * export and tool buttons. A static array of three panels and the static currTopUiPlan let
 * SetActivePnls show one of those panels and hide the rest. An IsTool message, subscribed in Start
 * and removed in OnDestroy, hides the tool panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using script.common;
using script.loginRegister;
using Zenrovik.EditPloy;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using MessageDef;
public class GongJuManager : MonoBehaviour
{
    public GameObject toolPanel;               //工具栏
    public Transform tool_grid;
    public Button huxingBtn;
    public Button linmotuBtn;
    public Button cadBtn;
    public Button exportBut;
    public Button toolBtn;               //开启工具栏按钮
    public static GameObject currTopUiPlan;  //最上层的UI
    /// <summary>
    /// Filled by addPnls with the house-type panel, the tool panel and the view-mode panel.
    /// SetActivePnls calls SetActive on all three, so they must be set first.
    /// </summary>
    private static GameObject[] Pnls = new GameObject[3]; //界面集合

    private Transform importBtnTrans;  //订单导入按钮
    private UIBtnHover uIBtnHover;
    private Coroutine corou;

    private void Start()
    {
        //开启工具栏
        toolBtn.onClick.AddListener(delegate
        {
            // The boolean that SetHouseTips returns is ignored here.
            CommonUtils.SetHouseTips();
        });
        MessageInterface<IsTool>.msgHandler += OnIsTool;
        // Only direct children are visited. AddCompent acts on the names tool, mainFrame and
        // ViewMode and ignores the rest.
        for (int i = 0, count = transform.childCount; i < count; i++)
        {
            GameObject tran = transform.GetChild(i).gameObject;
            AddCompent(tran);
        }

        huxingBtn.onClick.AddListener(OnHuXing);
        linmotuBtn.onClick.AddListener(OnLinmoTu);
        cadBtn.onClick.AddListener(OnCad);
        exportBut.onClick.AddListener(()=> OnClickExportDrawings());
    }
    private void OnDestroy()
    {
        MessageInterface<IsTool>.msgHandler -= OnIsTool;
    }

    void OnIsTool(IsTool arg)
    {
        toolPanel.SetActive(false);
    }

    /// <summary>
    /// 关闭最上层UI
    /// </summary>
    public void SetActiveUiPlan()
    {
        if (currTopUiPlan != null)
        {
            currTopUiPlan.SetActive(false);
        }
    }

    /// <summary>
    /// 添加界面
    /// </summary>
    IEnumerator addPnls()
    {
        // Waits one frame before reading ViewMode.uIBtnHover.m_pnl, a static value belonging to a
        // component that Start may have just added.
        yield return null;
        Pnls[0] = huxingBtn.transform.parent.gameObject;
        Pnls[1] = toolPanel;
        Pnls[2] = ViewMode.uIBtnHover.m_pnl;
        this.StopCoroutine(corou);
    }

    /// <summary>
    /// 关掉其它所有界面
    /// </summary>
    /// <param name="i">The index.</param>
    public static void SetActivePnls(int i)
    {
        // Any index outside 0 to 2 hides all three panels and clears currTopUiPlan, while an index
        // inside shows only that panel. For example, i = 1 hides Pnls[0] and Pnls[2], hides the
        // previous top panel, then shows toolPanel and makes it the top.
        if (i < 0 || i >= Pnls.Length)
        {
            for (int j = 0; j < Pnls.Length; j++)
            {
                Pnls[j].SetActive(false);
                currTopUiPlan = null;
            }
        }
        else
        {
            for (int j = 0; j < Pnls.Length; j++)
            {
                if (j == i)
                {
                    // The previous top panel is hidden before the new one is shown, so when it is
                    // the same panel it still ends up visible.
                    if (currTopUiPlan != null)
                    {
                        currTopUiPlan.SetActive(false);
                        currTopUiPlan = null;
                    }
                    Pnls[j].SetActive(true);
                    currTopUiPlan = Pnls[j];
                }
                else
                {
                    Pnls[j].SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// 添加组件
    /// </summary>
    /// <param name="obj">Object.</param>
    private void AddCompent(GameObject obj)
    {
        switch (obj.name)
        {
            case "tool":
                UITool(obj);
                break;
            case "mainFrame":
                obj.AddComponent<MainFrame>();
                break;
            case "ViewMode":
                obj.AddComponent<ViewMode>();
                break;
        }
    }
    /// <summary>
    /// 工具UI
    /// </summary>
    /// <param name="obj">Object.</param>
    void UITool(GameObject obj)
    {
        for (int i = 0; i < tool_grid.childCount; i++)
        {
            // Every grid button starts hidden. BuyDetail then only turns tool buttons on, so this
            // has to run before GetJosnData.
            tool_grid.GetChild(i).gameObject.SetActive(false);
        }

        toolPanel.SetActive(false);
        BuyDetail.instance.GetJosnData();

    }
    /// <summary>
    /// 到第三方CAD读取
    /// </summary>
    void OnCad()
    {
        MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.ImportCADDiagram });
        // The panel type is set before OpenImage, so it is already in place when the image is
        // opened.
        EnumList.mPanelType = EnumList.PanelType.CAD;
        LocalLoadImage.OpenImage();
    }
    /// <summary>
    /// 临摹图编辑
    /// </summary>
    void OnLinmoTu()
    {
        MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.ImportCopyMap });
        EnumList.mPanelType = EnumList.PanelType.linmoTu;
        LocalLoadImage.OpenImage();
        Debug.Log("Load Image");
    }
    /// <summary>
    /// 户型库
    /// </summary>
    void OnHuXing()
    {
        MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.SearchHouseholdLibrary });
        CommInter.OnOpenWindow(PanelName.UISearchBuild, null, true, null, UIManager.UITrasType.DefUI);
    }

    /// <summary>
    /// 检测导出封面和底铺完整性
    /// </summary>
    void OnClickExportDrawings()
    {
        // Captures the top-down drawing as a texture, wraps it in UICeramicTilePlansData and opens
        // the tile plan window with it.
        Texture2D captureTexture = OrderMgr.CreatTopCADPic(true, true, true, true, true);
        UICeramicTilePlansData uIData = new UICeramicTilePlansData(captureTexture);
        CommInter.OnOpenWindow(PanelName.UICeramicTilePlans_New, uIData, true, null, UIManager.UITrasType.DefUI);
    }
}
