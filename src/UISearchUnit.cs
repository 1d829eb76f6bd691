/*
 * Shows floor plans found for a search string and lets the user filter them by area range or by
 * room count. Init starts GetHuXing, which requests the plan list and, through ReadJSONFile,
 * starts one LoadTexCad per entry. Each LoadTexCad requests the list with its filters, reuses or
 * creates grid buttons through CreateBtn and downloads each plan image into a button. Clicking a
 * button shows that plan's image in m_huxingImg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using script.common;
using LitJson;

/// <summary>
/// 搜索户型
/// </summary>
public class UISearchUnit : UIHouseBase {

    #region 初始化

    public RawImage m_huxingImg;
    public GridLayoutGroup m_huxingText;
    private UISearchUnitData mMyData;
    /// <summary>
    /// Search string from UISearchUnitData; every request URL in this class is built from it.
    /// </summary>
    string m_str;
    private Transform m_trans;

    /// <summary>
    /// 窗口开始数据
    /// </summary>
    public override bool Init(UIData data) {
        mMyData = data as UISearchUnitData;
        m_str = mMyData.m_str;
        m_trans = transform.Find("bg");
        SystemEvt.StartCoroutineAction(GetHuXing(m_str));
        OnHuxing();
        return true;
    }

    #region 获取所有户型

    System.Collections.IEnumerator ReadJSONFile(JsonData data) {
        Transform m_parent = m_trans.Find("scrollRect/gridLayoutContent");
        for (int i = 0; i < data.Count; i++) {
            // Each entry starts its own request, so several LoadTexCad runs can fill the same grid
            // at once.
            SystemEvt.StartCoroutineAction(LoadTexCad(data[i]["id"].ToString(), m_parent));
        }
        yield return true;
    }

    #endregion

    #region 户型判断
    System.Collections.IEnumerator LoadTexCad(string id, Transform parent, string m_layout = "", string m_acreage = "") {
        // The URL is built from the search string and the layout and area filters.
        string url = string.Format(IUrl.HouseCAD, m_str, m_layout, m_acreage);
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null) {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200") {
                JsonData data = json["data"];
                // Waits until the grid has at least data.Count buttons, all hidden and renamed by
                // index.
                yield return CreateBtn(parent, data.Count);
                for (int i = 0; i < data.Count; i++) {
                    // Images download one after another; child i gets entry i, and a child whose
                    // download fails stays hidden.
                    WWW _www = new WWW(data[i]["img"].ToString());
                    yield return _www;
                    if (_www.isDone && _www.error == null) {
                        Sprite m_spr = Sprite.Create(_www.texture, new Rect(0, 0, _www.texture.width, _www.texture.height), Vector2.zero);
                        Transform m_trans = parent.GetChild(i);
                        m_trans.name = data[i]["id"].ToString();
                        m_trans.Find("Image").GetComponent<Image>().sprite = m_spr;
                        m_trans.gameObject.SetActive(true);
                        // The texture is captured per button, so each click shows that button's
                        // image.
                        Texture m_texture = _www.texture;
                        UIEventTriggerListener.Get(m_trans.gameObject).onClick = (GameObject _go) => {
                            m_huxingImg.texture = m_texture;
                        };
                    }
                }
            } else {
                // A non-200 code hides every existing button.
                yield return CreateBtn(parent, 0);
            }
        }
    }

    void OnHuxing() {
        Transform m_mianjiTrans = m_trans.Find("mianji");
        Transform m_parent = m_trans.Find("scrollRect/gridLayoutContent");

        for (int i = 0; i < m_mianjiTrans.childCount; i++) {
            // Each area button requests the range that it is named by, as "60-70".
            string m_range = m_mianjiTrans.GetChild(i).name;
            UIEventTriggerListener.Get(m_mianjiTrans.GetChild(i).gameObject).onClick = delegate {
                SystemEvt.StartCoroutineAction(LoadTexCad("0", m_parent, string.Empty, m_range));
            };
        }

        Transform m_huxingTrans = m_trans.Find("fangxing");
        for (int i = 0; i < m_huxingTrans.childCount; i++) {
            // Copied so each closure keeps its own index instead of the loop variable's final
            // value.
            int m_index = i;
            UIEventTriggerListener.Get(m_huxingTrans.GetChild(i).gameObject).onClick = delegate {
                // Index 0 starts two requests: layout "0" with range "60-70", then layout "0居".
                // Other indices request layout i plus "居", e.g. index 3 asks for "3居".
                if (m_index == 0) {
                    SystemEvt.StartCoroutineAction(LoadTexCad("0", m_parent, m_index + "", "60-70"));
                }
                SystemEvt.StartCoroutineAction(LoadTexCad("0", m_parent, m_index + "居", string.Empty));
            };
        }
    }

    IEnumerator GetHuXing(string str) {
        WWW www = new WWW(string.Format(IUrl.HouseCAD, str, string.Empty, string.Empty));
        yield return www;
        if (www.isDone && www.error == null) {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200") {
                JsonData data = json["data"];
                yield return ReadJSONFile(data);
            } else {
                CommonUtils.SetTips(true, json["data"].ToString());
            }
        }
    }

    IEnumerator CreateBtn(Transform parent, int count = 0) {
        // The grid is hidden while buttons are prepared and shown again after one coroutine step.
        parent.gameObject.SetActive(false);
        if (parent.childCount != 0) {
            for (int i = 0; i < parent.childCount; i++) {
                parent.GetChild(i).name = i + "";
                parent.GetChild(i).gameObject.SetActive(false);
            }
            // Creates only the missing buttons, e.g. 3 existing and count 5 adds 2; surplus
            // buttons are kept but hidden.
            if (parent.childCount < count) {
                BuildBtn(count - parent.childCount, parent);
            }
        } else {
            BuildBtn(count, parent);
        }
        yield return true;
        parent.gameObject.SetActive(true);
    }

    void BuildBtn(int count, Transform parent) {
        for (int i = 0; i < count; i++) {
            // Clones the first child as the template, so the grid needs at least one child.
            GameObject m_go = GameObject.Instantiate<GameObject>(parent.GetChild(0).gameObject);
            m_go.transform.SetParent(parent);
            m_go.transform.localPosition = Vector3.zero;
            m_go.transform.localScale = Vector3.one;

            m_go.name = parent.childCount + "";
        }
    }

    #endregion

    #endregion

    #region 事件程序

    #region 基础

    /// <summary>
    /// 关闭
    /// </summary>
    public override void OnClose() {
        base.OnClose();
        CommInter.OnCloseWindow(PanelName.UISearchUnit, true);
    }

    /// <summary>
    /// 搜索
    /// </summary>
    public override void OnSearch() {
        base.OnSearch();
    }

    #endregion
    #endregion

    #region 方法

    #endregion

}

/// <summary>
/// 搜索户型数据
/// </summary>
public class UISearchUnitData : UIData {
    public string m_str;

    public UISearchUnitData(string _str) {
        m_str = _str;
    }
}
