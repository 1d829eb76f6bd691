/*
 * Carries the line mode and a cancel callback into the line-generation panel through its Init
 * data.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
public class UIXianData : UIData
{
    public EnumList.IsXian m_isXian;
    public UIXianData(EnumList.IsXian isXian,OnCancelBtn _onCancel)
    {
        this.m_isXian = isXian;
        this.OnCancel = _onCancel;
    }
    public delegate void OnCancelBtn();
    public OnCancelBtn OnCancel { get; private set; }
}
