/*
 * Bundles the system and custom variable messages that UIEditorPanel reads in Init before building
 * its input rows.
 */
using UnityEngine;
using script.common;

public class UIEditorPanelData : UIData
{
    public MessageDef.OnSystemVariables m_systemDate;
    public MessageDef.OnCustomVariables m_customVariables;
    public UIEditorPanelData(MessageDef.OnSystemVariables _systemDate, MessageDef.OnCustomVariables _customVariables)
    {
        m_systemDate = _systemDate;
        m_customVariables = _customVariables;
    }
}
