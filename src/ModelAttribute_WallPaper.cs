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
        // Only the paper still on the wall is re-laid (a brush may have laid another since), and
        // only when a value changed: the panel echoes its values when it opens.
        if (arg.arg_type != AttrNameType.wallpaper && arg.arg_type != AttrNameType.none || MatsUtil.Get(curInfo.obj.name, curInfo.MatID) != curInfo)
            return;
        float width = arg.arg_AttrData[0].arg_value / 1000f, height = arg.arg_AttrData[1].arg_value / 1000f, angle = arg.arg_AttrData[2].arg_value;
        if (Mathf.Approximately(width, curInfo.matUVInfo.width) && Mathf.Approximately(height, curInfo.matUVInfo.height) && Mathf.Approximately(angle, curInfo.matUVInfo.angle))
            return;
        curInfo.matUVInfo.width = width;
        curInfo.matUVInfo.height = height;
        curInfo.matUVInfo.angle = angle;
        MatsUtil.SetMat(curInfo);
    }
}
