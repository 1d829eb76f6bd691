using System.Collections.Generic;
using AnalyticGeometry2D;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Static bridge that switches the house view into render mode (RenderValue) and back (RefValue);
/// all state is static, so only one house can be in render mode at a time.
/// </summary>
public class BridgeLightingBox
{
    public enum RenderResult{
        Null,
        Success
    }
    public static List<Material> floorMats = new List<Material>();
    public static RenderResult renderResult = RenderResult.Null;

    private static List<Material> floorsMat = new List<Material>();
    private static List<RoomRenderInfo> roomRendInfos = new List<RoomRenderInfo>();
    private static float mainLightIntensity = 1f; //主光强度
    private static Vector3 mainLightRotation = new Vector3(40f, 0, 0); //主光角度

    //房间顶上点光源的颜色强度
    private static Color32 roomPointLightColor = new Color32(246, 252, 255, 255);
    private static float roomPointLightIntensity = 0.1f;

    public static float threeDViewLightInrensity = 0.5f; //未开启渲染时点光源强度

    //房间渲染所需信息
    class RoomRenderInfo
    {
        public Vector3 center;
        public Vector2 minMaxWidth;

        public RoomRenderInfo(Vector3 c, Vector2 mMW)
        {
            this.center = c;
            this.minMaxWidth = mMW;
        }
    }

    static Transform _reflectionParent;
    static Transform _areaLightParent;
    static Transform _outDevObjParent;
    public static Light sunLight; //主光

    public static Camera renderCamera;

    static GameObject reflectionObj; //反射探针的预制体

    public static LB_LightingProfile lB_LightingProfile; //光追资源

    static GameObject globalVolumeObj; //全局的profile管理
    static GameObject lightingBox_HelperObj; //LightingBox_Helper
    static Vector3 oldLightRota; //存储3D场景下主旋转角度

    /// <summary>
    /// get 渲染时房间区域光
    /// </summary>
    public static Transform AreaLightParent
    {
        get
        {
            if (_areaLightParent == null)
            {
                _areaLightParent = new GameObject("AreaLightParent").transform;
            }

            _areaLightParent.SetParent(HouseMng.House3D);
            return _areaLightParent;
        }
    }

    /// <summary>
    /// get 渲染是自动添加的反射探针父物体
    /// </summary>
    public static Transform ReflectionParent
    {
        get
        {
            if (_reflectionParent == null)
            {
                _reflectionParent = new GameObject("ReflectionParent").transform;
            }

            _reflectionParent.SetParent(HouseMng.House3D);
            return _reflectionParent;
        }
    }

    /// <summary>
    /// get 渲染所需异型外模型
    /// </summary>
    public static Transform OutDevObjParent
    {
        get
        {
            if (_outDevObjParent == null)
            {
                _outDevObjParent = new GameObject("OutDevObjParent").transform;
            }

            _outDevObjParent.SetParent(HouseMng.House3D);
            return _outDevObjParent;
        }
    }

    /// <summary>
    /// 检测参数是否统一于渲染前Update事件
    /// </summary>
    private static void LightingBoxUpdate()
    {
        // A Success result only lives for one update tick after it is set, then falls back to
        // Null.
        if (renderResult == RenderResult.Success)
        {
            renderResult = RenderResult.Null;
        }
    }

    /// <summary>
    /// 当退出渲染时，恢复之前的数据和初始状态
    /// </summary>
    public static void RefValue()
    {
        // The order matters: floors and floorsMat must still be filled when the loop below
        // restores materials, so they are cleared only after it.
        InputEvt.updateEvt -= LightingBoxUpdate;
        // Restores the angle saved in LBBridgeInit, so LBBridgeInit must have run before the first
        // RenderValue.
        sunLight.transform.localEulerAngles = oldLightRota;
        if (ReflectionParent.childCount > 0)
        {
            // Destroying the parent also removes every probe under it; the getter creates a fresh
            // empty parent on the next access.
            Object.Destroy(ReflectionParent.gameObject);
        }

        if (AreaLightParent.childCount > 0)
        {
            Object.Destroy(AreaLightParent.gameObject);
        }

        if (OutDevObjParent.childCount > 0)
        {
            Object.Destroy(OutDevObjParent.gameObject);
        }

        // floors and floorsMat line up by index because SetFloorsMat appends to both in the same
        // loop.
        for (int i = 0; i < floors.Count; i++)
        {
            GameObject g = floors[i];
            Material backMat = floorsMat[i];
            g.GetComponent<Renderer>().material = backMat;
        }

        LightingBoxValueManager.CloseAllLights();
        floors.Clear();
        floorsMat.Clear();
        // Clearing the volume layer turns off post-processing on the render camera;
        // SetLightingBoxMainCam must have set renderCamera.
        SetLightingBoxLayer(LyMgr.Mask_Null);
        LightingBoxValueManager.ReMatValue();
    }

    /// <summary>
    /// 设置主光参数
    /// </summary>
    /// <param name="lightRota"></param>
    /// <param name="lightIntensity"></param>
    private static void SetLightingBoxMainLight(Vector3 lightRota, float lightIntensity)
    {
        sunLight.intensity = lightIntensity;
        sunLight.transform.localEulerAngles = lightRota;
    }

    static List<GameObject> floors = new List<GameObject>();

    //设置材质
    private static void SetFloorsMat()
    {
        // Material values for tagged models are applied before floors are gathered, and floors
        // that carry a ModeShaderType are skipped so they keep that treatment instead.
        LightingBoxValueManager.SetRendValue();

        floors = new List<GameObject>();
        //获取所有地面
        foreach (var kv in HouseMng.floorObjs)
        {
            if (kv.Value.GetComponent<ModeShaderType>()) continue;
            floors.Add(kv.Value);
        }

        if (floors.Count <= 0) return;

        for (int i = 0; i < floors.Count; i++)
        {
            GameObject g = floors[i];
            Material floorMat = g.GetComponent<Renderer>().material;
            //备份原地面用于恢复
            Material backMat = Object.Instantiate(Resources.Load<Material>("Materials/Standard"));
            backMat.CopyPropertiesFromMaterial(floorMat);
            floorsMat.Add(backMat);
            //为地面赋值
            Texture floorTexture = floorMat.mainTexture;
            Vector2 floorTextureScale = floorMat.mainTextureScale;
            Material newFloorMat = Object.Instantiate(Resources.Load<Material>("Materials/Standard"));
            newFloorMat.mainTexture = floorTexture;
            newFloorMat.mainTextureScale = floorTextureScale;
            newFloorMat.SetColor("_Color", floorMat.color);
            newFloorMat.SetFloat("_Metallic", 0.68f);
            newFloorMat.SetFloat("_Glossiness", 0.62f);
            // Copies into the existing renderer material instead of assigning, so the renderer
            // keeps its instance while taking the new texture, tiling, color and the 0.68 metallic
            // / 0.62 gloss values.
            g.GetComponent<Renderer>().material.CopyPropertiesFromMaterial(newFloorMat);
        }
    }

    /// <summary>
    /// 收集渲染所必须信息
    /// </summary>
    private static void CalRoomInfo()
    {
        roomRendInfos.Clear();

        // Each region yields one probe; points sit at half wall height so the probe is centred
        // vertically in the room.
        for (int i = 0; i < DrawHouseUnit.unique.regions.Count; i++)
        {
            List<Vector3> regionVectors = new List<Vector3>();
            List<Point> regions = DrawHouseUnit.unique.regions[i];
            for (int j = 0; j < regions.Count; j++)
            {
                regionVectors.Add(new Vector3(regions[j].x, DHConfig.WallHeight / 2f, regions[j].y));
            }

            //获取中点
            Vector3 center = Vector3.zero;
            for (int j = 0; j < regionVectors.Count; j++)
            {
                center += regionVectors[j];
            }

            // A region with no points would divide by zero and give a NaN centre.
            center /= regionVectors.Count;

            //获取最大最小距离
            float minWidth = Mathf.Infinity;
            float maxWidth = Mathf.NegativeInfinity;
            for (int j = 0; j < regionVectors.Count; j++)
            {
                // The upper bound stops one point short, so pairs that include the last vertex are
                // never measured. For a square with corners A, B, C, D, the measured pairs are
                // A-B, A-C and B-C.
                for (int k = 1 + j; k < regionVectors.Count - 1; k++)
                {
                    float distance = Vector3.Distance(regionVectors[j], regionVectors[k]);
                    if (distance < minWidth)
                    {
                        minWidth = distance;
                    }

                    if (distance > maxWidth)
                    {
                        maxWidth = distance;
                    }
                }
            }

            // x is the shortest measured distance and y the longest; with fewer than three points
            // no pair is measured and the values stay at +/- infinity.
            Vector2 minMaxWidth = new Vector2(minWidth, maxWidth);


            RoomRenderInfo roomRendInfo = new RoomRenderInfo(center, minMaxWidth);
            roomRendInfos.Add(roomRendInfo);
        }
    }

    private static void AddTopOutPolygon()
    {
        for (int i = 0; i < DrawHouseUnit.unique.outlineRegions.Count; i++)
        {
            List<Point> outlineRegions = new List<Point>();
            outlineRegions = DrawHouseUnit.unique.outlineRegions[i];
            Vector2 center = Vector2.zero;
            for (int j = 0; j < outlineRegions.Count; j++)
            {
                center += new Vector2(outlineRegions[j].x, outlineRegions[j].y);
            }

            center /= outlineRegions.Count;

            // The outline is closed temporarily by repeating its first point for the offset call,
            // then that point is removed again. Remove drops the first matching point, which is
            // index 0.
            outlineRegions.Add(outlineRegions[0]);
            // The shell is grown 0.5 outward from the outline so it overhangs the walls.
            Vector2[] newLines = Polygon.PolygonOffset(outlineRegions, .5f);
            outlineRegions.Remove(outlineRegions[0]);

            GameObject obj = MeshGenerator.O_Extrude(newLines, 0.1f, DHConfig.wallMat3D, "outDevObj");

            Vector3 normalPos = Vector3.zero;
            // The shell sits 0.1 above the wall tops, which matches its extrude thickness of 0.1.
            normalPos = new Vector3(center.x, DHConfig.WallHeight + 0.1f, center.y);

            obj.transform.position = normalPos;
            obj.transform.eulerAngles = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.SetParent(OutDevObjParent);

            //设置渲染模式方便模型更改
            MeshRenderer meshRender = obj.GetComponent<MeshRenderer>();
            // Probes and shadows are turned off on the shell so it does not take reflections or
            // shadow from the room setup.
            meshRender.lightProbeUsage = LightProbeUsage.Off;
            meshRender.reflectionProbeUsage = ReflectionProbeUsage.Off;
            meshRender.receiveShadows = false;
        }
    }

    /// <summary>
    /// 设置房间主光
    /// </summary>
    private static void SetReflectionAreaLight()
    {
        if (roomRendInfos.Count <= 0) return;
        Vector3 center = Vector3.zero;
        for (int i = 0; i < roomRendInfos.Count; i++)
        {
            var obj = GameObject.Instantiate(Resources.Load("LightingBox/reflection") as GameObject);
            obj.transform.position = roomRendInfos[i].center;
            center += roomRendInfos[i].center;

            ReflectionProbe reflectionProbe = obj.GetComponent<ReflectionProbe>();

            //矩形反光面积
            float width = roomRendInfos[i].minMaxWidth.x;
            float length = roomRendInfos[i].minMaxWidth.y;
            float height = DHConfig.WallHeight;
            // Probe box: the longest span along x, the wall height along y and the shortest span
            // along z; it is not rotated to the room's actual orientation.
            reflectionProbe.size = new Vector3(length, height, width);

            obj.transform.SetParent(ReflectionParent);
        }


        //平均获取区域中点位置
        center /= roomRendInfos.Count;
        GameObject pointLight = new GameObject("roomAreaLight");
        Light pointLightComponent = pointLight.AddComponent<Light>();
        pointLightComponent.type = LightType.Directional;
        pointLightComponent.color = roomPointLightColor;
        pointLightComponent.intensity = roomPointLightIntensity;
        pointLight.transform.localEulerAngles = new Vector3(90, 0f, 0f);
        pointLight.transform.position = center;
        pointLight.transform.SetParent(AreaLightParent);
    }

    /// <summary>
    /// 初始化获取基础渲染参数
    /// </summary>
    public static void LBBridgeInit()
    {
        // Needs a scene object named exactly "Directional Light"; Find returns null otherwise and
        // GetComponent throws.
        sunLight = GameObject.Find("Directional Light").GetComponent<Light>();
        sunLight.intensity = threeDViewLightInrensity;
        sunLight.shadows = LightShadows.None;
        // Saved after the intensity change, so only the rotation is later restored; intensity is
        // not restored by RefValue.
        oldLightRota = sunLight.transform.localEulerAngles;
        Camera.main.renderingPath = RenderingPath.UsePlayerSettings;
    }

    private static void SetLightingBoxLayer(int layer)
    {
        // In VR (the MVR project) RenderCtrl.InitialCamera sets no render camera: only the lighting is set.
        if (renderCamera == null) return;
        renderCamera.GetComponent<PostProcessLayer>().volumeLayer = layer;
    }

    /// <summary>
    /// 设置渲染虚拟相机，同时调用辅助下载 渲染后处理
    /// </summary>
    /// <param name="cam"></param>
    public static void SetLightingBoxMainCam(Camera cam)
    {
        // Room info is computed when the camera is set, so SetLightingBoxMainCam must run before
        // RenderValue for the probes to exist.
        CalRoomInfo();

        renderCamera = cam;
        // The helper and the volume are created once and reused on later calls.
        if (lightingBox_HelperObj == null)
        {
            lightingBox_HelperObj = GameObject.Instantiate(Resources.Load("LightingBox/LightingBox_Helper") as GameObject);
            lightingBox_HelperObj.name = "LightingBox_Helper";
        }

        if (globalVolumeObj == null)
        {
            globalVolumeObj = GameObject.Instantiate(Resources.Load("LightingBox/Global Volume") as GameObject);
            globalVolumeObj.name = "Global Volume";
        }
    }


    /// <summary>
    /// 调整渲染参数，加入mat检查更改
    /// </summary>
    public static void RenderValue()
    {
        // Subscribes on every call; calling this twice without a RefValue in between registers the
        // handler twice.
        InputEvt.updateEvt += LightingBoxUpdate;

        //设置主光
        SetLightingBoxMainLight(mainLightRotation, mainLightIntensity);

        //设置地板
        SetFloorsMat();

        //设置反射板
        SetReflectionAreaLight();

        //添加外模型
        AddTopOutPolygon();

        LightingBoxValueManager.OpenAllLights();
        //启用阴影
        sunLight.shadows = LightShadows.Soft;

        // Turning on every volume layer enables the post-processing from the Global Volume.
        SetLightingBoxLayer(LyMgr.Mask_All);
    }
}
