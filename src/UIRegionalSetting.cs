/*
 * Edits how a floor tile material is laid out on one object: border width, x and y offset,
 * rotation angle, alignment and the individual tile textures. Init copies the starting values from
 * UIRegionalSettingData and must run before Start. Start builds the controls, the alignment
 * dropdown and one item per tile texture, then subscribes to three messages. User edits are
 * dispatched as OnEditorWidthTile or OnEditorFloorTile messages tagged with the target object, and
 * the same messages coming back update the controls. The is_Drag flag keeps those slider updates
 * from dispatching again. A new tile texture is chosen in the material window and returns through
 * OnFloorMaterial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UIRegionalSetting : UIBase
{
    public GameObject m_topBg;
    public RectTransform m_bg;

    public Button m_closeBtn;

    public Slider widthSlider;
    public InputField widthInput;

    /// <summary>
    /// Rows for x offset, y offset and angle, in that order. Start finds a Slider and an InputField
    /// child in each row and keeps them in the parallel arrays below.
    /// </summary>
    public GameObject[] mObj;
    InputField[] mInput;
    Slider[] mSlider;

    //地砖铺法
    public GameObject SideFloorScrollPnl;
    public GameObject FloorScrollPanel;
    public GameObject m_dropDownList;       // 显示地砖铺法对应名称的GameObject
    public Text m_dropDownText;
    public GameObject m_dropDownPanel;       // 显示地砖铺法列表的GameObject

    UIRegionalSettingData mMyData;

    /// <summary>
    /// Current layout values, seeded in Init and refreshed from incoming messages.
    /// </summary>
    private float m_width;
    private float m_hight;
    private float m_x;
    private float m_y;
    private float m_angle;

    private Texture m_mainTexture;
    private List<Texture> m_texture;
    public RawImage textureSp;
    public Transform m_gridGroup;
    public GameObject m_items;
    public GameObject arg_obj;
    public GameObject m_MergePnl;
    private RawImage[] m_rawImg;
    private Enums.AlignmentType m_alignment;
    private bool m_IsShowGap;
    /// <summary>
    /// Slot of the tile texture being replaced. It is set before the material window opens and read
    /// by OnFloorMaterial.
    /// </summary>
    private int m_index;
    /// <summary>
    /// Cleared while SetAttributeData moves the sliders, so their listeners do not dispatch.
    /// </summary>
    private bool is_Drag = true;
    /// <summary>
    /// Upper bound of the border width slider.
    /// </summary>
    private int borderMax = 10;
    public List<GameObject> smallitems = new List<GameObject>();

    public override bool Init(UIData data)
    {
        m_IsNull = true;
        mMyData = data as UIRegionalSettingData;
        m_width = mMyData.m_width;
        m_hight = mMyData.m_hight;
        m_x = mMyData.m_x;
        m_y = mMyData.m_y;
        m_angle = mMyData.m_angle;
        m_mainTexture = mMyData.m_Maintexture;
        m_texture = mMyData.m_texture;
        m_alignment = mMyData.m_alignment;
        arg_obj = mMyData.m_obj;
        m_IsShowGap = mMyData.m_IsShowGap;
        // The gap row appears only when m_IsShowGap is set. When it is hidden, the panel moves up
        // 110 to close the space.
        m_topBg.SetActive(m_IsShowGap);
        if (m_IsShowGap)
        {
            m_bg.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            m_bg.localPosition = new Vector3(0, 110, 0);
        }
        return true;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // Both tile scroll panels start hidden every time the window is enabled.
        SideFloorScrollPnl.SetActive(false);
        FloorScrollPanel.SetActive(false);
    }

    private void ClickChangeTexture(int _index)
    {
        m_index = _index;
        // Opens the material picker for floor tile materials; the pick comes back as an
        // OnFloorMaterial message.
        CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(0,
            PartType.none,
            AttrType.floorTileMaterial,
            null,
            null,
            null
            ), true);
    }

    protected override void Start()
    {
        base.Start();
        m_closeBtn.onClick.AddListener(OnClose);

        widthSlider.maxValue = borderMax;
        widthSlider.minValue = 0;
        // Two characters are enough for the 0..10 range of the width slider.
        widthInput.characterLimit = 2;
        widthInput.text = m_width.ToString();
        widthSlider.value = m_width;

        widthInput.onEndEdit.AddListener(OnWidthInput);
        widthSlider.onValueChanged.AddListener(OnWidthSlider);

        int m_count = mObj.Length;
        mSlider = new Slider[m_count];
        mInput = new InputField[m_count];
        for (int i = 0; i < m_count; i++)
        {
            // Copied so each listener captures its own row index rather than the final loop value.
            int index = i;
            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            // The offsets range over 0..1000 and the angle over 0..90. Rows past the third keep
            // their slider's own range and starting value.
            if (i == 0)
            {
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
            else if (i == 2)
            {
                mSlider[i].maxValue = 90;
                mSlider[i].minValue = 0;
                mSlider[i].value = m_angle;
                mInput[i].text = m_angle.ToString();
            }

            mInput[i].characterLimit = 5;
            // Moving any slider sends all three slider values at once, whichever row changed.
            mSlider[i].onValueChanged.AddListener((float arg0) =>
            {
                if (is_Drag)
                {
                    SetAttributeSlider(index);
                }
            });
            // Ending an edit in any field normalizes and sends all three fields.
            mInput[i].onEndEdit.AddListener((string str) =>
            {
                SetAttributeInput(index);
            });

        }

        // OnDir also records the alignment in EnumList.m_IsAlignment, which every later dispatch
        // sends along.
        m_dropDownText.text = OnDir(m_alignment);
        // The alignment list is shown while the pointer is over the label and hidden when the
        // pointer leaves.
        UIEventTriggerListener.Get(m_dropDownList).onExit = OnDropExit;
        UIEventTriggerListener.Get(m_dropDownList).onEnter = OnDropEnter;

        // Includes inactive toggles. Each toggle's name carries its alignment value in the last
        // character.
        var AllToggle = m_dropDownPanel.transform.Find("gridLayoutContent").GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < AllToggle.Length; i++)
        {
            var temp = AllToggle[i];
            temp.onValueChanged.AddListener((bool val) => ToggleValChanged(val, temp.name));
        }

        if (m_mainTexture)
        {
            textureSp.texture = m_mainTexture;
        }
        // One grid item is created per texture in the list. A null texture still gets an item, but
        // no image, label or button handler.
        if (m_texture != null)
        {
            m_rawImg = new RawImage[m_texture.Count];
            int m_Count = m_texture.Count;
            smallitems.Clear();
            for (int i = 0; i < m_texture.Count; i++)
            {
                var go_floor = Instantiate(m_items, m_gridGroup);
                smallitems.Add(go_floor);
                go_floor.SetActive(true);

                if (m_texture[i])
                {
                    // Local copy so each button opens the picker for its own slot.
                    var m_index = i;
                    RawImage rawImg = go_floor.transform.GetComponent<RawImage>();

                    rawImg.texture = m_texture[i];
                    m_rawImg[i] = rawImg;
                    go_floor.transform.Find("Text").GetComponent<Text>().text = "地砖\n<size=14><color=#909090FF>原砖尺寸" + m_width + "m" + "*" + m_hight + "m " + "</color></size>";
                    go_floor.transform.Find("Btn").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        ClickChangeTexture(m_index);
                    });
                };

            }
            
        }
        // These handlers are removed again in OnDestroy.
        MessageInterface<MessageDef.OnEditorFloorTile>.msgHandler += new MessageInterface<MessageDef.OnEditorFloorTile>.MessageHandle(OnEditorFloorTile);
        MessageInterface<MessageDef.OnEditorWidthTile>.msgHandler += new MessageInterface<MessageDef.OnEditorWidthTile>.MessageHandle(OnEditorWidthTile);
        MessageInterface<MessageDef.OnFloorMaterial>.msgHandler += new MessageInterface<MessageDef.OnFloorMaterial>.MessageHandle(OnFloorMaterial);
    }

    /// <summary>
    /// Replaces the remembered slot in both the displayed image and the shared texture list, then
    /// sends the whole list with the target object in OnReMaterial. The main preview is then
    /// reloaded from the stored material info, and the item's label takes the picked material's
    /// name.
    /// </summary>
    private void OnFloorMaterial(MessageDef.OnFloorMaterial arg)
    {
        var m_RawImg = arg.arg_RawImg.texture as Texture2D;
        m_rawImg[m_index].texture = m_RawImg;
        m_texture[m_index] = m_RawImg;
        MessageInterface<MessageDef.OnReMaterial>.Dispatch(new MessageDef.OnReMaterial
        {
            arg_obj = this.arg_obj,
            arg_texture = m_texture
        });

        textureSp.texture = mMyData.m_info.MainTex;

        if (smallitems[m_index])
        {
            smallitems[m_index].transform.Find("Text").GetComponent<Text>().text = arg.name + "\n<size=14><color=#909090FF>原砖尺寸" + m_width + "m" + "*" + m_hight + "m " + "</color></size>";
        }
    }

    //回调
    private void OnEditorFloorTile(MessageDef.OnEditorFloorTile arg)
    {
        SetAttributeData(arg);
    }

    private void OnEditorWidthTile(MessageDef.OnEditorWidthTile m_widthData)
    {
        // Mirrors a width change made elsewhere into the slider and the text field.
        m_width = m_widthData.arg_width;
        widthSlider.value = m_width;
        widthInput.text = m_width.ToString();
    }

    private void SetAttributeData(MessageDef.OnEditorFloorTile m_horData)
    {
        this.m_x = m_horData.arg_x;
        this.m_y = m_horData.arg_y;
        this.m_angle = m_horData.arg_angle;
        // The flag is off so setting the slider values below does not send the message being
        // handled back out. The inputs are written after it is restored, since setting
        // InputField.text raises no end-edit event.
        is_Drag = false;
        mSlider[0].value = this.m_x;
        mSlider[1].value = this.m_y;
        mSlider[2].value = this.m_angle;
        is_Drag = true;
        mInput[0].text = this.m_x.ToString();
        mInput[1].text = this.m_y.ToString();
        mInput[2].text = this.m_angle.ToString();
    }



    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The new delegates match the ones added in Start because delegate equality compares
        // target and method.
        MessageInterface<MessageDef.OnEditorFloorTile>.msgHandler -= new MessageInterface<MessageDef.OnEditorFloorTile>.MessageHandle(OnEditorFloorTile);
        MessageInterface<MessageDef.OnEditorWidthTile>.msgHandler -= new MessageInterface<MessageDef.OnEditorWidthTile>.MessageHandle(OnEditorWidthTile);
        MessageInterface<MessageDef.OnFloorMaterial>.msgHandler -= new MessageInterface<MessageDef.OnFloorMaterial>.MessageHandle(OnFloorMaterial);
    }

    private void OnDropEnter(GameObject go)
    {
        m_dropDownPanel.SetActive(true);
    }

    private void OnDropExit(GameObject go)
    {
        m_dropDownPanel.SetActive(false);
    }

    private void ToggleValChanged(bool val, string name)
    {
        // Only the newly selected toggle acts; the deselect event from the group is ignored.
        if (val)
        {
            GetAlignDirByName(name, m_dropDownText);
            FloorAlignChangedEvtHdl();
        }
    }

    private void FloorAlignChangedEvtHdl()
    {
        // Resends the current slider values so the alignment just stored by OnDir goes out with
        // them.
        SetAttributeSlider(0);
    }

    /// <summary>
    /// 获取地砖对齐方式
    /// </summary>
    /// <param name="name"></param>
    /// <param name="m_text"></param>
    /// <returns></returns>
    private Enums.AlignmentType GetAlignDirByName(string name, Text m_text)
    {
        Enums.AlignmentType m_type = Enums.AlignmentType.LeftUp;
        // The last character of the toggle name is parsed as the alignment value, so a name ending
        // in 4 gives 4. A name that does not end in a digit makes int.Parse throw.
        int m_index = int.Parse(name.Substring(name.Length - 1));
        m_text.text = OnDir((Enums.AlignmentType)m_index);
        return m_type;
    }

    /// <summary>
    /// Maps each of the nine alignment values to its label; any other value yields an empty string.
    /// It also stores the value in EnumList.m_IsAlignment, including unmapped values.
    /// </summary>
    private string OnDir(Enums.AlignmentType m_dir)
    {
        string strAlignemtn = string.Empty;
        if (m_dir == Enums.AlignmentType.LeftUp)
        {
            strAlignemtn = "左上对齐";
        }
        else if (m_dir == Enums.AlignmentType.LeftCenter)
        {
            strAlignemtn = "左对齐";
        }
        else if (m_dir == Enums.AlignmentType.LeftBottom)
        {
            strAlignemtn = "左下对齐";
        }
        else if (m_dir == Enums.AlignmentType.CenterUp)
        {
            strAlignemtn = "上对齐";
        }
        else if (m_dir == Enums.AlignmentType.CenterCenter)
        {
            strAlignemtn = "居中对齐";
        }
        else if (m_dir == Enums.AlignmentType.CenterBottom)
        {
            strAlignemtn = "下对齐";
        }
        else if (m_dir == Enums.AlignmentType.RightUp)
        {
            strAlignemtn = "右上对齐";
        }
        else if (m_dir == Enums.AlignmentType.RightCenter)
        {
            strAlignemtn = "右对齐";
        }
        else if (m_dir == Enums.AlignmentType.RightBottom)
        {
            strAlignemtn = "右下对齐";
        }
        EnumList.m_IsAlignment = m_dir;
        return strAlignemtn;
    }


    private void OnWidthSlider(float arg0)
    {
        // The slider value is truncated to an int width, then SetAttributeSlider resends the
        // offsets and angle.
        MessageInterface<MessageDef.OnEditorWidthTile>.Dispatch(new MessageDef.OnEditorWidthTile { arg_width = (int)widthSlider.value, arg_obj = arg_obj });
        SetAttributeSlider(0);
    }
    private void OnWidthInput(string arg0)
    {
        // Clamps the typed text to the slider range first, so the parsed width is within
        // 0..borderMax. Non-numeric text falls back to the slider value.
        OnInputText(widthInput, widthSlider);
        // Typing 12 becomes 10, and 3.7 becomes 3, before this parse.
        MessageInterface<MessageDef.OnEditorWidthTile>.Dispatch(new MessageDef.OnEditorWidthTile
        {
            arg_width = int.Parse(widthInput.text),
            arg_obj = arg_obj

        });
        SetAttributeSlider(0);
    }

    //修改属性Input
    private void SetAttributeInput(int m_index)
    {
        OnInputText(mInput[0], mSlider[0]);
        OnInputText(mInput[1], mSlider[1]);
        OnInputText(mInput[2], mSlider[2]);
        MessageInterface<MessageDef.OnEditorFloorTile>.Dispatch(new MessageDef.OnEditorFloorTile
        {
            arg_ison = false,
            arg_x = int.Parse(mInput[0].text),
            arg_y = int.Parse(mInput[1].text),
            arg_angle = int.Parse(mInput[2].text),
            arg_obj = arg_obj,
            arg_alignMent = EnumList.m_IsAlignment
        });
    }

    /// <summary>
    /// Sends the three slider values truncated to ints with arg_ison true, tagged with the target
    /// object and the current alignment.
    /// </summary>
    private void SetAttributeSlider(int m_index)
    {
        MessageInterface<MessageDef.OnEditorFloorTile>.Dispatch(new MessageDef.OnEditorFloorTile
        {
            arg_ison = true,
            arg_x = (int)mSlider[0].value,
            arg_y = (int)mSlider[1].value,
            arg_angle = (int)mSlider[2].value,
            arg_obj = arg_obj,
            arg_alignMent = EnumList.m_IsAlignment

        });
    }

    /// <summary>
    /// 是否符合条件
    /// </summary>
    /// <param name="m_input"></param>
    /// <param name="m_slider"></param>
    private void OnInputText(InputField m_input, Slider m_slider)
    {
        float parsed;
        if (!float.TryParse(m_input.text, out parsed))
        {
            parsed = m_slider.value;
        }
        float value = Mathf.Clamp(parsed, m_slider.minValue, m_slider.maxValue);
        m_input.text = ((int)value).ToString();
    }

    private void OnClose()
    {
       CommInter.OnCloseWindow(PanelName.UIRegionalSetting, true);
    }
}

/// <summary>
/// Starting values for the panel, read from a material's UV info.
/// </summary>
public class UIRegionalSettingData : UIData
{
    public float m_width;
    public float m_hight;
    public float m_x;
    public float m_y;
    public float m_angle;

    public Texture m_Maintexture;
    public List<Texture> m_texture;
    public Enums.AlignmentType m_alignment;
    public GameObject m_obj;
    public MatInfoEx m_info;

    public bool m_IsShowGap;

    public UIRegionalSettingData(MatInfoEx info)
    {
        this.m_alignment = info.matUVInfo.aliType;
        this.m_width = info.matUVInfo.width;
        this.m_hight = info.matUVInfo.height;
        this.m_x = info.matUVInfo.ofstX;
        this.m_y = info.matUVInfo.ofstY;
        this.m_angle = info.matUVInfo.angle;
        this.m_Maintexture = info.MainTex;
        this.m_texture = info.texs;
        this.m_obj = info.obj;
        // Kept so OnFloorMaterial can reload the main texture from it.
        this.m_info = info;
        // The gap row is hidden only for the WuFengZhiPu program type and shown for every other
        // type.
        var m_type = info.matUVInfo.programMapType;
        if (m_type == Enums.ProgramMapType.WuFengZhiPu)
        {
            this.m_IsShowGap = false;
        }
        else
        {
            this.m_IsShowGap = true;
        }
    }
}
