/*
 * Names two language files; the static field starts on the Chinese file.
 */
using UnityEngine;

public class LocalizationManager
{
    public const string chinese = "Chinese.txt";
    public const string english = "English.txt";

    public static string language = chinese;

}
