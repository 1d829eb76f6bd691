/*
 * Resolves the project's layer names to layer indices once, when the class is first used, and
 * combines them into bit masks for raycasts and camera views; Contain then tests one layer against
 * such a mask. Static fields are initialized in the order they are written, so each mask has to
 * stay below every layer field it reads.
 */
using UnityEngine;

/// <summary>
/// 图层showfloor操作管理
/// </summary>
public class LyMgr
{
    /// <summary>
    /// LayerMask.NameToLayer returns -1 for a name not defined in the project's layer settings, so
    /// every index here depends on those settings.
    /// </summary>
    public static readonly int L_Default = LayerMask.NameToLayer("Default");
    public static readonly int L_IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
    public static readonly int L_WallLayer = LayerMask.NameToLayer("WallLayer");
    public static readonly int L_FloorLayer = LayerMask.NameToLayer("FloorLayer");
    public static readonly int L_RoofLayer = LayerMask.NameToLayer("RoofLayer");

    public static readonly int L_Jiaju_wall = LayerMask.NameToLayer("Jiaju_wall");      //墙面
    public static readonly int L_Jiaju_floor = LayerMask.NameToLayer("Jiaju_floor");    //地面
    public static readonly int L_Jiaju_roof = LayerMask.NameToLayer("Jiaju_roof");      //天花板

    public static readonly int L_Tihuan_material = LayerMask.NameToLayer("Tihuan_material");        //替换材料
    public static readonly int L_Auxiliary = LayerMask.NameToLayer("Auxiliary");        //辅助画墙平面
    public static readonly int L_Tool = LayerMask.NameToLayer("Tool");                  //墙面工具
    public static readonly int L_Closet = LayerMask.NameToLayer("Closet");              //壁柜
    public static readonly int L_Frame = LayerMask.NameToLayer("Frame");                //框架
    public static readonly int L_Board = LayerMask.NameToLayer("Board");                //层板
    public static readonly int L_Tile = LayerMask.NameToLayer("Tile");                  //砖
    public static readonly int L_JieGou = LayerMask.NameToLayer("JieGou");              //组件结构基类
    public static readonly int L_Point = LayerMask.NameToLayer("Point");                //点

    public static readonly int L_EditRegion = LayerMask.NameToLayer("EditRegion");      //编辑区域

    public static readonly int L_TuzhiBack = LayerMask.NameToLayer("tuzhi");      //图纸部分

    /// <summary>
    /// Each mask sets bit 1 &lt;&lt; index for its layers; a layer at index 8 adds 256. Mask_2D and
    /// Mask_Top are the only masks that include Point, and Mask_2D takes the floor layers while
    /// Mask_Top takes the roof layers.
    /// </summary>
    public static int Mask_2D = (1 << L_Default) | (1 << L_Point) | (1 << L_WallLayer) | (1 << L_FloorLayer) | (1 << L_Auxiliary) | (1 << L_Tool) | (1 << L_JieGou) | (1 << L_Jiaju_floor) | (1 << L_Jiaju_wall) | (1 << L_Closet) | (1 << L_Frame) | (1 << L_Tile) | (1 << L_Board);
    public static int Mask_Top = (1 << L_Default) | (1 << L_Point) | (1 << L_WallLayer) | (1 << L_RoofLayer) | (1 << L_Auxiliary) | (1 << L_Tool) | (1 << L_Tile) | (1 << L_Jiaju_roof);
    public static int Mask_3D = (1 << L_Default) | (1 << L_JieGou) | (1 << L_WallLayer) | (1 << L_Jiaju_wall) | (1 << L_FloorLayer) | (1 << L_Jiaju_floor) | (1 << L_Tool) | (1 << L_Closet) | (1 << L_Frame) | (1 << L_Board) | (1 << L_Tile) | (1 << L_Auxiliary);
    /// <summary>
    /// Mask_All is Mask_3D plus RoofLayer and Jiaju_roof, and Mask_Bottom is Mask_All without
    /// FloorLayer and Jiaju_floor.
    /// </summary>
    public static int Mask_All = (1 << L_Default) | (1 << L_JieGou) | (1 << L_WallLayer) | (1 << L_RoofLayer) | (1 << L_FloorLayer) | (1 << L_Jiaju_floor) | (1 << L_Jiaju_roof) | (1 << L_Jiaju_wall) | (1 << L_Tool) | (1 << L_Closet) | (1 << L_Frame) | (1 << L_Board) | (1 << L_Tile) | (1 << L_Auxiliary);
    public static int Mask_Bottom = (1 << L_Default) | (1 << L_JieGou) | (1 << L_WallLayer) | (1 << L_RoofLayer) | (1 << L_Jiaju_roof) | (1 << L_Jiaju_wall) | (1 << L_Tool) | (1 << L_Closet) | (1 << L_Frame) | (1 << L_Board) | (1 << L_Tile) | (1 << L_Auxiliary);
    /// <summary>
    /// Mask_Null is not built from a named layer and sets bit 30 alone. These masks are plain
    /// static fields, not readonly, so code can reassign them at run time.
    /// </summary>
    public static int Mask_Null = 1 << 30;
    public static int Mask_TiHuan = 1 << L_Tihuan_material;                           //砖石碰撞射线

    public static int Mask_Guid = (1 << L_WallLayer) | (1 << L_FloorLayer);

    //截屏碰撞层        
    public static int Mask_Capture = (1 << L_Default) | (1 << L_WallLayer) | (1 << L_FloorLayer) | (1 << L_JieGou);
    public static int Mask_Furniture = (1 << L_Jiaju_floor) | (1 << L_Jiaju_roof) | (1 << L_Jiaju_wall);
    /// <summary>
    /// Mask_CaptureTuzhi equals Mask_Capture combined with Mask_Furniture.
    /// </summary>
    public static int Mask_CaptureTuzhi = (1 << L_Default) | (1 << L_WallLayer) | (1 << L_FloorLayer) | (1 << L_JieGou) | (1 << L_Jiaju_floor) | (1 << L_Jiaju_roof) | (1 << L_Jiaju_wall);
    public static bool Contain(int mask, int layer)
    {
        // The shift binds tighter than &, so this reads ((1 << layer) & mask) == (1 << layer):
        // with layer 8 and mask 0x300 it gives 256 == 256, true; with mask 0x200 it gives 0 ==
        // 256, false.
        return (1 << layer & mask) == (1 << layer);
    }
}   
