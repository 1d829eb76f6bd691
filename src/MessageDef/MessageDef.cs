/*
 * Message payloads: each struct carries the values one event needs, mostly in public fields
 * prefixed arg_, and the empty ones signal an event that has no data. Beside them sit enums for
 * advanced cabinet parameters, side states and thicknesses, line attributes and edit actions.
 * Because the payloads are structs, a copy of one duplicates its fields, but array, list, JsonData
 * and Unity object fields still point at the same instances. IsCleanYGSearch alone is declared as
 * a class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace MessageDef
{
    /// <summary>
    /// None is 0, so an unset field reads as no parameter, and the rest run from 1 to 18. SideState
    /// and CushionStructure are also the names of enums below, so the members are written
    /// AdvParameters.SideState and AdvParameters.CushionStructure.
    /// </summary>
    public enum AdvParameters
    {
        None,
        SideState,
        AdjustInLeftSide,
        AdjustInRightSide,
        LowerCabinetHeight,
        TopSealHeight,
        CushionStructure,
        CushionHeight,
        LeftColumn,
        RightColumn,
        BothAvoidFootHeight,
        BothAvoidFootDepth,
        BothSidesAvoidFoot,
        TopCabHeight,
        KickingHeight,
        AngularLine,
        Backplane,
        CornorCutWidth,
        CornorCutDepth
    }

    public struct ChangeAdvAttr
    {
        public bool arg_ison;
        public ParaAttr arg_attr;
    }

    public struct Create_NewDrawInput
    {
        /// <summary>
        /// Both arrays are reference types, so a copy of this struct shares the same Text and
        /// string arrays with the sender.
        /// </summary>
        public bool arg_ison;
        public int arg_count;
        public Text[] arg_texts;
        public string[] arg_values;
    }

    public enum CushionStructure
    {
        /// <summary>
        /// NonAdjustable is 0, the value of an unset field.
        /// </summary>
        NonAdjustable,
        Adjustable
    }

    public enum EditHandleType
    {
        /// <summary>
        /// none is 0, the value of an unset field.
        /// </summary>
        none,
        delete,
        editor,
        add
    }

    public struct EndDestroyObj
    {
        public int arg_index;
    }

    public struct IsArgData
    {
        /// <summary>
        /// JsonData is a LitJson reference type, so the receiver gets the same parsed tree the
        /// sender built.
        /// </summary>
        public JsonData arg_jsonData;
    }

    public struct IsBrand
    {
        public string arg_id;
    }

    /// <summary>
    /// Sent when the tool buttons' interactable state may have changed, so hover colours refresh.
    /// </summary>
    public struct IsBtnInter
    {
    }

    public struct IsCommTexture
    {
        public CommIngType arg_Type;
        public Texture arg_texture;
        public string arg_id;
        public JsonData arg_jsondata;
    }

    public struct IsConvexValue
    {
        public ConvexType arg_type;
        public string arg_value;
        public GameObject arg_obj;
    }

    public struct IsData
    {
        /// <summary>
        /// arg_str is an array, so like arg_Data it is shared by reference with the sender.
        /// </summary>
        public EnumList.OnGoodsClass arg_type;
        public JsonData arg_Data;
        public string[] arg_str;
    }

    public struct IsDataInterface
    {
        public OnDataInterface arg_type;
        public JsonData arg_Data;
    }

    public struct IsModel
    {
        public GameObject arg_obj;
    }

    public struct IsOnlyTexture
    {
        public Texture arg_texture;
        public string arg_id;
        public JsonData arg_jsondata;
        public CommData.CateGoryType arg_Type;
    }

    public struct IsPavingMethodMode
    {
        public Enums.PavingMethodType arg_type;
    }

    public struct IsPopupNull
    {
        public bool arg_ison;
    }

    /// <summary>
    /// Clears the search text of the closet parts panel when another menu entry is chosen.
    /// </summary>
    public class IsCleanYGSearch
    {
    }

    public struct IsReadData
    {
        public bool arg_ison;
    }

    public struct IsRenderPoto
    {
        public EnumList.IsPotoState arg_potoState;
        public EnumList.IsJiSuSize arg_jisuSize;
        public EnumList.IsPotoSize arg_potoSize;
    }

    public struct IsTag
    {
        public CommIngType m_IngType;
    }

    public struct IsTagType
    {
        public MainState m_State;
        public bool arg_flag;
    }

    /// <summary>
    /// Sent when a module launcher button is pressed, so the open tool panel closes.
    /// </summary>
    public struct IsTool
    {
    }

    public enum LineAttribute
    {
        /// <summary>
        /// none is 0, the plain attributes follow at 1 to 5, and the mat-prefixed ones take 6 to
        /// 10.
        /// </summary>
        none,
        length,
        width,
        angle,
        transverse,
        longitudinal,
        matAngle,
        matTransverse,
        matLongitudinal,
        matWidth,
        matHeight
    }

    public struct OnChangeCity
    {
        public int arg_index;
        public string arg_name;
        public EnumList.GetRegion arg_regin;
    }

    public struct OnChangeFloor
    {
        public string arg_str;
        public int arg_index;
    }

    public struct OnChangeLang
    {
        public EnumList.Language arg_lang;
    }

    public struct OnCutting
    {
        public bool arg_ison;
    }

    /// <summary>
    /// Sent when the ceiling medallion is removed.
    /// </summary>
    public struct OnDestroyMedalion
    {
    }

    public struct OnEditeDefine
    {
        public Define.DefaultType arg_type;
    }

    public struct OnEditorAttributeDrag
    {
        public bool arg_ison;
    }

    public struct OnEditorInput
    {
        /// <summary>
        /// Both values are ints, so an edit with a fractional value cannot be carried.
        /// </summary>
        public int arg_newValue;
        public EdEdge arg_edg0;
        public EdEdge arg_edg1;
        public int arg_oldValue;
        public EnumList.IsDirection arg_IsDir;
    }

    public struct OnFloorMaterial
    {
        public RawImage arg_RawImg;
        public string name;
        public Vector2 size;
    }

    public struct OnHoleAttr
    {
        public float arg_width;
        public float arg_hight;
        public float arg_arc;
        public DWinfo dWinfo;
    }

    public struct OnIsHandPoDir
    {
        public bool arg_ison;
    }

    public struct OnIsHandle
    {
        public bool arg_ison;
    }

    public struct OnMatModif
    {
        public Texture arg_texture;
        public int arg_matID;
    }

    public struct OnMaterialPart
    {
        public string arg_key;
        public int arg_id;
        public Material arg_mat;
        public GameObject arg_obj;
    }

    /// <summary>
    /// Same texture and id as OnMatModif, plus the target object.
    /// </summary>
    public struct OnNotifyMatModif
    {
        public GameObject arg_obj;
        public Texture arg_texture;
        public int arg_matID;
    }

    /// <summary>
    /// Sent when a welcome panel button has switched the main panels.
    /// </summary>
    public struct OnPanelchange
    {
    }

    public struct OnParquet
    {
        public Vector3 po;
    }

    public struct OnProductAttr
    {
        public float arg_value;
        public string arg_str;
    }

    /// <summary>
    /// Same fields as OnProgrammeType below, so the struct type, not the fields, tells the two
    /// messages apart.
    /// </summary>
    public struct OnProgrammeBoDaXian
    {
        public Enums.ProgramMapType arg_type;
        public Texture2D arg_texrure;
    }

    public struct OnProgrammeType
    {
        public Enums.ProgramMapType arg_type;
        public Texture2D arg_texrure;
    }

    public struct OnProgress
    {
        public float arg_progressRate;
    }

    public struct OnReMaterial
    {
        /// <summary>
        /// The list is a reference, so a copy of this struct shares it with the sender, and changes
        /// made through either side show on both.
        /// </summary>
        public List<Texture> arg_texture;
        public GameObject arg_obj;
    }

    /// <summary>
    /// Sent when the ceiling medallion is put back to its defaults.
    /// </summary>
    public struct OnResetMedalion
    {
    }

    public struct OnRoomName
    {
        public string arg_name;
    }

    public struct OnRulerScale
    {
        public Vector3 m_po;
        public bool m_ison;
    }

    public struct OnTagTogg
    {
        public Toggle arg_togg;
    }

    public struct OnTaimainData
    {
        public int arg_id;
        public AttrType arg_type;
    }

    public struct OnTiHuanMaterialMat
    {
        public Material arg_mat;
    }

    public struct OnViewState
    {
        public Enums.ViewType arg_viewTypee;
    }

    public struct OnYZAttributeDrag
    {
        public bool arg_ison;
        public int arg_id;
    }

    public struct OnwallAttr
    {
        /// <summary>
        /// Length, height and depth are ints, so fractional sizes cannot be carried in this
        /// payload.
        /// </summary>
        public int arg_legth;
        public int arg_hegiht;
        public int arg_depht;
        public DHEdge e;
    }

    public struct PartAttrStruct
    {
        public AttrData arg_attr;
        public PartType arg_partType;
        public AttrType arg_attrType;
    }

    public enum SideState
    {
        /// <summary>
        /// None is -1, so the default value, 0, is Left and not None, and an unset field reads as
        /// Left.
        /// </summary>
        None = -1,
        Left = 0,
        Right = 1,
        Both = 2,
        /// <summary>
        /// Nil, at 3, is a separate member from None at -1.
        /// </summary>
        Nil = 3
    }

    public enum SideThickness
    {
        /// <summary>
        /// Implicit values 0 to 2; the numbers in the names are not the stored values, and
        /// Thirty_Six, for example, is 2.
        /// </summary>
        Eighteen,
        Twenty_Five,
        Thirty_Six
    }

    public struct UnitNavIson
    {
        public bool arg_ison;
    }

    public struct WriteInCountly
    {
        public CommData.CountlyType arg_type;
        public CommIngType arg_commInyType;
    }

    /// <summary>
    /// Sent when the render panel opens, so panels over the view close.
    /// </summary>
    public struct XuanRanIson
    {
    }
}
