/// <summary>
/// Sun settings window, opened from the custom light source panel; it needs no opening data and
/// closes with its close button.
/// </summary>
public class UISunSetting : UIBase
{
    public override bool Init(UIData data)
    {
        return true;
    }
}
