/*
 * Holds two static click actions and a static list of drawer objects shared by all code that uses
 * the class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*家具UI相关调用*/
public class UI_OpenDrawer
{
    public static Action ClickEvt;
    public static Action ClickAllEvt;

    public static List<GameObject> drawerList = new List<GameObject>();


    public UI_OpenDrawer()
    {
    }

    void OnClick()
    {
    }

    void ShowHdl()
    {
    }
}
