/*
 * List item that places itself whenever its index is set, using its owning UIWrapContent, and then
 * asks the owner to fill it.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class UIWarpContentItem : MonoBehaviour
{
    
    private int index;
    private UIWrapContent wrapContent;

    void OnDestroy()
    {
        wrapContent = null;
    }

    public UIWrapContent WarpContent
    {
        set
        {
            wrapContent = value;
        }
    }

    public int Index
    {
        get
        {
            return index;
        }
        // WarpContent must be set first, because its position and callback are needed here. Names
        // are padded to two digits, so 7 becomes "07" and 12 stays "12"; negative indices are
        // placed and named but not initialized.
        set
        {
            index = value;
            transform.localPosition = wrapContent.getLocalPositionByIndex(index);
            gameObject.name = index < 10 ? "0" + index : "" + index;
            if (wrapContent.onInitializeItem != null && index >= 0)
            {
                wrapContent.onInitializeItem(gameObject, index);
            }
        }
    }
}
