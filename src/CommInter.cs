/*
 * Static helpers that pass panel open and close requests to the UIManager singleton by the enum
 * value's name, and load a texture into a RawImage through a coroutine started by a shared
 * delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClientCore;
using UnityEngine.UI;

public class CommInter
{
    /// <summary>
    /// 打开窗体
    /// </summary>
    /// <param name="m_nameStr"></param>
    /// <param name="m_type">0系统层   1置顶层</param>
    public static void OnOpenTopPanel(PanelName m_nameStr, UIManager.UITrasType m_type = UIManager.UITrasType.TopUI)
    {
        // No data, no parent and mFlag true; the only difference from OnOpenWindow's defaults is
        // the TopUI layer.
        Singleton<UIManager>.Instance.OpenWindow(m_nameStr.ToString(), null, true, null, m_type);
    }

    /// <summary>
    /// 打开窗体
    /// </summary>
    /// <param name="m_nameStr"></param>
    /// <param name="data"></param>
    /// <param name="mFlag"></param>
    /// <param name="rootTrans">父级对象</param>
    /// <param name="m_type">0系统层   1置顶层</param>
    public static void OnOpenWindow(PanelName m_nameStr, UIData data = null, bool mFlag = true, Transform rootTrans = null, UIManager.UITrasType m_type = UIManager.UITrasType.DefUI)
    {
        Singleton<UIManager>.Instance.OpenWindow(m_nameStr.ToString(), data, mFlag, rootTrans, m_type);
    }

    /// <summary>
    /// 关闭窗体
    /// </summary>
    /// <param name="m_nameStr"></param>
    /// <param name="m_ison">是否销毁</param>
    public static void OnCloseWindow(PanelName m_nameStr, bool m_ison = true)
    {
        Singleton<UIManager>.Instance.CloseWindow(m_nameStr.ToString(), m_ison);
    }

    public static void OnLoadImg(RawImage m_rawImg, int m_id)
    {
        // The coroutine runs through SystemEvt.StartCoroutineAction because this class is not a
        // MonoBehaviour and cannot start one itself.
        SystemEvt.StartCoroutineAction.Invoke(LoadImg(m_rawImg, m_id));
    }
    private static IEnumerator LoadImg(RawImage m_rawImg, int m_id)
    {
        IEnumerator ie = TexsData.GetTextur(m_id);
        // The loader is stepped by hand, one step per end of frame; once it finishes, ie.Current
        // is taken as the loaded texture.
        while (ie.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        // A null result leaves the image untouched and skips the stop call.
        if (ie.Current == null)
        {
            yield break;
        }
        // Unity's object truth test: if the image was destroyed while loading, the assignment is
        // skipped.
        if (m_rawImg)
        {
            m_rawImg.texture = ie.Current as Texture;
        }
        SystemEvt.StopCorouttineAction.Invoke(ie);
    }
}
