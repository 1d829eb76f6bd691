/*
 * Drives the ceiling customisation tab bar. Selecting a toggle sets the shared goods type,
 * announces it, and opens the slider panel for that type's goods category, or closes the panel
 * when the type has no category. Start selects the first toggle, and toggles chosen elsewhere
 * arrive through the OnTagTogg message. Close releases the ceiling state, closes the slider panel
 * and clears the empty-popup flag.
 */
using UnityEngine;
using UnityEngine.UI;
using script.ManMachine;
/// <summary>
/// 定制 天花板
/// </summary>
public class UICeiling : UITagBase
{
    protected override void Start()
    {
        base.Start();
        InitState(Message_Deal.IsCutting);
        MessageInterface<MessageDef.OnTagTogg>.msgHandler += OnTagTogg_Mess;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnTagTogg>.msgHandler -= OnTagTogg_Mess;
    }
   
    void InitState(bool m_falg)
    {
        // The layout is rebuilt first so the grid's toggles are positioned before the first one is
        // switched on.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_grid.GetComponent<RectTransform>());

            m_togg[0].isOn = true;
            OnTogg(m_togg[0]);
    }
    private void OnTagTogg_Mess(MessageDef.OnTagTogg arg) {
        OnTogg(arg.arg_togg);
    }
    void OnTogg(Toggle togg1)
    {
        CommonUtils.SetTagTogg(togg1);
        if (togg1.isOn)
        {
            string m_name = togg1.name;
            int d = m_name.Length;
            // d - (d - 6) is 6, so the id is everything after the sixth character; a
            // nine-character name ending in "102" gives 102. The remainder must parse as an
            // integer or int.Parse throws.
            string m_tagid = m_name.Substring(d - (d - 6));
            int cellLib = int.Parse(m_tagid);// 详细类型

            string m_urlMain = "";
            // The id is offset by 100 to get the goods type, so 102 becomes type 202.
            EnumList.m_commType = (CommIngType)(cellLib + 100);
            // 派发事件
            MessageInterface<MessageDef.IsTag>.Dispatch(new MessageDef.IsTag
            {
                m_IngType = EnumList.m_commType,   
            });
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.none, arg_commInyType = EnumList.m_commType });
            // A type with no case below leaves m_urlMain empty, which closes the slider panel
            // instead of opening it. cell_tuliao and cell_youqi use the same category number.
            if (EnumList.m_commType == CommIngType.cell_celling)
            {
                // The category number is appended to the base URL, followed by a trailing curpage
                // parameter.
                m_urlMain = script.common.IUrl.goods_by_cate + 30+ "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_dingjiaoxian)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 245 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_tuliao)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 22 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_youqi)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 22 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_dingshi)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 8 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_koubian)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 247 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_dianqi)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 248 + "&curpage=";
            }
            else if (EnumList.m_commType == CommIngType.cell_DecoratingLine)
            {
                m_urlMain = script.common.IUrl.goods_by_cate + 249 + "&curpage=";
            }
            if (m_urlMain != string.Empty)
            {
                CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, m_urlMain, 1, 1));
            }
            else
            {
                CommInter.OnCloseWindow(PanelName.UISliderPanel, false);
            }
            // The selected toggle shows its background and a white label; deselecting it reverts
            // both.
            togg1.transform.Find("bg").gameObject.SetActive(true);
            togg1.transform.Find("Label").GetComponent<Text>().color = Color.white;
        }
        else
        {
            togg1.transform.Find("bg").gameObject.SetActive(false);
            togg1.transform.Find("Label").GetComponent<Text>().color = new Color32(0x27, 0x27, 0x28, 0xff);
        }
    }
    public override void Close()
    {
        Ceiling.UnInitialize();
        CommInter.OnCloseWindow(PanelName.UISliderPanel, true);
        // arg_ison false is the same value UIBrand sends when results exist.
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = false });
    }
}
