/*
 * Creates a button from a loaded resource, parents it to the shared canvas and hides it until the
 * static Show action is invoked. Clicking it fires ClickEvt and then hides the button again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*家具UI相关调用*/
public class UI_OpenDoor
{
    public static Action ClickEvt;
    public static Action ClickAllEvt;
    public static Action<string> doorDir;
    /// <summary>
    /// Every constructed instance adds its handler here, so one invocation shows or hides each
    /// instance's button.
    /// </summary>
    public static Action<bool, ShowPos> Show;

    public static List<GameObject> doorList = new List<GameObject>();

    GameObject open;
    Canvas cvs;
    public UI_OpenDoor()
    {
        open = UnityEngine.Object.Instantiate(Resources.Load("YiGui/OpenDoor/BtnOpen")) as GameObject;
        open.GetComponent<Button>().onClick.AddListener(Click);
        Show += ShowHdl;
        cvs = CommonUtils.SetCanvas().GetComponent<Canvas>();
        open.transform.SetParent(cvs.gameObject.transform);
        open.transform.localScale = Vector3.one;
        open.SetActive(false);
    }

    void Click()
    {
        if (ClickEvt != null) ClickEvt();
        ShowHdl(false, ShowPos.MousePos);
    }

    void ShowHdl(bool show, ShowPos pos)
    {

        open.SetActive(show);
        if (show)
        {
            // Subtracting half the canvas pixel size offsets the mouse position by the canvas
            // centre; e.g. mouse (960,540) on a 1920x1080 canvas gives local (0,0).
            Vector3 offset = new Vector3(cvs.pixelRect.width / 2, cvs.pixelRect.height / 2);
            open.transform.localPosition = Input.mousePosition-offset;
        }
    }

    public enum ShowPos
    {
        MousePos
    }
}
