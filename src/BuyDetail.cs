/*
 * Decides which paid tool buttons in the toolbar grid are shown, flagged for renewal or locked.
 * DownJsonFile fetches the purchase list with the login token and starts a Fun coroutine for the
 * purchase ids in it. Fun fetches that purchase's records, GetFileContent sorts each record by
 * days left, and OnInitType maps the record's name_id to a grid child that OnDataInit changes.
 * GetJosnData skips the requests and marks all six known ids normal. The class has no
 * MonoBehaviour base, so its coroutines run through SystemEvt.StartCoroutineAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using script.common;
using script.loginRegister;
using System;
using MessageDef;

public class BuyDetail
{
    /// <summary>
    /// How a purchase is treated: nearOver covers 0 to 7 whole days left, beOVerdue a negative day
    /// count, and normal anything above 7.
    /// </summary>
    private enum mType
    {
        none,
        normal,
        nearOver, //距过期还剩下7天的
        beOVerdue //已过期
    }

    public static readonly BuyDetail instance = new BuyDetail();

    private GameObject gridLayout; //UISearchBuild toggle组件父物体
    private BuyDetail()
    {
    }

    /// <summary>
    /// Marks ids 4 to 9 as normal, which shows each of the six mapped tool buttons without checking
    /// any purchase record.
    /// </summary>
    public void GetJosnData()
    {
        OnInitType(mType.normal, "4");
        OnInitType(mType.normal, "5");
        OnInitType(mType.normal, "6");
        OnInitType(mType.normal, "7");
        OnInitType(mType.normal, "8");
        OnInitType(mType.normal, "9");
    }

    IEnumerator DownJsonFile()
    {
        WWW www = new WWW(IUrl.pay + LoginSucces.tokens);
        yield return www;

        if (www.isDone && www.error == null)
        {
            string path = "UIComm/GongJu/tool/toolBtn/Pnl/hint_text";
            Text hintText = CommonUtils.SetCanvas().Find(path).GetComponent<Text>();
            JsonData json = JsonMapper.ToObject(www.text);
            // The server's code field is compared as text, and any value other than 200 shows the
            // not-purchased hint instead of starting detail requests.
            if (json["code"].ToString() == "200")
            {
                JsonData jsonData = json["data"];
                for (int i = 0; i < jsonData.Count - 1; i++)
                {
                    hintText.text = string.Empty;
                    if (ReadJSON.ContainsKey(jsonData[i], "id"))
                    {
                        string id = jsonData[i]["id"].ToString();
                        // An entry with an id starts its own detail request, so several Fun
                        // coroutines may run at once and finish in any order.
                        SystemEvt.StartCoroutineAction(Fun(id));
                    }
                }
            }
            else
            {
                hintText.text = "您还没有购买该功能";
            }
        }
    }

    IEnumerator Fun(string id)
    {

        string url = string.Format(IUrl.BuyFunction, LoginSucces.tokens, id);
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200")
            {
                GetFileContent(json);
            }
        }
    }

    void GetFileContent(JsonData json)
    {
        JsonData jsonData = json["data"];
        for (int i = 0; i < jsonData.Count; i++)
        {
            string createTime = jsonData[i]["create_time"].ToString();
            string endTime = jsonData[i]["end_time"].ToString();
            // Both values are whole days measured from create_time, so their difference is the
            // days left. With end_time 30 days after create_time, now 25 days after gives 5
            // (nearOver), 10 days after gives 20 (normal), and 35 days after gives -5 (expired).
            Vector3 time = TimeDistance(createTime, endTime);
            Vector3 sureTime = TimeDistance(createTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            string strs = jsonData[i]["name_id"].ToString();
            if (time.x - sureTime.x > 7)
            {
                OnInitType(mType.normal, strs);
            }
            else if (time.x - sureTime.x <= 7 && time.x - sureTime.x >= 0)
            {
                int data = (int)time.x - (int)sureTime.x;
                OnInitType(mType.nearOver, strs, data);
            }
            else if (time.x - sureTime.x < 0)
            {
                OnInitType(mType.beOVerdue, strs);
            }
        }
    }

    void OnInitType(mType m_type, string name_id, int data = 0)
    {
        // Unknown ids match no case and change nothing. The day count is built into every message,
        // but only the nearOver path in OnDataInit shows it.
        string m_str = null;
        switch (name_id)
        {
            case "4":
                m_str = "您购买的衣柜功能还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "yigui", m_str);
                break;
            case "5":
                m_str = "您购买的橱柜功能还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "chugui", m_str);
                break;
            case "6":
                m_str = "您购买的铺砖功能还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "YingZhuang", m_str);
                break;
            case "7":
                m_str = "您购买的吊顶功能还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "ceilingBtn", m_str);
                break;
            case "8":
                m_str = "您购买的VR体验功能还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "vr", m_str);
                break;
            case "9":
                m_str = "您购买的水电工具还有" + data + "天到期，注意及时续费";
                OnDataInit(m_type, "HydroelectricModule", m_str);
                break;
        }
    }

    void OnDataInit(mType m_type, string m_name, string m_str = "")
    {
        string nodePath = "UIComm/GongJu/tool/toolBtn/Pnl/gridLayout";
        GameObject gridLayout = CommonUtils.SetCanvas().Find(nodePath).gameObject;
        GameObject tool = gridLayout.transform.Find(m_name).gameObject;
        if (m_type == mType.normal)
        {
            tool.SetActive(true);
            if (ToolController.ID == 0)
            {//保证只调用一次 因为ToolController.ID为默认值0
                ToolController.GetBtn(tool);
            }
        }
        else if (m_type == mType.nearOver)
        {
            tool.SetActive(true);
            CommInter.OnOpenWindow(PanelName.UIRecharge, new UIRechargeData(m_str), true, null, UIManager.UITrasType.DefUI);
        }
        else if (m_type == mType.beOVerdue)
        {
            // Expired buttons stay visible but cannot be clicked, and their Image child is shown.
            // The other two branches leave interactable and the Image child as they are.
            tool.SetActive(true);
            tool.GetComponent<Button>().interactable = false;
            tool.transform.Find("Image").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 耗时计算（利用字符串）
    /// </summary>
    /// <param name="create_time">开始时间</param>
    /// <param name="end_time">结束时间</param>
    /// <returns></returns>

    Vector3 TimeDistance(string create_time, string end_time)
    {
        // Parses both strings with Convert.ToDateTime, so unparsable text throws. The absolute
        // difference is returned as days, hours and minutes in x, y and z, and callers read only
        // x.
        DateTime begintime = Convert.ToDateTime(create_time);
        DateTime thetime = Convert.ToDateTime(end_time);
        TimeSpan st = new TimeSpan(begintime.Ticks);
        TimeSpan tt = new TimeSpan(thetime.Ticks);
        //时间差
        TimeSpan ts = st.Subtract(tt).Duration();

        return new Vector3(ts.Days, ts.Hours, ts.Minutes);
    }
}
