/*
 * Chooses which tool labels and camera height the TouchWindow panel shows, and when that panel,
 * its range camera and the TouchJoy joystick are visible. Start scans the assembly for
 * TouchBaseView subclasses that carry TouchWindowAttribute and stores each attribute under its
 * class name. Each Update picks a type name from the view mode and payProject and looks up its
 * lazily created view object. It then copies that object's two button labels and camera height
 * into TouchWindow and records the applied name, so the copy happens only when the name changes.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Alchemy;
using UnityEngine.UI;

public class TouchRangeCamera : UFrame
{
    static string currViewName;
    public static string typeName;

    /// <summary>
    /// Keyed by simple class name and static, so it is shared by all instances; Add throws if the
    /// same name is added twice.
    /// </summary>
    static SortedDictionary<string, TouchWindowAttribute> views = new SortedDictionary<string, TouchWindowAttribute>();

    void Start()
    {
        ReflectionFun();
    }

    /// <summary>
    /// 属性查找窗口
    /// </summary>
    /// <param name="viewName"></param>
    /// <returns></returns>
    public TouchBaseView FindTool(string viewName)
    {
        TouchWindowAttribute view;
        // Returns null for a null name or for a type with no registered attribute, such as YZView.
        if (viewName == null || !views.TryGetValue(viewName, out view))
            return null;

        return view.Instance;
    }

    /// <summary>
    /// 遍历Attribute
    /// </summary>
    void ReflectionFun()
    {
        Assembly asm = Assembly.GetExecutingAssembly();
        Type[] types = asm.GetTypes();
        foreach (Type type in types)
        {
            // Only concrete subclasses count; an attribute on a class outside TouchBaseView's tree
            // is ignored.
            if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(TouchBaseView)))
            {
                foreach (Attribute attr in type.GetCustomAttributes(true))
                {
                    TouchWindowAttribute wndAttr = attr as TouchWindowAttribute;
                    if (wndAttr != null)
                        views.Add(type.Name, wndAttr);
                }
            }
        }
    }
    void NewView(TouchBaseView touchView)
    {
        // TouchWindow.instance must exist, and the first child of each of its buttons must hold
        // the Text label.
        if (touchView == null) return;
        TouchWindow.instance.drawLineBut.transform.GetChild(0).GetComponent<Text>().text = touchView.startButName;
        TouchWindow.instance.setPointBut.transform.GetChild(0).GetComponent<Text>().text = touchView.endButName;
        TouchWindow.instance.RangeCamHight = touchView.cameraHeight;
    }
    void Update()
    {
        // The 2D view always uses TwoView, whatever tool is selected.
        if (EnumList.viewMode == Enums.ViewType.TwoD)
        {
            // Setting typeName here means it stays TwoView after leaving the 2D view, so under
            // YingZhuang the panel hides until typeName changes.
            typeName = typeof(TwoView).Name;
            if (!TouchWindow.instance.gameObject.activeSelf)
            {
                TouchWindow.instance.touchRangeCam.GetComponent<Camera>().enabled = true;
                TouchWindow.instance.gameObject.SetActive(true);
            }
            // currViewName holds the last applied name, so labels are rewritten only on a change.
            if (currViewName != typeName && TouchWindow.instance.gameObject.activeSelf)
            {
                TouchBaseView touchView = FindTool(typeName);
                NewView(touchView);
                currViewName = typeName;
            }
        }
        else if (EnumList.payProject == EnumList.PayProjec.YingZhuang)
        {
            if (typeName != typeof(TwoView).Name)
            {
                // When the panel is reopened, the current tool is reapplied at once, and the next
                // check then finds the names equal.
                if (!TouchWindow.instance.gameObject.activeSelf)
                {
                    TouchWindow.instance.touchRangeCam.GetComponent<Camera>().enabled = true;
                    TouchWindow.instance.gameObject.SetActive(true);
                    TouchBaseView touchView = FindTool(typeName);
                    NewView(touchView);
                    currViewName = typeName;
                }
                if (currViewName != typeName && TouchWindow.instance.gameObject.activeSelf)
                {
                    TouchBaseView touchView = FindTool(typeName);
                    NewView(touchView);
                    currViewName = typeName;
                }
            }
            else
            {
                if (TouchWindow.instance.gameObject.activeSelf)
                {
                    TouchWindow.instance.gameObject.SetActive(false);
                }
                if (TouchWindow.instance.touchRangeCam.GetComponent<Camera>().enabled)
                {
                    TouchWindow.instance.touchRangeCam.GetComponent<Camera>().enabled = false;
                }
            }
        }
        else
        {
            if (TouchWindow.instance.gameObject.activeSelf)
            {
                TouchWindow.instance.touchRangeCam.GetComponent<Camera>().enabled = false;
                TouchWindow.instance.gameObject.SetActive(false);
            }
        }
        // The joystick is shown only in the Free view, independently of the panel.
        if (TouchJoy.instance != null)
        {
            if (EnumList.viewMode == Enums.ViewType.Free)
            {
                if (!TouchJoy.instance.gameObject.activeSelf)
                {
                    TouchJoy.instance.gameObject.SetActive(true);
                }
            }
            else
            {
                if (TouchJoy.instance.gameObject.activeSelf)
                {
                    TouchJoy.instance.gameObject.SetActive(false);
                }
            }
        }
    }
}

#region 窗口Attribute
[AttributeUsage(AttributeTargets.Class)]
public class TouchWindowAttribute : Attribute
{
    public TouchBaseView instance_;

    public Type type;
    public string startButName;
    public string endButName;
    public float cameraHeight;
    public TouchWindowAttribute(string startBName, string endBName, float camHeight, Type ty)
    {
        startButName = startBName;
        endButName = endBName;
        cameraHeight = camHeight;
        type = ty;
    }

    /// <summary>
    /// Creates the view object on first access and copies the attribute's values into it. The
    /// attribute stored in views keeps that object, so later lookups return the same one.
    /// </summary>
    public TouchBaseView Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = ScriptableObject.CreateInstance(type) as TouchBaseView;
                instance_.type = type;
                instance_.startButName = startButName;
                instance_.endButName = endButName;
                instance_.cameraHeight = cameraHeight;
            }
            return instance_;
        }
    }
}
#endregion
