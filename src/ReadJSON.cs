/*
 * Loads the product catalogue menus at start-up: GetData shows a progress panel and starts two
 * category downloads plus other start-up loads. Each download is parsed as JSON and walked three
 * levels deep: first-level entries, their "second" lists, then those lists' "third" lists. Names
 * and ids from each level go to OverrideGoodsCatalog to build the catalogue. The levels are walked
 * by nested coroutines yielded in turn, so an entry's sub-levels finish before the next entry
 * starts. Progress messages report the share of first-level entries done, and a shared counter of
 * pending downloads decides when the welcome panel replaces the progress panel.
 */
using LitJson;
using ProtoBuf;
using script.common;
using System.Collections;
using UnityEngine;

public class ReadJSON
{
    private static bool m_thordFlag;
    /// <summary>
    /// Counts ReadFenLei calls begun but not yet ended, across every library type.
    /// </summary>
    private static int m_loadingCount;

    /// <summary>
    /// 获取产品目录数据
    /// </summary>
    public static void GetData()
    {
        // Closed by ReadFenLei, or earlier by the empty-list branches in ReadErJi and ReadSanJi.
        CommInter.OnOpenTopPanel(PanelName.UIProgress, UIManager.UITrasType.TopUI);
        SystemEvt.StartCoroutineAction(ReadFenLei(IUrl.goodscategory, CommIngType.modelLibrary));
        SystemEvt.StartCoroutineAction(ReadFenLei(IUrl.ModelPackageCategoryList, CommIngType.CombinatorialLibrary));
        FunctionInterFace.LoadBrands();
        SystemEvt.StartCoroutineAction(FunctionInterFace.IniTempletPanl());
        SystemEvt.StartCoroutineAction(DHConfig.GetDefaultTex());
    }


    /// <summary>
    /// 读一级菜单
    /// </summary>
    /// <returns></returns>
    public static IEnumerator ReadFenLei(string m_url,CommIngType m_type)
    {
        m_loadingCount++;
        WWW www = new WWW(m_url);
        yield return www;
        // On a network error nothing is parsed; the error is shown.
        if (www.isDone && www.error == null)
        {
            // Yielding the nested coroutine makes the count below drop only after the whole menu
            // tree has been walked.
            yield return ReadYiJi(www.text, m_type);
        }
        else
        {
            CommonUtils.SetTips_Data(www.error);
        }
        m_loadingCount--;
        // The last start-up catalogue load to end, however it ended, closes the progress panel and
        // opens the welcome panel; the hydro module's lamp load never does.
        if (m_loadingCount == 0 && m_type != CommIngType.hy_Lamps)
        {
            CommInter.OnCloseWindow(PanelName.UIProgress, true);
            CommInter.OnOpenWindow(PanelName.UIWelcomePanel, null, true, null, UIManager.UITrasType.DefUI);
            ReceiveMessage.SetRectCanvasInit();
        }
    }
    /// <summary>
    /// 读二级菜单
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    static IEnumerator ReadYiJi(string str, CommIngType m_type)
    {
        // Menu data is walked only when "code" reads "200"; otherwise "data" is shown as the
        // message.
        JsonData json = JsonMapper.ToObject(str);
        if (json["code"].ToString() == "200")
        {
            JsonData info1 = json["data"];
            for (int i = 0; i < info1.Count; i++)
            {
                string _id = Check_JsonList(info1, i, "id");
                string _name = Check_JsonList(info1, i, "name");
                SystemEvt.StartCoroutineAction(OverrideGoodsCatalog.TypeCatelog(_name, _id, m_type));
                yield return ReadErJi(info1, i, m_type);
                // The ready message goes out after the last entry's sub-levels are walked; with an
                // empty data list it is never sent.
                if (i == info1.Count - 1)
                {
                    MessageDef.IsReadData arg = new MessageDef.IsReadData();
                    arg.arg_ison = true;
                    MessageInterface<MessageDef.IsReadData>.Dispatch(arg);
                }
            }
        }
        else
        {
            CommonUtils.SetTips_Data(json["data"].ToString());
        }
        yield return null;
    }
    /// <summary>
    /// 读三级菜单
    /// </summary>
    /// <param name="info1"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    public static IEnumerator ReadErJi(JsonData info1, int i,CommIngType m_type)
    {
        // Looks for the text "second" anywhere in the entry's serialized JSON rather than testing
        // for a key.
        if (info1[i].ToJson().Contains("second"))
        {
            JsonData info2 = info1[i]["second"];
            if (info2.Count > 0)
            {
                for (int j = 0; j < info2.Count; j++)
                {
                    string _id2 = Check_JsonList(info2, j,"id");
                    string _name2 = Check_JsonList(info2, j,"name");
                    string _parent_id2 = Check_JsonList(info2, j, "parent_id");

                    // Picks the container for this library; a type matching none of these keeps
                    // whatever m_parentObj held before.
                    if(m_type == CommIngType.modelLibrary)
                    {
                        m_parentObj = OverrideGoodsCatalog.modelObj;
                    }
                    else if(m_type == CommIngType.CombinatorialLibrary)
                    {
                        m_parentObj = OverrideGoodsCatalog.combinationObj;
                    }
                    else if(m_type == CommIngType.hy_Lamps)
                    {
                        m_parentObj = OverrideGoodsCatalog.hyGridObj;
                    }
                    SystemEvt.StartCoroutineAction(OverrideGoodsCatalog.CreateLabel(_name2, _id2, _parent_id2, i, m_parentObj,m_type));
                    OverrideGoodsCatalog.SetParent(info1[i]["id"].ToString(), m_parentObj);
                    yield return ReadSanJi(info2, j, i, info1, j == info2.Count - 1 ? true : false);
                }
            }
            else
            {
                // With no second-level items, the last first-level entry closes the progress panel
                // and the others report progress, e.g. i = 1 of 4 gives (1+1)/4 = 0.5.
                if (i == info1.Count - 1)
                {
                    CommInter.OnCloseWindow(PanelName.UIProgress,true);
                }
                else
                {
                    MessageDef.OnProgress arg = new MessageDef.OnProgress();
                    arg.arg_progressRate = (i + 1f) / info1.Count;
                    MessageInterface<MessageDef.OnProgress>.Dispatch(arg);
                }
            }
        }
    }
    /// <summary>
    /// 读三级菜单详细信息
    /// </summary>
    public static IEnumerator ReadSanJi(JsonData info2, int j, int i, JsonData info1, bool m_flag)
    {

        if (info2[j].ToJson().Contains("third"))
        {
            JsonData info3 = info2[j]["third"];
            if (info3.Count > 0)
            {
                for (int k = 0; k < info3.Count; k++)
                {
                    string _id3 = Check_JsonList(info3, k,"id");
                    string _name3 = Check_JsonList(info3, k,"name");
                    // Uses the second-level item's parent_id and id so the button sits under it;
                    // the last argument is true only for the final third-level item.
                    SystemEvt.StartCoroutineAction(OverrideGoodsCatalog.CreateSanJiBtn(_id3, _name3, info2[j]["parent_id"].ToString(), info2[j]["id"].ToString(), k == info3.Count - 1));
                    LoadJinDu(i, k, info3.Count, info1.Count);
                }
            }
            else
            {
                // Closes only when this first-level and this second-level item are both last;
                // otherwise it reports the same first-level share as ReadErJi.
                if (i == info1.Count - 1 && j == info2.Count - 1)
                {
                    CommInter.OnCloseWindow(PanelName.UIProgress,true);
                }
                else
                {
                    MessageDef.OnProgress arg = new MessageDef.OnProgress();
                    arg.arg_progressRate = (i + 1f) / info1.Count;
                    MessageInterface<MessageDef.OnProgress>.Dispatch(arg);
                }
            }
        }
        yield return true;
    }

    /// <summary>
    /// 加载进度
    /// </summary>
    static void LoadJinDu(int i, int k, int j, int m)
    {
        // Only reports progress; ReadFenLei opens the welcome panel once every load has ended.
        MessageDef.OnProgress arg = new MessageDef.OnProgress();
        // The rate depends only on the first-level index, so every third-level item of entry i = 0
        // out of m = 4 reports 0.25.
        arg.arg_progressRate = (i + 1f) / m;
        MessageInterface<MessageDef.OnProgress>.Dispatch(arg);
    }

    public static bool ContainsKey(JsonData json, string str)
    {
        // Contains runs first, so the indexer is read only for keys that exist; a key holding null
        // also counts as missing.
        return ((IDictionary)json).Contains(str) && json[str] != null;
    }

    /// <summary>
    /// Returns the field of item i as a string, or null when it is absent or null; callers pass
    /// that null on as an id or name.
    /// </summary>
    public static string Check_JsonList(JsonData json,int i,string str)
    {
        if (ReadJSON.ContainsKey(json[i], str) && json[i][str] != null)
        {
            return json[i][str].ToString();
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Set in ReadErJi and read right after with no yield between, so loads of different types
    /// running together don't pick up each other's container.
    /// </summary>
    private static GameObject m_parentObj = null;
}
