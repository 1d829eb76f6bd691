/*
 * Enumerations shared by the drawing and decoration tools: alignment, axes and planes, camera and
 * view states, cursor styles, edge kinds, GL primitive codes, click targets and tile layout
 * patterns. Most use implicit values from 0, while GLType, ProgramMapType and YZ_type pin explicit
 * numbers that stay fixed if members are reordered.
 */
namespace Enums
{
    public enum AlignmentType
    {
        none,
        LeftUp,
        LeftCenter,
        LeftBottom,
        CenterUp,
        CenterCenter,
        CenterBottom,
        RightUp,
        RightCenter,
        RightBottom
    }

    public enum Axis
    {
        X,
        Y,
        Z,
        /// <summary>
        /// XY is a combined member next to the single axes, with value 3.
        /// </summary>
        XY
    }

    public enum AxisPlane
    {
        XY,
        XZ,
        YZ
    }

    public enum CameraState
    {
        Top,
        Mid,
        Bottom
    }

    public enum ClickTimes
    {
        /// <summary>
        /// Each ordinal equals the count it names, zero 0, once 1 and twice 2, so a cast to int
        /// gives the click count.
        /// </summary>
        zero,
        once,
        twice
    }

    public enum CursorStyle
    {
        /// <summary>
        /// None is 0, the cursor style of an unset field.
        /// </summary>
        None,
        Wait,
        Drag,
        Draw,
        DrawMini,
        Ruler,
        Brush,
        Straw,
        Extrude,
        Offset
    }

    public enum DrawType
    {
        None,
        Rect,
        Free,
        Circle
    }

    public enum EdgeDir
    {
        Up,
        Down,
        Right,
        Left,
        Tilted
    }

    public enum EdgeType
    {
        normal,
        outLine,
        bodaLine,
        yaoLine
    }

    public enum GLType
    {
        /// <summary>
        /// Values equal Unity's GL primitive constants, from LINES at 1 to QUADS at 7, so a cast to
        /// int can go straight to GL.Begin.
        /// </summary>
        LINES = 1,
        LINE_STRIP = 2,
        TRIANGLES = 4,
        TRIANGLES_STRIP = 5,
        QUADS = 7
    }

    public enum LMClickType
    {
        None,
        ProgramTex,
        KickingLine,
        DecoratingLine,
        cell_DecoratingLine,
        dingjiaoxian,
        Bodaxian,
        GrindingKnife,
        DiaoDing
    }

    public enum PavingMethodType
    {
        none,
        freeMethod
    }

    public enum ProgramMapType
    {
        /// <summary>
        /// Values sit in blocks, 1 to 6, 101 to 124, 201 to 262 and 301 to 302, with none at 0;
        /// numbers between the blocks name no member.
        /// </summary>
        none = 0,
        ZhiPu = 1,
        GongZiPu = 2,
        XuanFengPu = 3,
        LiuJiaoPu = 4,
        SanLiuJiuPu = 5,
        WuFengZhiPu = 6,
        FengChePu = 101,
        DaZhuanQianXiaoZhuan = 102,
        BianZhiPu = 103,
        SanJiaoPu = 104,
        JianGePu = 105,
        JiaoCuoPu = 106,
        CuoWeiPu = 107,
        SanJiaoPu_2 = 108,
        FengChePu_2 = 109,
        DaZhuanQianXiaoZhuan_201 = 110,
        XingGuangCuiCan = 111,
        tizipu_shuang = 112,
        DaZhuanQianXiaoZhuan_202 = 113,
        pxcw_2_1 = 114,
        jingzipu_2_1 = 115,
        jjxy = 116,
        pingxingpu_1_1 = 117,
        tizipu_3 = 118,
        renzipin_2 = 119,
        renzipin_4 = 120,
        hsp_1 = 121,
        spgzp_1 = 122,
        spgzp_2 = 123,
        XingXinZhan_YuanJiaoZhuan = 124,
        DaZhuanQianXiaoZhuan_301 = 201,
        DaZhuanQianXiaoZhuan_302 = 202,
        DaZhuanQianXiaoZhuan_303 = 203,
        DaZhuanQianXiaoZhuan_304 = 204,
        LiTiPu = 205,
        PingXingPu3511 = 206,
        yugupin = 207,
        fengchepu_3_1 = 208,
        fengchepu_3_2 = 209,
        jinzipu = 210,
        tizipu_2 = 211,
        jjxy_2 = 212,
        renzipin_3 = 213,
        hsp_2 = 214,
        pingxingpu_7_1 = 215,
        jjxy_3 = 216,
        renzipin_1 = 217,
        hsp_3 = 218,
        fengchepu_8 = 219,
        hsp_4 = 220,
        DaZhuanQianXiaoSanJiaoZhuan = 221,
        fengchepu_3 = 222,
        fengchepu_4 = 223,
        fengchepu_7 = 224,
        FengChePuQianXiaoZhuan304 = 225,
        JiaoCuoPu211 = 226,
        JiaoCuoPu222 = 227,
        JiaoCuoPu242 = 228,
        JiaoCuoPu281 = 229,
        JiaoCuoPu282 = 230,
        JiaoCuoPu3222 = 231,
        jjxy_4 = 232,
        XingGuangCuiCan_2 = 233,
        MoFang211 = 234,
        MoFang241 = 235,
        MoFang246 = 236,
        MoFang253 = 237,
        MoFang3111 = 238,
        MoFang3184 = 239,
        MoFang3221 = 240,
        MoFang3411 = 241,
        MoFang38122 = 242,
        MoFang3984 = 243,
        MoFang41111 = 244,
        MoFang_JuXing_1 = 245,
        MoFang_JuXing_2 = 246,
        PingXingPu221 = 247,
        PingXingPu41111 = 248,
        SanJiaoXingPuFa3 = 249,
        SanJiaoXingQianXiaoZhuan3122 = 250,
        SanJiaoXingQianXiaoZhuan3221 = 251,
        SanJiaoXingQianXiaoZhuan3442 = 252,
        SanWeiYiTi = 253,
        SanWeiYiTi_2 = 254,
        TiZiPu4 = 255,
        TiZiPu5 = 256,
        TiZiPu6 = 257,
        TiZiPu7 = 258,
        TiZiPu8 = 259,
        TiZiPu9 = 260,
        TiZiPu10 = 261,
        PingXingPu223 = 262,
        BoDao_WuJiaoZhuan = 301,
        YouJiaoZhuan = 302
    }

    public enum RenderType
    {
        Normal,
        Top,
        VR
    }

    public enum RenderingMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }

    public enum ViewType
    {
        /// <summary>
        /// TwoD is 0, the view type of an unset field.
        /// </summary>
        TwoD,
        Top,
        ThreeD,
        Free
    }

    public enum YZ_type
    {
        /// <summary>
        /// Values step by 5, except the two Bodaxian members at 15 and 16; a number cast between
        /// the steps names no member.
        /// </summary>
        ProgramTex = 0,
        Tile = 5,
        KickingLine = 10,
        Bodaxian_WuJiao = 15,
        Bodaxian_YouJiao = 16,
        DecoratingLine = 20,
        DingJiaoXian = 25
    }
}
