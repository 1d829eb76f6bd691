namespace YiGuiSystem
{
    /// <summary>
    /// Where a handle is mounted on a door or drawer front: the nine points of a 3 x 3 grid, read
    /// row by row from the top left. The handle style row casts its position toggle index to this
    /// enum, so the toggles follow the same order.
    /// </summary>
    public enum AnZhuangPosition
    {
        LeftUp,
        Up,
        RightUp,
        Left,
        Center,
        Right,
        LeftDown,
        Down,
        RightDown
    }
}
