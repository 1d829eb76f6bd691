/*
 * Drives a resize handle. Pressing it sets JieGouMgr.dragType to DRAG_POINT, which stops
 * JieGouDrag from moving the model. Dragging switches ModelAttribute_Struc to Scale mode and
 * refreshes the current object's size by its name type. Releasing resets mState, dragType and the
 * Slider mode.
 */
using UnityEngine;

public class JieGouDragPointMgr : MonoBehaviour
{
    public void OnMouseDown()
    {
        JieGouMgr.dragType = JieGouMgr.DragType.DRAG_POINT;
    }
    public void OnMouseDrag()
    {
        // With no current object there is nothing to resize.
        if (ModelAttribute_Struc.curObj == null)
        {
            return;
        }
        ModelAttribute_Struc.useFunc = ModelAttribute_Struc.UseFunc.Scale;
        if (ModelAttribute_Struc.curObj.name.Contains("zhuzi"))
        {
            ModelAttribute_Struc.GetModelSize(AttrNameType.struct_zhuzi);
        }
        else if (ModelAttribute_Struc.curObj.name.Contains("hengliang"))
        {
            ModelAttribute_Struc.GetModelSize(AttrNameType.struct_hengliang);
        }
        else if (ModelAttribute_Struc.curObj.name.Contains("ditai"))
        {
            ModelAttribute_Struc.GetModelSize(AttrNameType.struct_ditai);
        }
    }

    public void OnMouseUp()
    {
        JieGouMgr.mState = 0;
        JieGouMgr.dragType = JieGouMgr.DragType.NONE;
        ModelAttribute_Struc.useFunc = ModelAttribute_Struc.UseFunc.Slider;
    }
}
