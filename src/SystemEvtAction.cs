/*
 * Static event hooks for scene actions. On Start, the component runs Init and then begins serving
 * StartCoroutineAction with its own coroutines.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 场景系统事件执行
/// </summary>
public class SystemEvtAction : MonoBehaviour
{
    /// <summary>
    /// 加载墙体上，推拉合门窗的数据事件
    /// </summary>
    public static System.Action LoadDoorAndWindow;
    public static System.Action CleanData;
    public static System.Action<bool> GetAreDataOpen;
    public static System.Action Init;

    public static System.Action<IEnumerator> StartCoroutineAction;
    public static System.Action UpdateEvt;

    void Start()
    {
        // Init is invoked without a null check, so a handler must be assigned before this Start
        // runs.
        Init();
        StartCoroutineAction += AddStartCoroutineListen;
    }


    //开启协程事件监听
    void AddStartCoroutineListen(IEnumerator Fun)
    {
        StartCoroutine(Fun);
    }

    /// <summary>
    /// 刷新操作
    /// </summary>
    public static void CleanAction()
    {
        // Only LoadDoorAndWindow is cleared; the other hooks keep their handlers.
        if (LoadDoorAndWindow != null) LoadDoorAndWindow = null;   //加载墙体上的门窗数据事件                                    

    }
}
