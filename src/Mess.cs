/*
 * Broadcasts a view-type change as an OnViewState message, which UnitNav listens to.
 */
using script;
using script.common;
using DG.Tweening;
using UnityEngine;
public class Mess
{
    public static void OnViewState(Enums.ViewType m_viewType)
    {
        MessageInterface<MessageDef.OnViewState>.Dispatch(new MessageDef.OnViewState()
        {
            arg_viewTypee = m_viewType
        });
    }
}
