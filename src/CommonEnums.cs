/// <summary>
/// Shared enumerations for the editor: rotation steps, attach and wall-facing directions,
/// attribute, part and box kinds, Unity layer indices, app states, panel names and tool modes. Most
/// members take implicit values counted from 0, so inserting or reordering one shifts every later
/// value, while enums that pin explicit numbers keep them whatever the order. Some names carry
/// numbers or units that are not their values, and one enum gives two names the same value.
/// </summary>
public enum AngelType
{
    angel_0,
    /// <summary>
    /// Alias of angel_0, so both names are 0, and the members after it count on from there:
    /// angel_90 is 1, angel_180 is 2 and angel_270 is 3.
    /// </summary>
    angel_none = angel_0,
    angel_90,
    angel_180,
    angel_270
}

public enum AttachDirection
{
    Forward,
    Back,
    Left,
    Right,
    None
}

public enum AttrNameType
{
    none,
    wallpaper,
    struct_zhuzi,
    struct_hengliang,
    struct_ditai
}

public enum AttrType
{
    none,
    style,
    material,
    handleStyle,
    coverTheDoorStyle,
    converTheDoorMaterial,
    doorModel,
    handle,
    drawerStyle,
    floorTileMaterial,
    frontWater,
    backWater,
    dingxian,
    jiaoxian
}

public enum BoxType
{
    Board,
    ClosetCeil,
    ClosetFloor,
    Drawer,
    Door,
    DoorFrame,
    Frame,
    GroupBoards,
    Lintel,
    Pillar,
    Handle,
    KitchenBox,
    KitchenCeil
}

public enum ClassificationID
{
    none = 0,
    /// <summary>
    /// The explicit values are not in order, and none is 0, the value of any unset field of this
    /// type.
    /// </summary>
    FurnitureID = 168,
    AnEWlectricApplianceID = 164,
    KitchenAndToiletID = 167,
    LightingID = 8,
    DecorateID = 12,
    HardClothingID = 16,
    WorkClothesID = 226
}

public enum ClickModeType
{
    None,
    ShuiMoDao,
    JieGou,
    DiaoDing
}

public enum CommIngType
{
    /// <summary>
    /// Members sit in numbered blocks: 0 to 5, yz_ from 50, cell_ from 100 and hy_ from 200, with
    /// none at 205 after the last block.
    /// </summary>
    huxing = 0,
    yangbanjian = 1,
    modelLibrary = 2,
    CombinatorialLibrary = 3,
    brandHall = 4,
    myRecord = 5,
    yz_programme = 50,
    yz_ceramicTile = 51,
    yz_Carpet = 52,
    yz_Floor = 53,
    yz_wallpaper = 54,
    yz_WallCloth = 55,
    yz_KickingLine = 56,
    yz_grindingKnife = 57,
    yz_DecoratingLine = 58,
    yz_Bodaxian = 59,
    cell_celling = 100,
    cell_dingjiaoxian = 101,
    cell_tuliao = 102,
    cell_youqi = 103,
    cell_dingshi = 104,
    cell_koubian = 105,
    cell_dianqi = 106,
    cell_DecoratingLine = 107,
    hy_Lamps = 200,
    hy_switch = 201,
    hy_socket = 202,
    hy_electricBox = 203,
    hy_waterSupply = 204,
    none = 205
}

public enum ConvexType
{
    none,
    IsGround,
    IsWall,
    IsCeiling
}

public enum CustomVariables
{
    W,
    D,
    H,
    CZ
}

public enum DXDirAgstTWall
{
    /// <summary>
    /// Value 4 is unused, since QJ_Forward jumps from 3 to 5 and None is 6; FWDirAgstTWall below
    /// uses the same numbers.
    /// </summary>
    Right = 0,
    Back = 1,
    Left = 2,
    Forward = 3,
    QJ_Forward = 5,
    None = 6
}

public enum DatumPoint
{
    UpLeftForward,
    UpRightForward,
    UpLeftBack,
    UpRightBack,
    DownLeftForward,
    DownRihtForward,
    DownLeftBack,
    DownRightBack,
    None
}

public enum DrawerState
{
    Close,
    Open
}

public enum DrickType
{
    none,
    singDrick,
    doubleDrick,
    manyDrick,
    bodaDrick
}

public enum EditorType
{
    none,
    tile
}

public enum FWDirAgstTWall
{
    Right = 0,
    Back = 1,
    Left = 2,
    Forward = 3,
    QJ_Forward = 5,
    None = 6
}

public enum FeedBackType
{
    Other,
    GaiShan,
    WenTi
}

public enum HitPoint
{
    RightForward,
    LeftForward,
    RightBack,
    LeftBack,
    None
}

public enum HuXingType
{
    none,
    draw,
    shapeDraw,
    structureDraw,
    doorsAndwindowsDraw
}

public enum IsAgainstWall
{
    False,
    True
}

public enum IsAngLine
{
    False,
    True
}

public enum JXDirAgstTWall
{
    Forward = 0,
    Left = 1,
    Back = 2,
    Right = 3,
    /// <summary>
    /// Shares value 3 with Right, so the two compare equal, a stored 3 cannot tell them apart, and
    /// ToString on it may return either name.
    /// </summary>
    QJ_Left = 3,
    QJ_Back = 4,
    QJ_Right = 5,
    None = 6
}

public enum Layer
{
    /// <summary>
    /// Values are Unity layer indices from 0 to 31, and the first five match Unity's built-in
    /// layers; the mask for one layer is 1 &lt;&lt; value, so Board at 19 gives 524288.
    /// </summary>
    Default = 0,
    TransparentFX = 1,
    IgnoreRaycast = 2,
    Water = 4,
    UI = 5,
    WallLayer = 8,
    FloorLayer = 9,
    RoofLayer = 10,
    Jiaju_wall = 11,
    Jiaju_floor = 12,
    Jiaju_roof = 13,
    Tihuan_material = 14,
    Auxiliary = 15,
    Tool = 16,
    Closet = 17,
    Frame = 18,
    Board = 19,
    JiaoXian = 20,
    JieGou = 21,
    Point = 22
}

public enum MainState
{
    /// <summary>
    /// States step by 5 from 0 to 30, then ReplacementModel is 40, HyModule 50 and none 51.
    /// </summary>
    General = 0,
    YingZhuang = 5,
    Ceiling = 10,
    YiGui = 15,
    ChuGui = 20,
    VR = 25,
    Rending = 30,
    ReplacementModel = 40,
    HyModule = 50,
    none = 51
}

public enum MinAxis
{
    XAxis,
    YAxis,
    ZAxis
}

public enum ModelShaderType
{
    lightglow_shijia,
    glass_shijia,
    mirror_shijia,
    metal_shijia,
    plastic_shijia,
    ceramics_shijia,
    paint_shijia
}

public enum OnDataInterface
{
    none,
    ProvinceData,
    CityData,
    AreaData
}

public enum PanelName
{
    none,
    UIMain,
    UIWaitFor,
    UIMenu,
    UIProperty,
    UIEditorWall,
    UISave,
    UIDel,
    UILogin,
    UISearchBuild,
    UIApartmentGrid,
    UISearchUnit,
    UICommonTips,
    UIRecharge,
    UIYiGui,
    UICeiling,
    UIHydroelectricModule,
    UICommEditor,
    UIWelcomePanel,
    UITihuanMaterial,
    UIAttrParts,
    UIRender,
    UIProduct,
    UIComm,
    UIDoorAttr,
    UISliderPanel,
    UICommMaterial,
    UIStyleMaterial,
    UILlighting,
    UITaiMian,
    UIDingXian,
    UIYiMen,
    UIWaterTank,
    UISureAndCancle,
    UIFloorSetting,
    UIFloor,
    UIFeedback,
    UIFrontPlane,
    UIRegionalSetting,
    UIAttrWallpaper,
    UILineSection,
    UICommonAttribute,
    UIRoomPanel,
    UIWall,
    UIStyleType,
    UICommTips,
    /// <summary>
    /// Differs from UIYiGui above only in letter case, and C# treats the two as separate members
    /// with different values.
    /// </summary>
    UIYiGUI,
    UICommSliderPanel,
    CommOneTips,
    UIHardFitting,
    UIProgramme,
    UILMTBtnPanel,
    UIWallAttr,
    UITitle,
    UIProgress,
    UITransparentLayer,
    UINull,
    TouchWindow,
    TouchUi,
    UITools,
    UIEditorPanel,
    UICustomLightSource,
    UISunSetting,
    UILampBeltSetting,
    UIHoleAtt,
    UICeramicTilePlans,
    UICeramicTilePlans_New,
    UIMedallionReset
}

public enum PartType
{
    none,
    cabinet,
    coverTheDoor,
    handle,
    drawer,
    decorativeLines
}

public enum RendLightType
{
    /// <summary>
    /// Values start at 1, so 0, the value of an unset field, names no member; the suffixes in the
    /// names are not the values.
    /// </summary>
    CraneLight_61 = 1,
    WallLight_62 = 2,
    FloorLight_63 = 3,
    Spotlight_64 = 4
}

public enum ShaderType
{
    /// <summary>
    /// Implicit values 0 to 7; numeric suffixes such as 30 or 301 are not the stored values.
    /// </summary>
    None_0,
    Tile_30,
    WoodFloor_301,
    Wallpaper_302,
    Coat_303,
    Mud_304,
    Marble_305,
    Carpet_306
}

public enum SizeFixed
{
    Adjustment,
    NonAdjustment
}

public enum SystemVariables
{
    LD
}

public enum TemplateRoomType
{
    none,
    sort,
    WholeType,
    roomType,
    roomStyle
}

public enum TipsType
{
    none,
    sureAndCancel,
    saveAndQuit,
    softUpdate
}

public enum ToolTypes
{
    None,
    m_2d,
    m_3d,
    MaterialReplace,
    Rotation,
    Cleans,
    Tips,
    Del,
    Move,
    Copy
}

public enum TypeLayer
{
    /// <summary>
    /// Same thirteen names as BoxType but in another order and with explicit numbers, so
    /// BoxType.Frame is 6 while TypeLayer.Frame is 80, and a value cast from one enum does not land
    /// on the same name in the other.
    /// </summary>
    Frame = 80,
    ClosetFloor = 81,
    ClosetCeil = 82,
    KitchenBox = 83,
    KitchenCeil = 84,
    GroupBoards = 85,
    /// <summary>
    /// Door is 851, so the members do not form one contiguous run; Lintel still takes 86.
    /// </summary>
    Door = 851,
    Lintel = 86,
    Pillar = 87,
    Handle = 88,
    DoorFrame = 89,
    Drawer = 90,
    Board = 91
}

public enum WallThicknessType
{
    /// <summary>
    /// Implicit values 0 to 4; the thickness in each name is not its value.
    /// </summary>
    OneHundred,
    OneHundredAndTwenty,
    OneHundredAndEighty,
    TwoHundred,
    TwoHundredAndForty
}

public enum WelcomeType
{
    tuwen,
    video,
    DrawHuxing,
    searchHuxing,
    importCAD,
    lingmutu
}
