/*
 * Loads key=value lines from the text asset Config/<language> into a dictionary once and answers
 * lookups from it; GetInstance builds the shared instance for Chinese on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 中文的管理器
/// </summary>
public class ChineseManager {
    private static ChineseManager _instance;
    private Dictionary<string, string> dic = new Dictionary<string, string>();
    public ChineseManager(string language) {
        // Resources.Load returns null when the asset is absent, so the following read of text
        // throws.
        TextAsset text = Resources.Load<TextAsset>("Config/" + language);
        string content = text.text;
        // Only the text before the second '=' becomes the value. A line with a repeated key
        // replaces the earlier value.
        string[] strs = content.Split('\n');
        foreach (string item in strs) {
            if (item == null) continue;
            string[] tempStrs = item.Split('=');
            if (tempStrs.Length < 2) continue;
            dic[tempStrs[0]] = tempStrs[1];
        }
    }

    public static ChineseManager GetInstance {
        get {
            if (_instance == null) 
                _instance = new ChineseManager("Chinese");          
            return _instance;          
        }
    }

    /// <summary>
    /// Returns null for an unknown key; a value can end in '\r' when the file uses CRLF line ends,
    /// because lines are split on '\n' only.
    /// </summary>
    public string GetValue(string key) {
        if (!dic.ContainsKey(key))
        {
            return null;
        }
        string value = null;
        dic.TryGetValue(key, out value);
        return value;

    }

}
