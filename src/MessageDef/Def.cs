/*
 * Declares the payload classes that edit and attribute messages carry, plus shared plumbing: a
 * typed static event bus, a lazy singleton and a base class for UI panels. A sender fills a
 * payload and calls MessageInterface<T>.Dispatch, and every handler subscribed for that exact T
 * runs at once on the caller's stack. UIBase panels are closed by their GameObject name, which
 * must match a PanelName member.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YiGuiSystem;
using Zenrovik.EditPloy;

namespace MessageDef
{
    public class OnEditHandle
    {
        public PartType type;
        public GameObject arg_obj;
        public AnZhuangPosition arg_position;
        public Texture2D arg_rawImg;
        public int arg_angle;
        public Vector2 arg_dist;
        public int arg_id;
        public EditHandleType arg_type;
    }
    public class OnEditorAttribute
    {
        public bool arg_ison;
        public float width, depth, hight, angle;
        public Vector2 arg_width, arg_depth, arg_hight;
        public bool arg_onLock;
        /// <summary>
        /// Defaults to -1 rather than 0 when a sender leaves it unset.
        /// </summary>
        public float offground = -1;
    }
    public class ParaAttr
    {
        /// <summary>
        /// Holds one ParaName per AdvParameters key; Add throws on a key already present, while
        /// assigning by index replaces the entry.
        /// </summary>
        public Dictionary<AdvParameters, ParaName> attrDic = new Dictionary<AdvParameters, ParaName>();
    }
    public class ParaName
    {
        public AdvParameters arg_parame;
        public Vector2 arg_IntervalValue;
        public bool arg_onLock;
        public int arg_value = -1;
        public int arg_index;
        public bool arg_flag;
    }
    public class OnOffground
    {
        public float offground;
    }
    public class OnYZAttribute
    {
        public GameObject curObj_;
        public bool arg_ison;
        public float width;
        public float depth;
        public float hight;
        public float angle;
        public float offground;
        public Vector2 arg_width, arg_depth, arg_hight, arg_offground;
        public bool arg_onLock;
    }
    public class OnEditorYiZhuangModel
    {
        public GameObject arg_obj;
        public float arg_Scale_x;
        public float arg_Scale_y;
    }
    public class OnEditorYiZhuangTile
    {
        public GameObject arg_obj;
        public float arg_x;
        public float arg_y;
        public float arg_angle;
        public float arg_width;
        public float arg_high;
        public Mesh arg_Smesh;
        public float arg_Sangle;
        public float arg_Swidth;
        public float arg_Shigh;
        public bool arg_ison;
    }
    public class OnEditorFloorTile
    {
        public GameObject arg_obj;
        public float arg_x;
        public float arg_y;
        public float arg_angle;
        public bool arg_ison;
        public Enums.AlignmentType arg_alignMent;
    }
    public class OnEditorWidthTile
    {
        public GameObject arg_obj;
        public float arg_width;
    }
    public class OnAttr
    {
        public bool arg_ison;
        public List<OnAttrData> arg_AttrData;
        public AttrNameType arg_type;
    }

    public class OnAttrData
    {
        public bool arg_onLock;
        public float arg_value;
        public float arg_maxValue;
        public float arg_minValue;
    }

    public class OnLineAttribute
    {
        public CommIngType arg_type;
        public LineAttribute arg_LineAttr;
        public bool arg_ison;
        public string arg_value;
        public Vector2 arg_SectionValue;
        public bool arg_onLock;
    }

    public class VariablesData
    {
        public SystemVariables arg_Data;
        public float arg_maxValue;
        public float arg_minValue;
        public float arg_value;
    }
    public class OnSystemVariables
    {
        public List<VariablesData> arg_SystemData;
    }

    public class CustomVariablesData
    {
        public CustomVariables arg_Data;
        public float arg_maxValue;
        public float arg_minValue;
        public float arg_value;
    }
    public class OnCustomVariables
    {
        public List<CustomVariablesData> arg_CustommData;
    }
}
/// <summary>
/// Each closed type, such as MessageInterface&lt;OnAttr&gt;, has its own static event, so handlers
/// only see messages of the payload type they subscribed to. Handlers run synchronously in
/// subscription order, and one that throws stops the rest.
/// </summary>
public class MessageInterface <T> {
    public delegate void MessageHandle(T arg);
    public static event MessageHandle msgHandler;
    public static void Dispatch(T arg)
    {
        // With no subscribers, a dispatch is silently dropped.
        if (msgHandler != null)
        {
            msgHandler(arg);
        }
    }
    /// <summary>
    /// Sends a message that carries nothing (its default value).
    /// </summary>
    public static void Dispatch()
    {
        // Handlers get null for a class payload and the zero value for a struct.
        Dispatch(default(T));
    }
}
/// <summary>
/// _instance is static per closed type, so each T has one shared object, built with its
/// parameterless constructor on the first read of Instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
    protected static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    } 

    /// <summary>
    /// Clears only the shared slot: references already taken keep the old object, and the next read
    /// of Instance builds a new one.
    /// </summary>
    public virtual void Release()
    {
        _instance = null;
    }
}
public abstract class UIBase : MonoBehaviour
{

    public bool m_IsNull;
    public bool needBaseWindow;
    public bool m_closeFlag = true;
    public Button mCloseBtn;
    private Transform _selfTrans;
    /// <summary>
    /// Caches base.transform on first use. Because this property hides rather than overrides, code
    /// that holds the panel as a Component or MonoBehaviour reads Unity's property instead.
    /// </summary>
    public new Transform transform
    {
        get
        {
            if (_selfTrans == null)
            {
                _selfTrans = base.transform;
            }
            return _selfTrans;
        }
    }
    private GameObject _selfGameobejct;
    public new GameObject gameObject
    {
        get
        {
            if (_selfGameobejct == null)
            {
                _selfGameobejct = base.gameObject;
            }
            return _selfGameobejct;
        }
    }
    public abstract bool Init(UIData data);
    /// <summary>
    /// Subclasses that override Start must call base.Start, or the close button and the mNull
    /// subscription are never wired.
    /// </summary>
    protected virtual void Start()
    {
        if (mCloseBtn != null)
        {
            mCloseBtn.onClick.AddListener(Close);
        }
        if (m_IsNull)
        {
            // OnDestroy unsubscribes under the same flag, so m_IsNull must not change while the
            // panel lives, or the handler stays registered.
            InputEvt.mNull += OnNull;
        }
    }

    public virtual void Close()
    {
        // Enum.Parse throws ArgumentException when the GameObject name is not a PanelName member,
        // so renaming a panel object breaks closing.
        CommInter.OnCloseWindow((PanelName)Enum.Parse(typeof(PanelName), name), m_closeFlag);
    }

    /// <summary>
    /// This method is not virtual and calls OnCloseWindow directly, so an override of Close does
    /// not change what an mNull event does.
    /// </summary>
    void OnNull()
    {
        CommInter.OnCloseWindow((PanelName)Enum.Parse(typeof(PanelName), name), m_closeFlag);
    }

    protected virtual void OnEnable()
    {
    }
    protected virtual void OnDestroy()
    {
        if (m_IsNull)
        {
            InputEvt.mNull -= OnNull;
        }
    }

    public virtual void OnClickEvent(GameObject arg)
    {

    }
}

public class UIData
{
    public virtual void OnGetServerData(byte[] data)
    {

    }
}
