/*
 * Shows a generated floor-plan texture with toggles for its overlays, a zoom slider, and buttons
 * that save the image to ScreenShot.png under the streaming assets path. Init stores the texture
 * from UICeramicTilePlansData, and Start shows it together with the current house name and total
 * area. Each overlay or mode toggle updates one flag, then OnClickChangeTexture regenerates the
 * picture from all the flags and replaces the stored texture. Zoom is held in the slider as a
 * value from 0 to 1 and applied as a uniform scale of 1 plus that value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

/// <summary>
/// 装配图
/// </summary>
public class UICeramicTilePlans : UIBase
{
    public Button WholeHouseBtn;
    public RawImage m_mainRawImg;
    [SerializeField]
    public Toggle wenben;
    [SerializeField]
    public Toggle chicun;
    [SerializeField]
    public Toggle jiaju;
    [SerializeField]
    public Toggle roomname;
    [SerializeField]
    public Toggle roomSize;

    [SerializeField]
    public RectTransform shijiaRectTransform;
    [SerializeField]
    public RectTransform ScaleRT;

    //缩放滑动条
    [SerializeField]
    public Slider slider;

    //出图控件
    [SerializeField]
    public InputField uiName;
    [SerializeField]
    public InputField uiArea;

    //图纸名字面积控件
    [SerializeField]
    public Text tuzhiName;
    [SerializeField]
    public Text tuzhiArea;
    //恢复原来反小大小的btn
    [SerializeField]
    public Button resetBtn;
    [SerializeField]
    public Button smallBtn;
    [SerializeField]
    public Button largeBtn;

    /// <summary>
    /// Holds the displayed texture. OnClickChangeTexture overwrites it, so later saves use the
    /// newest picture.
    /// </summary>
    private UICeramicTilePlansData mMyData;
    // 缩放
    private float m_Scale;

    #region 提示控件状态
    private UnityEngine.Events.UnityEvent<bool> wenbenclick;
    private UnityEngine.Events.UnityEvent<bool> jiajuclick;
    private UnityEngine.Events.UnityEvent<bool> chicunclick;
    private UnityEngine.Events.UnityEvent<bool> roomnameclick;
    private UnityEngine.Events.UnityEvent<bool> roomsizeclick;
    #endregion
    private bool bshowWenben = true;
    private bool bshowchicun = true;
    private bool bshowjiaju = true;
    private bool bshowroomname = true;
    private bool bshowroomSize = true;
    /// <summary>
    /// Passed last when the picture is regenerated. SetQuanCai sets it without regenerating; the
    /// two toggle handlers set it and regenerate.
    /// </summary>
    private bool bquancai = true;

    /// <summary>
    /// The screen rectangle that PrintImage fills and ReadPixel copies; fourCornersArray is the
    /// buffer GetWorldCorners writes into.
    /// </summary>
    private Rect m_Rect = new Rect();
    private Vector3[] fourCornersArray = new Vector3[4];



    public override bool Init(UIData data)
    {
        mMyData = data as UICeramicTilePlansData;
        return true;
    }
    protected override void Start()
    {
        base.Start();
        // Either value may be missing, in which case the image keeps its scene texture.
        if (mMyData != null && mMyData.m_mainTexture != null)
        {
            m_mainRawImg.texture = mMyData.m_mainTexture;
        }
        if (uiName != null && uiArea != null)
        {
            uiName.text = HouseMng.CurHuxingName;
            // The area is shown with two decimals, e.g. 85.456 as "85.46".
            uiArea.text = HouseMng.GetTotalArea().ToString("f2");
        }
        if (tuzhiName != null && tuzhiArea != null)
        {
            tuzhiName.text = HouseMng.CurHuxingName;
            tuzhiArea.text = "套内面积:" + HouseMng.GetTotalArea().ToString("f2") + "m²";
        }

    }
    public void SetQuanCai(bool quancai)
    {
        bquancai = quancai;
    }
    public void OnClickQuancaiToggle()
    {
        bquancai = true;
        OnClickChangeTexture();
    }
    public void OnClickDanseToggle()
    {
        bquancai = false;
        OnClickChangeTexture();
    }
    public void ChangeRawImage(Texture2D tex)
    {
        if (tex != null)
        {
            m_mainRawImg.texture = tex;
        }
    }
    void OnWholeHouse()
    {
        Debug.LogError("输出whole定制");

        // Casts the stored texture to Texture2D, merges it with the CAD frame built from it, and
        // writes the encoded bytes to ScreenShot.png before showing the save dialog.
        Texture2D t = (Texture2D)mMyData.m_mainTexture;
        Texture2D tblank = OrderMgr.CreatTopCADTuzhi(t);
        tblank = ShareFunction.MergeTexture(t, tblank);

        byte[] screenshot = tblank.EncodeToJPG();
        string filename = Application.streamingAssetsPath + "/ScreenShot.png";

        File.WriteAllBytes(filename, screenshot);

        ShareFunction.ShowSaveDiolag();

    }

    /// <summary>
    /// Same steps as OnWholeHouse.
    /// </summary>
    void OnWholeHouse1()
    {
        Debug.LogError("输出whole定制");

        Texture2D t = (Texture2D)mMyData.m_mainTexture;
        Texture2D tblank = OrderMgr.CreatTopCADTuzhi(t);
        tblank = ShareFunction.MergeTexture(t, tblank);

        byte[] screenshot = tblank.EncodeToJPG();
        string filename = Application.streamingAssetsPath + "/ScreenShot.png";


        File.WriteAllBytes(filename, screenshot);

        ShareFunction.ShowSaveDiolag();

    }

    private void PrintImage()
    {
        shijiaRectTransform.GetWorldCorners(fourCornersArray);
        m_Rect.width = fourCornersArray[2].x - fourCornersArray[0].x;
        m_Rect.height = fourCornersArray[2].y - fourCornersArray[0].y;

        m_Rect.width = shijiaRectTransform.sizeDelta.x;
        m_Rect.height = shijiaRectTransform.sizeDelta.y;

        Debug.Log("m_rect width" + m_Rect.width + "m_rect height" + m_Rect.height);
        // Centres the rectangle on screen, shifted 84 pixels right. An 800×600 view on a 1920×1080
        // screen gives x 644 and y 240.
        m_Rect.x = (Screen.width - m_Rect.width) * 0.5f + 84;
        m_Rect.y = (Screen.height - m_Rect.height) * 0.5f;
        Debug.Log("screen width" + Screen.width + "screen height" + Screen.height);
        Debug.Log("m_Rect.x =" + m_Rect.x + " m_Rect.y =" + m_Rect.y);

        StartCoroutine(ReadPixel());


    }

    IEnumerator ReadPixel()
    {
        // ReadPixels copies from the screen, so it waits until the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Texture2D t = new Texture2D((int)m_Rect.width, (int)m_Rect.height, TextureFormat.RGBA32, false);
        t.ReadPixels(m_Rect, 0, 0);
        t.Apply();

        byte[] screenshot = t.EncodeToJPG();
        string filename = Application.streamingAssetsPath + "/ScreenShot.png";

        File.WriteAllBytes(filename, screenshot);
        ShareFunction.ShowSaveDiolag();

    }
    /// <summary>
    /// Writes the stored texture to the same file without opening the save dialog.
    /// </summary>
    public void OnSuccess()
    {
        byte[] screenshot = ((Texture2D)mMyData.m_mainTexture).EncodeToJPG();
        string filename = Application.streamingAssetsPath + "/ScreenShot.png";

        File.WriteAllBytes(filename, screenshot);
    }


    void OnCurrentDrawing()
    {
        ShareFunction.ShowSaveDiolag();

    }
    public void OnClickWenben()
    {
        bshowWenben = wenben.isOn;
        OnClickChangeTexture();
    }
    public void OnClickJiaJu()
    {
        bshowjiaju = jiaju.isOn;
        OnClickChangeTexture();
    }
    public void OnClickChiCun()
    {
        bshowchicun = chicun.isOn;
        OnClickChangeTexture();
    }
    public void OnClickRoomName()
    {
        bshowroomname = roomname.isOn;
        OnClickChangeTexture();
    }
    public void OnClickRoomSize()
    {
        bshowroomSize = roomSize.isOn;
        Debug.Log(bshowroomSize ? "room size true" : "room size false");
        OnClickChangeTexture();

    }
    /// <summary>
    /// Regenerates the plan from the current flags and makes it both the shown texture and the
    /// stored one.
    /// </summary>
    public void OnClickChangeTexture()
    {
        Debug.Log("click change texture");
        mMyData.m_mainTexture = OrderMgr.CreatTopCADPic(bshowchicun, bshowjiaju, bshowroomname, bshowroomSize, bquancai);
        m_mainRawImg.texture = mMyData.m_mainTexture;
    }

    #region slider
    /// <summary>
    /// Maps the slider value straight to scale, so 0.5 gives 1.5 on every axis.
    /// </summary>
    public void OnClickEnlargeBtn()
    {
        float curStep = slider.value;
        ScaleRT.localScale = new Vector3(1 + curStep, 1 + curStep, 1 + curStep);
    }

    //恢复原始大小
    public void OnClickResetBtn()
    {
        // Resets the slider and the scale together so the two stay in step.
        slider.value = 0;
        ScaleRT.localScale = new Vector3(1, 1, 1);


    }
    /// <summary>
    /// Steps up by 0.1 to a limit of 1, which means at most double size; 0.95 goes to 1, giving
    /// scale 2.
    /// </summary>
    public void OnClickLargeBtn()
    {
        float cur = slider.value;
        cur += 0.1f;
        if (cur > 1)
        {
            cur = 1;
        }
        slider.value = cur;
        ScaleRT.localScale = new Vector3(1 + cur, 1 + cur, 1 + cur);
    }
    /// <summary>
    /// Steps down by 0.1, stopping at 0 (original size); 0.05 goes to 0.
    /// </summary>
    public void OnClickSmallBtn()
    {
        float cur = slider.value;
        cur -= 0.1f;
        if (cur < 0)
        {
            cur = 0;
        }
        slider.value = cur;
        ScaleRT.localScale = new Vector3(1 + cur, 1 + cur, 1 + cur);
    }
    #endregion
}
