using UnityEngine;
using System;

/// <summary>
/// 枚举列表
/// </summary>
public class EnumList
{
    /// <summary>
    /// 处理效果
    /// </summary>
    public static MouseRelese relese = MouseRelese.NO;
    /// <summary>
    /// 修改模型参数
    /// </summary>
    public static Model_m model_M = Model_m.NO;
    /// <summary>
    /// Enum statics start at their first member until assigned, so this one begins as LOGIN; the
    /// same holds for the other unassigned state fields below.
    /// </summary>
    public static EngineType m_EngineState;
    /// <summary>
    /// 平铺图操作
    /// </summary>
    public static TiHuanMaterial tihuan = TiHuanMaterial.NO;
    /// <summary>
    /// 是否选择模型
    /// </summary>
    public static SelectModel selectState = SelectModel.NO;
    /// <summary>
    /// 地面材料
    /// </summary>
    public static ViewTex _viewTex = ViewTex.NO;
    /// <summary>
    /// 当前显示商品分类
    /// </summary>
    public static OnGoodsClass onGoodsClss = OnGoodsClass.getPipai;
    /// <summary>
    /// 删除
    /// </summary>
    public static IsDel m_isDel = IsDel.huxing_jiegou;
    /// <summary>
    /// 对齐
    /// </summary>
    public static Enums.AlignmentType m_IsAlignment = Enums.AlignmentType.LeftUp;
    /// <summary>
    /// 判断柜体是否显示
    /// </summary>
    public static CabinetsShow m_yiguiBodyIsShow = CabinetsShow.none;
    public static YiGuiView yiGuiView = YiGuiView.SanD;
    #region 相机图片开关有2D和3D
    /// <summary>
    /// Both size choices are kept at all times; mIsPotoState decides which of the two applies,
    /// following the region's 2D/3D split.
    /// </summary>
    public static IsPotoState mIsPotoState;
    public static IsJiSuSize mIsJiSuSize;
    public static IsPotoSize mIsPotoSize;
    #endregion
    public static BtnStatus mBtnStatus;
    /// <summary>
    /// cad和2d图互相切换
    /// </summary>
    public static PanelType mPanelType;
    public static Enums.ViewType viewMode;
    public static YiGui yiGui;
    /// <summary>
    /// 不同付费项目
    /// </summary>
    public static PayProjec payProject;
    public static BranBtnLoadMode _branBtnLoadMode;
    /// <summary>
    /// 相机渲染模式
    /// </summary>
    public static RenderLightMode _renderLightMode;
    /// <summary>
    /// 判断是否画线状态有7(墙壁、定线、橱柜、台面、吊顶、移门)种
    /// </summary>
    public static IsXian OnIsXian;
    /// <summary>
    /// 判断现在画什么样的墙有4种
    /// </summary>
    public static IsWall OnIsWall;
    /// <summary>
    /// 邻墙剪切
    /// </summary>
    public static Shannumber m_Shannumber;
    public static JiaocuoType m_JiaocuoType;
    public static IsCameraColor m_IsCameraColor;

    #region  柜体和墙体的切换
    public static MainState m_mainState;
    public static CommIngType m_commType;
    #endregion
    #region  显示build对话框还是显示正常的对话框
    /// <summary>
    /// 本项目 右侧的ui  (柜体和墙体是分开的但是素材必须统一)
    /// 如果 小区 房间楼层 花色的 层类是 Classification.TEXTURE
    /// 如果 风格 灯光 商品是Classification.BUILD
    /// </summary>
    public static ClassificationID Classification;
    #endregion
    /// <summary>
    /// Starts as Chinese, the first member, until something sets it.
    /// </summary>
    public static Language LanguageType;
    /// <summary>
    /// Card data for one product, read from a LitJson object.
    /// </summary>
    public class TipsData
    {
        public string m_img;//图片地址
        public string m_id = string.Empty;//商品ID
        public string m_name = string.Empty;//商品名称
        public string m_business = string.Empty;//商家
        public string m_size = string.Empty;//尺寸
        public string m_price = string.Empty;//价钱
        /// <summary>
        /// With null data every field stays empty except m_img, which stays null. Otherwise all six
        /// keys must be present in the object, and each value is stored through ToString().
        /// </summary>
        public TipsData(LitJson.JsonData m_jsonData)
        {
            if (m_jsonData != null)
            {
                m_id = m_jsonData["id"].ToString();
                m_name = m_jsonData["name"].ToString();
                // The seller_id value is what gets stored as the business.
                m_business = m_jsonData["seller_id"].ToString();
                m_size = m_jsonData["size"].ToString();
                m_price = m_jsonData["sell_price"].ToString();
                m_img = m_jsonData["img"].ToString();
            }
        }
    }
    public enum GetRegion
    {
        none,
        province,
        city,
        area
    }
    public enum PayProjec
    {
        NONE,
        YiGui,
        YingZhuang,
        ChuGui,
        MVR
    }
    /// <summary>
    /// 引擎状态
    /// </summary>
    public enum EngineType
    {
        LOGIN,
        REGISTER,
        Main,
    }
    public enum MouseRelese
    {
        YES,
        NO
    }
    public enum Model_m
    {
        YES,
        NO
    }
    /// <summary>
    /// 平铺图
    /// </summary>
    public enum TiHuanMaterial
    {
        YES,
        NO
    }
    /// <summary>
    /// 是否选择模型
    /// </summary>
    public enum SelectModel
    {
        YES,
        NO
    }
    /// <summary>
    /// 地面材料
    /// </summary>
    public enum ViewTex
    {
        YES,
        NO
    }
    public enum OnGoodsClass
    {
        /// <summary>
        /// 无
        /// </summary>
        none,
        /// <summary>
        /// 從後臺拿排版
        /// </summary>
        getPipai,
        /// <summary>
        /// 從後臺拿色系
        /// </summary>
        getColor,
        /// <summary>
        /// 從後臺拿風格
        /// </summary>
        getRoomStyle,
        /// <summary>
        /// 從後臺拿房型
        /// </summary>
        getRoomType,
        /// <summary>
        /// 從後台拿 市
        /// </summary>
        getCity,
        /// <summary>
        /// Members after getCity carry no remarks; by their names they serve village lookup and
        /// search.
        /// </summary>
        getChoiceEstate,
        getSearch
    }
    /// <summary>
    /// 删除柜体
    /// </summary>
    public enum IsDel
    {
        none,
        huxing_jiegou,//户型结构
        yingzhuan_del,//柜体删除
        yg_shengcheng
    }
    public enum Shannumber
    {
        /// <summary>
        /// Members are spelled out as words, so their ordinal is the number minus two: two is 0 and
        /// six is 4.
        /// </summary>
        two, three, four, five, six
    }

    public enum BtnStatus
    {
        none,
        normal,
        enter,
        exit,
        disable
    }

    public enum PanelType
    {
        none,
        linmoTu,
        CAD
    }
    /// <summary>
    /// 相机渲染极速
    /// </summary>
    public enum IsPotoState
    {
        jisu,
        poto
    }
    /// <summary>
    /// 相机渲染极速图片大小
    /// </summary>
    public enum IsJiSuSize
    {
        /// <summary>
        /// Each name reads as width_height; M1920_1080 means 1920 by 1080.
        /// </summary>
        M800_450, M1920_1080, M2560_1440, M3840_2140
    }
    /// <summary>
    /// 相机渲染普通图片大小
    /// </summary>
    public enum IsPotoSize
    {
        M400_300, M800_600, M1600_1200, M2048_1536, M3200_2400
    }

    public enum YiGui
    {
        OPEN,
        CLOSE,
    }
    public enum YiGuiView
    {
        none,
        SanD,
        Top,
        Front
    }
    public enum DkmMainTex
    {
        tex_left,
        tex_right,
    }
    public enum BranBtnLoadMode
    {
        Brand,
        Goods,
        search
    }
    public enum RenderLightMode
    {
        /// <summary>
        /// 白天6500k
        /// </summary>
        Day_6500K,
        /// <summary>
        /// 白天5500k
        /// </summary>
        Day_5500K,
        /// <summary>
        /// 白天4000k
        /// </summary>
        Day_4000K,
        /// <summary>
        /// 晚上6500k
        /// </summary>
        Night_6500K,
        /// <summary>
        /// 晚上4000k
        /// </summary>
        Night_4000K,
        custom
    }
    public enum IsXian
    {
        none,
        /// <summary>
        /// 门窗
        /// </summary>
        jiaoxian,
        /// <summary>
        /// 墙体与柜体分界线
        /// </summary>
        dingxian,
        /// <summary>
        /// 台上盆
        /// </summary>
        waterTank,
        /// <summary>
        /// 烹饪
        /// </summary>
        cookingBench,
        TaiMian,
        YiMen,
    }
    public enum IsWall
    {
        none,
        /// <summary>
        /// 普通墙体
        /// </summary>
        commWall,
        /// <summary>
        /// 承重墙
        /// </summary>
        bearingWall,
        /// <summary>
        /// 30高墙
        /// </summary>
        lowWall
    }

    public enum JiaocuoType
    {
        InCross,
        MirrorCross
    }
    /// <summary>
    /// 图片颜色
    /// </summary>
    public enum IsCameraColor
    {
        none,
        normal,
        tihuan
    }
    public enum IsDirection
    {
        Top,
        Bottom,
        Left,
        Right,
        forward,
        after
    }

    public enum CabinetsShow
    {
        Cabinets,
        wall,
        doorsAndWindows,
        ceiling,
        furniture,
        none
    }

    public enum DoorRotalType
    {
        Move,
        Rotal
    }

    public enum PointState
    {
        none,
        /// <summary>
        /// 地面
        /// </summary>
        IsGround,
        /// <summary>
        /// 墙面
        /// </summary>
        IsWall
    }

    /// <summary>
    /// 锚点
    /// </summary>
    public enum JzAttr
    {
        leftImmovable,
        rightImmovable,
        backImmovable,
        frontImmovable,
        bottomImmovable,
        topImmovable
    }
    /// <summary>
    /// 镜像表面
    /// </summary>
    public enum JzSurface
    {
        LRsurface,
        FBsurface,
        UDsurface
    }
    public enum IsDrawingPoint
    {
        none,
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }
    public enum Language
    {
        Chinese,
        English
    }
}
/// <summary>
/// Builds a fresh object of T on every call and then runs one named method on it.
/// </summary>
public class Factroy
{
    /// <summary>
    /// 反射调用不同模式脚本方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="funcName"></param>
    /// <param name="arg"></param>
    public static void CreateInstance<T>(string funcName, object[] arg = null)
    {
        Type type = typeof(T);
        // Passing true lets a non-public parameterless constructor be used. Any state the method
        // leaves on this instance is lost once the call returns.
        object instance = Activator.CreateInstance(type, true);
        // Matches public and non-public members, both static and instance. If several overloads
        // share the name, GetMethod throws instead of picking one.
        System.Reflection.MethodInfo method = type.GetMethod(funcName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        // An unknown method name is silently ignored.
        if (method != null)
        {
            // arg may be null only when the method takes no parameters. Exceptions thrown inside
            // the method reach the caller wrapped in TargetInvocationException.
            method.Invoke(instance, arg);
        }
    }
}
