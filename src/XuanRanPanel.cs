/*
 * Controls the slide-in render panel, whose buttons open it, start a render or close it. Enter
 * opens it only when InitialRender succeeds, then loads the render image list and slides the panel
 * in. OnRendClicked starts a render session through RenderSet, or asks for a save first when the
 * scene is unsaved outside test mode. The controller and panel transform are static, so Start must
 * have run before Enter or Exit can move the panel.
 */
using script.common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class XuanRanPanel : MonoBehaviour
{
    /// <summary>
    /// Created once by InitialRender on a GameObject named "rendCtrl", the name that
    /// RenderSet.PreRenderSet looks up.
    /// </summary>
    public static RenderCtrl renderCtrl = null;
    private void Start()
    {
        transform.Find("RenderEffectTexture").GetComponent<Button>().onClick.AddListener(OnRendClicked);
        rectTransform = GetComponent<RectTransform>();
        transform.parent.Find("xuanran_Btn/Image").GetComponent<Button>().onClick.AddListener(delegate{
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly()
            {
                arg_type =  CommData.CountlyType.Rendering,
                arg_commInyType =   CommIngType.none
            });
            // The usage message is dispatched on every click, but the panel opens only if the
            // house check passes.
            if (CommonUtils.SetHouseTips())
            {
                
                SelecteUtil.UnSelecteAll();
                Enter();
            }
        });

        transform.Find("returnBtn").GetComponent<Button>().onClick.AddListener(Exit);
    }

    private static RectTransform rectTransform;


    public static bool isCreateRenderingPanel = false;
    /// <summary>
    /// 进入渲染界面
    /// </summary>
    private static void OnRendClicked()
    {
        TuoDongFloor._isRender = true;//只有在渲染界面才会对物体进行特殊处理（临时设置成了预制体   渲染结束会恢复）
        
        SelecteUtil.UnSelecteAll();//在渲染界面不允许选中任何物体（物体，场景，天空）

        isCreateRenderingPanel = true;

        // An unsaved scene stops here with a save prompt, and returning skips Exit so the panel
        // stays open; cancel and close reset the flag, and confirm starts a save.
        if (!script.loginRegister.LoginSucces.Saved && !RenderSet.testModel)
        {
            CommInter.OnOpenWindow(PanelName.UICommonTips,new UICommonTipData
            ("保存场景",  
            "未保存场景无法渲染",
            "请保存场景再进行渲染",
                TipsType.sureAndCancel,delegate {
                    isCreateRenderingPanel = false; //取消渲染
                },delegate {
                    OrderMgr.CreatTopCAD();
                    CommonUtils.UISave("78.5", "82.6", "2", "1", "1", "1");
                }, null, delegate {
                    isCreateRenderingPanel = false;
                }));
            return;

        }
        else
        {

            ////创建渲染参数   包含了清晰度等信息  同时进行渲染前的一些数据处理  以及渲染后数据的恢复
            RenderSet.CreateRenderPlane();
            // The flag is cleared again right after the render window opens.
            isCreateRenderingPanel = false;
        }

        Exit();//进入渲染之前先关闭渲染前的界面
    }




    public static void Enter()
    {

        if (InitialRender())
        {//当创建渲染界面成功的时候（即有房间信息的时候）
            MessageInterface<MessageDef.XuanRanIson>.Dispatch(default(MessageDef.XuanRanIson));


            ///检查是否存在渲染图文件
            RenderTexList.LoadRenderTexFile();

         
            UITween.InitEnter(rectTransform, -90f, 0.5f);//RectTransform rect, float finalPosX,float time

        }
    }

    public static void Exit()
    {//关闭渲染界面
        UITween.InitExit(rectTransform, 150, 0.5f);
    }

    /// <summary>
    /// Progress of SmoothMove is shared by every call, so starting a new move resets it for any
    /// move still running.
    /// </summary>
    private static float _currentT = 0f;

    private static void SmoothMoveX(RectTransform rect, float value, float time = 0.5f)
    {//屏幕外到屏幕内的 坐标改变动画

        Vector3 endVect = rect.localPosition;
        endVect.x = value;

        _currentT = 0f;
        SystemEvt.StartCoroutineAction.Invoke(SmoothMove(rect, endVect, time));
    }

    private static IEnumerator SmoothMove(Transform tran, Vector3 target, float duration)
    {
        Vector3 startPos = tran.localPosition;

        // Progress grows by deltaTime/duration each frame, for example about 0.033 per frame at 60
        // fps for 0.5 s, ending after roughly 30 frames.
        while (_currentT < 1)
        {
            _currentT += Time.deltaTime / duration;
            tran.position = Vector3.Lerp(startPos, target, _currentT);
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
    }

    public static bool InitialRender()
    {
        
        if (renderCtrl == null)
        {
            GameObject m_rendCtrl = new GameObject("rendCtrl");
            renderCtrl = m_rendCtrl.AddComponent<RenderCtrl>();
        }
        // Returns false while a render is in progress, or when there are no rooms, in which case
        // the house tip is shown.
        if (RenderCtrl.isRendeding)
        {
            return false;
        }
        if (DrawHouseUnit.unique.regions.Count == 0) {

            CommonUtils.SetHouseTips(true);
            return false;
        }
        ///渲染界面创建成功要求居内景视角
        Mess.OnViewState(Enums.ViewType.ThreeD);

        int m_count = DrawHouseUnit.unique.regions.Count;

            if (m_count != 0)
            {
            }
            else {
                return false;
            }

        // Hands the current regions to the controller before the panel is allowed to open.
        renderCtrl.InitialRooms(DrawHouseUnit.unique.regions);
        return true;
    }
}
