/// <summary>
/// Carries the sink-or-stove mode and the cancel callback that UIWaterTank reads in Init and
/// invokes when it closes.
/// </summary>
public class UIWaterTankData : UIData
{
    public EnumList.IsXian m_isXian;


    public UIWaterTankData(EnumList.IsXian isXian, OnCancelBtn _onCancel)
    {
        m_isXian = isXian;
        OnCancel = _onCancel;
    }

    public delegate void OnCancelBtn();
    public OnCancelBtn OnCancel { get; private set; }
}
