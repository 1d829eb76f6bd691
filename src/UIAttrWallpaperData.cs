using UnityEngine;


public class UIAttrWallpaperData : UIData
{
	/// <summary>
	/// 数据
	/// </summary>
	public MessageDef.OnAttr m_horData;
    /// <summary>
    /// 墙纸缩略图
    /// </summary>
    public Texture m_Img;
    /// <summary>
    /// 墙纸ImgName
    /// </summary>
    public string m_ImgName;

    /// <summary>
    /// 墙纸id
    /// </summary>
    public string m_ID;
    /// <summary>
    /// Sent with slider updates so listeners can tell which attribute changed.
    /// </summary>
    public AttrNameType m_type;
    /// <summary>
    /// 构造函数
    /// </summary>
    public UIAttrWallpaperData(MessageDef.OnAttr _horData, Texture _Img, string _ImgName, string _ID, AttrNameType _type)
	{
		// Holds the row ranges and values, plus the thumbnail, name and id of the selected
		// wallpaper.
		m_horData = _horData;
        m_Img = _Img;
        m_ImgName = _ImgName;
        m_ID = _ID;
        m_type = _type;
    }
}
