/*
 * Drives the Unity main camera in every view mode. `Cam.InitMgr` hooks `CamUpdate` into the
 * per-frame update and `LateUpdate` into the late update. `CamUpdate` branches on
 * `EnumList.viewMode`: 2D and Top modes get orthographic zoom and pan, Free mode goes to
 * `CameraMY.Control`, and ThreeD goes to `Camera3D.CameraControll`, which orbits around a target
 * object. A switch between orthographic and perspective is only requested by `SmoothOrthogonal`;
 * `CamUpdate` starts it and `LateUpdate` blends the two projection matrices until the flag flips.
 * `Camera3D.Init` must run before `CameraControll`, because it creates the orbit target.
 */
using System;
using script;
using Zenrovik.EditPloy;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// 3D视角镜头控制
/// </summary>
public class Camera3D
{
    /// <summary>
    /// Starting offset used when the target is first created; `Init` then recomputes it from the
    /// camera-to-target distance.
    /// </summary>
    private static float distance = 1;
    static Transform target;
    /// <summary>
    /// `currentDistance` and `currentRotation` ease toward their desired values every frame, which
    /// smooths zoom and turn.
    /// </summary>
    private static float currentDistance;
    private static float desiredDistance;
    private static Quaternion currentRotation;
    private static Quaternion desiredRotation;
    static Vector3 position;
    /// <summary>
    /// The desired distance is clamped to [0.6, 200]. The pitch (`xDeg`) is clamped to [-30, 90].
    /// </summary>
    static readonly float maxDistance = 200f;
    static readonly float minDistance = 0.60f;
    static readonly int yMinLimit = -30;
    static readonly int yMaxLimit = 90;
    /// <summary>
    /// Scroll zoom is scaled by this value and by the current distance, so each scroll step changes
    /// distance by a fixed fraction.
    /// </summary>
    static readonly int zoomRate = 60;
    static readonly float panSpeed = 0.3f;
    /// <summary>
    /// The dampening values are multiplied by `Time.deltaTime` to give a lerp factor. At 60 fps,
    /// 7/60 ≈ 0.117, so about 12% of the remaining gap closes per frame.
    /// </summary>
    static readonly float zoomDampening = 7f;
    static readonly float zoomDampeningRight = 8f;
    /// <summary>
    /// `yDeg` is the yaw about the world Y axis and `xDeg` is the pitch; together they build
    /// `desiredRotation`.
    /// </summary>
    static float yDeg = 0f;
    static float xDeg = 0f;
 
    static Quaternion rotation = new Quaternion();


    private static Vector2 moveSpeed;		// 移动速度
    private static Vector2 rotateSpeed;    // 旋转速度
    private static float pinchSpeed;		// 捏合速度
    private static bool addDrag_Rotate_Pinch = false;

    /// <summary>
    /// Remembers the current height band, so the culling mask is only written when the camera
    /// crosses into another band.
    /// </summary>
    private static Enums.CameraState flag;


    public static void Init()
    {
        // Centre of the house unit at index 0; the orbit target is placed over it.
        Vector3 center = DrawHouseUnit.unique.Center(0);
        Cam.SmoothOrthogonal(false);
        // The target object is created only once; later calls reuse and move it.
        if (!target)
        {
            target = new GameObject("CamTarget3D").transform;
            target.position = center + Camera.main.transform.forward * Camera3D.distance;
            target.eulerAngles = Camera.main.transform.eulerAngles;
        }

        // The target sits 2 units above the floor centre, and the camera is lifted to height 10.
        target.position = new Vector3(center.x,2,center.z);
        Camera.main.transform.position=new Vector3(Camera.main.transform.position.x,10,Camera.main.transform.position.z);
        // Example: with the camera directly above the target, 10 − 2 = 8, plus 3 gives a starting
        // distance of 11.
        distance = Vector3.Distance(Camera.main.transform.position, target.position) + 3;
        currentDistance = distance;
        desiredDistance = distance;
        position = Camera.main.transform.position;
        rotation = Camera.main.transform.rotation;
        currentRotation = Camera.main.transform.rotation;
        desiredRotation = Camera.main.transform.rotation;

       
        // Starts at a 70° downward pitch with yaw 0. Only `desiredRotation` is set, so the camera
        // eases into this view over the next frames.
        xDeg = 70;
        yDeg = 0f;
        desiredRotation = Quaternion.Euler(xDeg, yDeg, 0);

    }


    // 拖拽处理
    static void OnDraggingE(DragInfo dragInfoData)
    {
        moveSpeed = dragInfoData.delta;
    }

    // 捏合处理
    static void OnPinchingE(PinchInfo pinchInfo)
    {
        pinchSpeed = pinchInfo.magnitude;
    }

    // 旋转处理
    static void OnRotateingE(DragInfo dragInfoData)
    {
        rotateSpeed = dragInfoData.delta;
    }

    public static void CameraControll()
    {
        //绘制模式视角灯光 2D视角切换
        if (OverrideModelToolPlaneController.SType != OverrideModelToolPlaneController.ToolSelect.TiHuanMaterial)
        {
            // Above wall height the 3D mask is used. Between 0 and wall height everything is
            // shown. At or below 0 the bottom mask is used. These bands are skipped while the
            // material-replace tool is active.
            if (Camera.main.transform.position.y > DHConfig.WallHeight)
            {
                if (flag != Enums.CameraState.Top)
                {
                        flag = Enums.CameraState.Top;
                        Camera.main.cullingMask = LyMgr.Mask_3D;
                }
            }
            else if (Camera.main.transform.position.y > 0)
            {
                if (flag != Enums.CameraState.Mid)
                {
                    flag = Enums.CameraState.Mid;
                    Camera.main.cullingMask = LyMgr.Mask_All;
                }
            }

            else
            {
                if (flag != Enums.CameraState.Bottom)
                {
                    flag = Enums.CameraState.Bottom;
                    Camera.main.cullingMask = LyMgr.Mask_Bottom;
                }
            }
        }

        // Mouse input is ignored over GUI, but the smoothing below still runs so the camera keeps
        // settling.
        if (!ShareFunction.CursorOnGUI)
        {
            if (Cam.CanRot)
            {
                yDeg += Input.GetAxis("Mouse X") * Cam.xRotSpeed;
                // Moving the mouse up lowers `xDeg` (tilts the view up). The clamp then keeps the
                // pitch within [-30, 90].
                xDeg -= Input.GetAxis("Mouse Y") * Cam.yRotSpeed;
                xDeg = Mathf.Clamp(xDeg, yMinLimit, yMaxLimit);
                desiredRotation = Quaternion.Euler(xDeg, yDeg, 0);
            }
            else if (Input.GetMouseButton(2))
            {
                // The target takes the camera's rotation so that its local right matches screen
                // right. Middle-drag then moves the target, and the camera follows through the
                // position formula below.
                target.rotation = Camera.main.transform.rotation;
                target.Translate(Vector3.right * -Input.GetAxis("Mouse X") * panSpeed);
                target.Translate(Camera.main.transform.up * -Input.GetAxis("Mouse Y") * panSpeed, Space.World);
            }

            // Example: a scroll of 0.1 at 1/60 s with `zoomRate` 60 gives 0.1 × (1/60) × 60 = 0.1,
            // so the distance shrinks by 10% of itself.
            desiredDistance -= Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * zoomRate * Mathf.Abs(desiredDistance);
        }
        // The lerp starts from the camera's actual rotation each frame, which gives an exponential
        // ease toward `desiredRotation`.
        currentRotation = Camera.main.transform.rotation;
        rotation = Quaternion.Lerp(currentRotation, desiredRotation, Time.deltaTime * zoomDampeningRight);
        Camera.main.transform.rotation = rotation;
        desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);

        currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);
        // The camera sits `currentDistance` behind the target along its viewing direction, so the
        // target stays centred on screen.
        position = target.position - (rotation * Vector3.forward * currentDistance);

        Camera.main.transform.position = position;
    }
}

/// <summary>
/// 因为修改了相机的位置，相机的参数也有做修改
/// </summary>
public class Cam
{
    /// <summary>
    /// 镜头x轴旋转速度
    /// </summary>
    public static readonly float xRotSpeed = 4;
    /// <summary>
    ///镜头y轴旋转速度
    /// </summary>
    public static readonly float yRotSpeed = 4;

    /// <summary>
    /// 镜头是否冻结
    /// </summary>
    public static bool freezeCam = false;
    /// <summary>
    /// 视角切换
    /// </summary>
    static bool changeProjection = false;

    /// <summary>
    /// Orthographic size for 2D modes. `currentSize` eases toward `desiredSize`, which is clamped
    /// to [0.5, 30] by the two limits below.
    /// </summary>
    static float currentSize = 6f;
    static float desiredSize = 6f;
    static readonly float maxDistance = 30f;
    static readonly float minDistance = 0.5f;
    static readonly float zoomDampening = 20f;
    /// <summary>
    /// Duration of a projection switch in seconds.
    /// </summary>
    static readonly float projectionChangeTime = 0.5f;

    /// <summary>
    /// 视角变化过程
    /// </summary>
    static bool _changing = false;
    /// <summary>
    /// 视角变化进度
    /// </summary>
    static float _currentT = 0f;
    static System.Action qb;
    static System.Action qc;
    static float panSpeed
    {
        get
        {
            // Pan speed scales with the orthographic size, so a pan covers the same share of the
            // view at any zoom. Example: size 10 gives 0.6 units per axis unit.
            return 0.06f * Camera.main.orthographicSize;
        }
    }

    public static bool CanRot
    {
        get
        {
            // For these two project types, rotating needs only the left button plus
            // `ClosetDrag.isRotate`. Otherwise Shift must be up, nothing selected, `EditPolyEx`
            // must allow rotation and `model_M` must be NO.
            if (EnumList.payProject == EnumList.PayProjec.ChuGui || EnumList.payProject == EnumList.PayProjec.YiGui)
            {
                return Input.GetMouseButton(0) && ClosetDrag.isRotate;
            }
            else
            {
                return Input.GetMouseButton(0) &&
                       !EditorUtil.IsShiftDown() &&
                        SelecteUtil.SeleceteCount == 0 &&
                        EditPolyEx.CanRot && EnumList.model_M == EnumList.Model_m.NO;                
            }
        }
    }

    public static void InitMgr()
    {
        // Starts in 2D with the 2D mask and requests an orthographic projection.
        EnumList.viewMode = Enums.ViewType.TwoD;
        CullingMask = LyMgr.Mask_2D;
        SmoothOrthogonal(true);
        // Post-processing is turned off unless the vendor string is exactly "NVIDIA".
        if (SystemInfo.graphicsDeviceVendor != "NVIDIA")
        {
            Camera.main.GetComponent<PostProcessingBehaviour>().enabled = false;
        }
        // The grid draw handler is only assigned when none is set.
        if (null == Alchemy.UFrame.DrawGridEvt)
        {
            Alchemy.UFrame.DrawGridEvt = DrawHouseUnit.unique.DrawGrid;
        }

        InputEvt.updateEvt += CamUpdate;
        InputEvt.lateUpdataEve += LateUpdate;
    }
    /// <summary>
    /// 2d中的俯视图
    /// </summary>
    /// <param name="pos">通过pos位置来视角观察</param>
    public static void Top(Vector3 pos)
    {
        Camera.main.transform.position = pos;
        // The house's orthographic size plus a 3-unit margin. Both current and desired sizes are
        // set, so there is no zoom animation.
        float aa = DrawHouseUnit.unique.OrthographicSize() + 3f;
        desiredSize = aa;
        currentSize = aa;
        Camera.main.orthographicSize = aa;
        SmoothOrthogonal(true);
        // A 90° pitch looks straight down.
        Camera.main.transform.eulerAngles = new Vector3(90, 0, 0);
    }

    public static void Set2D(Vector3 tagetPos, Vector3 viewDir, float distance)
    {
        SmoothOrthogonal(true);
        SetViewDir(viewDir);
        // The camera ends up `distance` × |`viewDir`| from the target, so `viewDir` should have
        // length 1 for an exact distance.
        Camera.main.transform.position = tagetPos - viewDir * distance;
    }

    public static void SetClipPlane(float nearClipPlane = 0.3f, float farClipPlane = 1000f)
    {
        Camera.main.nearClipPlane = nearClipPlane;
        Camera.main.farClipPlane = farClipPlane;
    }
    /// <summary>
    /// 平，透视转换
    /// </summary>
    /// <param name="b">true 平行 false 透视</param>
    public static void SmoothOrthogonal(bool b)
    {
        // Only raises a request; `CamUpdate` starts the blend and `LateUpdate` performs it. A
        // request matching the current projection is ignored.
        if (Camera.main.orthographic != b)
        {
            changeProjection = true;
        }
    }

    public static void SetOrthoSize(float size)
    {
        // Has no effect while the camera is in perspective.
        if (Camera.main.orthographic)
        {
            desiredSize = size;
        }
    }

    /// <summary>
    /// 视角转换
    /// </summary>
    /// <param name="pos">视角下跳的位置</param>
    public static void FPPerspective(Vector3 pos)
    {
        SmoothOrthogonal(false);
        Camera.main.transform.position = pos;
        Camera.main.transform.rotation = Quaternion.Euler(12f, 30f, 0);
    }
    /// <summary>
    /// 设置视角
    /// </summary>
    /// <param name="dir"></param>
    public static void SetViewDir(Vector3 dir)
    {
        // Rotates the forward axis onto `dir`; roll is whatever `FromToRotation` picks.
        var rot = Quaternion.FromToRotation(Vector3.forward, dir);
        Camera.main.transform.rotation = rot;
    }
    /// <summary>
    /// 视角的遮罩设置
    /// </summary>
    public static int CullingMask
    {
        get { return Camera.main.cullingMask; }
        set
        {
            Camera.main.cullingMask = value;
        }
    }
    static void CamUpdate()
    {
        // A request raised while a blend is running is dropped, not queued. Otherwise a pending
        // request starts the blend from t = 0.
        if (_changing)
        {
            changeProjection = false;
        }
        else if (changeProjection)
        {
            _changing = true;
            _currentT = 0f;
        }

        switch (EnumList.viewMode)
        {
            case Enums.ViewType.TwoD:
            case Enums.ViewType.Top:
                // Holding the left button over GUI freezes panning. Off the GUI the freeze only
                // changes while the button is up, so a drag that began on GUI does not pan when it
                // leaves the GUI.
                if (ShareFunction.CursorOnGUI)
                {
                    if (Input.GetMouseButton(0))
                    { freezeCam = true; }
                    if (Input.GetMouseButtonUp(0))
                    { freezeCam = false; }
                }
                else
                {
                    if (TuoDongFloor.mouseFirstDown)
                    {
                        if (!Input.GetMouseButton(0))
                        { freezeCam = true; }
                    }
                    else
                    {
                        if (!Input.GetMouseButton(0))
                        { freezeCam = false; }
                    }
                }

                if (!ShareFunction.CursorOnGUI)
                {
                    // Same proportional zoom as in 3D: a 0.1 scroll at 60 fps cuts the size by
                    // 10%.
                    desiredSize -= Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * 60f * Mathf.Abs(desiredSize);
                }

                desiredSize = Mathf.Clamp(desiredSize, minDistance, maxDistance);

                if (desiredSize != currentSize)
                {
                    // The lerp factor is dt × 20, about 0.33 per frame at 60 fps.
                    currentSize = Mathf.Lerp(currentSize, desiredSize, Time.deltaTime * zoomDampening);
                }
                Camera.main.orthographicSize = currentSize;

                Drag();
                // Size and area labels are re-projected every frame, so they track pan and zoom.
                UpdateUiPos(Camera.main);
                break;
            case Enums.ViewType.Free:
                if (ShareFunction.CursorOnGUI)
                {
                    return;
                }
                // Free and 3D control are both skipped while `YiGuiViewCtr.InCamerAre()` is true.
                if (!YiGuiViewCtr.InCamerAre())
                {
                    CameraMY.Control();
                }

                break;
            case Enums.ViewType.ThreeD:
                if (!YiGuiViewCtr.InCamerAre())
                {
                    Camera3D.CameraControll();
                }
                break;
        }
    }

    static void Drag()
    {
        // No panning while a tool is active, the camera is frozen, or `EditPolyEx` disallows it.
        if (OperateTool.enterTool || freezeCam || !EditPolyEx.CanRot)
        {
            return;
        }

        // Pans with the middle button, or with the left button while neither region nor house
        // drawing is under way.
        if (Input.GetMouseButton(2) || (Input.GetMouseButton(0) && EditRegion.drawType == Enums.DrawType.None && DrawHouseUnit.unique.drawType == Enums.DrawType.None))
        {
            // Raw axes give unsmoothed pan. Right is taken in camera space and the camera's up in
            // world space.
            Camera.main.transform.Translate(Vector3.right * -Input.GetAxisRaw("Mouse X") * panSpeed, Space.Self);
            Camera.main.transform.Translate(Camera.main.transform.up * -Input.GetAxisRaw("Mouse Y") * panSpeed, Space.World);
        }
    }


    /// <summary>
    /// 更新UI的坐标 长度 面积
    /// </summary>
    public static void UpdateUiPos(Camera camera)
    {
        var iter = HouseMng.sizeLineUi.GetEnumerator();
        while (iter.MoveNext())
        {
            // Each label's key object is placed at the screen position of its stored world point,
            // converted to UGUI coordinates.
            iter.Current.Key.transform.localPosition = ShareFunction.TurnToUGUI(camera.WorldToScreenPoint(iter.Current.Value));
        }

        var iter2 = HouseMng.roomsInfos.GetEnumerator();
        while (iter2.MoveNext())
        {
            // The room's `uiPos` is a 2D floor point, mapped to world (x, 0, y).
            iter2.Current.Value.uiObj.transform.localPosition = ShareFunction.TurnToUGUI(camera.WorldToScreenPoint(new Vector3(HouseMng.roomsInfos[iter2.Current.Key].uiPos.x, 0f, HouseMng.roomsInfos[iter2.Current.Key].uiPos.y)));
        }
    }

    public static bool InAnimation
    {
        get
        {
            // True from the moment a switch is requested until the blend completes.
            return changeProjection || _changing;
        }
    }

    static void LateUpdate()
    {
        if (!_changing)
        {
            return;
        }
        Matrix4x4 ortho, perspective;

        // Both matrices are obtained by toggling `orthographic`, resetting and reading, then
        // restoring the flag. The camera keeps its mode until the blend ends.
        bool cameraOrtho = Camera.main.orthographic;

        if (cameraOrtho)
        {
            ortho = Camera.main.projectionMatrix;
            Camera.main.orthographic = false;
            Camera.main.ResetProjectionMatrix();
            perspective = Camera.main.projectionMatrix;
        }
        else
        {
            perspective = Camera.main.projectionMatrix;
            Camera.main.orthographic = true;
            Camera.main.ResetProjectionMatrix();
            ortho = Camera.main.projectionMatrix;
        }

        Camera.main.orthographic = cameraOrtho;

        // t grows by `deltaTime` / 0.5, so a switch takes about 30 frames at 60 fps.
        _currentT += Time.deltaTime / projectionChangeTime;
        if (_currentT < 1f)
        {
            if (cameraOrtho)
            {
                // Toward perspective the blend eases in with t²; toward orthographic it eases out
                // with √t. Example: t = 0.25 gives 0.0625 and 0.5 respectively.
                Camera.main.projectionMatrix = MatrixLerp(ortho, perspective, _currentT * _currentT);
            }
            else
            {
                Camera.main.projectionMatrix = MatrixLerp(perspective, ortho, Mathf.Sqrt(_currentT));
            }
        }
        else
        {
            // At t ≥ 1 the mode flips and the built-in projection is restored.
            _changing = false;
            Camera.main.orthographic = !cameraOrtho;
            Camera.main.ResetProjectionMatrix();
        }
    }

    static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float t)
    {
        // A row-by-row linear blend; t is clamped to [0, 1].
        t = Mathf.Clamp(t, 0f, 1f);
        Matrix4x4 m = new Matrix4x4();
        m.SetRow(0, Vector4.Lerp(from.GetRow(0), to.GetRow(0), t));
        m.SetRow(1, Vector4.Lerp(from.GetRow(1), to.GetRow(1), t));
        m.SetRow(2, Vector4.Lerp(from.GetRow(2), to.GetRow(2), t));
        m.SetRow(3, Vector4.Lerp(from.GetRow(3), to.GetRow(3), t));
        return m;
    }
}

#region 空间中自由移动
/// <summary>
/// 空间中自由移动
/// </summary>
public class CameraMY        //这个类用于控制相机的运动
{
    /// <summary>
    /// 用于移动的速度
    /// </summary>
    private static readonly float m_movSpeed = 5f;
    private enum AddTouchEvent
    {
        None = 0,
        Add = 1,
    }
    private static AddTouchEvent addTouchEventE;		// 是否添加触摸事件

    private static Vector2 moveSpeed;		// 移动速度
    private static Vector2 rotateSpeed;		// 旋转速度
    private static float pinchSpeed;		// 捏合速度
    static void Rotation()
    {
        // Adds mouse deltas straight onto the Euler angles; unlike 3D mode, the pitch is not
        // clamped.
        Vector3 point = Camera.main.transform.eulerAngles;
        float rotationX = 0;
        float rotationY = 0;

        rotationX = Input.GetAxis("Mouse X") * Cam.xRotSpeed;
        rotationY = Input.GetAxis("Mouse Y") * Cam.yRotSpeed;
        point.x -= rotationY;
        point.y += rotationX; 

        Camera.main.transform.eulerAngles = point;
    }
    /// <summary>
    /// 枚举值改变
    /// </summary>
    public static void ChangeEumeValue()
    {
        // Clears the moving state that `Control` sets while a movement key is held.
        TuoDongFloor.cameraMove = TuoDongFloor.CameraMove.None;
    }
    /// <summary>
    /// 关于相机的控制
    /// </summary>
    public static void Control()
    {
        float rotationX = 0;
        float rotationY = 0;
        float movementZ = 0;
        // `rotationX` below is used as a sideways move, not a rotation.
        if (Cam.CanRot)
        {
            Rotation();
        }

        // Scroll moves forward or back at a fixed speed, regardless of how far it scrolled.
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            movementZ -= m_movSpeed * Time.deltaTime;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            movementZ += m_movSpeed * Time.deltaTime;
        }
        // Only one of W/S/A/D acts per frame, checked in that order. Scroll and W/S can add
        // together.
        if (Input.GetKey(KeyCode.W))
        {
            movementZ += m_movSpeed * Time.deltaTime;
            TuoDongFloor.cameraMove = TuoDongFloor.CameraMove.cameraMoveing;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            movementZ -= m_movSpeed * Time.deltaTime;
            TuoDongFloor.cameraMove = TuoDongFloor.CameraMove.cameraMoveing;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            rotationX -= m_movSpeed * Time.deltaTime;
            TuoDongFloor.cameraMove = TuoDongFloor.CameraMove.cameraMoveing;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            rotationX += m_movSpeed * Time.deltaTime;
            TuoDongFloor.cameraMove = TuoDongFloor.CameraMove.cameraMoveing;
        }
        Camera.main.transform.Translate(rotationX, rotationY, movementZ);
        // The camera height is pinned to 1.5 after every move.
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, 1.5f, Camera.main.transform.position.z);
    }

    // 拖拽处理
    static void OnDraggingE(DragInfo dragInfoData)
    {
        moveSpeed = dragInfoData.delta;
    }

    // 捏合处理
    static void OnPinchingE(PinchInfo pinchInfo)
    {
        pinchSpeed = pinchInfo.magnitude;
    }

    // 旋转处理
    static void OnRotateingE(DragInfo dragInfoData)
    {
        rotateSpeed = dragInfoData.delta;

    }
}
#endregion

#region  吊顶模式
/// <summary>
/// 吊顶模式
/// </summary>
public class Ceiling
{
    public static void Initialize()
    {
        Debug.Log("进入吊顶模式");
        Message_Deal.IsTagType(true, MainState.Ceiling);
        HouseDeco.Initialize();
    }
    public static void UnInitialize()
    {
        Debug.Log("退出吊顶模式");
        // Any region still being edited is finished before the view returns to 3D.
        if (EditRegion.curEditRg != null)
            EditRegion.curEditRg.OnDoneEditeBtn();
        Mess.OnViewState(Enums.ViewType.ThreeD);
        Message_Deal.IsTagType(false, MainState.Ceiling);
        HouseDeco.UnInitialize();
    }
}
#endregion
