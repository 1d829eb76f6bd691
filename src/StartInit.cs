/*
 * Startup component that survives scene loads, initializes UIManager and ReceiveMessage, then
 * opens the login window.
 */
using UnityEngine;

/// <summary>
/// 公共对象信息
/// </summary>
public class StartInit : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Singleton<UIManager>.Instance.Init();
        Singleton<ReceiveMessage>.Instance.Initialize();
        CommInter.OnOpenWindow(PanelName.UILogin);
    }

}
