/*
 * Edits how a material sits on a target object. Offset sliders and fields, a rotation slider,
 * width and height fields, and x and y scale controls each send their values through
 * MessageInterface, along with the object taken from UILineSectionData. The panel also listens for
 * the tile message it sends and writes incoming offsets back into its controls. It relays
 * material-change messages as notifications tagged with its object. Init must run before Start,
 * and OnDestroy removes both handlers that Start adds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class UILineSection: UIBase
{
    public Button m_closeBtn;

    public RawImage m_Img;

    public InputField m_lengthInput;

    public InputField m_widthInput;

    public GameObject m_angleObj;
    public GameObject m_transverseObj;
    public GameObject m_longitudinalObj;

    public GameObject m_angleMatObj;
    public GameObject m_transverseMatObj;
    public GameObject m_longitudinalMatObj;

    public InputField m_widthMatInput;

    public InputField m_heightMatInput;

    public UIStyleCotent m_content;

	public Button m_LARMirrorsbtn;
	public Button m_UADFMirrorsBtn;

    public Button m_defaultBtn;
    public Button m_defaultMatBtn;

	public Toggle m_TwoStagelightTogg;

    private UILineSectionData mMyData;

    private CommIngType m_type;
    /// <summary>
    /// Start sets this from m_type: 272 for cell_DecoratingLine or yz_DecoratingLine, 273 for
    /// cell_dingjiaoxian, and 271 for yz_KickingLine; any other type leaves it at 0.
    /// </summary>
    private int m_id;

    private GameObject arg_obj;
    private List<Texture> m_texture;

    /// <summary>
    /// Each entry needs children named "Slider" and "InputField". Entry 0 drives the x offset and
    /// entry 1 the y offset, and the dispatch methods read both by index, so at least two entries
    /// are required.
    /// </summary>
    public GameObject[] mObj;

    private Slider[] mSlider;

    private InputField[] mInput;

    private float m_width;
    private float m_hight;

    private float m_x;
    private float m_y;
    private float m_angle;

    private float m_Scale_x;
    private float m_Scale_y;

    private Texture m_mainTexture;

    private bool m_IsShowGap;


    public Slider mRoateSlider_M;

    public Slider mRoateSlider_L;

    public InputField mInputField_M_W;
    public InputField mInputField_M_H;



    private Slider ScaleSlider_X;
    private Slider ScaleSlider_Y;



    private InputField ScaleInputField_X;
    private InputField ScaleInputField_Y;



    /// <summary>
    /// The object's main texture width and height and its mesh, as they were when Start ran; every
    /// tile message sent carries them beside the edited values.
    /// </summary>
    private float Start_M_W;
    private float Start_M_H;
    private Mesh Start_M_Mesh;
    /// <summary>
    /// Gates the offset slider listeners: while false, moving those sliders sends nothing.
    /// </summary>
    private  bool  is_Drag = true;

    /// <summary>
    /// Copies the panel state out of the data object and puts the profile texture from m_info
    /// straight into the preview image.
    /// </summary>
    public override bool Init(UIData data)
    {
        m_IsNull = true;
        mMyData = data as UILineSectionData;
        m_type = mMyData.m_type;
        arg_obj = mMyData.m_obj;

        m_Img.texture = mMyData.m_info.profileTex;
        m_width = mMyData.m_width;
        m_hight = mMyData.m_hight;
        m_x = mMyData.m_x;
        m_y = mMyData.m_y;
        m_Scale_x = mMyData.m_Scale_x;
        m_Scale_y = mMyData.m_Scale_y;
        m_angle = mMyData.m_angle;
        m_mainTexture = mMyData.m_Maintexture;
        m_texture = mMyData.m_texture;
        m_IsShowGap = mMyData.m_IsShowGap;
        return true;
    }


    protected override void Start()
    {
        base.Start();

        UIStyleCotent content = m_content.GetComponent<UIStyleCotent>();

        m_content.btn.onClick.AddListener(() =>
        {
            CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(0, PartType.none, AttrType.material, m_content.img), true);
        });

        if (m_type == CommIngType.cell_DecoratingLine || m_type == CommIngType.yz_DecoratingLine)
        {
            m_id = 272;
        }
        else if (m_type == CommIngType.cell_dingjiaoxian)
        {
            m_id = 273;
        }
        else if (m_type == CommIngType.yz_KickingLine)
        {
            m_id = 271;
        }

        m_closeBtn.onClick.AddListener(OnClose);
        
        // Paired with the removal in OnDestroy.
        MessageInterface<MessageDef.OnMatModif>.msgHandler += OnMatModif_Mess;

        m_texture = new List<Texture>();

        // The starting mesh and texture size are read from arg_obj here, before any edit. This
        // needs arg_obj to have a MeshFilter and a MeshRenderer whose material has a main texture.
        Start_M_Mesh = arg_obj.GetComponent<MeshFilter>().mesh;

        int L = mObj.Length;
        mSlider = new Slider[L];
        mInput = new InputField[L];

        for (int i = 0; i < L; i++)
        {
            // Copied on each pass so every listener sends its own index rather than the loop's
            // final value.
            var index = i;

            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            if (i == 0)
            {
                // Range and value are set before the listeners are added below, so filling in the
                // starting offsets sends no message.
                mSlider[i].maxValue = 1000;
                mSlider[i].minValue = 0;
                mSlider[i].value = m_x;
                mInput[i].text = m_x.ToString();
            }
            else if (i == 1)
            {
                mSlider[i].maxValue = 1000;
                mSlider[i].minValue = 0;
                mSlider[i].value = m_y;
                mInput[i].text = m_y.ToString();
            }

            mSlider[i].onValueChanged.AddListener((float arg0) => {
                if (is_Drag) { 
                SetAttributeSlider(index);
                }
            });

            mInput[i].onEndEdit.AddListener((string str) => { 

                SetAttributeInput(index);
            
            });
        }


        mRoateSlider_M.maxValue = 360;
        mRoateSlider_M.minValue = 0;
        mRoateSlider_M.value = m_angle;

        mRoateSlider_M.onValueChanged.AddListener((float arg0) =>
        {
            SetAttributeSlider(0);
        });

        // The texture's pixel size when the panel opens. The width and height fields start with
        // these same numbers, and editing either field sends the full tile message.
        Start_M_W = arg_obj.GetComponent<MeshRenderer>().material.mainTexture.width;
        Start_M_H = arg_obj.GetComponent<MeshRenderer>().material.mainTexture.height;

        mInputField_M_W.text = arg_obj.GetComponent<MeshRenderer>().material.mainTexture.width.ToString();
        mInputField_M_H.text = arg_obj.GetComponent<MeshRenderer>().material.mainTexture.height.ToString();


        mInputField_M_H.onEndEdit.AddListener((string arg0) => {
            SetAttributeSlider(0);
        });

        mInputField_M_W.onEndEdit.AddListener((string arg0) => {

            SetAttributeSlider(0);

        });


        // Relies on child order: child 0 must be the Slider and child 1 the InputField. Scale runs
        // from 0 to 10.
        ScaleSlider_X = m_transverseObj.transform.GetChild(0).GetComponent<Slider>();
        ScaleInputField_X = m_transverseObj.transform.GetChild(1).GetComponent<InputField>();
        ScaleSlider_X.maxValue = 10;
        ScaleSlider_X.minValue = 0;

        ScaleSlider_X.onValueChanged.AddListener((float arg0) =>
        {
            ScaleSlider_XChange();
        });
        ScaleInputField_X.onEndEdit.AddListener((string str) => {

            ScaleInputField_XChange();

        });



        ScaleSlider_Y = m_longitudinalObj.transform.GetChild(0).GetComponent<Slider>();
        ScaleInputField_Y = m_longitudinalObj.transform.GetChild(1).GetComponent<InputField>();
        ScaleSlider_Y.maxValue = 10;
        ScaleSlider_Y.minValue = 0;

        ScaleSlider_Y.onValueChanged.AddListener((float arg0) =>
        {
            ScaleSlider_YChange();
        });
        ScaleInputField_Y.onEndEdit.AddListener((string str) => {

            ScaleInputField_YChange();

        });


        MessageInterface<MessageDef.OnEditorYiZhuangTile>.msgHandler += OnEditorYiZhuangTile;



    }

    /// <summary>
    /// Shows the slider value as a whole number but sends the unrounded value, and fills in only
    /// the x scale of the model message. For example, at 2.7 the field reads 2 while 2.7 is sent.
    /// </summary>
    private void ScaleSlider_XChange()
    {
        ScaleInputField_X.text = ((int)(ScaleSlider_X.value)).ToString();
        MessageInterface<MessageDef.OnEditorYiZhuangModel>.Dispatch(new MessageDef.OnEditorYiZhuangModel() {

       arg_Scale_x = ScaleSlider_X.value,
            arg_obj=arg_obj
           
        });
    }
    /// <summary>
    /// int.Parse throws on empty or non-integer text. Setting the slider raises onValueChanged when
    /// the value changes, which runs ScaleSlider_XChange and sends one message; the dispatch below
    /// then sends the parsed number again.
    /// </summary>
    private void ScaleInputField_XChange()
    {

        ScaleSlider_X.value = (int.Parse(ScaleInputField_X.text));
        MessageInterface<MessageDef.OnEditorYiZhuangModel>.Dispatch(new MessageDef.OnEditorYiZhuangModel()
        {

            arg_Scale_x =int.Parse( ScaleInputField_X.text),
            arg_obj = arg_obj

        });
    }

    private void ScaleSlider_YChange()
    {
        ScaleInputField_Y.text = ((int)(ScaleSlider_Y.value)).ToString();

        MessageInterface<MessageDef.OnEditorYiZhuangModel>.Dispatch(new MessageDef.OnEditorYiZhuangModel()
        {

            arg_Scale_y = ScaleSlider_Y.value,
            arg_obj = arg_obj

        });
    }
    /// <summary>
    /// Mirrors ScaleInputField_XChange for y, including the extra message sent through the slider
    /// listener.
    /// </summary>
    private void ScaleInputField_YChange()
    {

        ScaleSlider_Y.value = (int.Parse(ScaleInputField_Y.text));

        MessageInterface<MessageDef.OnEditorYiZhuangModel>.Dispatch(new MessageDef.OnEditorYiZhuangModel()
        {

            arg_Scale_y = int.Parse(ScaleInputField_Y.text),
            arg_obj = arg_obj

        });
    }
    /// <summary>
    /// The panel both sends and receives OnEditorYiZhuangTile, so any such message, whoever sends
    /// it, is written into the offset controls.
    /// </summary>
    private void OnEditorYiZhuangTile(MessageDef.OnEditorYiZhuangTile arg)
    {
        SetAttributeData(arg);
    }

    /// <summary>
    /// Sends the whole current state with arg_ison true, whichever control changed. Offsets and
    /// angle are cut to int, and width and height are parsed from their fields, so text such as
    /// "12.5" there makes int.Parse throw before anything is sent.
    /// </summary>
    private void SetAttributeSlider(int m_index)
    {
        MessageInterface<MessageDef.OnEditorYiZhuangTile>.Dispatch(new MessageDef.OnEditorYiZhuangTile()
        {
            arg_ison = true,
            arg_x = (int)mSlider[0].value,
            arg_y = (int)mSlider[1].value,
            arg_angle = (int)(mRoateSlider_M.value),
            arg_high =int.Parse(mInputField_M_H.text),
            arg_width =int.Parse(mInputField_M_W.text),
            arg_Smesh = Start_M_Mesh,
            arg_Swidth = Start_M_W,
            arg_Shigh = Start_M_H,
            arg_obj = arg_obj
        });

    }

    /// <summary>
    /// Clamps both offset fields to their slider ranges, then sends only x and y with arg_ison
    /// false. Angle, width and height are not filled in, and the sliders are not moved here.
    /// </summary>
    private void SetAttributeInput(int m_index)
    {
        OnInputText(mInput[0], mSlider[0]);
        OnInputText(mInput[1], mSlider[1]);

        MessageInterface<MessageDef.OnEditorYiZhuangTile>.Dispatch(new MessageDef.OnEditorYiZhuangTile()
        {
            arg_ison = false,
            arg_x = int.Parse(mInput[0].text),
            arg_y = int.Parse(mInput[1].text),
            arg_Smesh = Start_M_Mesh,
            arg_Swidth = Start_M_W,
            arg_Shigh = Start_M_H,
            arg_obj = arg_obj
        });

    }

    /// <summary>
    /// Writing the sliders raises onValueChanged only when a value actually changes. While is_Drag
    /// is set, such a change sends a new tile message; a message that carries the offsets already
    /// shown stops there. The angle is kept in m_angle, but no control is updated with it.
    /// </summary>
    private void SetAttributeData(MessageDef.OnEditorYiZhuangTile m_horData)
    {
        m_x = m_horData.arg_x;
        m_y = m_horData.arg_y;
        m_angle = m_horData.arg_angle;

        mSlider[0].value = m_x;
        mSlider[1].value = m_y;

        mInput[0].text = m_x.ToString();
        mInput[1].text = m_y.ToString();

    }


    /// <summary>
    /// Rewrites the field with its integer value clamped to the slider's range. For example, "1500"
    /// becomes "1000" and "-5" becomes "0"; empty or non-integer text makes int.Parse throw.
    /// </summary>
    private void OnInputText(InputField m_input, Slider m_slider)
    {

        var data = Mathf.Clamp(int.Parse(m_input.text), m_slider.minValue, m_slider.maxValue);
        m_input.text = ((int)(data)).ToString();
    }

    /// <summary>
    /// Relays a material change as OnNotifyMatModif and adds this panel's target object to the
    /// texture and material id it received.
    /// </summary>
    private void OnMatModif_Mess(MessageDef.OnMatModif arg)
    {
        MessageInterface<MessageDef.OnNotifyMatModif>.Dispatch(new MessageDef.OnNotifyMatModif() { arg_obj = arg_obj, arg_texture = arg.arg_texture, arg_matID = arg.arg_matID });
    }

    /// <summary>
    /// Removes the two message handlers that Start added, so the handler lists reached through the
    /// MessageInterface type no longer refer to this panel.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnMatModif>.msgHandler -= OnMatModif_Mess;
        MessageInterface<MessageDef.OnEditorYiZhuangTile>.msgHandler -= OnEditorYiZhuangTile;


    }

    private void OnClose()
    {
         CommInter.OnCloseWindow(PanelName.UILineSection, true);
    }

}



/// <summary>
/// The constructor fills every field except m_angle and m_IsShowGap, so these stay 0 and false
/// unless the caller sets them before the panel's Init reads them.
/// </summary>
public class UILineSectionData : UIData
{
    public float m_width;
    public float m_hight;

    public float m_x;
    public float m_y;
    public float m_angle;

    public float m_Scale_x;
    public float m_Scale_y;

    public Texture m_Maintexture;

    public List<Texture> m_texture;

    public bool m_IsShowGap;

     public CommIngType m_type;

     public GameObject m_obj;

     public MatInfoEx m_info;

    /// <summary>
    /// _info must not be null, because its matUVInfo is read at once. _obj may be left null here,
    /// but UILineSection.Start reads components from it.
    /// </summary>
    public UILineSectionData(MatInfoEx _info,CommIngType _type, GameObject _obj = null)
    {
         m_type = _type;
         m_obj = _obj;
        m_info = _info;
        m_width = _info.matUVInfo.width;
        m_hight = _info.matUVInfo.height;
        m_x = _info.matUVInfo.ofstX;
        m_y = _info.matUVInfo.ofstY;
        m_Maintexture = _info.MainTex;
        m_texture = _info.texs;
        m_info = _info;
        m_Scale_x = _info.Scale_x;
        m_Scale_y = _info.Scale_y;
    }
}
