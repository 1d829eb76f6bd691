/*
 * Shows or hides every object in DragRectMgr.BoundList at once, skipping null or destroyed
 * entries, and does nothing when the list itself is null.
 */
using UnityEngine;

public class JieGouAddHole
{
    public static void VisibleCtr(bool bl)
    {
        if (DragRectMgr.BoundList != null)
        {
            int iCont = DragRectMgr.BoundList.Count;
            for (int i = 0; i < iCont; i++)
            {
                if (DragRectMgr.BoundList[i])
                {
                    DragRectMgr.BoundList[i].SetActive(bl);
                }
            }
        }
    }
}
