/*
 * Keeps a static handle to the VR main canvas and shows or hides it, recording the state in
 * vrMainCanvasHildShow; Awake hides it, so it starts hidden.
 */
using UnityEngine;
public class VRCanvas_Main : MonoBehaviour
{

    public static VRCanvas_Main instance;
    public VRMainCanvasHildShow vrMainCanvasHildShow = VRMainCanvasHildShow.Hild;

    private void Awake()
    {
        instance = this;
        MainCanvasHildShow(false);
    }

    public enum VRMainCanvasHildShow
    {
        Hild,
        Show
    }
    public void MainCanvasHildShow(bool bl)
    {
        if (bl)
        {
            vrMainCanvasHildShow = VRMainCanvasHildShow.Show;
        }
        else
        {
            vrMainCanvasHildShow = VRMainCanvasHildShow.Hild;
        }
        this.gameObject.SetActive(bl);
    }
}
