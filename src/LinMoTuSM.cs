/*
 * Drives the panel for an imported floor-plan image and its ruler: the visibility toggle, the
 * transparency slider, delete, and confirming a ruler length. Button and message handlers all feed
 * into the static state of LinMoTuMgr. OnlmtSetting is the shared step that shows or hides the
 * ruler input and the scale object together and sets the copy mode to COPY, while OnDel resets
 * everything and sets CLOSE. The auto confirm path sets the scale, turns recognized lines from the
 * copied image's texture into edges for DrawHouseUnit, and draws those edges as GL lines after
 * rendering.
 */
using Alchemy;
using AnalyticGeometry2D;
using DG.Tweening;
using Enums;
using MessageDef;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 这个用于控制户型导入标尺模块的界面显示和设置
/// </summary>
public class LinMoTuSM : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other scripts such as UpdateSlider read m0 through it, so this Awake must
    /// run before they start.
    /// </summary>
    public static LinMoTuSM instance;

    [HideInInspector]
    public Material m0;
    [HideInInspector]
    public Material m1;

    public Toggle isShowLinMotu;
    public Slider alphaSlider;
    public Button lmtSettingBtn;
    public Button delBtn;
    public GameObject settingPanel;
    public GameObject proportPanel;
    /// <summary>
    /// Visibility that the settings button will request next; see ShowHildScaleGo.
    /// </summary>
    bool mFlag;

    public Button onCancelBtn;
    public Button OnsureBtn;
    /// <summary>
    /// 这个是输入栏
    /// </summary>
    public InputField rulerInput;
    /// <summary>
    /// 这个是设置所放置的面板
    /// </summary>
    public GameObject m_linmotuDowm;


    private void Awake()
    {
        // The object hides itself on load, so Start, with every listener and message subscription,
        // runs only once the panel is first activated; instance is still assigned here.
        gameObject.SetActive(false);
        instance = this;
        m0 = Resources.Load<Material>("Materials/floor2D");
        m1 = Resources.Load<Material>("Materials/floor3D");
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        mFlag = true;
        isShowLinMotu.onValueChanged.AddListener(OnIsShowLinMoTu);
        delBtn.onClick.AddListener(OnDel);
        lmtSettingBtn.onClick.AddListener(ShowHildScaleGo);
        alphaSlider.onValueChanged.AddListener(OnAlphaSlider);
        UIEventTriggerListener.Get(alphaSlider.gameObject).onEnter = OnSliderEnter;
        UIEventTriggerListener.Get(alphaSlider.gameObject).onExit = OnSliderExit;
        onCancelBtn.onClick.AddListener(OnCancel);
        OnsureBtn.onClick.AddListener(OnSure);
        // Removed again in OnDestroy so the static handlers stop calling into a destroyed
        // component.
        MessageInterface<OnRulerScale>.msgHandler += OnRulerScale;
        MessageInterface<OnViewState>.msgHandler += OnPatternchange_Mess;
    }

    private void OnSure()
    {
        // A true AutoOrManual selects the manual path, false the recognition path.
        if (LinMoTuMgr.AutoOrManual)
        {
            OnSureManual();
        }
        else
        {
            OnSureAuto();
        }
    }

    private void OnPatternchange_Mess(OnViewState arg)
    {
        // Leaving for the 3D or free view tears down the whole import through OnDel.
        if (arg.arg_viewTypee == ViewType.ThreeD || arg.arg_viewTypee == ViewType.Free)
        {
            OnDel();
        }
    }

    private void OnDestroy()
    {
        MessageInterface<OnRulerScale>.msgHandler -= OnRulerScale;
        MessageInterface<OnViewState>.msgHandler -= OnPatternchange_Mess;
    }
    //这个方法实现动态设置面板
    private void OnRulerScale(OnRulerScale arg)
    {
        // Only a true m_ison opens the panels; false leaves them as they are.
        if (arg.m_ison)//判断是否显示
        {
            SetActiveSetPlan(true);
            SetActiveProportPanel(true);
        }
        //这个是坐标转换
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UIManager.Instance.GetUIcanvas().transform as RectTransform,
            Camera.main.WorldToScreenPoint(arg.m_po), UIManager.Instance.GetUIcanvas().worldCamera, out localPosition);
    }

    void OnIsShowLinMoTu(bool isOn)
    {
        LinMoTuMgr.isCadVisoal = isOn;
        // Hiding the image also closes the ruler, but only while both the scale object and the
        // input panel are showing.
        if (!isOn && LinMoTuMgr.scale.activeSelf && proportPanel.gameObject.activeSelf)
        {
            OnlmtSetting(false);
        }
    }
    public void ShowHildScaleGo()
    {
        // A hidden scale always opens; a visible one flips the last request, e.g. mFlag true with
        // the scale shown gives false and closes it.
        if (!LinMoTuMgr.scale.activeSelf)
        {
            mFlag = true;
        }
        else
        {
            mFlag = !mFlag;
        }
        OnlmtSetting(mFlag);
        // Opening the ruler forces the image visible through the toggle, whose listener sets
        // isCadVisoal.
        if (mFlag && !LinMoTuMgr.isCadVisoal)
        {
            isShowLinMotu.isOn = true;
        }
    }

    /// <summary>
    /// 这个方法设置比例尺的显示
    /// </summary>
    public void SetActiveProportPanel(bool bl)
    {
        proportPanel.SetActive(bl);
        rulerInput.gameObject.SetActive(bl);
    }
    /// <summary>
    /// 这个方法为触发设置panel的显示
    /// </summary>
    private void SetActiveSetPlan(bool bl)
    {
        settingPanel.SetActive(bl);
    }

    void OnlmtSetting(bool bl)
    {
        SetActiveProportPanel(bl);
        LinMoTuMgr.ScaleSetActive(bl);
        // Every show or hide returns the copy mode to COPY; only OnDel sets CLOSE.
        LinMoTuMgr.mCopy = LinMoTuMgr.mCopyType.COPY;
    }
    void OnDel()
    {
        LinMoTuMgr.SetFloorTransparent(new Color(1f, 1f, 1f, 1f)); //设置原户型图为不透明
        OnlmtSetting(false);
        // Resetting the toggle to on runs OnIsShowLinMoTu, so the image counts as visible the next
        // time the panel opens.
        isShowLinMotu.isOn = true;
        SetActiveSetPlan(false);
        LinMoTuMgr.DelCopyCAD();
        gameObject.SetActive(false);
        rulerInput.gameObject.SetActive(false);
        LinMoTuMgr.mCopy = LinMoTuMgr.mCopyType.CLOSE;
    }

    void OnAlphaSlider(float m_value)
    {
        // Only alpha follows the slider; the colour channels stay at one.
        LinMoTuMgr.SetFloorTransparent(new Color(1f, 1f, 1f, m_value));

    }

    void OnSliderExit(GameObject go)
    {

    }


    void OnSliderEnter(GameObject go)
    {

    }

    #region  手动/自动 设置标尺
    private void OnSureAuto()
    {
        // An empty entry or a value of zero or less is rejected: the ruler closes and nothing else
        // changes.
        if (rulerInput.text.ToString() == string.Empty || int.Parse(rulerInput.text) <= 0)
        {
            CommonUtils.SetErrorLog("请输入正确的标尺长度");
            OnlmtSetting(false);
            return;
        }
        LinMoTuMgr.SetScale(int.Parse(rulerInput.text));
        OnlmtSetting(false);
        // Drawing units per real unit: scale child x times 100, divided by the entered length,
        // times 1000. With x = 2 and input 4000: 200 / 4000 × 1000 = 50. The same factor is passed
        // to LineToEdge for both line sets.
        float relative = LinMoTuMgr.scale.transform.Find("scale").localScale.x * 100f / float.Parse(rulerInput.text) * 1000f;
         Recognize recognize = new Recognize(LinMoTuMgr.copyCAD.GetComponent<Renderer>().material.mainTexture as Texture2D);
         List<double[]> forWall = recognize.Recognization(1);
         List<double[]> forWindow = recognize.Recognization(4);
         List<Edge> edgesWall = recognize.LineToEdge(forWall, relative);
         List<Edge> edgesWindow = recognize.LineToEdge(forWindow, relative);
        // Wall edges are added first so the endpoint scan below sees their points.
        DrawHouseUnit.unique.AddEdges(edgesWall);
        List<Point[]> pointsForYellow = new List<Point[]>();
         foreach (var point in DrawHouseUnit.unique.allPoints)
         {
             // A point with exactly one linked edge is a loose wall end; each is projected against
             // the wall edges, and paraYellowJoin turns the collected pairs into extra edges.
             if (((DHPoint)point.Value).linkedEdges.Count == 1)
             {
                 DHPoint setPoint = new DHPoint(((DHPoint)point.Value).x, ((DHPoint)point.Value).y);
                 Point[] a = recognize.YellowPointToLine(setPoint, edgesWall);
                 pointsForYellow.Add(a);
             }
         }
         List<Edge> yellowEdges = recognize.paraYellowJoin(pointsForYellow);
         // Union drops entries that are equal under Edge's default equality.
         List<Edge> edges = edgesWindow.Union(yellowEdges).ToList();
        // 测试
        p3.Clear();
        // Each edge adds two consecutive vertices, the pairs that GL.LINES in Draw turns into
        // segments.
        foreach (var item in edges)
        {
            p3.Add(new Vector3(item.p1.x, 0, item.p1.y));
            p3.Add(new Vector3(item.p2.x, 0, item.p2.y));
        }

        // Draw runs from the post-render event and reads p3 as filled above.
        UFrame.OnPostREvt += Draw;
         // The joining edges are added after the scan, then CalcHouse builds the regions from the
         // walls plus the joins.
         DrawHouseUnit.unique.AddEdges(yellowEdges);
         DrawHouseUnit.unique.CalcHouse();
         var regions = DrawHouseUnit.unique.regions;
         var outlineRegions = DrawHouseUnit.unique.outlineRegions;
         List<HouseMng.Info> info = new List<HouseMng.Info>();
         Debug.Log(LinMoTuMgr.copyCAD.GetComponent<Renderer>().material.mainTexture.width);
        Debug.Log(LinMoTuMgr.copyCAD.GetComponent<Renderer>().material.mainTexture.width);
    }
    /// <summary>
    /// Shared between OnSureAuto, which fills it, and the static Draw callback.
    /// </summary>
    static List<Vector3> p3 = new List<Vector3>();
    private static void Draw()
    {
        // Pass 0 must be set before GL drawing so the lines use this material's shader.
        DHConfig.matAttackLine.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        for (int i = 0; i < p3.Count; i++)
        {
            GL.Vertex(p3[i]);
        }
        GL.End();
        GL.PopMatrix();
    }
    private void OnSureManual()
    {
        // Same validation as the auto path; here only the scale is applied.
        if (rulerInput.text.ToString() == string.Empty || int.Parse(rulerInput.text) <= 0)
        {
            CommonUtils.SetErrorLog("请输入正确的标尺长度");
            OnlmtSetting(false);
            return;
        }
        LinMoTuMgr.SetScale(int.Parse(rulerInput.text));
        OnlmtSetting(false);
        Debug.Log(LinMoTuMgr.copyCAD.GetComponent<Renderer>().material.mainTexture.width);
    }
    #endregion

    /// <summary>
    /// 这个方法执行取消按钮
    /// </summary>
    private void OnCancel()
    {
        // Cancel only closes the ruler; the entered text and the image stay.
        OnlmtSetting(false);
    }
}
