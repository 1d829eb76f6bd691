/*
 * A persistent scene component exposes its coroutine methods through static delegates, so code
 * without a MonoBehaviour can start and stop coroutines, and it forwards Unity's Update and
 * LateUpdate to InputEvt. It also creates shared scene objects on first access: a hidden models
 * root, a large ground collider, an auxiliary root and a coroutine host on that ground.
 * InitManager sets up the managers and then calls EventRegister, which connects input and message
 * events to their handlers. The delegates are filled in Awake, so they are null until a SystemEvt
 * exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SystemEvt : MonoBehaviour
{
    public static System.Action<IEnumerator> StartCoroutineAction;
    public static System.Action<IEnumerator> StopCorouttineAction;        //终止协程

    /// <summary>
    /// Unlike StartCoroutineAction, this returns the Coroutine handle, which is the value
    /// StopCoroutineCorouDelgate takes.
    /// </summary>
    public static StartCoroutineDelegate StartCoroutineCorouDelgate;  //开始协程
    public static System.Action<Coroutine> StopCoroutineCorouDelgate;    //终止协程
    public static System.Action CleanData;

    static Transform models;
    internal static Transform Models
    {
        get
        {
            // The root is created inactive, so anything parented under it is inactive in the
            // hierarchy.
            if (models == null)
            {
                models = new GameObject("models").transform;
                models.gameObject.SetActive(false);
            }
            return models;
        }
    }
    static GameObject earth;
    public static GameObject Earth
    {
        get
        {
            if (earth == null)
            {
                earth = new GameObject("Earth");
                earth.tag = "earth";
                earth.layer = LyMgr.L_FloorLayer;
                earth.transform.position = new Vector3(0, -0.1f, 0);
                // A BoxCollider's default size is one unit, so the collider spans 1000 by 1000
                // units horizontally, is very thin, and sits just below y = 0 on the floor layer.
                earth.transform.localScale = new Vector3(1000f, 0.0001f, 1000f);
                earth.AddComponent<BoxCollider>();
            }
            return earth;
        }
    }

    static Transform auxilirays;
    public static Transform Auxilirays
    {
        get
        {
            if (auxilirays == null)
            {
                auxilirays = new GameObject("Auxilirays").transform;
            }
            return auxilirays.transform;
        }
    }


    static MonoBehaviour texCorou;
    public static MonoBehaviour TexCorou
    {
        get
        {
            if (texCorou == null)
            {
                // Reading Earth here creates the ground object if needed, so the coroutine host
                // always lives on it.
                texCorou = Earth.gameObject.AddComponent<TexCoroutine>();
            }
            return texCorou;
        }
    }

    /// <summary>
    /// 动态协程开启
    /// </summary>
    /// <param name="function"></param>
    /// <returns></returns>
    /// 
    public void StartFun(IEnumerator Function)
    {
        if (Function != null)
        {
            StartCoroutine(Function);
        }
    }

    /// <summary>
    /// 动态协程关闭
    /// </summary>
    /// <param name="function"></param>
    /// <returns></returns>
    public void StopFun(IEnumerator Function)
    {
        if (Function != null)
        {
            StopCoroutine(Function);
        }
    }

    /// <summary>
    /// 协程开启
    /// </summary>
    /// <param name="function"></param>
    /// <returns></returns>
    Coroutine StartCoroutineFuncCorou(IEnumerator function)
    {
        return StartCoroutine(function);
    }

    /// <summary>
    /// 协程关闭
    /// </summary>
    /// <param name="function"></param>
    /// <returns></returns>
    void StopCoroutineFuncCorou(Coroutine coro)
    {
        if (coro != null)
        {
            StopCoroutine(coro);
        }
    }


    void Awake()
    {
        // Because these subscriptions use +=, a second SystemEvt instance would add its methods
        // again, and each call through these delegates would then start or stop the coroutine once
        // per instance.
        DontDestroyOnLoad(gameObject);
        StartCoroutineAction += StartFun;           //函数协程开启
        StopCorouttineAction += StopFun;            //函数协程关闭

        StartCoroutineCorouDelgate += StartCoroutineFuncCorou;      //协程开启   
        StopCoroutineCorouDelgate += StopCoroutineFuncCorou;        //协程关闭
    }

    void Start()
    {
        CleanData += DataMgr.CleanScenes;//清理场景
    }

    void Update()
    {
        InputEvt.Update();
    }


    void LateUpdate()
    {
        if (InputEvt.lateUpdataEve == null) return;
        InputEvt.lateUpdataEve();
    }

    /// <summary>
    /// 管理器初始化
    /// </summary>
    public static void InitManager()
    {
        // The steps run in this order, so events are registered only after the managers and data
        // are initialized.
        Earth.SetActive(true);
        Cam.InitMgr();
        ReadJSON.GetData();
        OrderMgr.InitMgr();
        EventRegister();
        //光源盒管理初始化
        BridgeLightingBox.LBBridgeInit();
    }


    /// <summary>
    /// Every += adds another subscription, so calling EventRegister twice makes each handler run
    /// twice per event. The two UFrame events use = instead, which replaces any earlier handler.
    /// </summary>
    static void EventRegister()
    {
        //按键响应注册
        InputEvt.LeftMouseBtnDown += SelecteUtil.UnSelectCheck;
        //编辑系统
        InputEvt.LeftMouseBtnDown += HouseDeco._LeftMouseButtonDown;
        // Handlers run in subscription order, so on a left press UnSelectCheck runs first, then
        // _LeftMouseButtonDown, then MatInfoCheck.
        InputEvt.LeftMouseBtnDown += HouseDeco.MatInfoCheck;
        InputEvt.LeftMouseBtnUp += HouseDeco._LeftMouseButtonUp;

        InputEvt.Key_ESC_Down += HouseDeco.OnESC;//操作软件
        InputEvt.Key_ESC_Down += QuitAppMgr.OnESC;
        InputEvt.updateEvt += InputEvt.Keys;


        InputEvt.updateEvt += OrderMgr.SaveAutoOrder;//替换装饰系统自动保存服务

        InputEvt.updateEvt += OperateTool.FirstSort;
        //绘制房子管理
        Alchemy.UFrame.DrawGridEvt = DrawHouseUnit.unique.DrawGrid;
        // DrawHouseUnit.unique has to exist when this runs, since its methods are bound here.
        Alchemy.UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;

        MessageInterface<MessageDef.IsCommTexture>.msgHandler += HouseDeco.OnTexItemClick;
        //单个材质球换色
        MessageInterface<MessageDef.OnReMaterial>.msgHandler += HouseDeco.OnTexChangge;
        MessageInterface<MessageDef.OnNotifyMatModif>.msgHandler += HouseDeco.OnTexChangge;
        //是不是只换壁布等
        MessageInterface<MessageDef.IsOnlyTexture>.msgHandler += HouseDeco.OnOnlyTexture;


        //替换地砖UI修改地砖
        MessageInterface<MessageDef.OnEditorFloorTile>.msgHandler += HouseDeco.OnTilePropertyChange;
        MessageInterface<MessageDef.OnEditorWidthTile>.msgHandler += HouseDeco.OnWidthChange;

        // One OnEditorYiZhuangTile message runs all three of these handlers, in this order.
        MessageInterface<MessageDef.OnEditorYiZhuangTile>.msgHandler += HouseDeco.OnTilePropertyMaterialMoveChange;
        MessageInterface<MessageDef.OnEditorYiZhuangTile>.msgHandler += HouseDeco.OnTilePropertyMaterialRotateChange;
        MessageInterface<MessageDef.OnEditorYiZhuangTile>.msgHandler += HouseDeco.OnTilePropertyMaterialWideAndHighChange;
        MessageInterface<MessageDef.OnEditorYiZhuangModel>.msgHandler += HouseDeco.OnTilePropertyScaleChange;

    }
}
