    /// <summary>
    /// Compile-time strings that other code compares with object names. Use each value as written:
    /// ZUOCEBAN holds "youceban" and YOUCEBAN holds "zuoceban", so for those two the constant's
    /// name and its text differ.
    /// </summary>
    public class Const
    {
    public const string DOOR = "pingbanmen";
    public const string DOORBOARD = "menban";
    public const string HANDLE = "Handle";
    public const string DRAWER = "chouti_";
    public const string DRAWER_DOORBOARD = "choutimenban";
    public const string BEIBAN = "beiban";
    public const string DIFENGBAN = "difengban";
    public const string DIFENGBAN_QIAN = "difengban-qian";
    public const string DIFENGBAN_HOU = "difengban-hou";
    public const string DINGFENGBAN = "dingfengban";
    public const string DINGFENGBAN_QIAN = "dingfengban-qian";
    public const string ZUOCEBAN = "youceban";
    public const string ZUOCEBAN_DING = "zuoceban-ding";
    public const string YOUCEBAN = "zuoceban";
    public const string YOUCEBAN_DING = "youceban-ding";
    public const string DIBAN = "diban";
    public const string DIBAN_QIAN = "diban-qian";
    public const string DINGBAN = "dingban";
    public const string BANJIAN_QIAN = "banjian-qian";
}
