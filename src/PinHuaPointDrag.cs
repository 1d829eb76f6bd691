/*
 * A drag handle that shows the selected material and freezes the camera while pressed, and shows
 * the unselected material on release. While dragged it resizes through MergeDrag.DragPoint;
 * structure mode resizes ModelAttribute_Struc.curObj and the other modes resize
 * MergeDrag.targetObject.
 */
using UnityEngine;

public class PinHuaPointDrag : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<MeshRenderer>().material = MergeDrag.UnselctedMat;
    }

    public void OnMouseDown()
    {
        Cam.freezeCam = true;
        GetComponent<MeshRenderer>().material = MergeDrag.SelectedMat;

    }

    public void OnMouseDrag()
    {
        switch (MergeDrag.currClickType)
        {
            case ClickModeType.JieGou:
                MergeDrag.DragPoint(ModelAttribute_Struc.curObj, this.gameObject);
                break;
            case ClickModeType.DiaoDing:
                MergeDrag.DragPoint(MergeDrag.targetObject, this.gameObject);
                break;
            case ClickModeType.ShuiMoDao:
                MergeDrag.DragPoint(MergeDrag.targetObject, this.gameObject);
                break;
            default:
                break;
        }
    }

    public void OnMouseUp()
    {
        GetComponent<MeshRenderer>().material = MergeDrag.UnselctedMat;
    }
}
