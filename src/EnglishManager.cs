/*
 * Reads Config/<language> as key=value lines into a dictionary and returns values by key;
 * GetInstance creates one shared English instance on first access and reuses it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 英文的管理器
/// </summary>
public class EnglishManager {
    private static EnglishManager _instance;
    private Dictionary<string, string> dic = new Dictionary<string, string>();

    public EnglishManager(string language) {
        // If no asset exists at that path, Resources.Load gives null and reading text throws.
        TextAsset text = Resources.Load<TextAsset>("Config/" + language);
        string content = text.text;
        string[] strs = content.Split('\n');
        foreach (string item in strs) {
            if (item == null)
                continue;
            string[] tempStrs = item.Split('=');
            if (tempStrs.Length < 2)
                continue;
            // A duplicate key replaces the earlier value. Text after a second '=' is dropped, and a trailing '\r' is
            // kept.
            dic[tempStrs[0]] = tempStrs[1];
        }
    }

    public static EnglishManager GetInstance {
        get {
            if (_instance == null) {
                _instance = new EnglishManager("English");
            }
            return _instance;
        }
    }

    /// <summary>
    /// An unknown key yields null, so callers must handle a missing translation themselves.
    /// </summary>
    public string GetValue(string key) {
        if (!dic.ContainsKey(key)) {
            return null;
        }
        string value = null;
        dic.TryGetValue(key, out value);
        return value;

    }

}
