using System.Collections.Generic;
using System.Linq.Expressions;
using LitJson;
using script;
using script.common;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The attributes of a wallpapered wall (UIAttrWallpaper): how wide and how high one repeat of the
/// paper is (mm) and its turn (degrees). Changing them re-lays the paper on the wall.
/// </summary>
public class ModelAttribute_WallPaper
{
    static MatInfoEx curInfo = null;

    public static void GetAttributevalue(MatInfoEx info, Texture img)
    {
        curInfo = info;
        MessageDef.OnAttr attr = new MessageDef.OnAttr
        {
            arg_ison = true,
            arg_type = AttrNameType.wallpaper,
            arg_AttrData = new List<MessageDef.OnAttrData>
            {
                new MessageDef.OnAttrData { arg_onLock = true, arg_minValue = 100f, arg_maxValue = 5000f, arg_value = Mathf.Round(info.matUVInfo.width * 1000f) },
                new MessageDef.OnAttrData { arg_onLock = true, arg_minValue = 100f, arg_maxValue = 5000f, arg_value = Mathf.Round(info.matUVInfo.height * 1000f) },
                new MessageDef.OnAttrData { arg_onLock = true, arg_minValue = 0f, arg_maxValue = 360f, arg_value = info.matUVInfo.angle }
            }
        };
        string id = info.matUVInfo.mainTexIds != null && info.matUVInfo.mainTexIds.Count > 0 ? info.matUVInfo.mainTexIds[0] : string.Empty;
        CommInter.OnOpenWindow(PanelName.UIAttrWallpaper, new UIAttrWallpaperData(attr, img, info.obj.name, id, AttrNameType.wallpaper));
        MessageInterface<MessageDef.OnAttr>.msgHandler -= OnAttr_Mess;
        MessageInterface<MessageDef.OnAttr>.msgHandler += OnAttr_Mess;
    }

    /// <summary>
    /// The panel's slider messages carry the wallpaper type and its typed values none; both re-lay
    /// the paper while the panel is open.
    /// </summary>
    static void OnAttr_Mess(MessageDef.OnAttr arg)
    {
        if (curInfo == null || curInfo.obj == null || !Singleton<UIManager>.Instance.IsPanel(PanelName.UIAttrWallpaper.ToString()))
        {
            MessageInterface<MessageDef.OnAttr>.msgHandler -= OnAttr_Mess;
            return;
        }
        if (arg.arg_type != AttrNameType.wallpaper && arg.arg_type != AttrNameType.none)
            return;
        curInfo.matUVInfo.width = arg.arg_AttrData[0].arg_value / 1000f;
        curInfo.matUVInfo.height = arg.arg_AttrData[1].arg_value / 1000f;
        curInfo.matUVInfo.angle = arg.arg_AttrData[2].arg_value;
        MatsUtil.SetMat(curInfo);
    }
}
