/// <summary>
/// The interface languages under the names the labels compare with EnumList.LanguageType.
/// </summary>
public static class LanguageType
{
    /// <summary>
    /// The Chinese interface: the labels read the Chinese table.
    /// </summary>
    public const EnumList.Language velmeVex = EnumList.Language.Chinese;
}
