/*
 * Holds shared rendering settings and materials for the house editor as static state: wall, floor
 * and roof materials, line and gizmo materials, wall dimensions and default texture IDs. Most
 * materials are created when the class is first used, but their colours and the 3D wall and
 * drag-line materials are only set up by Initial, which must run before they are relied on. The
 * WallHeight setter rebuilds every house through HouseMng. GetDefaultTex is a coroutine that
 * fetches the three default textures by ID and stores them for later use as floor and wall
 * fallbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class DHConfig
{
    public static Material wallMat3D;
    public static Material matDragLine;

    static bool initialed = false;
    public static Material wallMat2D = MatsUtil.StdMat;
    public static Material floorMat = MatsUtil.StdMat;
    public static Material roofMat = MatsUtil.StdMat;
    /// <summary>
    /// Each Gizm-based field gets its own Instantiate copy, so giving one of them a colour in
    /// Initial leaves the loaded asset and the other copies unchanged.
    /// </summary>
    public static Material matAttackLine = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));
    public static Material matDrawLine = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));
    public static Material gridMat =MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/gridMat"));
    public static Material sizeLineMat = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));
    public static Material pointMat = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/point_center"));
    public static Material matEdDrawLine = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));
    public static Material matEdAttackPoint = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));
    public static Material matEdAttackLine = MonoBehaviour.Instantiate(Resources.Load<Material>("Materials/Gizm"));


    public readonly static float wallWidth = 0.12f;
    static float wallHeight = 2.9f;
    public readonly static float slOffset = 1.4f;
    public readonly static float slct1 = 0.15f;
    /// <summary>
    /// 操作线距离墙体最近距离
    /// </summary>
    public readonly static float slct2 = 0.1f;
    public readonly static float InnerOutsideDis = 0.4f;//内外墙的判别距离（内墙到内墙的距离）
    public static Color32 pointWarrning = new Color32(225, 184, 50, 255);

    public static Vector3 min = new Vector3(-99999, -99999, -99999);
    /// <summary>
    /// Sits just above the walls; with the default height 2.9 this gives 2.905.
    /// </summary>
    public static float PointHight => WallHeight + 0.005f;
    public static float WallHeight
    {
        get => wallHeight;
        // RefreshHouses starts by deactivating House3D and leaves it inactive, so the setter turns
        // it back on after the rebuild.
        set
        {
            wallHeight = value;
            HouseMng.RefreshHouses();
            HouseMng.House3D.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 设置一些常用材质
    /// </summary>
    public static void Initial()
    {
        // Runs once per session; later calls do nothing, even if materials were changed in
        // between.
        if (initialed) return;

        wallMat2D.color = new Color32(150, 150, 150, 255);
        // Copied from wallMat2D before the grey is changed, so 3D walls share its shader and
        // settings but get their own lighter colour.
        wallMat3D = MonoBehaviour.Instantiate(wallMat2D);
        wallMat3D.color = new Color32(210, 210, 210, 255);
        floorMat.color = new Color32(230, 230, 230, 255);
        roofMat.SetColor("_Color", new Color32(200, 200, 200, 255));
        roofMat.SetFloat("_Metallic", 0.05f);
        roofMat.SetFloat("_Glossiness", 0.01f);
        sizeLineMat.color = new Color32(0, 0, 0, 255);
        var lineShader = Shader.Find("Hidden/Internal-Colored");
        // Built from a built-in shader rather than a loaded asset; HideAndDontSave keeps it out of
        // the hierarchy and out of scene unloads.
        matDragLine = new Material(lineShader) { hideFlags = HideFlags.HideAndDontSave };
        matDragLine.color = new Color32(100, 100, 100, 255);
        matDrawLine.color = new Color32(178, 194, 234, 255);
        matAttackLine.color = new Color32(0, 0, 0, 255);
        matEdAttackPoint.color = new Color32(49, 77, 121, 255);
        matEdAttackLine.color = new Color32(49, 77, 121, 230);
        Resources.UnloadUnusedAssets();
        initialed = true;
    }

    #region 获取房屋主体的默认贴图（默认木地板、防水波导白瓷砖、经典魔法石瓷砖）
    public static int defaultFloorID = 1455;//墙地固定材质贴图ID(木地板)
    public static Texture2D floorTex = null;
    public static int defaultBodaID = 53174;//地面防水板砖7
    public static Texture2D bodaTex = null;
    public static int defaultYaoID = 4004;
    public static Texture2D yaoTex = null;
    /// <summary>
    /// The order fixes which result feeds which field: index 0 is floorTex, 1 is bodaTex, 2 is
    /// yaoTex.
    /// </summary>
    public static int[] texs = { defaultFloorID, defaultBodaID, defaultYaoID };
    public static IEnumerator GetDefaultTex()
    {
        var e = TexsData.GetTexturs(texs);
        // Drives the loader by hand, waiting one end-of-frame per step; once MoveNext returns
        // false, Current is read as the finished Texture2D array in the order of texs.
        while (e.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        Texture2D[] textures = e.Current as Texture2D[];
        floorTex = textures[0];
        bodaTex = textures[1];
        yaoTex = textures[2];
        SystemEvt.StopCorouttineAction(e);
    }
    #endregion
}
