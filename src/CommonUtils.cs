using System;
using System.Collections;
using System.Collections.Generic;
using AnalyticGeometry2D;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared UI helpers: the tip line, logs, the canvas and its small panels, list and pager helpers,
/// colours of selected and unselected labels, and the few buttons and inputs that the scene tools
/// show on the canvas.
/// </summary>
public class CommonUtils
{
    /// <summary>
    /// Colour pairs: the first colour for the on (selected, hovered) state, the second for off.
    /// </summary>
    public enum SetColorType
    {
        SetBlue_Black,
        SetWhite_Black,
        SetBlue_Plain,
        SetBlue_White
    }

    /// <summary>
    /// Art folders under Resources/png.
    /// </summary>
    public enum ImageType
    {
        brick,
        ToolsIcon
    }

    private static readonly Color32 blue = new Color32(93, 148, 248, 255);
    private static readonly Color32 black = new Color32(66, 66, 66, 255);
    private static readonly Color32 white = new Color32(255, 255, 255, 255);
    private static readonly Color32 plain = new Color32(245, 245, 245, 255);

    /// <summary>
    /// The top view picture the save dialog shows (OrderMgr makes it).
    /// </summary>
    public static Texture2D CADtex { get; set; }

    /// <summary>
    /// The list panel that the catalogue currently fills.
    /// </summary>
    public static GameObject commonSlidePanel { get; set; }

    #region 提示
    private const string TipPanelPath = "Prefabs/UI/UITipPanel";
    private const float TipSeconds = 2f;
    private static UITipPanel tipPanel;
    private static int tipSerial;

    /// <summary>
    /// Shows text on the tip line (show true) or hides it. Unless keep is true, the tip hides
    /// itself about 2 s later, if no newer tip came meanwhile.
    /// </summary>
    public static void SetTips(bool show, string text, bool keep = false)
    {
        tipSerial++;
        UITipPanel panel = TipPanel();
        if (panel == null)
        {
            Debug.Log(text);
            return;
        }
        if (!show)
        {
            panel.gameObject.SetActive(false);
            return;
        }
        panel.gameObject.SetActive(true);
        panel.transform.SetAsLastSibling();
        Text label = panel.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
        if (!keep && SystemEvt.StartCoroutineAction != null)
        {
            SystemEvt.StartCoroutineAction(HideTip(tipSerial));
        }
    }

    /// <summary>
    /// The tip view, made once under the top canvas (again after a scene change destroyed it).
    /// </summary>
    private static UITipPanel TipPanel()
    {
        if (tipPanel != null)
        {
            return tipPanel;
        }
        Transform top = TopCanvas();
        GameObject prefab = Resources.Load<GameObject>(TipPanelPath);
        if (top == null || prefab == null)
        {
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, top);
        go.name = "UITipPanel";
        go.transform.localScale = Vector3.one;
        tipPanel = go.GetComponent<UITipPanel>();
        if (tipPanel == null)
        {
            tipPanel = go.AddComponent<UITipPanel>();
        }
        go.SetActive(false);
        return tipPanel;
    }

    private static Transform TopCanvas()
    {
        Transform top = null;
        try
        {
            top = Singleton<UIManager>.Instance.GetTopCanvas();
        }
        catch (NullReferenceException)
        {
            // UIManager not initialised on this scene yet.
        }
        if (top == null)
        {
            GameObject go = GameObject.Find("TopCanvas");
            top = go != null ? go.transform : null;
        }
        return top;
    }

    private static IEnumerator HideTip(int serial)
    {
        yield return new WaitForSeconds(TipSeconds);
        if (serial == tipSerial && tipPanel != null)
        {
            tipPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a message the server sent back.
    /// </summary>
    public static void SetTips_Data(string text)
    {
        SetTips(true, text, false);
    }

    /// <summary>
    /// Checks that a house has been drawn. Without one it returns false and, when tip is true,
    /// says so on the tip line.
    /// </summary>
    public static bool SetHouseTips(bool tip = true)
    {
        bool hasHouse = DrawHouseUnit.unique != null && DrawHouseUnit.unique.regions.Count > 0;
        if (!hasHouse && tip)
        {
            SetTips(true, "请先绘制户型", false);
        }
        return hasHouse;
    }
    #endregion

    #region 日志
    public static void SetLog(string text)
    {
        Debug.Log(text);
    }

    public static void SetErrorLog(string text)
    {
        Debug.LogError(text);
    }
    #endregion

    #region 画布
    /// <summary>
    /// The UI canvas that the windows are under.
    /// </summary>
    public static Transform SetCanvas()
    {
        Transform canvas = Singleton<UIManager>.Instance.GetUITrans;
        if (canvas == null)
        {
            GameObject go = GameObject.Find("Canvas");
            canvas = go != null ? go.transform : null;
        }
        return canvas;
    }

    public static Camera GetUICamera()
    {
        return Singleton<UIManager>.Instance.GetUICamera();
    }

    /// <summary>
    /// Shows or hides the panel at a path under the canvas, if it is there.
    /// </summary>
    public static void SmallPanelState(string path, bool show)
    {
        Transform canvas = SetCanvas();
        Transform panel = canvas != null ? canvas.Find(path) : null;
        if (panel != null)
        {
            panel.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Shows or hides an open window, wherever it was opened.
    /// </summary>
    public static void SmallPanelState(PanelName name, bool show)
    {
        UIManager.UIDetail detail = Singleton<UIManager>.Instance.GetUIDetail(name.ToString());
        if (detail != null && detail.uiScript != null)
        {
            detail.uiScript.gameObject.SetActive(show);
            return;
        }
        SmallPanelState(name.ToString(), show);
    }

    /// <summary>
    /// The holder of the labels drawn over the plan (room names, sizes), made under the canvas,
    /// behind the windows, the first time it is asked for.
    /// </summary>
    public static Transform IsImportObj()
    {
        Transform canvas = SetCanvas();
        Transform holder = canvas.Find("ImportObj");
        if (holder == null)
        {
            GameObject go = new GameObject("ImportObj", typeof(RectTransform));
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.SetParent(canvas, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            rect.localPosition = Vector3.zero;
            rect.SetAsFirstSibling();
            holder = rect;
        }
        return holder;
    }

    /// <summary>
    /// The selected model's toolbar (UIComm/ProductTool), or null when UIComm is not open.
    /// </summary>
    public static Transform SetProductTool()
    {
        Transform canvas = SetCanvas();
        return canvas != null ? canvas.Find("UIComm/ProductTool") : null;
    }

    /// <summary>
    /// Opens the save dialog with the house figures given.
    /// </summary>
    public static void UISave(string builtArea, string inArea, string shi, string ting, string wei, string chu)
    {
        CommInter.OnOpenWindow(PanelName.UISave, new UISaveData(builtArea, inArea, shi, ting, wei, chu));
    }

    /// <summary>
    /// Closes the attribute window when it shows the given kind of part.
    /// </summary>
    public static void CloseAttr(AttrNameType type)
    {
        UIManager.UIDetail detail = Singleton<UIManager>.Instance.GetUIDetail(PanelName.UIAttrParts.ToString());
        if (detail == null)
        {
            return;
        }
        UIAttrPartsData data = detail.uiData as UIAttrPartsData;
        if (data == null || data.m_type == type)
        {
            CommInter.OnCloseWindow(PanelName.UIAttrParts, true);
        }
    }

    /// <summary>
    /// Closes the pop-up panel a clicked button sits in: its nearest parent named "Pnl", else its
    /// parent.
    /// </summary>
    public static void ClosePnl(GameObject button)
    {
        if (button == null)
        {
            return;
        }
        Transform t = button.transform.parent;
        while (t != null && t.name != "Pnl")
        {
            t = t.parent;
        }
        if (t == null)
        {
            t = button.transform.parent;
        }
        if (t != null)
        {
            t.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 删除/编辑按钮
    private static Button editorButton;

    /// <summary>
    /// Opens the delete popup (UIDel), which runs del when pressed, or closes it; the kind of object
    /// it deletes is kept in EnumList.m_isDel.
    /// </summary>
    public static void SetDel(bool show, Action del, EnumList.IsDel type)
    {
        EnumList.m_isDel = type;
        if (show && del != null)
        {
            CommInter.OnOpenWindow(PanelName.UIDel, new UIDelData(ShareFunction.TurnToUGUI(Input.mousePosition), () => del()));
        }
        else
        {
            CommInter.OnCloseWindow(PanelName.UIDel, true);
        }
    }

    /// <summary>
    /// Shows the "finish editing" button, which runs done when pressed, or hides it.
    /// </summary>
    public static void SetEditorButton(bool show, Action done = null)
    {
        Button btn = CanvasButton(ref editorButton, "EditorBtn", "完成编辑", new Vector2(0f, 140f));
        if (btn == null)
        {
            return;
        }
        btn.onClick.RemoveAllListeners();
        if (show && done != null)
        {
            btn.onClick.AddListener(() => done());
        }
        btn.gameObject.SetActive(show);
    }

    /// <summary>
    /// A labelled button at the bottom middle of the canvas, made the first time.
    /// </summary>
    private static Button CanvasButton(ref Button btn, string name, string label, Vector2 pos)
    {
        if (btn != null)
        {
            return btn;
        }
        Transform canvas = SetCanvas();
        if (canvas == null)
        {
            return null;
        }
        Transform old = canvas.Find(name);
        if (old != null && old.GetComponent<Button>() != null)
        {
            btn = old.GetComponent<Button>();
            return btn;
        }
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.SetParent(canvas, false);
        rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0f);
        rect.sizeDelta = new Vector2(120f, 40f);
        rect.anchoredPosition = pos;
        go.AddComponent<Image>().color = blue;
        btn = go.AddComponent<Button>();

        GameObject textObj = new GameObject("Text", typeof(RectTransform));
        RectTransform textRect = textObj.GetComponent<RectTransform>();
        textRect.SetParent(rect, false);
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.sizeDelta = Vector2.zero;
        Text text = textObj.AddComponent<Text>();
        text.text = label;
        text.color = white;
        text.alignment = TextAnchor.MiddleCenter;
        go.SetActive(false);
        return btn;
    }
    #endregion

    #region 尺寸输入
    private static readonly List<GameObject> edgeInputs = new List<GameObject>();

    /// <summary>
    /// Shows an input with the length of an edge at a canvas position (from the canvas centre);
    /// a new whole number typed in is sent as OnEditorInput with the two edges and the old and new
    /// lengths.
    /// </summary>
    public static Transform OnInputShow(Edge e1, Edge e2, Vector3 pos, int length)
    {
        Transform canvas = SetCanvas();
        GameObject prefab = Resources.Load<GameObject>("WallLine2D/InputField");
        if (canvas == null || prefab == null)
        {
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = "input_rect";
        go.transform.SetParent(canvas, false);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = pos;
        InputField input = go.GetComponent<InputField>();
        if (input != null)
        {
            input.text = length.ToString();
            input.onEndEdit.AddListener((string str) =>
            {
                int value;
                if (int.TryParse(str, out value) && value != length)
                {
                    MessageInterface<MessageDef.OnEditorInput>.Dispatch(new MessageDef.OnEditorInput
                    {
                        arg_newValue = value,
                        arg_oldValue = length,
                        arg_edg0 = e1 as EdEdge,
                        arg_edg1 = e2 as EdEdge
                    });
                }
            });
        }
        edgeInputs.Add(go);
        return go.transform;
    }

    /// <summary>
    /// Removes every edge length input that OnInputShow made.
    /// </summary>
    public static void OnInputAllDestroy()
    {
        foreach (GameObject go in edgeInputs)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        edgeInputs.Clear();
    }
    #endregion

    #region 列表与翻页
    /// <summary>
    /// A list item sized to size: obj itself when isItem is true, else a new item ("newItems")
    /// made under obj.
    /// </summary>
    public static GameObject InitObj(GameObject obj, Vector2 size, bool isItem)
    {
        if (obj == null)
        {
            return null;
        }
        GameObject item = obj;
        if (!isItem)
        {
            item = Singleton<UIManager>.Instance.AddPrefabs(obj.transform, "newItems", Vector3.one);
            // The template stays hidden; the list shows its clones.
            item.SetActive(false);
        }
        RectTransform rect = item.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.sizeDelta = size;
        }
        return item;
    }

    /// <summary>
    /// Sets the page total of a pager object (it hides at 0 pages).
    /// </summary>
    public static void SetPageCount(GameObject pageItemObj, int pages)
    {
        if (pageItemObj == null)
        {
            return;
        }
        PageItem page = pageItemObj.GetComponent<PageItem>();
        if (page != null)
        {
            page.PageDataCount(pages);
        }
    }

    public static void SetPageItemCount(PageItem page, int pages)
    {
        if (page != null)
        {
            page.PageDataCount(pages);
        }
    }

    /// <summary>
    /// Starts a pager at page cur of count, calling onJump with each page it goes to.
    /// </summary>
    public static void SetPageData(GameObject pageItemObj, int cur, int count, PageItemData.OnJumpBtn onJump)
    {
        if (pageItemObj == null)
        {
            return;
        }
        PageItem page = pageItemObj.GetComponent<PageItem>();
        if (page != null)
        {
            page.Init(new PageItemData(cur, count, onJump));
        }
    }

    /// <summary>
    /// Fills a dropdown with the names and selects value.
    /// </summary>
    public static void UpdateDropDownItem(Dropdown dropDown, List<string> names, int value)
    {
        dropDown.ClearOptions();
        dropDown.AddOptions(names);
        dropDown.value = Mathf.Clamp(value, 0, Mathf.Max(0, names.Count - 1));
        dropDown.RefreshShownValue();
    }
    #endregion

    #region 排列
    /// <summary>
    /// Stacks the active children from the top down, spacing apart.
    /// </summary>
    public static void SortUI(Transform parent, float spacing = 0f)
    {
        if (parent == null)
        {
            return;
        }
        float offset = 0f;
        for (int i = 0; i < parent.childCount; i++)
        {
            RectTransform child = parent.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            float height = child.rect.height;
            Vector3 pos = child.localPosition;
            pos.y = -(offset + height * (1f - child.pivot.y));
            child.localPosition = pos;
            offset += height + spacing;
        }
    }

    /// <summary>
    /// Sets the height of a panel to the sum of its active children's heights.
    /// </summary>
    public static void SizeDataUI(Transform parent)
    {
        RectTransform rect = parent as RectTransform;
        if (rect == null)
        {
            return;
        }
        float height = 0f;
        for (int i = 0; i < parent.childCount; i++)
        {
            RectTransform child = parent.GetChild(i) as RectTransform;
            if (child != null && child.gameObject.activeSelf)
            {
                height += child.rect.height;
            }
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }

    /// <summary>
    /// Sets the height of a grid panel to hold count cells.
    /// </summary>
    public static void GridToSizeData(Transform parent, int count)
    {
        if (parent == null)
        {
            return;
        }
        RectTransform rect = parent as RectTransform;
        GridLayoutGroup grid = parent.GetComponent<GridLayoutGroup>();
        if (rect == null || grid == null)
        {
            return;
        }
        float cellW = grid.cellSize.x + grid.spacing.x;
        int columns;
        if (grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            columns = grid.constraintCount;
        }
        else
        {
            columns = cellW > 0 ? Mathf.FloorToInt((rect.rect.width + grid.spacing.x) / cellW) : 1;
        }
        columns = Mathf.Max(1, columns);
        int rows = (count + columns - 1) / columns;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, rows * (grid.cellSize.y + grid.spacing.y));
    }
    #endregion

    #region 颜色
    public static Color GetColor(bool ison = true, SetColorType type = SetColorType.SetBlue_Black)
    {
        switch (type)
        {
            case SetColorType.SetWhite_Black:
                return ison ? white : black;
            case SetColorType.SetBlue_Plain:
                return ison ? blue : plain;
            case SetColorType.SetBlue_White:
                return ison ? blue : white;
            default:
                return ison ? blue : black;
        }
    }

    /// <summary>
    /// A hovered button takes the on colour, any other state the off colour.
    /// </summary>
    public static Color GetBtnColor(EnumList.BtnStatus status, SetColorType type)
    {
        return GetColor(status == EnumList.BtnStatus.enter, type);
    }

    /// <summary>
    /// The label of the button named name takes the on colour, the others the off colour.
    /// </summary>
    public static void m_textColor(string name, Button[] buttons, SetColorType type)
    {
        if (buttons == null)
        {
            return;
        }
        foreach (Button btn in buttons)
        {
            if (btn == null)
            {
                continue;
            }
            Text text = btn.GetComponentInChildren<Text>(true);
            if (text != null)
            {
                text.color = GetColor(btn.name == name, type);
            }
        }
    }

    /// <summary>
    /// Colours the labels under parent: selected's in the on colour, the others in the off colour
    /// (all off when nothing is selected).
    /// </summary>
    public static void SetTextColor(Transform parent, GameObject selected = null)
    {
        if (parent == null)
        {
            return;
        }
        foreach (Text text in parent.GetComponentsInChildren<Text>(true))
        {
            bool on = selected != null && (text.gameObject == selected || text.transform.IsChildOf(selected.transform));
            text.color = GetColor(on);
        }
    }

    public static void SetText(Text text, bool ison)
    {
        if (text != null)
        {
            text.color = GetColor(ison);
        }
    }

    /// <summary>
    /// Colours a tab toggle's labels by its state.
    /// </summary>
    public static void SetTagTogg(Toggle toggle)
    {
        if (toggle == null)
        {
            return;
        }
        foreach (Text text in toggle.GetComponentsInChildren<Text>(true))
        {
            text.color = GetColor(toggle.isOn);
        }
    }

    /// <summary>
    /// A button label; the highlighted button's label is written white over its blue.
    /// </summary>
    public static string GetString(string text, bool highlighted = false)
    {
        if (highlighted)
        {
            return "<color=#FFFFFF>" + text + "</color>";
        }
        return text;
    }

    private static Color? normalBackground;

    /// <summary>
    /// The main camera's backdrop: dark grey while materials are being replaced, its own colour
    /// otherwise.
    /// </summary>
    public static void GetMainCameraColor(EnumList.IsCameraColor type)
    {
        EnumList.m_IsCameraColor = type;
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        if (normalBackground == null)
        {
            normalBackground = cam.backgroundColor;
        }
        cam.backgroundColor = type == EnumList.IsCameraColor.tihuan ? (Color)new Color32(64, 64, 64, 255) : normalBackground.Value;
    }
    #endregion

    #region 名称
    /// <summary>
    /// The name of a cabinet's placement method (0 built in, 1 free standing).
    /// </summary>
    public static string ISPutPo(int placeMethod)
    {
        switch (placeMethod)
        {
            case 0:
                return "内置";
            case 1:
                return "外置";
            default:
                return placeMethod.ToString();
        }
    }

    public static string ByAttrTypeToName(AttrNameType type)
    {
        switch (type)
        {
            case AttrNameType.wallpaper:
                return "墙纸";
            case AttrNameType.struct_zhuzi:
                return "柱子";
            case AttrNameType.struct_hengliang:
                return "横梁";
            case AttrNameType.struct_ditai:
                return "地台";
            default:
                return string.Empty;
        }
    }
    #endregion

    #region 资源
    private static string ArtPath(ImageType type, string name)
    {
        return "png/" + type + "/" + name;
    }

    public static void LoadSprite(Image image, ImageType type, string name)
    {
        if (image == null)
        {
            return;
        }
        Sprite sprite = Resources.Load<Sprite>(ArtPath(type, name));
        if (sprite == null)
        {
            Texture2D tex = Resources.Load<Texture2D>(ArtPath(type, name));
            if (tex != null)
            {
                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
        image.sprite = sprite;
    }

    public static Texture LoadTexture(ImageType type, string name)
    {
        return Resources.Load<Texture2D>(ArtPath(type, name));
    }

    /// <summary>
    /// A 32 x 32 copy of a picture, the size a cursor takes.
    /// </summary>
    public static Texture2D ConvertPictures(Texture2D tex)
    {
        if (tex == null)
        {
            return null;
        }
        const int size = 32;
        Texture2D cursor = new Texture2D(size, size, TextureFormat.RGBA32, false);
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                cursor.SetPixel(x, y, tex.GetPixelBilinear((x + 0.5f) / size, (y + 0.5f) / size));
            }
        }
        cursor.Apply();
        return cursor;
    }

    /// <summary>
    /// A progress bar for a good being downloaded: a root named after the good's id, on its
    /// placement code's layer, whose first child is the bar that the download scales up (y from
    /// 0 to 1). It is made hidden; the caller places and shows it.
    /// </summary>
    public static GameObject LoadProgressbar(int goodID, string id, string layer)
    {
        GameObject root = new GameObject(id);
        GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
        bar.name = "bar";
        Collider collider = bar.GetComponent<Collider>();
        if (collider != null)
        {
            // The bar must not catch the rays that place the model.
            UnityEngine.Object.Destroy(collider);
        }
        bar.transform.SetParent(root.transform, false);
        bar.transform.localScale = new Vector3(1f, 0f, 1f);
        ReceiveMessage.SetLayer(root, layer);
        root.SetActive(false);
        return root;
    }

    /// <summary>
    /// Adds a good to the user's favourites and says how it went.
    /// </summary>
    public static IEnumerator OnAddCollection(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200")
            {
                SetTips(true, "收藏成功", false);
            }
            else
            {
                SetTips(true, json["data"] != null ? json["data"].ToString() : "收藏失败", false);
            }
        }
        else
        {
            SetTips(true, "收藏失败", false);
        }
        www.Dispose();
    }
    #endregion
}
