using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data of the style and material picker (UIStyleMaterial): which part and which attribute the
/// pick is for, and where the caller shows the picked style (its thumbnail, name and object).
/// </summary>
public class UIStyleTypeData : UIData
{
    /// <summary>
    /// Index of the caller's entry the pick belongs to.
    /// </summary>
    public int m_index;
    public PartType m_partType;
    public AttrType m_attrType;
    /// <summary>
    /// Thumbnail that shows the picked style; may be null.
    /// </summary>
    public RawImage m_img;
    /// <summary>
    /// Label that shows the picked style's name; may be null.
    /// </summary>
    public Text m_nameLab;
    /// <summary>
    /// The caller's entry object; may be null.
    /// </summary>
    public GameObject m_obj;

    public UIStyleTypeData(int _index, PartType _partType, AttrType _attrType, RawImage _img = null, Text _nameLab = null, GameObject _obj = null)
    {
        m_index = _index;
        m_partType = _partType;
        m_attrType = _attrType;
        m_img = _img;
        m_nameLab = _nameLab;
        m_obj = _obj;
    }
}
