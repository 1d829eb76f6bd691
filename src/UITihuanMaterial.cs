/*
 * Drives a material-replacement panel for a combined model, with one left-hand button per part and
 * a paged server catalogue of textures on the right. OnEnable subscribes OnMaterialPart before
 * Start calls OnRightInitItem, which dispatches one message per entry in the model's
 * returnMaterial; each message builds a left button through BuildTurn. Clicking a part button
 * dispatches OnTiHuanMaterialMat, which stores that part's material in the static mat. Clicking a
 * catalogue item then writes its texture into mat and the part's thumbnail. ReadJson loads the
 * categories and the first page, and TypeGoods refills wrapContent for each category or page
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using script;
public class UITihuanMaterial : UIBase
{
    public Toggle commonTogg;
    public Toggle myTogg;
    public Text commonText;
    public Text myText;
    public GameObject commonPanel;
    public GameObject myPanel;
    public Button m_closeBtn;
    public Button m_sureBtn;
    public Button m_resetBtn;//重置
    public Button m_isZiyouBtn;//自由移动
    public Text m_isZiyouText;
    public GameObject pageItemObj;
    public UIWrapContent wrapContent;
    //材质对象
    public static Material mat;
    private const float disntace = 5f;
    /// <summary>
    /// Category of the last clicked type button; it stays 0 until one is clicked, so earlier pager
    /// clicks use category 0, as the first load does.
    /// </summary>
    int TiHuanID;

    public GameObject m_leftContent;
    private GameObject m_pageItemObj;
    private GameObject go;
    JsonData jsonData;
    PageItem itemPage;
    private UITihuanMaterialData mMyData;
    private GameObject m_CombineParentObj;
    /// <summary>
    /// The data must be a UITihuanMaterialData; the root it carries is read here and later by
    /// OnRightInitItem, ReturnModelMaterial and CloseMterialCamera.
    /// </summary>
    public override bool Init(UIData data)
    {
        mMyData = data as UITihuanMaterialData;
        m_CombineParentObj = mMyData.CombineParentObj;
        return true;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed here rather than in Start so the handler is already in place when Start calls
        // OnRightInitItem.
        MessageInterface<MessageDef.OnMaterialPart>.msgHandler += OnMaterialPart;//选择组成部件

    }

    protected override void Start()
    {
        base.Start();
       
        CommonUtils.GetMainCameraColor(EnumList.IsCameraColor.tihuan);
        // Each dispatched part passes through OnMaterialPart, which also assigns mat, so mat is
        // cleared right after.
        OnRightInitItem();//加载组成部件列表
        // No part is selected until a left-hand button is clicked.
        mat = null;
        // Each session opens in Plan mode; OnIsZiYou switches it, and ReturnModelMaterial and
        // CloseMterialCamera restore it.
        MaterialTiHuanController.styleModel = MaterialTiHuanController.EditorStyle.Plan;

        commonTogg.onValueChanged.AddListener((bool ison) => { OnCommonTogg(ison); });
        myTogg.onValueChanged.AddListener((bool ison) => { OnMyTogg(ison); });
        m_closeBtn.onClick.AddListener(OnClose);
        m_sureBtn.onClick.AddListener(OnSure);
        m_resetBtn.onClick.AddListener(OnReset);
        m_isZiyouBtn.onClick.AddListener(OnIsZiYou);//编辑模式切换
        StartCoroutine(ReadJson());//加载材质列表
        // The pager starts at page 1 of 1; TypeGoods later sets the real page count, and its
        // clicks reload the current category at the chosen index.
        m_pageItemObj = UIManager.Instance.AddPrefabs(pageItemObj.transform, "pageItem", Vector3.zero);
        itemPage = m_pageItemObj.GetComponent<PageItem>();
        itemPage.Init(new PageItemData(1, 1, (int m_id) =>
        {
            OnPageItemClicked(m_id);
        }));
        //设置老材质
        MessageInterface<MessageDef.OnTiHuanMaterialMat>.msgHandler += OnTiHuanMaterialMat;
        // A hidden item template handed to wrapContent as its item prefab; OnInitialize fills
        // items from jsonData by index.
        go = UIManager.Instance.AddPrefabs(gameObject.transform, "UIMaterialItem", Vector3.one);
        go.SetActive(false);
        wrapContent.goItemPrefab = go;
        wrapContent.onInitializeItem = OnInitialize;
    }
    /// <summary>
    /// 加载材质列表
    /// </summary>
    /// <param name="go"></param>
    /// <param name="i"></param>
    void OnInitialize(GameObject go, int i)
    {
        go.SetActive(true);
        RawImage m_rawImg = go.GetComponent<RawImage>();
        go.transform.Find("Text").GetComponent<Text>().text = jsonData[i]["name"].ToString();
        go.name = jsonData[i]["id"].ToString();
        go.GetComponent<Button>().onClick.AddListener(() =>
         {
             ChangeModelMaterial(m_rawImg);
         });
        if (ReadJSON.ContainsKey(jsonData[i], "image"))
        {
            SystemEvt.StartCoroutineAction(FunctionInterFace.LoadTexture(jsonData[i]["image"].ToString(), m_rawImg));
        }

    }

    /// <summary>
    /// Applies a catalogue texture to the selected part's _MainTex and mirrors it on that part's
    /// left button. The button is found by the material name with Unity's " (Instance)" suffix
    /// removed, so a material named "door (Instance)" maps to the button door, which BuildTurn
    /// named after the part key.
    /// </summary>
    public void ChangeModelMaterial(RawImage m_RawImg)
    {
        Texture text = (Texture)m_RawImg.texture;
        if (mat)
        {
            EnumList.tihuan = EnumList.TiHuanMaterial.NO;
            mat.SetTexture("_MainTex", text);
            transform.Find("Bg/leftBg/Scroll View/Viewport/Content/" +
                mat.name.Replace(" (Instance)", string.Empty) +
                "/Texture").GetComponent<RawImage>().texture = text;
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnTiHuanMaterialMat>.msgHandler -= OnTiHuanMaterialMat;
        MessageInterface<MessageDef.OnMaterialPart>.msgHandler -= OnMaterialPart;//选择组成部件
        // Restores the camera colour that Start switched to the replacement setting, and clears
        // the flag that ChangeModelMaterial also sets.
        CommonUtils.GetMainCameraColor(EnumList.IsCameraColor.normal);
        EnumList.tihuan = EnumList.TiHuanMaterial.NO;
    }
    void OnTiHuanMaterialMat(MessageDef.OnTiHuanMaterialMat arg)
    {
        mat = arg.arg_mat;
    }
    /// <summary>
    /// 接收部件列表
    /// </summary>
    /// <param name="arg"></param>
    void OnMaterialPart(MessageDef.OnMaterialPart arg)
    {
            // Each part message both selects its material and adds a left button; Start clears the
            // selection again afterwards.
            mat = arg.arg_mat;
            BuildTurn(arg.arg_key, arg.arg_id, arg.arg_mat, arg.arg_obj);
    }
    public void OnPageItemClicked(int m_index)
    {
        // Uses the category from the last type button, so paging stays inside it.
        SystemEvt.StartCoroutineAction(TypeGoods(TiHuanID, m_index));
    }
    /// <summary>
    /// 读取材质大类数据
    /// </summary>
    /// <returns></returns>
    IEnumerator ReadJson()
    {
        string url = script.common.IUrl.Material_Type;
        WWW www = new WWW(url);
        yield return www;
        // A failed request leaves the type list empty and loads no page; a non-200 code shows the
        // data field as a tip instead.
        if (www.isDone && www.error == null)
        {
            JsonData mData = JsonMapper.ToObject(www.text);
            if (mData["code"].ToString() == "200")
            {
                Transform tythpe = transform.Find("rightPanel/allmaterial/Panel/gridLayout");
                for (int i = 0; i < mData["data"].Count; i++)
                {
                    InstateTypeBtn(tythpe, mData["data"][i]["name"].ToString(), mData["data"][i]["id"].ToString());
                }
                // The first page is requested with category 0 and index 0, before any type button
                // is clicked.
                StartCoroutine(TypeGoods(0, 0));
            }
            else
            {
                CommonUtils.SetTips(true, mData["data"].ToString(), false);
            }
        }
    }


    /// <summary>
    /// Creates one category button named by its id; the click stores the id in TiHuanID for later
    /// paging and loads page 1 of that category.
    /// </summary>
    void InstateTypeBtn(Transform parent, string name, string id)
    {
        GameObject obj = Instantiate(Resources.Load<GameObject>("MaterialChange/Tihuan_Prefab/materialType"));
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.name = id;
        obj.transform.Find("Text").GetComponent<Text>().text = name;
        obj.GetComponent<Button>().onClick.AddListener(() =>
        {
            TiHuanID = int.Parse(id);
            StartCoroutine(TypeGoods(int.Parse(obj.name), 1));
        });
        Resources.UnloadUnusedAssets();
    }

    public IEnumerator TypeGoods(int id, int m_index)
    {
        string src = string.Format(script.common.IUrl.Material_Class, id, m_index);
        WWW www = new WWW(src);
        yield return www;
        // Failures and non-200 codes are ignored here, so the previous page stays in place.
        if (www.isDone && www.error == null)
        {
            JsonData mData = JsonMapper.ToObject(www.text);
            if (mData["code"].ToString() == "200")
            {
                JsonData jsonData = mData["data"];
                // The whole data node replaces jsonData, which OnInitialize indexes, and
                // page_total sets the pager count.
                this.jsonData = jsonData;
                int toatl = int.Parse(mData["data"]["extend_data"]["page_total"].ToString());
                CommonUtils.SetPageCount(m_pageItemObj, toatl);
                wrapContent.Init(jsonData.Count - 1);
            }
        }
    }
    /// <summary>
    /// 部件
    /// </summary>
    /// <param name="key"></param>
    /// <param name="count"></param>
    /// <param name="mat"></param>
    /// <param name="combineObj"></param>
    public void BuildTurn(string key, int count, Material mat, GameObject combineObj)
    {
        if (m_leftContent)
        {
            Vector2 listSize = m_leftContent.GetComponent<GridLayoutGroup>().cellSize;
            m_leftContent.GetComponent<RectTransform>().sizeDelta = new Vector2(listSize.x, (listSize.y + 2) * count);
            GameObject btn = Instantiate(Resources.Load<GameObject>("MaterialChange/Tihuan_Prefab/MaterialTiHuanBtn"));
            Resources.UnloadUnusedAssets();
            btn.transform.SetParent(m_leftContent.transform);
            btn.transform.localPosition = Vector3.zero;
            btn.transform.localScale = Vector3.one;
            btn.name = key;
            btn.transform.Find("Texture").GetComponent<RawImage>().texture = combineObj.transform.Find(btn.name).GetComponent<MeshRenderer>().material.mainTexture;
            btn.transform.Find("Text").GetComponent<Text>().text = "部位" + count;
            // MouseEnter receives the combine root, the part name and the material's original
            // _Color.
            btn.AddComponent<MouseEnter>().combineObj = combineObj;
            btn.GetComponent<MouseEnter>().name = btn.name;
            btn.GetComponent<MouseEnter>().uicolor = mat.GetColor("_Color");
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The child is looked up again at click time, and its renderer material becomes
                // mat through OnTiHuanMaterialMat.
                MessageInterface<MessageDef.OnTiHuanMaterialMat>.Dispatch(new MessageDef.OnTiHuanMaterialMat() { arg_mat = combineObj.transform.Find(btn.name).GetComponent<MeshRenderer>().material });
            });
        }
    }

    /// <summary>
    /// 切换编辑模式
    /// </summary>
    void OnIsZiYou()
    {
        // Flips between Plan and Free editing and labels the button with the action that switches
        // back.
        if (MaterialTiHuanController.styleModel == MaterialTiHuanController.EditorStyle.Plan)
        {
            MaterialTiHuanController.styleModel = MaterialTiHuanController.EditorStyle.Free;
            m_isZiyouText.text = "关闭自由模式";
        }
        else
        {
            MaterialTiHuanController.styleModel = MaterialTiHuanController.EditorStyle.Plan;
            m_isZiyouText.text = "自由编辑模式";
        }
    }

    /// <summary>
    /// 重置
    /// </summary>
    void OnReset()
    {
        ReturnModelMaterial();
    }

    /// <summary>
    /// Confirm closes the same way as the close button; there is no separate apply step because
    /// each catalogue click changes mat at once.
    /// </summary>
    void OnSure()
    {
        OnClose();
    }
    /// <summary>
    /// 关闭
    /// </summary>
    void OnClose()
    {
        // Leaves the replacement state, restores the camera and layers, then closes the window.
        Message_Deal.IsTagType(false, MainState.ReplacementModel);
        CloseMterialCamera();
        CommInter.OnCloseWindow(PanelName.UITihuanMaterial);
    }
    /// <summary>
    /// Each toggle sets a fixed panel whatever ison is; only the label colour follows ison.
    /// </summary>
    void OnMyTogg(bool ison)
    {
        myText.color = CommonUtils.GetColor(ison, CommonUtils.SetColorType.SetBlue_Black);
        OnIsCommon(false);
    }

    void OnCommonTogg(bool ison)
    {
        commonText.color = CommonUtils.GetColor(ison, CommonUtils.SetColorType.SetBlue_Black);
        OnIsCommon(true);
    }
    void OnIsCommon(bool ison)
    {
        commonPanel.SetActive(ison);
        myPanel.SetActive(!ison);
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void ReturnModelMaterial()
    {
        GameObject Combine = m_CombineParentObj.transform.Find("Combine").gameObject;
        foreach (KeyValuePair<string, Material> kvp in m_CombineParentObj.GetComponent<ComebinMesheDemo>().returnMaterial)
        {
            Texture2D mattext = Combine.transform.Find(kvp.Key).GetComponent<MouseEnter>().mBackTex();
            transform.Find("Bg/leftBg/Scroll View/Viewport/Content/" + kvp.Key + "/Texture").GetComponent<RawImage>().texture = mattext;
        }
        MaterialTiHuanController.styleModel = MaterialTiHuanController.EditorStyle.Plan;
    }
    /// <summary>
    /// 初始化右侧部件名：件数
    /// 
    /// </summary>
    public void OnRightInitItem()
    {
        GameObject Combine = m_CombineParentObj.transform.Find("Combine").gameObject;
        if (Combine)
        {
            // i counts from 1 and becomes both the part label number and BuildTurn's row count.
            int i = 0;
            foreach (KeyValuePair<string, Material> kvp in m_CombineParentObj.GetComponent<ComebinMesheDemo>().returnMaterial)
            {
                i++;
                MessageInterface<MessageDef.OnMaterialPart>.Dispatch(new MessageDef.OnMaterialPart() { arg_key = kvp.Key, arg_id = i, arg_mat = kvp.Value, arg_obj = Combine });
            }
        }
    }

    /// <summary>
    /// Tints the selected material with a fixed highlight colour; unlike Exit it does not check
    /// mat, so a part must be selected first.
    /// </summary>
    public static void Enter()
    {
        mat.color =
                   (Color)new Color32(184, 255, 190, 255);
    }

    /// <summary>
    /// Sets the given colour back on the selected material; it does nothing while no part is
    /// selected.
    /// </summary>
    public static void Exit(Color inic)
    {
        if (mat != null)
        {

            mat.color = inic;
        }
    }

    /// <summary>
    /// 关闭UI退出编辑状态相关
    /// </summary>
    public void CloseMterialCamera()
    {
        // Resets the editor mode and tool, deletes the plane, returns the model's layers and
        // restores the culling mask before hiding the panel; OnClose then closes the window.
        MaterialTiHuanController.styleModel = MaterialTiHuanController.EditorStyle.Plan;
        OverrideModelToolPlaneController.SType = OverrideModelToolPlaneController.ToolSelect.None;
        MaterialTiHuanController.Delete_Plane();
        MaterialTiHuanController.BackSelectObjLayer(m_CombineParentObj);
        Camera.main.cullingMask = OverrideModelToolPlaneController.initLayer;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Carries the combine root: its Combine child holds the parts, and its ComebinMesheDemo lists
/// them.
/// </summary>
public class UITihuanMaterialData : UIData
{
    public GameObject CombineParentObj;
    public UITihuanMaterialData(GameObject _obj)
    {
        CombineParentObj = _obj;
    }
}
