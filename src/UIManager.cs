/*
 * Opens, tracks and closes UI windows built from prefabs in Resources. Init finds the Canvas, UI
 * Camera and TopCanvas objects by name and must run before any window opens. OpenWindow loads
 * Prefabs/UI/<name>, keeps it only if its UIBase.Init accepts the data, and records it by name, so
 * later opens of the same name reuse that instance. CloseWindow either hides a window or destroys
 * it and forgets it, unloading unused assets after every tenth destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    private Transform UITrans;
    private Camera UICamera;
    private Canvas UIcanvas;
    private Canvas UITopCanvas;
    public RectTransform RectCanvas;
    /// <summary>
    /// Number of destroying closes between calls to Resources.UnloadUnusedAssets.
    /// </summary>
    private const int ThreashlodNum = 10;
    /// <summary>
    /// Path formats are filled with a prefab name through string.Format; for example, UIRootPath
    /// with "UIShop" loads Prefabs/UI/UIShop.
    /// </summary>
    private const string UIRootPath = "Prefabs/UI/{0}";
    private const string UITemPath = "Prefabs/UI/Template/{0}";
    public const string UIEffect = "Prefabs/Effect/UI/{0}";
    public const string UIModel = "Prefabs/Model/UI/{0}";
    public const string UIDefault = "Prefabs/UI/Default/{0}";
    public const string UIItem = "Prefabs/UI/Item/{0}";
    private int _currentNum;
    private Transform _baseWindow;
    /// <summary>
    /// Windows keyed by name; an entry is added only after Init succeeds, stays while the window is
    /// hidden, and is removed when the window is destroyed.
    /// </summary>
    private readonly Dictionary<string, UIDetail> _mAllUI = new Dictionary<string, UIDetail>();
    public UITrasType mUIType = UITrasType.UI;

    public Transform GetUITrans
    {
        get { return UITrans; }
    }
    /// <summary>
    ///  UI管理器启动初始化方法
    /// </summary>
    public void Init()
    {
        UITrans = GameObject.Find("Canvas").transform;
        RectCanvas = UITrans.GetComponent<RectTransform>();
        UICamera = GameObject.Find("UI Camera").GetComponent<Camera>();
        UIcanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        UITopCanvas = GameObject.Find("TopCanvas").GetComponent<Canvas>();
    }

    /// <summary>
    /// 窗体类型
    /// </summary>
    public enum UITrasType
    {
        None,
        UI,
        DefUI,
        TopUI
    }

    /// <summary>
    /// 背景
    /// </summary>
    /// <param name="szName"></param>
    /// <param name="rootTrans"></param>
    /// <param name="mType"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public GameObject AddDefaultTrans(string szName, Transform rootTrans = null, UITrasType mType = UITrasType.UI, UIData data = null)
    {
        // Loads from the Item folder whatever mType and data are, and returns null when the prefab
        // is missing.
        return ResourceLoadPrefab(szName, UIItem,rootTrans);
    }
    /// <summary>
    /// True only for a recorded window whose script still exists.
    /// </summary>
    public bool IsPanel(string szName)
    {
        if (_mAllUI.ContainsKey(szName))
        {
            var panelData = _mAllUI[szName];
            if (panelData != null && panelData.uiScript != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows or hides every recorded window except UITitle and UIComm.
    /// </summary>
    public void WindowState(bool m_falg = true)
    {
        foreach (var pair in _mAllUI)
        {
            var window = _mAllUI[pair.Key].uiScript;
            if (window != null && pair.Key != "UITitle" && pair.Key != "UIComm")
            {
                window.gameObject.SetActive(m_falg);
            }
        }
    }

    /// <summary>
    /// Like WindowState, but with no windows left out.
    /// </summary>
    public void UIState(bool m_falg = true)
    {
        foreach (var pair in _mAllUI)
        {
            var window = _mAllUI[pair.Key].uiScript;
            if (window != null)
            {
                window.gameObject.SetActive(m_falg);
            }
        }
    }

    /// <summary>
    /// 需要在Resources/Prefabs/UI/路径下有对应名字的窗体预制体
    /// </summary>
    /// <param name="szName"> 窗体CS类名</param>
    /// <param name="mFlag"> 是否重复初始化窗体数据</param>
    /// <param name="rootTrans"> 窗体父物体节点</param>
    /// <param name="mType"> 窗体类型</param>
    public void OpenWindow(string szName, UIData data = null, bool mFlag = true, Transform rootTrans = null, UITrasType mType = UITrasType.DefUI)
    {
        // An already recorded window is re-initialized only when mFlag is set, and is then shown.
        if (_mAllUI.ContainsKey(szName))
        {
            var panelData = _mAllUI[szName];
            if (panelData != null && panelData.uiScript != null)
            {
                if (mFlag)
                {
                    panelData.uiScript.Init(data);
                }
                panelData.uiScript.gameObject.SetActive(true);
                return;
            }
        }
        if (rootTrans == null)
        {
            rootTrans = UITrans;
        }
        // TopUI always goes to TopCanvas, even when a rootTrans was passed.
        if (mType == UITrasType.TopUI)
        {
            rootTrans = UITopCanvas.transform;
        }
        // Instantiated without a parent, then placed by ResetInParent below.
        var uiPrefab = ResourceLoadPrefab(szName, UIRootPath,null);
        if (uiPrefab == null) return;
        var uiScript = uiPrefab.GetComponent<UIBase>();
        if (uiScript != null)
        {
            // A false Init, or a prefab without UIBase, destroys the instance and records nothing.
            if (uiScript.Init(data))
            {
                uiScript.gameObject.SetActive(true);
                if (uiScript.needBaseWindow)
                {
                    ResetInParent(uiScript.transform, _baseWindow);
                    uiScript.gameObject.SetActive(true);
                    _baseWindow.gameObject.SetActive(true);
                }
                else
                {
                    ResetInParent(uiPrefab.transform, rootTrans);
                }
                // Renaming drops the "(Clone)" suffix that Instantiate adds, so the object name
                // matches its key.
                uiPrefab.name = szName;
                _mAllUI[szName] = new UIDetail
                {
                    uiScript = uiScript,
                    uiData = data
                };
            }
            else
            {
                UnityEngine.Object.Destroy(uiPrefab);
            }
        }
        else
        {
            UnityEngine.Object.Destroy(uiPrefab);
        }
    }

    /// <summary>
    /// Resets local scale and position, and zeroes sizeDelta so a RectTransform with stretched
    /// anchors fills the parent exactly.
    /// </summary>
    private void ResetInParent(Transform self, Transform parent)
    {
        self.SetParent(parent);
        var rTras = self.GetComponent<RectTransform>();
        if (rTras != null)
        {
            rTras.sizeDelta = Vector2.zero;
        }
        self.localScale = Vector3.one;
        self.localPosition = Vector3.zero;
    }
    
    /// <summary>
    /// 关闭窗体
    /// 通过类名字符串关闭窗体
    /// </summary>
    /// <param name="szName"> 窗体名字（如果是继承父类的，父类挂载了相应的父类ui）</param>
    /// <param name="m_ison"></param>
    public void CloseWindow(string szName, bool m_ison = true)
    {
        if (_mAllUI.ContainsKey(szName))
        {
            var winData = _mAllUI[szName];
            if (m_ison)
            {
                if (winData.uiScript != null)
                {
                    if (winData.uiScript.needBaseWindow)
                    {
                        _baseWindow.gameObject.SetActive(false);
                    }
                    UnityEngine.Object.Destroy(winData.uiScript.gameObject);
                }
                //移除内存中的数据
                _mAllUI.Remove(szName);
                // Counts destroying closes: when the count goes from 9 to 10, unused assets are
                // unloaded and the count returns to 0.
                if (++_currentNum >= ThreashlodNum)
                {
                    Resources.UnloadUnusedAssets();
                    _currentNum = 0;
                }
            }
            else
            {
                // Hiding keeps the entry, so OpenWindow later shows the same instance.
                if (winData.uiScript != null)
                {
                    winData.uiScript.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    ///  加载指定路径下的UI预制物
    /// </summary>
    /// <param name="szName"> 需要加载的窗体类名 </param>
    /// <param name="parentPath">预制物文件夹路径</param>
    /// <param name="parent"> 窗体父物体 </param>
    /// <returns> 返回指定窗体预制体 </returns>
    private GameObject ResourceLoadPrefab(string szName, string parentPath, Transform parent = null)
    {
        // Fills the {0} in parentPath with szName, and logs an error and returns null when no
        // prefab is found there.
        var uiPrefab = Resources.Load<GameObject>(string.Format(parentPath, szName));
        if (uiPrefab == null)
        {
            Debug.LogError(string.Format("Don't have Prefab：{0}!", szName));
            return null;
        }
        if (parent != null)
        {
            return UnityEngine.Object.Instantiate(uiPrefab, parent);
        }
        else
        {
            return UnityEngine.Object.Instantiate(uiPrefab);
        }
    }

    /// <summary>
    /// Uses the window canvas when no parent is given; the instance is shown and placed at pos in
    /// local space.
    /// </summary>
    public GameObject AddPrefabs(Transform parent, string name, Vector3 pos = default(Vector3))
    {
        if (parent == null)
        {
            parent = UITrans;
        }
        var pla = AddDefaultTrans(name, parent);
        pla.SetActive(true);
        pla.transform.localPosition = pos;
        return pla;
    }
    /// <summary>
    /// 返回UICamera
    /// </summary>
    /// <returns></returns>
    public Camera GetUICamera()
    {
        return UICamera;
    }

    /// <summary>
    /// 返回UIcanvas
    /// </summary>
    /// <returns></returns>
    public Canvas GetUIcanvas()
    {
        return UIcanvas;
    }

    public Transform GetTopCanvas()
    {
        return UITopCanvas.transform;
    }

    public Transform GetUIcanvasTrans()
    {
        return UITrans;
    }

    /// <summary>
    /// 返回此窗体的详细信息 如果窗体没有打开将为NULL
    /// </summary>
    /// <param name="szName">窗体名字</param>
    /// <returns></returns>
    public UIDetail GetUIDetail(string szName)
    {
        // Null when the name was never opened or has been destroyed through CloseWindow.
        if (_mAllUI.ContainsKey(szName))
        {
            return _mAllUI[szName];
        }
        return null;
    }

    public class UIDetail
    {
        public UIBase uiScript;
        public UIData uiData;
    }
}
