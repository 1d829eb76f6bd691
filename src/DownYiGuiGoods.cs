using LitJson;
using script.common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the menu of the closet catalogue from the server: the categories under the wardrobe or
/// kitchen-cabinet root, the second-level ones as menu entries and their third-level children
/// (dataList, keyed by the second-level id). The reply has the shape of the goods category tree:
/// data[] { id, name, second[] { id, name, parent_id, third[] { id, name } } }.
/// </summary>
public class DownYiGuiGoods
{
    public static Dictionary<string, List<script.Data.Datas>> dataList = new Dictionary<string, List<script.Data.Datas>>();

    /// <summary>
    /// The second-level entries in the order the server gives them: id and name.
    /// </summary>
    public static List<KeyValuePair<string, string>> menuList = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Loads the menu of the wardrobe (YiGui) or kitchen-cabinet (ChuGui) catalogue and has
    /// DingZhi_UIControl build it. Other types have no closet catalogue.
    /// </summary>
    public static void ReadJosnFile(Define.DefaultType type)
    {
        int rootID;
        if (type == Define.DefaultType.YiGui)
        {
            rootID = CommData.m_yiguiID;
        }
        else if (type == Define.DefaultType.ChuGui)
        {
            rootID = CommData.m_chuguiID;
        }
        else
        {
            return;
        }
        SystemEvt.StartCoroutineAction(ReadMenu(string.Format(IUrl.goodscategory, rootID)));
    }

    static IEnumerator ReadMenu(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!(www.isDone && www.error == null))
        {
            CommonUtils.SetErrorLog("closet menu: " + www.error);
            yield break;
        }
        JsonData json = JsonMapper.ToObject(www.text);
        if (json["code"].ToString() != "200")
        {
            CommonUtils.SetTips(true, json["data"].ToString());
            yield break;
        }
        Parse(json["data"]);
        DingZhi_UIControl.CreateMenu();
    }

    /// <summary>
    /// Fills dataList and menuList from the category tree.
    /// </summary>
    public static void Parse(JsonData info1)
    {
        dataList.Clear();
        menuList.Clear();
        for (int i = 0; i < info1.Count; i++)
        {
            if (!ReadJSON.ContainsKey(info1[i], "second")) continue;
            JsonData info2 = info1[i]["second"];
            for (int j = 0; j < info2.Count; j++)
            {
                string id2 = info2[j]["id"].ToString();
                string name2 = info2[j]["name"].ToString();
                menuList.Add(new KeyValuePair<string, string>(id2, name2));
                List<script.Data.Datas> childs = new List<script.Data.Datas>();
                if (ReadJSON.ContainsKey(info2[j], "third"))
                {
                    JsonData info3 = info2[j]["third"];
                    for (int k = 0; k < info3.Count; k++)
                    {
                        childs.Add(new script.Data.Datas
                        {
                            second_name = name2,
                            third_id = info3[k]["id"].ToString(),
                            third_name = info3[k]["name"].ToString()
                        });
                    }
                }
                dataList[id2] = childs;
            }
        }
    }
}
