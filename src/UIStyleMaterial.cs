using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Style and material picker: lists the server's material categories and the materials of the chosen
/// one; a pick shows the material on the caller's thumbnail and name label and tells the caller by
/// the kind of attribute it was opened for: a floor tile's texture (OnFloorMaterial), a trim line's
/// or board's material (OnMatModif), or a part's style or material (PartAttrStruct). Opened for a
/// handle, it lists the handle styles (the goods of the handle category) instead, and a pick puts
/// that handle on the selected doors and drawers.
/// </summary>
public class UIStyleMaterial : UIBase
{
    public Button m_closeBtn;
    public Transform m_typeGrid;
    public Transform m_itemGrid;
    public GameObject m_pageObj;

    /// <summary>
    /// The category of the handle styles, as the attribute panel's handle style opens it.
    /// </summary>
    const int HandleCategory = 199;

    private UIStyleTypeData mMyData;
    private GameObject m_pageItemObj;
    private int m_typeID;

    public override bool Init(UIData data)
    {
        mMyData = data as UIStyleTypeData;
        return true;
    }

    protected override void Start()
    {
        base.Start();
        m_closeBtn.onClick.AddListener(OnClose);
        m_pageItemObj = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem", Vector3.zero);
        CommonUtils.SetPageData(m_pageItemObj, 1, 1, (int m_page) =>
        {
            StartCoroutine(IsHandle ? LoadHandles(m_page) : LoadMaterials(m_typeID, m_page));
        });
        StartCoroutine(IsHandle ? LoadHandles(1) : LoadTypes());
    }

    bool IsHandle
    {
        get { return mMyData.m_attrType == AttrType.handle || mMyData.m_attrType == AttrType.handleStyle; }
    }

    /// <summary>
    /// 把手样式的一页
    /// </summary>
    IEnumerator LoadHandles(int page)
    {
        return Fetch(string.Format(script.common.IUrl.GoodsByCate, HandleCategory, page), data =>
        {
            CommonUtils.SetPageCount(m_pageItemObj, int.Parse(data["page_count"].ToString()));
            ClearItems();
            // The last entry of data is page_count.
            for (int i = 0; i < data.Count - 1; i++)
            {
                AddItem(data[i]["goods_id"].ToString(), data[i]["name"].ToString(), data[i]["img"].ToString());
            }
        });
    }

    /// <summary>
    /// 材质大类
    /// </summary>
    IEnumerator LoadTypes()
    {
        yield return Fetch(script.common.IUrl.Material_Type, data =>
        {
            for (int i = 0; i < data.Count; i++)
            {
                int id = int.Parse(data[i]["id"].ToString());
                GameObject btn = Instantiate(Resources.Load<GameObject>("MaterialChange/Tihuan_Prefab/materialType"), m_typeGrid);
                btn.name = id.ToString();
                btn.transform.Find("Text").GetComponent<Text>().text = data[i]["name"].ToString();
                btn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    m_typeID = id;
                    StartCoroutine(LoadMaterials(id, 1));
                });
            }
        });
        yield return LoadMaterials(0, 1);
    }

    /// <summary>
    /// 某类材质的一页
    /// </summary>
    IEnumerator LoadMaterials(int typeID, int page)
    {
        return Fetch(string.Format(script.common.IUrl.Material_Class, typeID, page), data =>
        {
            CommonUtils.SetPageCount(m_pageItemObj, int.Parse(data["extend_data"]["page_total"].ToString()));
            ClearItems();
            // The last entry of data is extend_data, the page count.
            for (int i = 0; i < data.Count - 1; i++)
            {
                AddItem(data[i]["id"].ToString(), data[i]["name"].ToString(), data[i]["image"].ToString());
            }
        });
    }

    /// <summary>
    /// Asks the server and hands the answer's data on; a refusal shows its tip.
    /// </summary>
    IEnumerator Fetch(string url, System.Action<JsonData> onData)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            yield break;
        }
        JsonData json = JsonMapper.ToObject(www.text);
        if (json["code"].ToString() != "200")
        {
            CommonUtils.SetTips(true, json["data"].ToString());
            yield break;
        }
        onData(json["data"]);
    }

    private void ClearItems()
    {
        for (int i = m_itemGrid.childCount - 1; i >= 0; i--)
        {
            Destroy(m_itemGrid.GetChild(i).gameObject);
        }
    }

    private void AddItem(string id, string name, string image)
    {
        GameObject go = Singleton<UIManager>.Instance.AddPrefabs(m_itemGrid, "UIMaterialItem", Vector3.one);
        UIMaterialItem item = go.GetComponent<UIMaterialItem>();
        item.id = id;
        item.nameLab.text = name;
        go.name = item.id;
        SystemEvt.StartCoroutineAction(FunctionInterFace.LoadTexture(image, item.img));
        go.GetComponent<Button>().onClick.AddListener(() => OnPick(item));
    }

    private void OnPick(UIMaterialItem item)
    {
        // A material whose picture has not come yet cannot be picked.
        Texture tex = item.img.texture;
        if (tex == null)
        {
            return;
        }
        if (mMyData.m_img != null)
        {
            mMyData.m_img.texture = tex;
        }
        if (mMyData.m_nameLab != null)
        {
            mMyData.m_nameLab.text = item.nameLab.text;
        }
        if (IsHandle)
        {
            ClosetHandleMgr.UpdateHandleData(mMyData.m_partType);
            ClosetHandleMgr.LoadHanldeModelAll(script.common.IUrl.goods_info + item.id, ClosetHandleMgr.handleParentList, mMyData.m_attrType);
        }
        else if (mMyData.m_attrType == AttrType.floorTileMaterial)
        {
            MessageInterface<MessageDef.OnFloorMaterial>.Dispatch(new MessageDef.OnFloorMaterial { arg_RawImg = item.img, name = item.nameLab.text });
        }
        else if (mMyData.m_partType != PartType.none)
        {
            MessageInterface<MessageDef.PartAttrStruct>.Dispatch(new MessageDef.PartAttrStruct
            {
                arg_attr = new AttrData { id = item.id, texture2D = tex as Texture2D, name = item.nameLab.text, index = mMyData.m_index, obj = mMyData.m_obj },
                arg_partType = mMyData.m_partType,
                arg_attrType = mMyData.m_attrType
            });
        }
        else
        {
            MessageInterface<MessageDef.OnMatModif>.Dispatch(new MessageDef.OnMatModif { arg_texture = tex, arg_matID = mMyData.m_index });
        }
        OnClose();
    }

    private void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIStyleMaterial, true);
    }
}
