/*
 * Feedback form in which three toggles pick a category, and Submit posts the typed text with that
 * category's title to the complaints URL. The coroutine sends the login token and uid, waits for
 * the reply and reads its JSON code. A code of 200 closes the panel and shows a success tip; any
 * other code shows a failure tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using script.common;
using LitJson;
using script.loginRegister;
using System;

public class UIFeedback : UIBase
{
    public Button closeBtn;
    public Toggle wentiBtn;
    public Toggle gaishanBtn;
    public Toggle otherBtn;
    public Button submitBtn;
    public InputField m_input;
    /// <summary>
    /// Starts as WenTi and changes only when a toggle turns on; turning a toggle off keeps the last
    /// type.
    /// </summary>
    public FeedBackType type = FeedBackType.WenTi;

    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();

        closeBtn.onClick.AddListener(OnClose);

        wentiBtn.onValueChanged.AddListener((bool m_ison) => {
            OnWenti(m_ison );
        });
        gaishanBtn.onValueChanged.AddListener((bool m_ison) => {
            OnGaiShan(m_ison);
        });
        otherBtn.onValueChanged.AddListener((bool m_ison) => {
            OnOther(m_ison);
        });
        submitBtn.onClick.AddListener(OnSubmit);
    }
    void OnSubmit() {
        string content = m_input.text;
        // Only an exactly empty string is rejected; text made only of whitespace is still
        // submitted.
        if (content == string.Empty) {
            return;
        }
        SubmitInfo(type, content);
    }
    void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIFeedback);
    }

    void OnOther(bool m_ison) {
        if (m_ison) {
            type  =FeedBackType.Other;
        }
    }
    void OnGaiShan(bool m_ison)
    {
        if (m_ison)
        {
            type = FeedBackType.GaiShan;
        }
    }
    void OnWenti(bool m_ison)
    {
        if (m_ison)
        {
            type = FeedBackType.WenTi;
        }
    }

    public void SubmitInfo(FeedBackType _type ,string content)
    {
        string title = string.Empty;
        // A type with no case here leaves the title empty, and the feedback is still sent.
        switch (_type) {
            case FeedBackType.WenTi:
                title = "反馈问题";
                break;
            case FeedBackType.GaiShan:
                title = "改善建议";
                break;
            case FeedBackType.Other:
                title = "其他";
                break;
        }
        SystemEvt.StartCoroutineAction(SubmitSuggestion(title, content));
    }

    IEnumerator SubmitSuggestion(string title,string content)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", LoginSucces.tokens);
        form.AddField("uid", LoginSucces.uid);
        form.AddField("title", title);
        form.AddField("content", content);
        // Local time, formatted as year-month-day hour:minute:second.
        form.AddField("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        WWW www = new WWW(script.common.IUrl.MakeComplaints, form);
        yield return www;
        // On a network error no tip is shown and the panel stays open.
        if (www.isDone && www.error == null)
        {
            JsonData data = JsonMapper.ToObject(www.text);
            // The code is compared as text, so both a numeric 200 and the string "200" match.
            string msg = data["code"].ToString();
            if (msg == "200")
            {
                OnClose();
                CommonUtils.SetTips(true, "提交反馈意见成功");
            }
            else
            {
                CommonUtils.SetTips(true, "提交反馈意见失败");
            }

        }
    }

}
