/*
 * Sets up a menu toggle: on Start it joins the parent's ToggleGroup, applies m_ison and keeps its
 * Label text in step with the on state. When turned on, the first activation only sets
 * DingZhi_UIControl.m_ToggISOn. Later activations clear the search, record this object's name as
 * the current menu, rebuild the child menu from DownYiGuiGoods.dataList and start loading
 * textures. Hovering shows a child that has the same name as this object.
 */
using Alchemy;
using LitJson;
using script;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
    
public class YiGui_CloseToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public bool m_ison;
	public ToggleGroup m_toggGroup;
	// Use this for initialization
	void Start()
	{
		Toggle togg = GetComponent<Toggle>();
		Text text = gameObject.transform.Find("Label").GetComponent<Text>();
		m_toggGroup = togg.transform.parent.GetComponent<ToggleGroup>();
		if(m_toggGroup)
			togg.group = m_toggGroup;
		togg.isOn = m_ison;
		CommonUtils.SetText(text,togg.isOn);
		togg.onValueChanged.AddListener(
			(a) =>
			{
				if (togg.isOn)
				{
					// While the shared flag is false, a switch-on only sets it and skips all
					// loading.
					if(!DingZhi_UIControl.m_ToggISOn)
					{
						DingZhi_UIControl.m_ToggISOn = true;
					}
					else
					{
						MessageInterface<MessageDef.IsCleanYGSearch>.Dispatch(new MessageDef.IsCleanYGSearch());
						ToolController.currentMenuID = gameObject.name;
						GetChildInfo();

						SystemEvt.StartCoroutineAction(DingZhi_UIControl.LoadTexture(this.name, string.Empty, 0,string.Empty));
					}
				}
               CommonUtils.SetText(text,togg.isOn);
			}
		);
	}

    public void OnPointerEnter(PointerEventData data)
    {
        transform.Find(transform.name).gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData data)
    {
        transform.Find(transform.name).gameObject.SetActive(false);
    }

    void GetChildInfo()
    {
        List<script.Data.Datas> childList;
        // One level-2 item is added from the first entry's second_name, then one level-3 item per
        // entry; an empty or missing list adds nothing.
        if (DownYiGuiGoods.dataList.TryGetValue(this.name, out childList))
        {
            if (childList.Count != 0)
            {
                string parentID = this.name;
                string parentName = childList[0].second_name.ToString();
                DingZhi_UIControl.MenuChildType(2, parentID, parentName, false);
                for (int i = 0; i < childList.Count; i++)
                {
                    string childID = childList[i].third_id.ToString();
                    string childName = childList[i].third_name.ToString();
                    DingZhi_UIControl.MenuChildType(3, childID, childName, false);
                }
            }
        }
    }
}
