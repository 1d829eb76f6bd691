/*
 * Turns a catalogue entry into a button that both loads content and highlights on hover. A click
 * resets the slider page to 1 and loads content for the id read from the object's name, in one of
 * three ways chosen by m_type. It then broadcasts that id as an IsBrand message. Pointer enter and
 * exit recolour the Text on the first child.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

using LitJson;
using Zenrovik.EditPloy;
public class EnterAndExitFontColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public CommIngType m_type;
    private PointerEnterExit pointerEnterExit;
    void Start()
    {
        (GetComponent<Button>() as Button).onClick.AddListener(delegate ()
        {
            UICommSliderPanel.pageIndex = 1;
            // The object's name is the id, so each button must be named with the id the requests
            // expect.
            string id = transform.name;
            if(m_type == CommIngType.CombinatorialLibrary)
            {
                StartCoroutine(FunctionInterFace.RefreshSpeciesList(string.Format(script.common.IUrl.ModelPackageList, id, string.Empty, string.Empty), 0, null));
            }
            else if(m_type == CommIngType.hy_Lamps)
            {
                string url = script.common.IUrl.goods_by_cate + id + "&curpage=";
                CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, url, 1, 1, null), true, OverrideGoodsCatalog.hyParentObj.transform, UIManager.UITrasType.DefUI);
            }
            else
            {
                StartCoroutine(FunctionInterFace.RefreshSpeciesList(id, null, EnumList.OnGoodsClass.none, string.Empty));
            }
            MessageInterface<MessageDef.IsBrand>.Dispatch(new MessageDef.IsBrand()
            {
                arg_id = id
            });
        });
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // The Text must sit on child 0, because enter and exit only ever recolour that one child.
        Transform parent = this.transform.GetChild(0);
        parent.GetComponent<Text>().color = new Color32(93, 148, 248, 255);
    }

    public void OnPointerExit(PointerEventData data)
    {
        Transform parent = this.transform.GetChild(0);
        parent.GetComponent<Text>().color = new Color32(66, 66, 66, 255);
    }
}
