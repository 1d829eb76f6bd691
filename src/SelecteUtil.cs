/*
 * Keeps the current selection in one static set shared by every selectable component, and
 * subscribes each selected object's Delete to the delete key. On a mouse press, UnSelectCheck
 * either clears the selection, keeps it, or drops only the entries whose type differs from the
 * clicked object's.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelecteUtil : MonoBehaviour, ISelecte, IDelete
{
    protected static HashSet<SelecteUtil> selectedObjs = new HashSet<SelecteUtil>();

    public static int SeleceteCount { get { return selectedObjs.Count; } }

    public static void UnSelectCheck()
    {
        if (ShareFunction.CursorOnGUI) return;
        if (null != InputEvt.mNull) InputEvt.mNull();

        RaycastHit hit;
        if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, Camera.main.cullingMask))
        {
            SelecteUtil t = hit.collider.GetComponent<SelecteUtil>();
            if (t) t.UnSelecte(t);
            else
            {
                switch (hit.collider.tag)
                {
                    case "DH_UI":
                    case "OperateTool":
                        return;
                    default:
                        UnSelecteAll();
                        return;
                }
            }
        }
        else
            UnSelecteAll();
    }
    /// <summary>
    /// Selecting twice adds Delete to the key event twice while the set keeps one entry, and one
    /// UnSelecte removes only one of those subscriptions.
    /// </summary>
    public virtual void Selecte()
    {
        selectedObjs.Add(this);
        InputEvt.Key_Delete_Down += Delete;
    }
    public virtual void UnSelecte()
    {
        selectedObjs.Remove(this);
        InputEvt.Key_Delete_Down -= Delete;
    }
    public static void UnSelecteAll()
    {
        // Deselects the first item and recurses with a fresh enumerator. This ends only if
        // UnSelecte removes the item from the set, so overrides need to call the base method.
        using (HashSet<SelecteUtil>.Enumerator itor = selectedObjs.GetEnumerator())
        {
            if (itor.MoveNext())
            {
                itor.Current.UnSelecte();

                UnSelecteAll();
            }
        }
    }
    public virtual void UnSelecte(SelecteUtil hitObj)
    {
        using (HashSet<SelecteUtil>.Enumerator itor = selectedObjs.GetEnumerator())
        {
            if (itor.MoveNext())
            {
                // Each pass checks only the item at the front of the enumeration, and recursion
                // stops at the first item whose runtime type equals the clicked object's.
                if (itor.Current.GetType() != hitObj.GetType())
                {
                    itor.Current.UnSelecte();
                    UnSelecte(hitObj);
                }
            }
        }
    }
    public virtual void Delete()
    {
    }
    public virtual void OnDestroy()
    {
        selectedObjs.Remove(this);
        InputEvt.Key_Delete_Down -= Delete;
    }
}
