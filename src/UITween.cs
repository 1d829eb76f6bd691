/*
 * Both helpers slide a RectTransform's local X to a target value over a duration, 0.5 seconds by
 * default, with cubic easing.
 */
using UnityEngine;
using DG.Tweening;

public class UITween
{
    public static void InitEnter(RectTransform m_rectTrans, float m_endValue, float m_duration = 0.5f)
    {
        Tweener tweener = m_rectTrans.DOLocalMoveX(m_endValue, m_duration);//执行动画    
        // SetUpdate(true) makes the tween run independently of Time.timeScale, so it still plays
        // while the game is paused.
        tweener.SetEase(Ease.InOutCubic).SetUpdate(true);
    }

    public static void InitExit(RectTransform m_rectTrans, float m_endValue, float m_duration = 0.5f)
    {
        Tweener tweener = m_rectTrans.DOLocalMoveX(m_endValue, m_duration);//执行动画  
        tweener.SetEase(Ease.InOutCubic).SetUpdate(true);
    }
}
