/// <summary>
/// 参式属性
/// </summary>
public class UIAttrPartsData : UIData
{
    public MessageDef.OnAttr m_horData;
    public AttrNameType m_type;
    /// <summary>
    /// Stores the initial attribute message and the attribute type, which the parts panel reads in
    /// Init and Start.
    /// </summary>
    public UIAttrPartsData(MessageDef.OnAttr _horData, AttrNameType _type)
    {
        m_horData = _horData;
        m_type = _type;
    }
}
