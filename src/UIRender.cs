/*
 * Drives the render settings panel: its view toggles (normal, top, 360) set the render type and
 * camera state in RenderCtrl, and the light toggles set the light mode. Its camera sliders and
 * input fields stay in step with each other and move the render camera. The fast/photo toggles
 * choose a capture mode and then dispatch IsRenderPoto messages with a size. Start wires every
 * listener, then selects the normal view and resets the camera. Each handler reads or writes
 * shared static state (EnumList, RenderCtrl, TuoDongFloor), so what each action does depends on
 * values left by earlier clicks.
 */
using System;
using LitJson;
using script.common;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIRender : UIBase {
    public Button         m_CustomLightingBtn;

    public Toggle         m_norTogg;
    public Toggle         m_topTogg;
    public Toggle         m_360Togg;

    public Text           m_norText;
    public Text           m_topText;
    public Text           m_360Text;

    public Toggle         m_xuanranTogg;
    public Toggle         m_CameraTogg;

    public Text           m_xuanranText;
    public Text           m_CameraText;

    public GameObject     m_xuanranObj;
    public GameObject     m_CameraObj;

    /// <summary>
    /// The position of each toggle in this array is cast straight to EnumList.RenderLightMode, so
    /// the array order must follow the enum order.
    /// </summary>
    public Toggle[]       m_lightTogg;
    public Toggle         m_a;
    public Toggle         m_b;
    public Toggle         m_c;
    public Toggle         m_d;
    
    public Toggle         m_e;
    public Toggle         m_f;
    
    public Button         closeBtn;
    public Slider         visualHeight;
    public Slider         height;
    public InputField     heightInput;
    public Slider         angular;
    public InputField     angularInput;
    public Slider         fov;
    public InputField     fovInput;
    public Button         resetBtn;
    public Button         m_renderBtn;
    public GameObject     tipsBtn;

    /// <summary>
    /// Parallel to m_jisuPotoObj: toggle i sets capture state i and shows object i, whose child
    /// toggles then pick the size.
    /// </summary>
    public Toggle[] m_jisuPotoTogg;
    public GameObject[] m_jisuPotoObj;

    public LB_LightingProfile a;

    public UIRender() {
    }
    /// <summary>
    /// Needs no panel data; setup happens in Start.
    /// </summary>
    public override bool Init(UIData data) {
        return true;
    }

    protected override void Start() {
        base.Start();

        m_CustomLightingBtn.onClick.AddListener(OnCustomLighting);

        m_norTogg.onValueChanged.AddListener(OnNorTogg);
        m_topTogg.onValueChanged.AddListener(OnTopTogg);
        m_360Togg.onValueChanged.AddListener(On360Togg);

        m_xuanranTogg.onValueChanged.AddListener(OnXuanRanTogg);
        m_CameraTogg.onValueChanged.AddListener(OnCameraTogg);

        for (int i = 0; i < m_lightTogg.Length; i++) {
           
            // The loop variable is copied because C# for-loops share one variable across
            // iterations; capturing i directly would give every listener the final value.
            int m_index = i;

            m_lightTogg[i].onValueChanged.AddListener((bool ison) => {
                SetLight(m_index,ison);
            });
        }
        
        // Setting isOn fires onValueChanged only when the value changes, so OnNorTogg is also
        // called directly to apply the normal view even if the toggle was already on.
        m_norTogg.isOn = true;
        OnNorTogg(true);

        closeBtn.onClick.AddListener(OnClose);
        m_renderBtn.onClick.AddListener(OnRender);
 
        OnCameraInit();

        Message_Deal.OnTips(tipsBtn,new Vector3(20,0,0),"极速渲染速度更快");

        for(int i = 0;i < m_jisuPotoTogg.Length;i++){
            
            int m_index=i;
            
            // Turning a toggle off does nothing here, so its object stays visible; only switching
            // on changes the state.
            m_jisuPotoTogg[i].onValueChanged.AddListener((bool _ison)=>{
                if(_ison){
                EnumList.mIsPotoState = (EnumList.IsPotoState)m_index;
                m_jisuPotoObj[m_index].SetActive(true);
                } 
            });
         }

        for(int z = 0;z < m_jisuPotoObj.Length;z++){ 
            Transform trans = m_jisuPotoObj[z].transform;
            int childCount = trans.childCount;
      
            for (int i = 0; i < childCount; i++)
            {
                int m_id = i;
                // The child index becomes the size enum, read as IsJiSuSize when the current state
                // is jisu and as IsPotoSize otherwise; e.g. the third child sends size value 2.
                // The state is read at click time, not when the listener is added.
                trans.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((bool _ison)=>{
                    if(_ison){
                        if(EnumList.mIsPotoState == EnumList.IsPotoState.jisu){
                        MessageInterface<MessageDef.IsRenderPoto>.Dispatch(new MessageDef.IsRenderPoto(){arg_potoState = EnumList.mIsPotoState,arg_jisuSize=(EnumList.IsJiSuSize)m_id});
                        }else{
                        MessageInterface<MessageDef.IsRenderPoto>.Dispatch(new MessageDef.IsRenderPoto(){arg_potoState = EnumList.mIsPotoState,arg_potoSize=(EnumList.IsPotoSize)m_id});
                        }
                    }
                });
            }
        }
    }

    void OnCustomLighting()
    {
        CommInter.OnOpenWindow(PanelName.UICustomLightSource);
    }

    void OnJisuTogg(){
        
    }
    private void M_a(bool a)
    {
        Debug.LogError("天空盒子切换成功");
    }

    /// <summary>
    /// Clears the floor flag, then starts a render only when none is running; a click during a
    /// render only writes a log line.
    /// </summary>
    void OnRender() {
        TuoDongFloor._isRender = false;
        if (!RenderCtrl.isRendeding) {
            RenderSet.Rendering();
        } else {
            CommonUtils.SetLog("正在渲染");
        }
    }
    
    void OnClose() {
        TuoDongFloor._isRender = false;
        RenderSet.CloseRenderPanel();
    }
    
    /// <summary>
    /// Only the toggle turning on applies its mode; the custom mode also opens the lighting window.
    /// </summary>
    void SetLight(int m_index, bool ison) {

        Debug.Log(ison);

        if (ison) {
            EnumList._renderLightMode   = (EnumList.RenderLightMode)m_index;

            if(EnumList._renderLightMode == EnumList.RenderLightMode.custom)
            {
                 CommInter.OnOpenWindow(PanelName.UILlighting);
            }

        }
    }

    #region 切换相机和鼠标
    
    void OnCameraTogg(bool m_ison) {
        m_CameraText.color = CommonUtils.GetColor(m_ison, CommonUtils.SetColorType.SetWhite_Black);
    }
        
    void OnXuanRanTogg(bool m_ison) {
        m_xuanranText.color = CommonUtils.GetColor(m_ison, CommonUtils.SetColorType.SetWhite_Black);
        OnIsXuanran(m_ison);
    }
    #endregion    

    #region 切换角度
    /// <summary>
    /// The render type is set before m_xuanranTogg is switched on, because that switch runs
    /// OnIsXuanran, which reads the type to decide whether to hide the angle and FOV rows.
    /// </summary>
    void On360Togg(bool m_ison) {
        OnBtn(m_ison, m_360Text, m_360Togg);
        if (m_ison) {
            RenderCtrl.cam360.enabled = true;
            RenderCtrl._renderType = Enums.RenderType.VR;
            m_xuanranTogg.isOn        = true;
        }
    }

    void OnTopTogg(bool m_ison) {
        OnBtn(m_ison, m_topText, m_topTogg);
        if (m_ison) {
            RenderCtrl.cam360.enabled = false;
            RenderCtrl._renderType = Enums.RenderType.Top;
            m_xuanranTogg.isOn        = true;
        }
    }

    void OnNorTogg(bool m_ison) {
        OnBtn(m_ison, m_norText, m_norTogg);
        if (m_ison) {
            RenderCtrl.cam360.enabled = false;
            RenderCtrl._renderType = Enums.RenderType.Normal;
            m_xuanranTogg.isOn        = true;
        }
    }

    /// <summary>
    /// The toggle's own image gets the SetBlue_Plain colour for the current state, while its "isOn"
    /// child image and the label get the SetBlue_White colour for the opposite state; a child named
    /// "isOn" must exist.
    /// </summary>
    void OnBtn(bool m_ison, Text m_text, Toggle m_togg) {
        Image m_isOn     = m_togg.GetComponent<Image>();
        Image m_btnImage = m_togg.transform.Find("isOn").GetComponent<Image>();

        Color m_col1 = CommonUtils.GetColor(m_ison, CommonUtils.SetColorType.SetBlue_Plain);
        Color m_col2 = CommonUtils.GetColor(!m_ison, CommonUtils.SetColorType.SetBlue_White);

        m_btnImage.color = m_col2;
        m_text.color     = m_col2;
        m_isOn.color     = m_col1;
    }

    /// <summary>
    /// Shows the render panel or the camera panel, never both. The angle and FOV rows are hidden
    /// for the 360 view.
    /// </summary>
    void OnIsXuanran(bool m_ison) {
        m_xuanranObj.SetActive(m_ison);
        m_CameraObj.SetActive(!m_ison);
        
        //如果切换为全景，则不显示角度和视野
        if (RenderCtrl._renderType == Enums.RenderType.VR) {
            angularInput.transform.parent.gameObject.SetActive(false);
            fovInput.transform.parent.gameObject.SetActive(false);
        } else {
            angularInput.transform.parent.gameObject.SetActive(true);
            fovInput.transform.parent.gameObject.SetActive(true);
        }
    }

    #region Camera Transform
    /// <summary>
    /// The ranges keep the camera between 0.2 and 2.6 high, pitch within ±89 degrees so it never
    /// flips over vertical, and FOV within 18–85. They must be set before CameraInit so the reset
    /// values are not clamped against default ranges.
    /// </summary>
    void OnCameraInit() {
        height.maxValue  = 2.6f;
        height.minValue  = 0.2f;
        angular.maxValue = 89f;
        angular.minValue = -89f;
        fov.maxValue     = 85;
        fov.minValue     = 18;

        CameraInit();

        // visualHeight is the slider that moves the camera: it mirrors its value into height and
        // the text field, and replaces only the y of the camera position.
        visualHeight.onValueChanged.AddListener((float f) => {
            height.value   = f;
            heightInput.text = f.ToString("F2");
            Vector3 m_pos = RenderCtrl.rendCamera.transform.position;
            m_pos.y                                 = f;
            RenderCtrl.rendCamera.transform.position = m_pos;
        });
        // The two height sliders feed each other. The loop stops because a Unity Slider raises
        // onValueChanged only when its value actually changes.
        height.onValueChanged.AddListener((float f) => {
            visualHeight.value = f;
        });
        // Convert.ToSingle throws on text that is not a number, and the input fields have no other
        // parsing.
        heightInput.onEndEdit.AddListener((string h) => {
            visualHeight.value = Convert.ToSingle(h);
        });
        // Replaces only the pitch (x euler) of the local rotation and keeps yaw and roll; e.g. 30
        // tilts the camera 30 degrees about its local x axis.
        angular.onValueChanged.AddListener((float ang) => {
            angularInput.text = ang.ToString("F2");
            
            Quaternion m_angluar = RenderCtrl.rendCamera.transform.localRotation;
            Vector3 m_euler = m_angluar.eulerAngles;
            m_euler.x = ang;
            RenderCtrl.rendCamera.transform.localRotation = Quaternion.Euler(m_euler);
        });
        angularInput.onEndEdit.AddListener((string ang) => {
            angular.value = Convert.ToSingle(ang);
        });
        fov.onValueChanged.AddListener((float f) => {
            fovInput.text = f.ToString("F2");
            RenderCtrl.rendCamera.fieldOfView       = f;
        });
        fovInput.onEndEdit.AddListener((string f) => {
            fov.value = Convert.ToSingle(f);
        });
        resetBtn.onClick.AddListener(() => {
            CameraInit();
        });
    }

    /// <summary>
    /// Setting the slider values runs the handlers above, which move the camera and write
    /// two-decimal text such as "1.00".
    /// </summary>
    void CameraInit() {
        visualHeight.value = 1;
        height.value = 1;
        angular.value    = 0;
        fov.value        = 60;
        // Written after the sliders so the fields show plain values ("1", "0", "60") instead of
        // the handlers' formatted text.
        heightInput.text   = "1";
        angularInput.text  = "0";
        fovInput.text      = "60";
    }
    #endregion
    #endregion
}
