/*
 * Drives the login and registration screen: Start wires the login panel, and the Register and back
 * buttons slide the two panels and re-run OnInit on the panel now shown. OnInit attaches KeyTabCtr
 * components and listeners to every input, toggle and button under a panel, and stores the User,
 * Pass and Rpass fields that the later requests read. Keyboard handling runs through KeyCtr on
 * InputEvt.updateEvt and branches on the shared EnumList.m_EngineState. Login and registration
 * post forms in coroutines. A successful login stores the token and uid in LoginSucces, saves the
 * credentials when the SavePass toggle is on, and loads the Main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using script.common;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class UILogin : UIBase
{
    /// <summary>
    /// Static, so the last choice of the SavePass toggle is kept across instances of this class and
    /// across scene loads; SaveUPass reads it after a successful login.
    /// </summary>
    private static SavePass _save = SavePass.NO;
    public Transform loginPanel;

    public Transform registerPanel;

    #region 登录界面控件
    protected InputField user;

    protected InputField pass;

    protected InputField Rpass;

    public Action LoginTabCt;
    public Action RegisterTabCtr;

    public RawImage m_loginSp;
    public RawImage m_registerSp;
    #endregion

    /// <summary>
    /// The login panel's password field, looked up once in Start by its path; Update turns its
    /// interactable flag on and off.
    /// </summary>
    private InputField pwd;
    public override bool Init(UIData data)
    {
        return true;
    }
    private enum SavePass
    {
        YES = 0,
        NO = 1
    }
    /// <summary>
    /// Makes SetToggleValue read the saved "auto" preference only on its first call, so returning
    /// to the login panel keeps the toggle's current state.
    /// </summary>
    private bool is_frist = true;
    private enum UIType
    {
        input = 0,
        toggle,
        button
    }
    public enum KeyDown
    {
        yes = 0,
        no,
    }
    /// <summary>
    /// base.Start runs first, then the login panel is wired, which also slides the register panel
    /// out of view through MoveOut.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        pwd = transform.Find("Login/Pass").GetComponent<InputField>();
        OnInit(loginPanel, EnumList.EngineType.LOGIN);
        SystemEvt.StartCoroutineAction(FunctionInterFace.GetAdSpList(IUrl.AdvertisingSpace, 13, m_loginSp, m_registerSp));
        m_loginSp.GetComponent<Button>().onClick.AddListener(() => { OnUserSurvey();});
        m_registerSp.GetComponent<Button>().onClick.AddListener(() => { OnUserSurvey(); });
    }

    /// <summary>
    /// Does nothing until FunctionInterFace.m_linkStr holds a non-empty value.
    /// </summary>
    private void OnUserSurvey()
    {
        if (FunctionInterFace.m_linkStr == string.Empty)
        {
            return;
        }
        Application.OpenURL(FunctionInterFace.m_linkStr);
    }

    /// <summary>
    /// Left Control makes the password field non-interactable; the next left mouse click makes it
    /// interactable again.
    /// </summary>
    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            pwd.interactable = false;
        }
        if (Input.GetMouseButtonDown(0))
        {
            pwd.interactable = true;
        }
    }

    /// <summary>
    /// Called once per panel switch, so every step below must tolerate running again on a panel
    /// that was already wired.
    /// </summary>
    public void OnInit(Transform trans, EnumList.EngineType type)
    {
        MoveOut(type);
        // Removing before adding keeps exactly one KeyCtr subscription, however many times OnInit
        // runs.
        InputEvt.updateEvt -= KeyCtr;
        InputEvt.updateEvt += KeyCtr;
        
        // GetComponentsInChildren without the includeInactive flag returns only controls on active
        // objects.
        InputField[] inputs = trans.GetComponentsInChildren<InputField>();
        AddListen(inputs, UIType.input, type);
        Toggle[] toggles = trans.GetComponentsInChildren<Toggle>();
        AddListen(toggles, UIType.toggle, type);
        Button[] buttons = trans.GetComponentsInChildren<Button>();
        AddListen(buttons, UIType.button, type);
    }
    /// <summary>
    /// 为控件添加监听
    /// </summary>

    private void AddListen(System.Object[] obj, UIType type, EnumList.EngineType eType)
    {
        // obj holds only controls of the kind named by type, so each "as" cast matches the case.
        foreach (var item in obj)
        {
            switch (type)
            {
                case UIType.input:
                    InputField _input = item as InputField;
                    // KeyTabCtr is added only where it is missing; DelKeyTacCtr removes it when a
                    // panel is left, so it is added again on return.
                    if (!_input.GetComponent<KeyTabCtr>())
                    {
                        _input.gameObject.AddComponent<KeyTabCtr>();                      
                    }
                    // These checks read the global m_EngineState, not eType, so callers must set
                    // the state before OnInit. Because each delegate is filled only while it is
                    // null, the handler of the first input field wired for that state is the only
                    // one attached.
                    if (LoginTabCt == null && EnumList.m_EngineState == EnumList.EngineType.LOGIN)
                    {
                        
                        LoginTabCt += _input.GetComponent<KeyTabCtr>().LoginTabCt;
                    }
                    else if (RegisterTabCtr == null && EnumList.m_EngineState == EnumList.EngineType.REGISTER)
                    {
                        
                        // Resets the Controller's next reference and search order before the
                        // registration tab handler is wired.
                        script.loginRegister.Controller.next = null;
                        script.loginRegister.Controller.searchSort = script.loginRegister.Controller.SearchSort.down;

                        RegisterTabCtr += _input.GetComponent<KeyTabCtr>().RegisterTabCtr;
                    }
                    
                    // Points user, pass or Rpass at this panel's field, so after a panel switch
                    // Login and Register read the fields of the panel wired last.
                    GetInputUI(_input, eType);
                    break;
                case UIType.toggle:
                    Toggle _toggle = item as Toggle;
                    if (!_toggle.GetComponent<KeyTabCtr>())
                    {
                        _toggle.gameObject.AddComponent<KeyTabCtr>();
                    }
                    // Runs before the listener is added, so a change of isOn here does not reach
                    // ToggleManager; _save is set directly instead.
                    SetToggleValue(_toggle);
                    // Clearing old listeners stops repeated OnInit calls from stacking handlers on
                    // the same toggle.
                    _toggle.onValueChanged.RemoveAllListeners();
                    _toggle.onValueChanged.AddListener(delegate (bool a)
                    {
                        ToggleManager(_toggle);
                    });
                    break;
                case UIType.button:
                    Button _button = item as Button;
                    if (!_button.GetComponent<KeyTabCtr>())
                    {
                        _button.gameObject.AddComponent<KeyTabCtr>();
                    }
                    
                    // Same reason as for toggles: each OnInit call leaves exactly one click
                    // handler per button.
                    _button.onClick.RemoveAllListeners();
                    
                    _button.onClick.AddListener(delegate ()
                    {
                        ButtonManager(_button, eType);
                    });
                    break;
            }
                
        }
    }

    /// <summary>
    /// Only a toggle named "SavePass" has an effect; any other name is ignored.
    /// </summary>
    private void ToggleManager(Toggle tog)
    {
        
        switch (tog.name)
        {
            case "SavePass":
                if(tog.isOn)
                {
                    _save = SavePass.YES;
                }
                else
                {
                    _save = SavePass.NO;
                }
                break;
        }
    }

    /// <summary>
    /// Checks the "auto" preference for the exact string "1"; a missing key or any other value
    /// turns the toggle off and sets _save to NO.
    /// </summary>
    private void SetToggleValue(Toggle tog)
    {
        if(is_frist)
        {
            if (PlayerPrefs.HasKey("auto") && PlayerPrefs.GetString("auto") == "1")
            {
                tog.isOn = true;
                _save = SavePass.YES;
            }
            else
            {
                tog.isOn = false;
                _save = SavePass.NO;
            }
        }
        is_frist = false;
    }

    /// <summary>
    /// Dispatches on the button's GameObject name; eType is the panel type captured when the
    /// listener was added, so the same button name can act differently on each panel.
    /// </summary>
    private void ButtonManager(Button _button, EnumList.EngineType eType)
    {
        switch (_button.name)
        {
            // On the login panel this button opens the register panel; on the register panel it
            // submits the form.
            case "Register":
                if (eType == EnumList.EngineType.LOGIN)
                {
                    AppInitScript.Instance.ReportView("登录_注册", false);
                    OnTwwenEnter(registerPanel, 0.5f, eType);
                    DelKeyTacCtr(loginPanel);
                    // The state is switched before OnInit, because AddListen reads m_EngineState
                    // to choose which tab delegate to fill.
                    EnumList.m_EngineState = EnumList.EngineType.REGISTER;
                    script.loginRegister.Controller.searchSort = script.loginRegister.Controller.SearchSort.down;
                    Debug.Log("Re");
                    OnInit(registerPanel, EnumList.EngineType.REGISTER);
                }
                else
                {
                    AppInitScript.Instance.ReportView("注册_注册", false);
                    Register();

                    script.loginRegister.Controller.oldObj = null;
                }
                break;
            case "help":
                AppInitScript.Instance.ReportView("帮助", false);
                Application.OpenURL(script.common.IUrl.HelpList);
                break;
            case "Login":
                AppInitScript.Instance.ReportView("登录", false);
                LoginSet();
                break;
            // Strips the register panel's KeyTabCtr components first, then slides back and
            // re-wires the login panel.
            case "fanhui":
                DelKeyTacCtr(registerPanel);
                ReturnToLogin(eType);
                script.loginRegister.Controller.oldObj = null;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 控制界面的返回
    /// </summary>

    private void ReturnToLogin(EnumList.EngineType eType)
    {
        // Only the REGISTER type has an effect; a call with LOGIN does nothing.
        if (eType == EnumList.EngineType.REGISTER)
        {
            OnTweenExit(registerPanel, 0.5f, eType);
            
            EnumList.m_EngineState = EnumList.EngineType.LOGIN;
            script.loginRegister.Controller.searchSort = script.loginRegister.Controller.SearchSort.down;
            OnInit(loginPanel, EnumList.EngineType.LOGIN);
        }
    }
    /// <summary>
    /// 执行注册到服务器流程
    /// </summary>
    private void Register()
    {
        // The request is started only when InputLabel accepts the fields; otherwise InputLabel has
        // already shown the error tip.
        if (InputLabel())
        {
            SystemEvt.StartCoroutineAction(RegisterToServer());
        }       
    }

    /// <summary>
    /// Posts the user name, password and confirmation to IUrl.regin and reads a JSON reply with
    /// "code" and "data" members.
    /// </summary>
    IEnumerator RegisterToServer()
    {
        WWWForm mForm = new WWWForm();
        mForm.AddField("username", user.text);
        mForm.AddField("password", pass.text);
        mForm.AddField("password_confirm", Rpass.text);
        
        WWW www = new WWW(IUrl.regin, mForm);
        // Polls once per frame until the request finishes, showing the busy tip on each pass.
        while (!www.isDone)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
            CommonUtils.SetTips(true, "注册中...", true);
        }
        yield return www;
        // Nothing is parsed when the request reports an error.
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            JsonData data = json["data"];
            // Code "200" means success: after a one-second pause the register panel slides out and
            // the login panel is wired again. For any other code, "data" is shown as the message.
            if (json["code"].ToString() == "200")
            {
                CommonUtils.SetTips(true, "注册成功，返回登录", false);
                yield return new WaitForSeconds(1f);
                ReturnToLogin(EnumList.EngineType.REGISTER);
            }
            else
            {
                CommonUtils.SetTips(true, data.ToString(), false);
            }
        }
    }

    /// <summary>
    /// Passes only when all three fields are non-empty and both password entries match exactly; for
    /// example "abc" and "abc " do not match.
    /// </summary>
    private bool InputLabel()
    {
        if(user.gameObject && pass.gameObject && Rpass.gameObject && user.text != string.Empty && pass.text !=string.Empty && Rpass.text != string.Empty)
        {
            if(pass.text == Rpass.text)
            {
                return true;
            }
            else
            {
                CommonUtils.SetTips(true, "前后密码不一样", false);
                return false;
            }
        }
        else
        {
            CommonUtils.SetTips(true, "帐号/密码不能为空", false);
            return false;
        }
    }
    /// <summary>
    /// Destroys only the KeyTabCtr components; the GameObjects that carry them stay.
    /// </summary>
    private void DelKeyTacCtr(Transform trans)
    {

        KeyTabCtr[] keys = trans.GetComponentsInChildren<KeyTabCtr>();
        for (int i = 0; i < keys.Length; i++)
        {
            Destroy(keys[i].gameObject.GetComponent<KeyTabCtr>());
        }
    }
    /// <summary>
    /// 登录设置
    /// </summary>
    private void LoginSet()
    {
        // GetTrue needs a non-empty user name and password; without them the same empty-field tip
        // as in registration is shown.
        if (GetTrue())
        {
            SystemEvt.StartCoroutineAction(Login());
        }
        else
        {
            CommonUtils.SetTips(true, "帐号/密码不能为空", false);
        }
    }

    /// <summary>
    /// Unlike InputLabel, no confirmation field is needed, so this check also passes on the
    /// register panel's fields.
    /// </summary>
    private bool GetTrue()
    {
        if(user.gameObject && pass.gameObject && user.text != string.Empty && pass.text != string.Empty)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Posts the user name and password to IUrl.login, then polls per frame as RegisterToServer
    /// does.
    /// </summary>
    private IEnumerator Login()
    {
        string url = script.common.IUrl.login;
        WWWForm mForm = new WWWForm();
        mForm.AddField("username", user.text);
        mForm.AddField("password", pass.text);

        WWW www = new WWW(url, mForm);

        while (!www.isDone)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
            CommonUtils.SetTips(true, "登录中...", true);
        }
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            JsonData data = json["data"];
            // Only code "100" is handled as failure, with "data" shown as the message; every other
            // code counts as success, and "data" is taken as the token.
            if (json["code"].ToString() == "100")
            {
                CommonUtils.SetTips(true, data.ToString(), false);
            }
            else
            {
                script.loginRegister.LoginSucces.tokens = data.ToString();

                // Guards against a second completed login switching state and loading the scene
                // again once m_EngineState is already Main.
                if (EnumList.m_EngineState != EnumList.EngineType.Main)
                {
                    EnumList.m_EngineState = EnumList.EngineType.Main;
                    
                    // The keys are the fields' GameObject names, "User" and "Pass", which
                    // GetLocalValue uses to pre-fill the login panel later.
                    SaveUPass(user.name, user.text);
                    SaveUPass(pass.name, pass.text);
                    CommonUtils.SetTips(true, "登录成功", false);
                    SuccesInfo(json);
                    yield return new WaitForSeconds(0.1f);

                    // Unsubscribes before the scene load so that updateEvt no longer calls KeyCtr
                    // on this component.
                    InputEvt.updateEvt -= KeyCtr;
                    SceneManager.LoadScene("Main");
                }
            }
        }
    }

    /// <summary>
    /// With NO only "auto" is set to "0"; values saved earlier stay stored, but GetLocalValue then
    /// ignores them.
    /// </summary>
    private void SaveUPass(string key, string value)
    {
        switch (_save)
        {
            case SavePass.YES:
                PlayerPrefs.SetString(key, value);
                PlayerPrefs.SetString("auto", "1");
                break;
            case SavePass.NO:
                PlayerPrefs.SetString("auto", "0");
                break;
        }
    }

    /// <summary>
    /// uid is set only when the reply has that key; the token is written again from "data", as
    /// Login already did.
    /// </summary>
    private void SuccesInfo(JsonData json)
    {
        if (ReadJSON.ContainsKey(json, "uid"))
        {
            script.loginRegister.LoginSucces.uid = json["uid"].ToString();
        }
        script.loginRegister.LoginSucces.tokens = json["data"].ToString();
    }

    /// <summary>
    /// Fields are matched by GameObject name; any other input field is skipped and keeps its text.
    /// </summary>
    private void GetInputUI(InputField input, EnumList.EngineType eType)
    {
        switch (input.name)
        {
            case "User":
                user = input;
                input.text = GetLocalValue(input.name, eType);
                break;
            case "Pass":
                pass = input;
                input.text = GetLocalValue(input.name, eType);
                break;
            case "Rpass":
                Rpass = input;
                input.text = GetLocalValue(input.name, eType);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only the login panel is pre-filled, and only when both the key exists and "auto" is "1";
    /// register fields always start empty.
    /// </summary>
    private string GetLocalValue(string key, EnumList.EngineType eType)
    {
        if (eType == EnumList.EngineType.LOGIN)
        {
            if (PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey("auto") && PlayerPrefs.GetString("auto") == "1")
            {

                return PlayerPrefs.GetString(key);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Runs through InputEvt.updateEvt. Tab calls LoginTabCt or RegisterTabCtr, so the delegate for
    /// the current state must have been filled by AddListen.
    /// </summary>
    public void KeyCtr()
    {
        // Any frame in which Space goes down ends here, even when Tab or Enter is released in the
        // same frame.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            return;
        }

        // If the common tips window is open, Tab or Enter only closes it and goes no further.
        if(Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Tab) || Input.GetKeyUp(KeyCode.Return))
        {
            if (Singleton<UIManager>.Instance.IsPanel(PanelName.UICommonTips.ToString()))
            {
                CommInter.OnCloseWindow(PanelName.UICommonTips, true);
                return;
            }
        }
        // Tab takes priority: it moves focus and never submits, even when Enter is released in the
        // same frame.
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            if (EnumList.m_EngineState == EnumList.EngineType.LOGIN)
            {
                LoginTabCt();
            }
            else if (EnumList.m_EngineState == EnumList.EngineType.REGISTER)
            {
                RegisterTabCtr();
            }
        }
        else if ((Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)) && EnumList.m_EngineState == EnumList.EngineType.LOGIN)
        {
            
            LoginSet();
        }
        else if((Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)) && EnumList.m_EngineState == EnumList.EngineType.REGISTER)
        {
            Register();
        }

    }

    /// <summary>
    /// Only the LOGIN type slides the register panel out; the REGISTER type leaves the panels in
    /// place.
    /// </summary>
    private void MoveOut(EnumList.EngineType eType)
    {
        if (eType == EnumList.EngineType.LOGIN)
        {
            OnTweenExit(registerPanel, 0.5f, eType);
        }
    }
    
    /// <summary>
    /// Moves the panel to minus half its own width; for a width of 800 the local x ends at -400.
    /// eType is not used.
    /// </summary>
    public void OnTwwenEnter(Transform trans, float _time, EnumList.EngineType eType)
    {
        Tweener penel = trans.DOLocalMoveX(-trans.GetComponent<RectTransform>().rect.width / 2, _time);
        penel.SetEase(Ease.InOutCubic);
        // SetUpdate(true) makes the tween run independently of Time.timeScale.
        penel.SetUpdate(true);
    }

    /// <summary>
    /// Moves the panel to a local x equal to its width, so a panel 800 wide ends at x 800.
    /// </summary>
    public void OnTweenExit(Transform trans, float _time, EnumList.EngineType eType)
    {
        Tweener penel = trans.DOLocalMoveX(trans.GetComponent<RectTransform>().rect.width, _time);
        penel.SetEase(Ease.InOutCubic);
        penel.SetUpdate(true);
    }
}
