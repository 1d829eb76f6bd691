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

    /// <summary>
    /// Layer codes of closet and cabinet parts as the goods info gives them ("layer"); the same
    /// codes prefix the part names that ClosetJsonMgr.GetTypeByName reads.
    /// </summary>
    public enum LayerMask
    {
        Frame = 80,
        Ground = 81,
        Ceil = 82,
        KitchenBox = 83,
        Upper = 84,
        Connector = 85,
        TailorHole = 851,
        VerticalLintel = 86,
        SidePillar = 87,
    }

    public enum SelectStatus
    {
        Empty = 0,
        Board = 1,
        Closet = 2,
    }
}
