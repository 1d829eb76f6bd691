/*
 * Shared static color palette that other code reads; Color32 channels run 0 to 255, so an alpha of
 * 128 is about half transparent.
 */
using UnityEngine;
using UnityEngine.UI;
public class ColorMgr
{

    // 颜色列表：Default默认颜色设置
    public static Color32 inCubeColor = new Color32(81, 168, 255, 128);
    public static Color32 outCubeColor = new Color32(135, 135, 135, 128);
    public static Color32 lightColor = new Color32(135, 135, 135, 128);

    public static Color32 inPointColor = new Color32(81, 233, 255, 255);
    public static Color32 outPointColor = new Color32(139, 139, 139, 255);
    public static Color32 cankaoColor = new Color32(59, 43, 255, 255);

    public static Color32 over = new Color32(119,133,160,255);
    public static Color32 normal = new Color32(255, 255, 255, 255);
    public static Color32 strokeColor = new Color32(0, 255, 0, 255);
    public static Color32 strokeColor_black = new Color32(0, 0, 0, 180);
    public static Color32 fontColor = new Color32(255, 255, 255, 255);
    public static Color32 terrianColor = new Color32(132, 132, 132, 255);
    public static Color32 capColor = new Color32(255, 255, 255, 255);
    public static Color32 tileColor = new Color32(228, 228, 228, 228);
    public static Color32 cubeColor = new Color32(220, 220, 220, 255);

    /// <summary>
    /// A float Color, whose channels run 0 to 1, so this is a dark grey.
    /// </summary>
    public static Color cu_color = new Color(0.3f,0.3f,0.3f,1);

    /// <summary>
    /// The float Color with alpha 255 becomes a Color32 by clamping each channel to 0..1 first, so
    /// this is opaque black.
    /// </summary>
    public static Color32 blackColor = new Color(0,0,0,255);
}
