/// <summary>
/// Wraps a single string as UIData so it can be passed into a panel's Init.
/// </summary>
public class UIApartmentGridData : UIData
{
    public string m_str;
    public UIApartmentGridData(string _str)
    {
        m_str = _str;
    }
}
