/*
 * Carries a local position and three callbacks into UIEditorWall; each button there invokes its
 * callback, which may be null, and then closes the panel.
 */
using UnityEngine;
using script.common;

public class UIEditorWallData : UIData
{
    public Vector3 m_poV3;
    public UIEditorWallData(Vector3 _poV3,CancelFuc _cancelFunc, SplitFunc _splitDunc, DelFunc _delFunc)
    {
        OnCancelFuc = _cancelFunc;
        OnSplitFunc = _splitDunc;
        OnDelFunc = _delFunc;
        m_poV3 = _poV3;
    }
    public delegate void CancelFuc();

    public delegate void SplitFunc();

    public delegate void DelFunc();
    public CancelFuc OnCancelFuc { get; private set; }
    public SplitFunc OnSplitFunc { get; private set; }
    public DelFunc OnDelFunc { get; private set; }
}
