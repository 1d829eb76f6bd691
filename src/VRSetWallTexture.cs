/*
 * Holds the texture and ID chosen by a texture load and the wall or floor picked by the ray.
 * SetWallTexture applies them through MatsUtil.
 */
using System.Collections.Generic;
using UnityEngine;

public class VRSetWallTexture : MonoBehaviour
{
    /// <summary>
    /// VRDownModel.GetTexture fills these lists with one entry, and VRTK_Ray clears them after
    /// applying.
    /// </summary>
    public static List<Texture2D> currTextures = new List<Texture2D>();
    public static List<string> ids = new List<string>();

    public static GameObject wallGo;
    public static void SetWallTexture()
    {
        //判断贴图材质球是否有选中并且已经赋予材质
        if (wallGo == null || currTextures.Count <= 0 || ids.Count <= 0)
        {
            return;
        }

        // The texture and ID lists are copied, so clearing the static lists afterwards leaves the
        // applied material intact.
        MatInfoEx matInfo = new MatInfoEx(new List<Texture>(currTextures), wallGo, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0, 0, 0, 1, .6f, .6f, null);

        MatInfoEx myMat = MatsUtil.Get(wallGo.name, 0);
        if (myMat != null)
        {
            // Keeps the original texture already recorded for this wall.
            matInfo.origTex = myMat.origTex;
        }

        matInfo.matUVInfo.mainTexIds = new List<string>(ids);
        matInfo.matUVInfo.programMapType = Enums.ProgramMapType.WuFengZhiPu;

        MatsUtil.SetMat(matInfo, null, null);
    }
}
