/*
 * Toggles a region search drop-down under a given button set and wires its list buttons so that
 * each pick shows the chosen name and reloads the list one level deeper. SearchUI must run first,
 * because it caches the list object, its grid and the button set in static fields that the click
 * listeners and SettextSetInfo read later. Listeners are attached only on the first call, while
 * the grid is still unset.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using script.loginRegister;

public class DropDowns : MonoBehaviour
{

    /// <summary>
    /// Holds the name of the last clicked list button, which is sent as the parent ID when the next
    /// level is requested.
    /// </summary>
    public static string selectControy;

    public static void SearchUI(Transform btnSet, EnumList.GetRegion m_type)
    {

        searchdropDownList = btnSet.Find("searchdropDownList").gameObject;
        searchdropDownList.SetActive(!searchdropDownList.activeSelf);
        // The grid is cached statically, so later calls only toggle visibility and never add
        // listeners again, even for a different button set or level.
        if (gridLayoutContent == null)
        {
            gridLayoutContent = btnSet.Find("searchdropDownList/gridLayoutContent");
            if (gridLayoutContent.childCount != 0)
            {
                for (int a = 0; a < gridLayoutContent.childCount; a++)
                {
                    Button m_Btn = gridLayoutContent.GetChild(a).GetComponent<Button>();
                    AddListen(m_Btn, gridLayoutContent.gameObject, m_type);
                }
            }
        }
        _btnSet = btnSet.gameObject;
    }

    private static GameObject searchdropDownList;


    /// <summary>
    /// 为区域区域 与 城市区域点击列表事件  只是点击列表事件  而且点击之后会执行
    /// </summary>
    /// <param name="buttton"></param>
    private static void AddListen(Button buttton, GameObject m_obj, EnumList.GetRegion m_type)
    {
        // The listener captures m_type, so each click moves that captured level from province to
        // city to area, and later clicks of the same button keep the advanced level.
        buttton.onClick.AddListener(delegate {

            //省份名称
            selectControy = buttton.name; //searchDropDown的ID
            string m_city = buttton.transform.Find("Text").GetComponent<Text>().text;
            SettextSetInfo(m_city);

            if (m_type == EnumList.GetRegion.province)
            {
                m_type = EnumList.GetRegion.city;
            }
            else if (m_type == EnumList.GetRegion.city)
            {
                m_type = EnumList.GetRegion.area;
            }
            else if (m_type == EnumList.GetRegion.area)
            {
                searchdropDownList.SetActive(false);
            }


            // Children are removed from last to first because each immediate destroy shifts the
            // indexes of the ones after it.
            for (int a = m_obj.transform.childCount - 1; a >= 0; a--)
            {
                DestroyImmediate(m_obj.transform.GetChild(a).gameObject);
            }
            SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getCity, string.Format(script.common.IUrl.RegionName, script.loginRegister.LoginSucces.tokens, selectControy), m_obj, m_type));
            
        });
    }

    static void SettextSetInfo( string str)
    {
        if (_btnSet != null)
        {
            _btnSet.transform.Find("btnSetBtn/textSet").GetComponent<Text>().text = str;
        }
    }

    //获取全国省市
    private static Transform gridLayoutContent;

    //父类按钮
    private static GameObject _btnSet;

    private int m_id;
}
