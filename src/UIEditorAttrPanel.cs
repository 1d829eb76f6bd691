/*
 * Empty panel whose Init accepts any data and always succeeds.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using script.common;

public class UIEditorAttrPanel : UIBase
{
    public override bool Init(UIData data)
    {
        return true;
    }
}
