/*
 * Holds app-wide shared values as static members: numeric IDs for cabinet parts and materials,
 * category and mode enums, the currently selected object and type settings, and the display lists
 * for cabinet-side options. Most fields are mutable statics, so any code can change them and every
 * reader sees the change.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommData
{
    public const int handleID = 6685;
    #region GarbinetData
    public static int FrontWaterID = 53494;
    public static int BackWaterID = 53519;
    public static int ordinaryMaterialID = 373;
    public static int MuzhiMaterialID = 184;
    public static int WaterTapID = 54175;
    public static int TaimianID = 53514;
    public static int DingXianID = 53544;
    public static int JiaoxianID = 53600;
    public static int WaterTankID = 54241;
    public static int KitchenHeadID = 54224;
    public static int TopRailID = 269;
    public static int BottomRailID = 269;
    public static int SlidingDoorMat = 211;

    #endregion
    /// <summary>
    /// The members have explicit numbers, so casting to int gives those exact IDs, for example
    /// (int)CateGoryType.SkirtingLineID is 32.
    /// </summary>
    public enum CateGoryType
    {
        CeramicTileID = 30,
        SkirtingLineID = 32,
        crownMouldingID = 71,
        decorativeLineID = 72,
    }

    /// <summary>
    /// Members have no explicit values, so each equals its position: none is 0 and Register is 1.
    /// Adding a member in the middle renumbers every member after it.
    /// </summary>
    public enum CountlyType
    {
        none,
        Register,
        Help,
        PlaneMode,
        TopMode,
        TwoDMode,
        ThreeDMode,
        RoamMode,
        Wardrobe,
        Cupboard,
        HardClothing,
        SuspendedCeiling,
        Hydropower,
        VR,
        Measure,
        Show,
        Revoke,
        Recovery,
        Save,
        Cleans,
        SearchHouseholdLibrary,
        ImportCopyMap,
        ImportCADDiagram,
        DrawLine,
        Y_StraightLine,
        Y_Rectangle,
        Circle,
        CircularArc,
        Y_Stretching,
        Y_Lofting,
        Y_Deviation,
        Y_LightBelt,
        Y_Measure,
        Y_ReferenceLine,
        Y_Materialbrush,
        Y_Show,
        Y_Revoke,
        Y_Recovery,
        Y_Cleans,
        Y_Download,
        Y_Drawing,
        Rendering,
        HuXingRight,
        Mesa,
        TopLine,
        AngularLine,
        SlidingDoor,
        WaterTank,
        CookingBRn,
        Distribution,
        Loop,
        LampControl,
        PipelineLayout
    }

    public static string key = "REPLACE_WITH_KEY";
    public static string curSpecies = "168";//当前人体模型类型
    public static int m_vrCurrID = 0;//当前荧光棒类型
    /// <summary>
    /// A static GameObject reference shared by all code; it stays set until something assigns it
    /// again, and if that object is destroyed Unity's overloaded == makes it compare equal to null.
    /// </summary>
    public static GameObject m_seleObject;//输出的物品
    public static int m_yiguiID = 138;//衣柜嵌入门板ID
    public static int m_chuguiID = 169;//橱柜嵌入门板ID
    public static Enums.PavingMethodType m_PavingMethodType = Enums.PavingMethodType.none;//橱柜铺设方式

    #region 橱柜阶段设值
    public static List<string> SideStateNames = new List<string>() { "左侧板", "右侧板", "双侧板", "无侧板" };//侧板状态
    public static List<string> SideThicknessNames = new List<string>() { "18", "25", "36" };//侧板厚度
    public static List<string> CushionStructureNames = new List<string>() { "垫板高18", "垫板高可调" };//垫板结构
    public static List<string> AngularLineNames = new List<string>() { "无角线", "有角线" };//角线设置
    public static List<string> BackplaneNames = new List<string>() { "无背板", "有背板" };//背板设置
    #endregion


}
