/*
 * Controller script that links VRTK pointer and trigger events to model selection, dragging and
 * wall texturing. Hover and destination-set events toggle VREnum.rayState, and trigger press and
 * release toggle VREnum.triggerState; VRMoveModel reads both. Pointer entry records the hit point
 * and distance used by VRDownModel and VRMoveModel, outlines "model" objects and chooses the
 * surface layer for dragging. While the trigger is held, Update drags the selected model along the
 * floor or a wall and, in texture mode, tracks the WALL or FLOOR under the ray. Releasing the
 * trigger applies the texture.
 */
using UnityEngine;
using VRTK;
//红外线简单操作事件说明
//指向包含视图  Pointer 用这个 射线会瞬间射进去 视点会变化 
//进入  并未移动或者转向头部  测试用这个没有闪烁，第一次选中物体时会闪烁
//离开
//设置   刚开始指向第一次 
//悬停   用这个

//在鼠标或射线瞬间触发

public class VRTK_Ray : MonoBehaviour
{
    /// <summary>
    /// Name of the last model whose panel was opened; DoTriggerClicked compares against it.
    /// </summary>
    public static string preTargetName = string.Empty;
    public static GameObject target;
    public static Vector3 rayPoint;
    public static float rayPointDis;


    /// <summary>
    /// start is true while the trigger is held on a target and drives dragging in Update.
    /// </summary>
    bool start = false;
    bool wallTextureBl = false;//3dVr中赋予材质球挡板禁用

    /// <summary>
    /// Starts as an empty mask; until DoPointerIn sets it, the drag raycast hits nothing.
    /// </summary>
    LayerMask ModelLayer;

    [SerializeField]
    Transform lookAtTargetTran;

    VRTK_ControllerEvents controllerEvents;
    VRTK_DestinationMarker destinationMarker;

    private void Start()
    {
        // A missing component ends Start early, and no listeners are added.
        if (GetComponent<VRTK_ControllerEvents>() == null)
        {
            Debug.Log("请添加 VRTK_ControllerEvents 对象");
            return;
        }
        controllerEvents = GetComponent<VRTK_ControllerEvents>();

        if (GetComponent<VRTK_DestinationMarker>() == null)
        {
            Debug.Log("请添加 VRTK_DestinationMarker 对象");
            return;
        }
        destinationMarker = GetComponent<VRTK_DestinationMarker>();


        //添加监听
        controllerEvents.TriggerPressed += new ControllerInteractionEventHandler(DoTriggerClicked);
        controllerEvents.TriggerReleased += new ControllerInteractionEventHandler(DoTriggerUnclicked);
        controllerEvents.ButtonTwoPressed += DoButtonTwoPressed;
        controllerEvents.ButtonTwoReleased += DoButtonTwoReleased;

        destinationMarker.DestinationMarkerEnter += new DestinationMarkerEventHandler(DoPointerIn);
        destinationMarker.DestinationMarkerExit += new DestinationMarkerEventHandler(DoPointerOut);
        destinationMarker.DestinationMarkerHover += new DestinationMarkerEventHandler(DoPointerHover);
        destinationMarker.DestinationMarkerSet += new DestinationMarkerEventHandler(DoPointerDestinationSet);
    }

    private void DoButtonTwoPressed(object sender, ControllerInteractionEventArgs e)
    {
        // Button two toggles the main canvas between hidden and shown.
        if (VRCanvas_Main.instance.vrMainCanvasHildShow == VRCanvas_Main.VRMainCanvasHildShow.Hild)
        {
            VRCanvas_Main.instance.MainCanvasHildShow(true);
        }
        else if (VRCanvas_Main.instance.vrMainCanvasHildShow == VRCanvas_Main.VRMainCanvasHildShow.Show)
        {
            VRCanvas_Main.instance.MainCanvasHildShow(false);
        }
    }

    private void DoButtonTwoReleased(object sender, ControllerInteractionEventArgs e)
    {
    }

    private void DoPointerHover(object sender, DestinationMarkerEventArgs e)
    {
        VREnum.rayState = VREnum.RayState.Yes;
    }

    private void DoPointerDestinationSet(object sender, DestinationMarkerEventArgs e)
    {
        VREnum.rayState = VREnum.RayState.No;
    }

    private void DoPointerIn(object sender, DestinationMarkerEventArgs e)
    {
        GameObject go = e.target.gameObject;
        // The ray point and distance are recorded for every entered object, not only models.
        rayPoint = e.destinationPosition;
        rayPointDis = e.distance;
        if (go.tag.Equals("model"))
        {
            target = go;

            if (target.GetComponent<OpenGLOutLine>())
            {
                target.GetComponent<OpenGLOutLine>().enabled = true;
            }
            else
            {
                target.AddComponent<OpenGLOutLine>();
            }

            // Layer 11 drags along WallLayer unless the object has TuoDongWindow; layer 12 drags
            // along FloorLayer. Other layers keep the previous mask.
            switch (target.layer)
            {
                case 11:
                    if (!target.GetComponent<TuoDongWindow>())
                    {
                        ModelLayer = 1 << LayerMask.NameToLayer("WallLayer");  //选择Collision 层中的碰撞
                    }
                    break;
                case 12:
                    ModelLayer = 1 << LayerMask.NameToLayer("FloorLayer");
                    break;
            }
        }
    }

    Vector3 vec3;//方便计算
    private void DoPointerOut(object sender, DestinationMarkerEventArgs e)
    {
        if (target != null)
        {
            // The outline exists because DoPointerIn added or enabled it.
            target.GetComponent<OpenGLOutLine>().enabled = false;
            target = null;
            // Resetting vec3 makes the next drag measure a fresh grab offset.
            vec3 = Vector3.zero;

            start = false;
        }
    }

    bool setWallPar = false;
    private void DoTriggerClicked(object sender, ControllerInteractionEventArgs e)
    {
        VREnum.triggerState = VREnum.TriggerState.Yes;
        if (target != null)
        {
            start = true;
            if (preTargetName != target.name)
            {
                preTargetName = target.name;//preTargetName防止文本改变，防止同一帧Slider.OnValueChange多次搜索
                // Sizes are in millimetres and are truncated to whole numbers, as are the yaw and
                // offground (local y × 1000).
                Vector3 tar_TrueProductSize = VRPublicFunc.GetColliderSize(target.transform);//该物体碰撞盒子真实大小
                VRProductValue vRProductValue = new VRProductValue()
                {
                    width = (int)tar_TrueProductSize.x,
                    depth = (int)tar_TrueProductSize.z,
                    hight = (int)tar_TrueProductSize.y,
                    angle = (int)target.transform.eulerAngles.y,
                    offground = (int)(target.transform.localPosition.y * 1000)
                };
                VRProductCanvas.instance.SetVrCanvasPos(target, lookAtTargetTran, vRProductValue);
            }
        }
        //用户主动选中的时候 再滑上别的物体不算数 抬起扳机键的时候 选中的那个就不算数了
        VRSetWallTexture.wallGo = null;
        wallTextureBl = true;
    }

    private void DoTriggerUnclicked(object sender, ControllerInteractionEventArgs e)
    {
        VREnum.triggerState = VREnum.TriggerState.No;
        if (target!=null)
        {
            start = false;
        }
        //抬起触发键赋予材质/////////////////////////////////////
        if (VREnum.loadType == VREnum.LoadType.Texture)
        {
            wallTextureBl = false;
            // In texture mode, releasing the trigger removes the preview cube and applies the
            // texture to the picked surface.
            if (VRDownModel.pBarCubeGo)
            {
                Destroy(VRDownModel.pBarCubeGo);
            }


            VRSetWallTexture.SetWallTexture();//赋予材质


            // The lists and wallGo are cleared after applying, so the texture is applied at most
            // once.
            VRSetWallTexture.currTextures.Clear();
            VRSetWallTexture.ids.Clear();
            VRSetWallTexture.wallGo = null;//wallGo为空的时候隐藏挡板
        }
    }

    private void Update()
    {
        if (start)
        {
            Ray ray_O = new Ray(transform.position, transform.forward);
            RaycastHit rch_O;
            //如果射线正好和墙壁或地板相交
            if (Physics.Raycast(ray_O, out rch_O, Mathf.Infinity, ModelLayer))
            {
                // A zero vec3 marks that no offset has been measured yet. On the floor, the full
                // offset is kept; for example, a target at (1,0,2) hit at (1.5,0,2) gives
                // (−0.5,0,0), so the model stays 0.5 to the left of the ray point. On a wall, only
                // the vertical offset is kept.
                if (vec3 == Vector3.zero)
                {
                    if (rch_O.collider.gameObject.layer == LayerMask.NameToLayer("FloorLayer"))
                    {
                        vec3 = target.transform.position - rch_O.point;
                    }
                    else if (rch_O.collider.gameObject.layer == LayerMask.NameToLayer("WallLayer"))
                    {
                        vec3 = new Vector3(0, target.transform.position.y - rch_O.point.y, 0);
                    }
                }

                //地板平面上移动
                if (rch_O.collider.gameObject.layer == LayerMask.NameToLayer("FloorLayer"))
                {
                    // A floor-layer hit not tagged FLOOR ends Update for this frame, which also
                    // skips the texture picking below.
                    if (rch_O.collider.gameObject.tag != "FLOOR")
                    {
                        return;
                    }                    
                    target.transform.position = rch_O.point + vec3;
                }
                //墙壁平面上移动
                else if (rch_O.collider.gameObject.layer == LayerMask.NameToLayer("WallLayer"))
                {
                    //与墙壁法线向量的夹角
                    float angle = Vector3.Angle(rch_O.normal, target.transform.forward);
                    //自身水平朝向向量方向
                    float dir = ShareFunction.AngleDir(rch_O.normal, target.transform.forward, Vector3.up);
                    //向量方向 x角度
                    target.transform.rotation = Quaternion.Euler(target.transform.rotation.x, target.transform.eulerAngles.y + angle * dir, target.transform.rotation.z);
                    //根据射线落点确定位置
                    target.transform.position = rch_O.point + vec3;

                    //修正 使 家居全部沿着墙壁
                    Vector3 a1_Pos = target.transform.Find("a1").position;
                    //物品移动到指定位置，减去a1参考点
                    Vector3 targetPos = target.transform.position + rch_O.point - a1_Pos;
                    //设置Y轴底
                    if (targetPos.y < .1f)
                    {
                        targetPos.y = .1f;
                    }
                    target.transform.position = targetPos;
                }
            }
        }
        /////////////////////////////////////////////////////
        if (wallTextureBl)
        {
            if (VREnum.loadType == VREnum.LoadType.Texture)
            {
                if (VRSetWallTexture.currTextures.Count > 0 && VRSetWallTexture.ids.Count > 0)
                {
                    //VR射线
                    Ray ray_W = new Ray(transform.position, transform.forward);
                    RaycastHit rch_W;
                    if (Physics.Raycast(ray_W, out rch_W, Mathf.Infinity, (1 << LayerMask.NameToLayer("WallLayer") | 1 << LayerMask.NameToLayer("FloorLayer"))))
                    {
                        // Only colliders tagged WALL or FLOOR become wallGo; any other hit leaves
                        // the previous value, and a miss clears it.
                        if (rch_W.collider.gameObject.tag == "WALL" || rch_W.collider.gameObject.tag == "FLOOR")
                        {
                            VRSetWallTexture.wallGo = rch_W.collider.gameObject;
                            if (VRDownModel.pBarCubeGo)
                            {
                                // The preview cube copies the surface's rotation so the texture
                                // lies along the picked surface.
                                VRDownModel.pBarCubeGo.transform.eulerAngles = VRSetWallTexture.wallGo.transform.eulerAngles;
                            }
                        }
                    }
                    else
                    {
                        VRSetWallTexture.wallGo = null;
                    }
                }
            }
        }
    }
}
