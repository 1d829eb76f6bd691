/*
 * Builds the room panel from two web requests. One lists room types as buttons; a click copies the
 * button label into the panel's dropdown text and the optional external label, and dispatches
 * OnRoomName. The other lists floor materials: it builds one button per entry, downloads each
 * image in turn, then sizes the grid to fit. Clicking a material copies its texture into a
 * repeating, mipmapped texture shown in the preview and kept in m_floorTexture. Two buttons show
 * and hide the material panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using script.common;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Carries an optional Text that mirrors the selected room name; it may be left null.
/// </summary>
public class UIRoomPanelData : UIData { 
    public Text m_nameText;
    
    public UIRoomPanelData(Text _nameText)
    {
        m_nameText = _nameText;
    }
}

//房间UI面板
public class UIRoomPanel : UIBase {
    //返回按钮
    public Button              m_returnBtn;
    public Button              m_materialBtn;
    public GameObject          m_materialObj;

    //房屋类型的父级：Grid
    public Transform           m_roomTypeGrid;
    
    //房屋材质的父级：Grid
    public Transform           m_roomMaterialGrid;

    /// <summary>
    /// Taken from the material grid in Start and resized once the material list has loaded.
    /// </summary>
    private RectTransform      m_roomRectTrans;

    private UIRoomPanelData    mMyData;

    private Text               m_nameText;

    /// <summary>
    /// Holds the current preview copy; it is destroyed before a new one replaces it, so only the
    /// latest copy is kept.
    /// </summary>
    private Texture2D          m_floorTexture;

    public UIRoomPanel() {
    }

    /// <summary>
    /// When data is missing or not UIRoomPanelData, m_nameText stays null and room clicks only
    /// update the panel and dispatch the message.
    /// </summary>
    public override bool Init(UIData data) {
        m_IsNull     = true;
        mMyData = data as UIRoomPanelData;
        m_nameText = mMyData != null ? mMyData.m_nameText : null;

        return true;
    }

    protected override void Start() {
        base.Start();

        m_roomRectTrans = m_roomMaterialGrid.GetComponent<RectTransform>();
        
        StartCoroutine(BuildTypeBtn(m_roomTypeGrid));
      
        SystemEvt.StartCoroutineAction(GetHouseTexture(m_roomMaterialGrid));
      
        m_returnBtn.onClick.AddListener(OnReturn);
        m_materialBtn.onClick.AddListener(OnMaterial);
    }

    void OnMaterial()
    {
        m_materialObj.SetActive(true);
    }

    void OnReturn()
    {
       m_materialObj.SetActive(false);
    }
    
    IEnumerator BuildTypeBtn(Transform trans_parent)
    {
        WWW www = new WWW(IUrl.RoomType);
        
        yield return www;

        int m_Count = 0;
        
        if (www.isDone && www.error == null)
        {
            var json = JsonMapper.ToObject(www.text);
            
            www.Dispose();
            
            // The code is turned into a string, so numeric 200 and text "200" both pass. On any
            // other code the coroutine ends before the grid is resized.
            if (string.Empty + json["code"] != "200") {
                yield break;
            }

            var data = json["data"];
            
            m_Count = data.Count;
            
            for (int i = 0; i < m_Count; i++)
            {
                GameObject btn       = UIManager.Instance.AddPrefabs(trans_parent.transform, "floor_type_btn", Vector3.one);
                string     m_name    = data[i]["name"].ToString();
                string     m_id      = data[i]["id"].ToString();
                btn.transform.Find("Text").GetComponent<Text>().text    = m_name;
                btn.name                                                = m_name+"_"+m_id;

                // btn is declared inside the loop, so each listener keeps its own button. The
                // label is read at click time.
                btn.GetComponent<Button>().onClick.AddListener(() => {
                    
                    string m_text = btn.transform.Find("Text").GetComponent<Text>().text;
                    transform.Find("m_bg/dropDown/setText").GetComponent<Text>().text = m_text;

                    if(m_nameText) { m_nameText.text = m_text;}
                    
                    MessageInterface<MessageDef.OnRoomName>.Dispatch(new MessageDef.OnRoomName()
                    {
                        arg_name = m_text
                    });
                });
            }
        }
        
        // After a failed request m_Count is still 0, so the grid is sized for no entries.
        CommonUtils.GridToSizeData(trans_parent, m_Count);
    }
    
    public IEnumerator GetHouseTexture(Transform trans_parent)
    {
        // Waits one frame when the parent exists before sending the request.
        if (trans_parent){ yield return null; }

        WWW www = new WWW(IUrl.goods_by_cate + "27" + "&curpage=1");
        
        yield return www;
        
        if (www.isDone && www.error == null)
        {
            JsonData json               = JsonMapper.ToObject(www.text);
            JsonData data               = json["data"];
            // One less than the number of entries, and it is used both for how many buttons are
            // built and for the row count.
            int      dataCount          = data.Count - 1;
            yield return BuildBtn(dataCount, data, trans_parent);

            if (trans_parent != null) {
                GridLayoutGroup gridLayoutGroup = trans_parent.gameObject.GetComponent<GridLayoutGroup>();
                // Rows are rounded up: with 7 items and a constraint count of 3, 7 % 3 = 1, so
                // rows = 7 / 3 + 1 = 3.
                int m_L = dataCount % gridLayoutGroup.constraintCount;
                if (m_L != 0){
                    m_L = dataCount / gridLayoutGroup.constraintCount +1;
                }else{
                    m_L = dataCount / gridLayoutGroup.constraintCount;
                }
                // Height is rows × cell height plus one gap per pair of rows; for 3 rows, 3 ×
                // cellSize.y + 2 × spacing.y.
                var sizeDelta = (m_L* gridLayoutGroup.cellSize.y + (m_L -1)*gridLayoutGroup.spacing.y);
                m_roomRectTrans.sizeDelta = new Vector2(m_roomRectTrans.sizeDelta.x, sizeDelta);
            }
        }
    }

    /// <summary>
    /// Builds the buttons one at a time and waits for each image download before making the next.
    /// It stops if the grid is destroyed partway through.
    /// </summary>
    IEnumerator BuildBtn(int num, JsonData data, Transform trans_parent) {
        for (int i = 0; i < num; i++) {
            if (!trans_parent) { yield break; }

            GameObject btn = UIManager.Instance.AddPrefabs(trans_parent, "floor_type_btn", Vector3.one);
            btn.name                 = i.ToString();
            if (data[i]["img"] != null) {
                string _img = data[i]["img"].ToString();
                yield return DownTexture(_img, i, trans_parent);
            }

            yield return true;
        }
    }

    IEnumerator DownTexture(string url, int i, Transform trans_parent) {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null) {
            SetFloorTexture(trans_parent, i, www.texture);
        }
    }

    /// <summary>
    /// Finds the button by child index, which assumes the grid held no other children before
    /// BuildBtn added its buttons. The click listener is added only after the image has loaded, so
    /// an entry whose download fails never responds to clicks.
    /// </summary>
    void SetFloorTexture(Transform m_trans, int i, Texture2D tex) {
        if (!m_trans) {
            return;
        }

        GameObject obj = m_trans.GetChild(i).gameObject;
        obj.GetComponent<RawImage>().texture = tex;
        obj.GetComponent<Button>().onClick.AddListener(() => { FloorNewTexture(obj); });
    }

    /// <summary>
    /// Copies the pixels into a new RGB24 texture with mipmaps, repeat wrapping and anisotropic
    /// filtering, so the preview can tile it.
    /// </summary>
    void FloorNewTexture(GameObject obj) {
        Texture2D _tex             = obj.GetComponent<RawImage>().texture as Texture2D;
        Texture2D _floorTexture_01 = new Texture2D(_tex.width, _tex.height,TextureFormat.RGB24,true);
        _floorTexture_01.wrapMode    = TextureWrapMode.Repeat;
        _floorTexture_01.filterMode  = FilterMode.Bilinear;
        _floorTexture_01.anisoLevel  = 12;
       
        Color[] _c = _tex.GetPixels(0, 0, _tex.width, _tex.height);
        _floorTexture_01.SetPixels(_c);
        _floorTexture_01.Apply();
        
        if (m_floorTexture) { Destroy(m_floorTexture); }
        m_floorTexture = _floorTexture_01;
        transform.Find("m_bg/setTexture/set").GetComponent<RawImage>().texture = _floorTexture_01;
        
        
    }
}
