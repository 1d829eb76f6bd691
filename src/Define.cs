public class Define
{
    /// <summary>
    /// Shared static state that the whole UI reads and writes.
    /// </summary>
    public static DefaultType defType;
    public static SelectStatus selectModel = SelectStatus.Closet;

    public enum DefaultType
    {
        none = 0,
        YiGui = 1,
        YiZhuang = 2,
        XiTong = 3,
        Floor = 4,
        Wall = 5,
        ChuGui = 6,
        MVR = 7,
    }

    public enum SelectStatus
    {
        Empty = 0,
        Board = 1,
        Closet = 2,
    }
}
