/// <summary>
/// Panel with no behaviour of its own: Init accepts any data and returns true.
/// </summary>
public class UINull : UIBase {
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();
    }
}
