/*
 * Fills the Text on the same GameObject with the string stored under key. It looks the string up
 * in ChineseManager or EnglishManager once in Start, then again on every OnChangeLang message.
 * Start chooses the table from EnumList.LanguageType, while messages choose it from arg_lang. The
 * two can select differently for the same key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationLab : MonoBehaviour
{
    /// <summary>
    /// Defaults to a single space, so a label with no key set looks up " ".
    /// </summary>
    public string key = " ";

    void Start()
    {
        MessageInterface<MessageDef.OnChangeLang>.msgHandler += OnChangeLang;
        OnLangText();
    }

    private void OnDestroy()
    {
        MessageInterface<MessageDef.OnChangeLang>.msgHandler -= OnChangeLang;
    }

    private void OnChangeLang(MessageDef.OnChangeLang arg)
    {
        // Only Chinese selects the Chinese table; any other language value falls back to English.
        if (arg.arg_lang == EnumList.Language.Chinese)
        {
            this.GetComponent<Text>().text = ChineseManager.GetInstance.GetValue(key);
        }
        else {
            this.GetComponent<Text>().text = EnglishManager.GetInstance.GetValue(key);
        }
    }

    /// <summary>
    /// A null argument keeps the current key, and a non-null one replaces it before lookup. Only
    /// the velmeVex language type selects the Chinese table.
    /// </summary>
    public void OnLangText(string m_key = null)
    {
        if (m_key != null)
        {
            key = m_key;
        }
        if (EnumList.LanguageType == LanguageType.velmeVex)
        {
            this.GetComponent<Text>().text = ChineseManager.GetInstance.GetValue(key);
        }
        else
        {
            this.GetComponent<Text>().text = EnglishManager.GetInstance.GetValue(key);
        } 
       
    }


}
