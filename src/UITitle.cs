/*
 * Runs the title bar: it shows the app version and current floor, opens the floor, floor-setting
 * and feedback windows, opens help and community pages in the browser and switches the interface
 * language. The floor label follows OnChangeFloor messages from Start until OnDestroy. Grid and
 * help buttons are routed by their object names, so a renamed button loses its action without any
 * error.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITitle : UIBase {

    GameObject helpPnlObj;
    Transform trans;
    public Button m_floorBtn;
    public Button floorSettingBtn;
    public GameObject seetingObj;
    public Text m_floorText;
    public Button shequBtn;
    public Text versionText;
    public Button m_language1Btn;
    public Button m_language2Btn;
    public Text m_language1Text;
    public Text m_language2Text;

    public override bool Init(UIData data) {
        return true;
    }

    protected override void Start() {
        base.Start();
        versionText.text = "V:" + Application.version;
        MessageInterface<MessageDef.OnChangeFloor>.msgHandler += onChangeFloor;
        m_floorText.text = "1层";
        // The lookups below depend on the bg/grid path and its help and help/HelpPnl children.
        trans = this.gameObject.transform.Find("bg/grid");

        GameObject helpBtnObj = trans.Find("help").gameObject;
        helpPnlObj = trans.Find("help/HelpPnl").gameObject;
        // The help panel is visible only while the pointer is over the help button.
        UIEventTriggerListener.Get(helpBtnObj).onEnter=OnHelpEnter;
        UIEventTriggerListener.Get(helpBtnObj).onExit= OnHelpExit;

        // Every button found under the grid is routed to AddListen, where only talk_btn has an
        // action.
        Button[] buttons = trans.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++) {
            Button button = buttons[i];
            button.onClick.AddListener(() => {
                AddListen(button);
            });
        }

        // Help panel buttons go to OnClicking, which opens a page chosen by the button name.
        Button[] buttons1 = helpPnlObj.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons1.Length; i++) {
            Button button = buttons1[i];
            button.onClick.AddListener(() => {
                OnClicking(button);
            });
        }
        m_floorBtn.onClick.AddListener(OnDropDown);
        floorSettingBtn.onClick.AddListener(OnSetting);
        shequBtn.onClick.AddListener(OnShequ);
        m_language1Btn.onClick.AddListener(OnLanguageOne);
        m_language2Btn.onClick.AddListener(OnLanguageTwo);

    }

    void onChangeFloor(MessageDef.OnChangeFloor arg) {
        m_floorText.text = arg.arg_str;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        MessageInterface<MessageDef.OnChangeFloor>.msgHandler -= onChangeFloor;
    }

    private void OnSetting() {
        // Wall height is multiplied by 1000 and rounded, so 2.8 becomes 2800; the second argument
        // is passed as 100.
        CommInter.OnOpenWindow(PanelName.UIFloorSetting, new UIFloorSettingData((int)Mathf.Round(DHConfig.WallHeight * 1000), 100), true, null, UIManager.UITrasType.DefUI);
    }

    private void OnDropDown() {
        CommInter.OnOpenWindow(PanelName.UIFloor, null, true, null, UIManager.UITrasType.DefUI);
    }

    void OnHelpEnter(GameObject go) {
        helpPnlObj.SetActive(true);
    }
    void OnHelpExit(GameObject go) {
        helpPnlObj.SetActive(false);
    }

    void AddListen(Button button) {
        switch (button.name) {
            //提供建议
            case "talk_btn":
                CommInter.OnOpenWindow(PanelName.UIFeedback, null, true, null, UIManager.UITrasType.DefUI);
                break;
        }
    }
    void OnClicking(Button _button)
    {
        switch (_button.name)
        {
            case "changjian":
                Application.OpenURL(script.common.IUrl.CommonProblem);
                break;
            case "genxing":
                Application.OpenURL(script.common.IUrl.UpdateLog);
                break;
            case "kuaijiejian":
                Application.OpenURL(script.common.IUrl.ShortcutKey);
                break;
        }
    }
    void OnShequ()
    {
        Application.OpenURL(script.common.IUrl.CommunityDiscussion);
    }

    void OnLanguageOne()
    {
        LanguageType(EnumList.Language.Chinese);
    }

    void OnLanguageTwo()
    {
        LanguageType(EnumList.Language.English);
    }
    /// <summary>
    /// Any value other than English is treated as Chinese. The localisation file and the global
    /// language are set before OnChangeLang is dispatched, so listeners reading
    /// EnumList.LanguageType see the new value.
    /// </summary>
    EnumList.Language LanguageType(EnumList.Language m_langu)
    {
        if (m_langu == EnumList.Language.English)
        {
            m_langu = EnumList.Language.English;
            LocalizationManager.language = "English.txt";
        }
        else
        {
            m_langu = EnumList.Language.Chinese;
            LocalizationManager.language = "Chinese.txt";
        }
        EnumList.LanguageType = m_langu;
        MessageInterface<MessageDef.OnChangeLang>.Dispatch(new MessageDef.OnChangeLang() {arg_lang=m_langu });
        return m_langu;
    }
    /// <summary>
    /// Returns the name of the other language: "English" for Chinese, and the Chinese label for
    /// English.
    /// </summary>
    string LanguageStr(EnumList.Language m_langu)
    {
        string languageStr = string.Empty;
        if (m_langu == EnumList.Language.English)
        {
            languageStr = "简体中文";
        }
        else
        {
            languageStr = "English";
        }
        return languageStr;
    }
}
