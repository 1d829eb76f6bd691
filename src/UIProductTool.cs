/*
 * A toolbar for the currently selected product model. While enabled it listens for IsModel
 * messages; each one stores the object in CommData.m_seleObject and caches its ModelInfo, id and
 * category id. Start adds tooltips, hooks CommonFun into SelectType, and then wires every child
 * button to call SelectType with its own name and the cached category. The Tip button fills an
 * info panel on hover with a buy link, and ShouCang also sends an add-to-collection request.
 */
using System;
using script.common;
using script.loginRegister;
using UnityEngine;
using UnityEngine.UI;
using script;

public class UIProductTool : MonoBehaviour
{
    public Button m_TiHuanMaterialBtn;
    public Button m_copyBtn;
    public Button m_tihuanModelBtn;
    public Button m_fanZhuanBtn;
    public Button m_xuanzhuanBtn;
    public Button m_ShouCangBtn;
    public Button m_delBtn;
    public Button m_tipBtn;
    private CurrentGoodInfo info;
    private string m_id;
    private string m_type;

    private void Start()
    {
        Message_Deal.UISmallTips("复制", m_copyBtn.transform);
        Message_Deal.UISmallTips("替换", m_tihuanModelBtn.transform);
        Message_Deal.UISmallTips("翻转", m_fanZhuanBtn.transform);
        Message_Deal.UISmallTips("旋转", m_xuanzhuanBtn.transform);
        Message_Deal.UISmallTips("收藏", m_ShouCangBtn.transform);
        Message_Deal.UISmallTips("删除", m_delBtn.transform);
        // InitData's click listeners call SelectType, so this hook must be added before any button
        // is clicked.
        OverrideModelToolPlaneController.SelectType += OverrideModelToolPlaneController.CommonFun;
        InitData();        
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled toolbar receives no
        // IsModel messages.
        MessageInterface<MessageDef.IsModel>.msgHandler += OnIsModel;
    }
    private void OnDisable()
    {
        MessageInterface<MessageDef.IsModel>.msgHandler -= OnIsModel;
    }

    private void OnIsModel(MessageDef.IsModel arg)
    {
        OnInfo(arg.arg_obj);
    }

    private void OnInfo(GameObject obj)
    {
        CommData.m_seleObject = obj;
        info = obj.GetComponent<ModelInfo>().info;
        // Both values are cached as strings and read later by clicks; before the first IsModel
        // message they are still null.
        m_id = info.json["id"].ToString();
        m_type = info.json["category_id"].ToString();
    }

    private void InitData()
    {
        // GetComponentsInChildren also returns this object's own Button, which the name check
        // skips; buttons inactive at Start are not returned, so they are never wired.
        Button[] m_btn = GetComponentsInChildren<Button>();
        for (int i = 0; i < m_btn.Length; ++i)
        {
            if (m_btn[i].name != this.name)
            {
                // The button is looked up again by name among this transform's direct children
                // before it is wired.
                SearchObj(this.transform, m_btn[i].name, (GameObject obj) => {
                    obj.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // m_type is read when the click happens, so it reflects the latest
                        // selection rather than the one at Start.
                        OverrideModelToolPlaneController.SelectType(obj.name,m_type);
                    });
                    if (obj.name == "Tip")
                    {
                        UIEventTriggerListener.Get(obj).onEnter = Tip;
                    }
                    else if (obj.name == "ShouCang")
                    {
                        // ShouCang keeps its SelectType listener and also gets this trigger
                        // handler.
                        UIEventTriggerListener.Get(obj).onClick = OnShouCang;
                    }
                });
            }
        }
    }

    private void SearchObj(Transform tras, string name, Action<GameObject> obj)
    {
        GameObject m_obj = tras.Find(name).gameObject;
        if (m_obj)
        {
            obj(m_obj);
        }
    }

    private void Tip(GameObject m_obj)
    {
        Transform m_tras = m_obj.transform;
        string m_obj1 = "infoPanel/";
        Text m_title = m_tras.Find(m_obj1 + "Title").GetComponent<Text>();
        Text m_Shangjia = m_tras.Find(m_obj1 + "Shangjia").GetComponent<Text>();
        Text m_size = m_tras.Find(m_obj1 + "size").GetComponent<Text>();
        Text m_price = m_tras.Find(m_obj1 + "price").GetComponent<Text>();
        RawImage m_img = m_tras.Find(m_obj1 + "active").GetComponent<RawImage>();
        Button m_buyBtn = m_tras.Find(m_obj1 + "buy").GetComponent<Button>();
        m_title.text = info.json["name"].ToString();
        m_Shangjia.text = "商家："+info.json["brand_id"].ToString();
        m_price.text = "￥" + info.json["sell_price"].ToString() + "/个";
        // The size prints in x, z, y order; size (1.2, 0.8, 2) gives 1.20x2.00x0.80.
        m_size.text ="尺寸："+ info.size.x.ToString("F2") + "x" + info.size.z.ToString("F2") + "x" + info.size.y.ToString("F2") + " (m) ";
        // Tip runs on every hover, so removing before adding keeps exactly one OnBuy on the buy
        // button.
        m_buyBtn.onClick.RemoveListener(OnBuy);
        m_buyBtn.onClick.AddListener(OnBuy);
        m_img.texture = info.m_texture;
    }
    private void OnBuy()
    {
        Application.OpenURL(string.Format(IUrl.commodityDetails,m_id));
    }

    private void OnShouCang(GameObject go)
    {
        // The stored token and the current model id are formatted into the request URL, which runs
        // as a coroutine.
        SystemEvt.StartCoroutineAction(CommonUtils.OnAddCollection(string.Format(IUrl.AddMyCollection, LoginSucces.tokens, m_id)));
    }
}
