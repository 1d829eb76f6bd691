/// <summary>
/// Declares FllowMouse, a delegate type that takes no arguments and returns bool.
/// </summary>
public class DelegateFunc {
    public delegate bool FllowMouse();

}
