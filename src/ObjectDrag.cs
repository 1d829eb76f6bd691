/*
 * Lets the mouse select and move a ceiling, a medallion on an edited region or a structure part,
 * and keeps MergeDrag's handles on it. A press on an object whose layer is in layers makes it
 * MergeDrag's target, or its parent for structure parts, and builds the handles. Dragging a
 * ceiling moves it along the floor, and both drag and release put the handles back on the current
 * box. On destroy the code clears the shared handle state once the container has few children
 * left.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectDrag : MonoBehaviour
{
	/// <summary>
	/// Only objects on one of these layer numbers respond to a press.
	/// </summary>
	private int[] layers = new int[] {
        31,
        21,
        13,
    };
	private Vector3 offset = Vector3.zero;
	void OnMouseDown()
    {
        // Presses over the GUI or outside the Free and Top views are ignored.
        if (ShareFunction.CursorOnGUI || (EnumList.viewMode != Enums.ViewType.Free && EnumList.viewMode != Enums.ViewType.Top))
        {
            return;
        }
        Cam.freezeCam = true;
        for (int i = 0; i < layers.Length; i++)
        {
            if (gameObject.layer == layers[i])
            {
                if (gameObject.layer == LyMgr.L_Jiaju_roof)
                {
                    MergeDrag.targetObject = gameObject;
                    MergeDrag.CreateParentTran(ClickModeType.DiaoDing);
                    MergeDrag.CreateEightPoints(ClickModeType.DiaoDing, gameObject);
                }
                else if (gameObject.layer == LyMgr.L_EditRegion)
                {
                    MergeDrag.targetObject = gameObject;
                    MergeDrag.CreateParentTran(ClickModeType.ShuiMoDao);
                    MergeDrag.CreateEightPoints(ClickModeType.ShuiMoDao, gameObject);
                }
                else if (gameObject.layer == LayerMask.NameToLayer("JieGou"))
                {
                    // Structure parts edit their parent, so the handles fit the parent's collider.
                    MergeDrag.targetObject = transform.parent.gameObject;
                    MergeDrag.CreateParentTran(ClickModeType.JieGou);
                    MergeDrag.CreateEightPoints(ClickModeType.JieGou, transform.parent.gameObject);
                }
                // The gap from the floor hit to the object's position is kept so a move does not
                // jump the object's centre onto the mouse. It is measured only in water-channel
                // mode.
                if (MergeDrag.currClickType == ClickModeType.ShuiMoDao)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer"))) //只计算地板层碰撞点
                    {
                        offset = transform.position - hit.point;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 按住拖拽
    /// </summary>
    void OnMouseDrag()
    {
        // Only the object MergeDrag is editing reacts to a drag.
        if (MergeDrag.targetObject != this.gameObject)
        {
            return;
        }
        if (EventSystem.current.IsPointerOverGameObject() || (EnumList.viewMode != Enums.ViewType.Free && EnumList.viewMode != Enums.ViewType.Top))
        {
            return;
        }
        if (this.gameObject.layer == LyMgr.L_Jiaju_roof)
        {
            // A ceiling follows the mouse first, then its handles follow the ceiling.
            MergeDrag.SetPosition(this.gameObject, offset);
            MergeDrag.DragCubeObj(this.transform.gameObject);
        }
        else if (this.gameObject.layer == LyMgr.L_EditRegion)
        {
            MergeDrag.DragCubeObj(this.transform.gameObject);
        }
        else if (this.gameObject.layer == LayerMask.NameToLayer("JieGou"))
        {
            MergeDrag.DragCubeObj(this.transform.parent.gameObject);
        }
    }
    /// <summary>
    /// 松手停止拖拽
    /// </summary>
    void OnMouseUp()
    {
        if (EventSystem.current.IsPointerOverGameObject() || (EnumList.viewMode != Enums.ViewType.Free && EnumList.viewMode != Enums.ViewType.Top))
        {
            return;
        }
        // Shows the handles again and places them on the object's current box.
        MergeDrag.HideShowPoints(true);
        if (this.gameObject.layer == LyMgr.L_Jiaju_roof)
        {
            MergeDrag.DragCubeObj(this.transform.gameObject);
        }
        else if (this.gameObject.layer == LyMgr.L_EditRegion)
        {
            MergeDrag.DragCubeObj(this.transform.gameObject);
        }
        else if (this.gameObject.layer == LayerMask.NameToLayer("JieGou"))
        {
            MergeDrag.DragCubeObj(this.transform.parent.gameObject);
        }
    }
    void OnDestroy()
    {
        if (MergeDrag.allParent)
        {
            // pointsParent is itself one of allParent's children. With more than two children,
            // this object's parent is destroyed and the handles hidden. Otherwise the whole
            // container goes and the handle state is reset, so the next CreateEightPoints builds
            // everything again.
            if (MergeDrag.allParent.transform.childCount > 2)
            {
                Destroy(this.transform.parent.gameObject);
                MergeDrag.HideShowPoints(false);
            }
            else
            {
                Destroy(MergeDrag.allParent);
                MergeDrag.pointsParent = null;
                MergeDrag.allParent = null;
                MergeDrag.dragPoints.Clear();
            }
        }
    }

}
