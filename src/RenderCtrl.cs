/*
 * Runs one render of the current room. StartRend sets the isRendeding lock, finds which room the
 * camera stands in and sets up or reactivates the render camera. In Normal mode it points that
 * camera at the fainalImage render texture; in VR mode it builds lights and a roof slab and takes
 * a 4096-wide 360 capture. EndRend, run as a coroutine, shows the result through RenderTexList,
 * undoes the setup in order and releases the lock. InitialRooms supplies the room outlines and
 * fills the static bounds; the light helpers place lights from fixture positions or from the
 * room's area and edges, and keep them in lists so CleanUpLight can destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.PostProcessing;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using System.Net.Sockets;
using System.Linq;
using System;

/// <summary>
/// 渲染主要逻辑
/// </summary>
public class RenderCtrl : MonoBehaviour
{
    /// <summary>
    /// Offscreen target that rendCamera draws into for a Normal render; SaveRendImage reads its
    /// pixels back, so its size sets the saved image size.
    /// </summary>
    public static RenderTexture fainalImage;
    /// <summary>
    /// Shared render camera; null until the first InitialCamera instantiates it from a prefab, then
    /// kept across renders so later calls only reactivate it.
    /// </summary>
    public static Camera rendCamera;

    /// <summary>
    /// Room outlines built by InitialRooms; roomIndex points into this list, so it must hold at
    /// least one room before a render or CalcSize runs.
    /// </summary>
    public static List<Polygon> rooms;

    public static PostProcessingBehaviour postProcessScript;

    public static Texture2D Renderings;

    /// <summary>
    /// Fixture objects whose positions become spot lights in AddPointLight; in VR the list also
    /// goes to LightRenderManager.
    /// </summary>
    public static List<GameObject> lightfixtures;

    /// <summary>
    /// World height for lights made from room centers and edges, used as their y.
    /// </summary>
    public float lightHeight = 2.7f;
    /// <summary>
    /// Area per edge spot light: AddSpotLight wants area / spotLightFactor lights, e.g. 45 / 10
    /// gives 4.
    /// </summary>
    public float spotLightFactor = 10f;
    /// <summary>
    /// Distance each edge light is moved off its wall, perpendicular to the edge.
    /// </summary>
    public float spotLightOffsetFactor = 1.0f;

    public Color ambientLight;
    public Light drlight;
    /// <summary>
    /// Parent transform for every light created here.
    /// </summary>
    public GameObject trans_lights;

    public GameObject fainalRenderImage;
    public Texture2D normalTex2D;

    private Vector2 floorTexTiling;
    private Vector2 roofTexTiling;

    public static SpriteRenderer cam360;
    /// <summary>
    /// Culling mask saved by DrLightSet before it changes the mask.
    /// </summary>
    private int defaultCulingMask;

    public static GameObject cameraObj;
    /// <summary>
    /// Set by CheckWitchRoomIn; StartRend forces 0 when the camera is in no room, so light and roof
    /// code can index rooms directly.
    /// </summary>
    private static int roomIndex;
    /// <summary>
    /// Camera cell from DrawHouseUnit, passed with the finished image to RenderTexList.ShowTex.
    /// </summary>
    public static AnalyticGeometry2D.Point roomIndex_p;
    private Vector3 cameraPos;

    public static GameObject rendCtrl;

    /// <summary>
    /// Blocks a second render from starting; StartRend sets it and EndRend clears it as its last
    /// step.
    /// </summary>
    public static bool isRendeding = false;

    //生成临时物体
    private GameObject solidroof;           //与天花板同高度，替代上边缘光照

    /// <summary>
    /// Lights made by AddSpotLight and AddPointLight, kept so CleanUpLight can destroy them;
    /// PointLights.Count also feeds the ambient compensation.
    /// </summary>
    private List<GameObject> SpotLights = new List<GameObject>();
    private List<GameObject> PointLights = new List<GameObject>();

    /// <summary>
    /// Plan bounds over all rooms, where x is world x and y is world z; filled by CalcSize.
    /// </summary>
    private static float xMin;
    public static float XMin => xMin;

    private static float xMax;
    public static float XMax => xMax;

    private static float yMin;
    public static float YMin => yMin;
    
    private static float yMax;
    public static float YMax => yMax;

    private static float xMaxWidth;
    public static float XMaxWidth => xMaxWidth;

    private static float yMaxWidth;
    public static float YMaxWidth => yMaxWidth;

    private static float xyMaxWidth;
    public static float XyMaxWidth => xyMaxWidth;

    private static float xCenter;
    public static float XCenter => xCenter;

    private static float yCenter;
    public static float YCenter => yCenter;

    //增加一个可供他处调用的渲染类型数据
    public static Enums.RenderType _renderType;

    void Start()
    {
        // Publishes this object through the static rendCtrl.
        rendCtrl = this.gameObject;
    }

    /// <summary>
    /// Must run before EndRend: it sets the lock, the camera and the per-mode scene changes that
    /// EndRend undoes.
    /// </summary>
    public void StartRend()
    {

        if (isRendeding)        //如果正在渲染，则加锁
        {
            return;
        }

        
        // The lookup uses where the camera stood after the previous render; on the first render
        // there is no camera yet, so roomIndex keeps its old value, 0 by default.
        if (rendCamera)
        {
            roomIndex = CheckWitchRoomIn(rendCamera.transform.position);   //获取相机当前位置在哪个房间范围内
            if (roomIndex < 0)
            {
                roomIndex = 0;
            }

            // Stored for EndRend, which hands it to ShowTex with the image.
            roomIndex_p = DrawHouseUnit.unique.CheckIndex(rendCamera.transform.position);
        }
        
        switch (_renderType)
        {
            case Enums.RenderType.Normal:
                // The early return means isRendeding is false here, so the toggle sets the lock.
                isRendeding = !isRendeding;
                InitialCamera();
                BridgeLightingBox.RenderValue();

                if (rendCamera)
                {
                    // From here on the camera draws into fainalImage rather than the screen.
                    rendCamera.targetTexture = fainalImage;
                }
                break;
            case Enums.RenderType.VR:
                // Clears the previous panorama so EndRend waits for this one.
                ptex = null;
                ptexBytes = null;
                isRendeding = !isRendeding;
                InitialCamera();

                // A camera outside every room lights the first room (roomIndex falls back to 0).
                LightRenderManager.Intance.Reload(trans_lights.transform, rooms[roomIndex], lightfixtures);

                MatChange();
                // Post-processing stays off for the panorama.
                PostProcess(false);

                // Adds the roof slab over the current room; EndRend destroys it.
                CreateAuxiliaryObject();

                // The top camera, where there is one (the MVR project makes none), is switched off
                // before capture so that only rendCamera feeds the panorama.
                if (RenderSet.renderTopCam != null)
                {
                    RenderSet.renderTopCam.enabled = false;
                    RenderSet.renderTopCam.gameObject.SetActive(false);
                }

                CommInter.OnCloseWindow(PanelName.UIRender, true);
                XuanRanPanel.Enter();
                // Capture returns encoded image bytes; LoadImage decodes them and resizes ptex to
                // the decoded size, so 4096x2048 is only a starting size.
                ptexBytes = I360Render.Capture(4096, true, rendCamera);
                ptex = new Texture2D(4096, 2048, TextureFormat.ARGB32, false);
                ptex.LoadImage(ptexBytes);

                break;
            // Top does nothing here, and EndRend only runs its shared cleanup for it.
            case Enums.RenderType.Top:

                break;
        }

    }

    /// <summary>
    /// Returns the index of the first room whose outline holds the point's x and z, or -1; on a hit
    /// it also stores the index in the static roomIndex.
    /// </summary>
    public int CheckWitchRoomIn(Vector3 position)
    {
        int index = -1;
        for (int i = 0; i < rooms.Count; i++)
        {
            // The room's outline is not closed, so a copy closed by its first point is tested.
            if (Polygon.Contains(new List<Vector2>(rooms[i].vectors) { rooms[i].vectors[0] }, new Vector2(position.x, position.z)))
            {
                roomIndex = i;
                return i;
            }
        }
        return index;
    }
    private static Texture2D ptex;
    private static byte[] ptexBytes;
    /// <summary>
    /// Coroutine. In test mode or MVR nothing is saved or shown, but the cleanup still runs. The
    /// cleanup order is: camera off, lights restored and destroyed, light manager cleared,
    /// materials, roof removed, 3D view, and the unlock last.
    /// </summary>
    public IEnumerator EndRend()
    {
        if (!RenderSet.testModel && EnumList.payProject != EnumList.PayProjec.MVR)
        {
            switch (_renderType)
            {
                case Enums.RenderType.Normal:
                    {
                        string path = "C:/Users/Administrator/AppData/Roaming/Unity/Caches";
                        string picName = "renderTemp";
                        // Reads fainalImage into normalTex2D, which ShowTex then displays.
                        SaveRendImage(path, picName);
                    }
                    RenderTexList.ShowTex(normalTex2D, true, roomIndex_p);
                    break;
                case Enums.RenderType.VR:
                    // Waits one frame at a time until StartRend has built ptex.
                    while (ptex == null)
                    {
                        yield return Message_Deal.IEwaitForEndOfFrame;
                    }

                    if (RenderSet.saveToLocal)
                    {
                        string path = "C:/Users/Administrator/AppData/Roaming/Unity/Caches";
                        // FileMode.Create overwrites the previous panorama file; the capture bytes
                        // are written unchanged.
                        FileStream fileStream = File.Open(path + "/panoramaTemp" + ".jpg", FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fileStream);
                        bw.Write(ptexBytes);
                        fileStream.Close();
                    }

                    ptex.Apply();
                    RenderTexList.ShowTex(ptex, true, roomIndex_p);
                    break;
                case Enums.RenderType.Top:

                    break;
            }
        }

        RestoreCamera();

        DeIllumination();

        LightRenderManager.Intance.Clear();

        DeMatChange();

        DeCreateAuxiliaryObject();
        Mess.OnViewState(Enums.ViewType.ThreeD);
        isRendeding = false;    //  关闭渲染前，解锁， 否则 会导致无法通过加号继续创建渲染场景
    }

    private void SaveRendImage(string contents, string pngName)
    {
        // ReadPixels copies from the active render texture, so fainalImage is made active here and
        // the previous one is restored at the end.
        RenderTexture currentActiveRenderTexture = RenderTexture.active;
        RenderTexture.active = fainalImage;

        normalTex2D = new Texture2D(fainalImage.width, fainalImage.height, TextureFormat.ARGB32, false);
        normalTex2D.ReadPixels(new Rect(0, 0, fainalImage.width, fainalImage.height), 0, 0);
        byte[] inputData = normalTex2D.EncodeToJPG(RenderSet.jpgQuality);//定义一个字节数组
        // Loading the JPG bytes back means the shown image has the same compression as the file,
        // at RenderSet.jpgQuality.
        normalTex2D.LoadImage(inputData);
        normalTex2D.Apply();

        if (RenderSet.saveToLocal)
        {
            CommonUtils.SetLog("保存渲染图片到： " + contents);
            // contents is a folder and pngName a bare name; the file is written as that name plus
            // .jpg.
            FileStream fileStream = File.Open(contents + "/" + pngName + ".jpg", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fileStream);
            bw.Write(inputData);
            fileStream.Close();
        }
        RenderTexture.active = currentActiveRenderTexture;
    }

    public void InitialCamera()
    {
        // In MVR the camera is left untouched, including the lighting box hookup.
        if (EnumList.payProject == EnumList.PayProjec.MVR)
        {
            return;
        }

        if (rendCamera == null)
        {
            // The first call places the rig at the center of rooms[0], not of the room StartRend
            // found, at the height and rotation from RenderSet.
            cameraPos = new Vector3(rooms[0].PolygonCenter.x, RenderSet.renderCamHeight, rooms[0].PolygonCenter.y);  //渲染对相机位置的初始设置
            cameraObj = Instantiate(Resources.Load<GameObject>("Render/Camera_Prefab/RendCam"), cameraPos, RenderSet.renderCamRot);   //实例相机对象

            // Transform.Find with a plain name searches direct children only, so RendCamera must
            // be a child of the prefab root, and Cam360 is its sibling.
            rendCamera = cameraObj.transform.Find("RendCamera").GetComponent<Camera>();
            cam360 = rendCamera.transform.parent.transform.Find("Cam360").GetComponent<SpriteRenderer>();
            postProcessScript = rendCamera.GetComponent<PostProcessingBehaviour>();
        }
        else
        {
            cameraObj.SetActive(true);
            rendCamera.gameObject.SetActive(true);
            // Later renders only switch the rig back on, reversing RestoreCamera.
            rendCamera.enabled = true;
        }

        // Runs on both paths, so the lighting box always follows rendCamera.
        BridgeLightingBox.SetLightingBoxMainCam(rendCamera);
    }

    //打开光照
    void Illumination()
    {
        // The directional light is set up first, then the point lights; DeIllumination undoes
        // both.
        DrLightSet();
        AddPointLight();
    }

    void DeIllumination()
    {
        // Also resets ambient to flat white, whatever mode it had before.
        RestoreDrLight();
        CleanUpLight();
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.ambientLight = new Color(1, 1, 1);           //恢复场景环境光亮度
    }

    //方向光设置
    void DrLightSet()
    {
        // Render values for the directional light; RestoreDrLight returns colour temperature,
        // intensity and shadows to the 3D view values.
        drlight.colorTemperature = 5500;           //设置光线色温
        drlight.intensity = 6.2F;                      //设置光线亮度
        drlight.shadows = LightShadows.Soft;        //开启软阴影
        drlight.shadowBias = 0.03F;                 //阴影弯曲度
        drlight.shadowNormalBias = 0.02F;            //调整阴影偏移量 不然会阴阳面 很硬
        defaultCulingMask = drlight.cullingMask;
        int NewCullingMask = defaultCulingMask; 
        drlight.cullingMask = NewCullingMask + 1 << UnityEngine.LayerMask.NameToLayer("Default");
    }

    //环境光设置
    void AmbientLightSet(float numTotal,float numAct)
    {
        // Scales ambientLight up when fewer lights exist than the room needs. numTotal - numAct,
        // the wanted spot lights not made, counts as its share of numTotal. area / 30 is the
        // reference count of point lights, and any shortfall of PointLights adds 0.7 times its
        // share. With no shortfall the factor stays 1.
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;

        float percentFortheLamp = 1;

        //根据面积 创建的光源的数量 和 根据边创建出来的光源数量 的差异来进行补偿漏光的亮度。
        bool hasOptimized = false;
        float numAdd = System.Math.Abs(rooms[roomIndex].PolygonArea()) / 30;          //得到按照面积所需要的数量 得到参考值
        if ((numTotal - numAct) != 0 || (numAdd - PointLights.Count) > 0)
        {
            hasOptimized = true;
            percentFortheLamp = 0;
            if ((numTotal - numAct) != 0)  //对于射灯的补偿
            {
                float num = (numTotal - numAct) / numTotal;
                percentFortheLamp = num;
                CommonUtils.SetLog("射灯因子" + num);
            }
            if ((numAdd - PointLights.Count) > 0)   //对于面积的补偿
            {
                float num = (numAdd - PointLights.Count) / numAdd;
                percentFortheLamp += 0.7f * num;
                CommonUtils.SetLog("主灯因子" + num);
            }
        }
        if (hasOptimized)
        {
            // Example: numTotal 10, numAct 6, area 90 (reference 3) and 1 point light give 0.4 +
            // 0.7 × 0.667 = 0.867; 0.867 / 1.8 = 0.481, so the factor is 1.481.
            percentFortheLamp /= 1.8f;
            percentFortheLamp++;
        }
        CommonUtils.SetLog("全局光修正: " + percentFortheLamp);
        RenderSettings.ambientLight = ambientLight * percentFortheLamp;
    }

    //设置回原来的光照
    void RestoreDrLight()
    {
        // 3D view values; BridgeLightingBox.RefValue then refreshes its own state.
        drlight.colorTemperature = 6500;
        drlight.intensity = BridgeLightingBox.threeDViewLightInrensity;
        drlight.shadows = LightShadows.None;
        BridgeLightingBox.RefValue();
    }

    //材质修改
    void MatChange()
    {
    }
    void DeMatChange()
    {
    }

    /// <summary>
    /// Static, so callable without an instance. Turns off the rig root (the parent of rendCamera)
    /// and the camera; InitialCamera turns them back on.
    /// </summary>
    public static void RestoreCamera()
    {
        if (rendCamera)
        {
            rendCamera.transform.parent.gameObject.SetActive(false);
            rendCamera.enabled = false;
        }

    }
    //后处理的开关设置
    void PostProcess(bool b)
    {
        // Acts only when the camera has post-processing; true enables it and false disables it.
        if (postProcessScript)
        {
            postProcessScript.enabled = b;
        }
    }

    void DePostProcess()
    {
        if (postProcessScript)
        {
            postProcessScript.enabled = false;
        }
    }

    //清理光源
    public void CleanUpLight()
    {
        // Unity's Destroy takes effect at the end of the frame, but the lists are cleared at once
        // so the next render starts empty.
        for (int i = 0; i < SpotLights.Count; i++)
        {
            Destroy(SpotLights[i]);
        }
        SpotLights.Clear();
        for (int i = 0; i < PointLights.Count; i++)
        {
            Destroy(PointLights[i]);
        }
        PointLights.Clear();
    }

    //初始化成polygon格式
    public void InitialRooms(List<List<AnalyticGeometry2D.Point>> huiluList)
    {
        // Replaces any earlier rooms with one Polygon per path, then recomputes bounds; CalcSize
        // reads rooms[0], so at least one path is needed.
        rooms = new List<Polygon>();
        for (int i = 0; i < huiluList.Count; i++)
        {
            rooms.Add(new Polygon(huiluList[i]));
        }

        CalcSize();
    }

    /// <summary>
    /// Starts from rooms[0] and widens the box with every other room. A single room keeps its own
    /// widths; with several rooms the widths come from the combined box. Example: rooms spanning x
    /// 0..4 and 3..10 give xMin 0, xMax 10, width 10 and center 5.
    /// </summary>
    void CalcSize()
    {
        xMin = rooms[0].XMin;
        xMax = rooms[0].XMax;
        yMin = rooms[0].YMin;
        yMax = rooms[0].YMax;

        xMaxWidth = rooms[0].XMaxWidth;
        yMaxWidth = rooms[0].YMaxWidth;
        xyMaxWidth = rooms[0].XyMaxWidth;

        xCenter = (xMax + xMin) / 2;
        yCenter = (yMax + yMin) / 2;

        if(rooms.Count == 1)
        {
            return;
        }

        for (int i = 1; i < rooms.Count; i++)
        {
            xMin = Mathf.Min(rooms[i].XMin, xMin);
            xMax = Mathf.Max(rooms[i].XMax, xMax);
            yMin = Mathf.Min(rooms[i].YMin, yMin);
            yMax = Mathf.Max(rooms[i].YMax, yMax);
        }

        xMaxWidth = xMax - xMin;
        yMaxWidth = yMax - yMin;
        xCenter = (xMax + xMin) / 2;
        yCenter = (yMax + yMin) / 2;

        xyMaxWidth = Mathf.Max(xMaxWidth, yMaxWidth);
    }

    /// <summary>
    /// With fixtures, each one gets a downward spot light 0.2 below it with a 170° cone. Without
    /// fixtures, one point light goes at the room center at lightHeight, but only if the center
    /// lies inside the outline, which a concave room can fail.
    /// </summary>
    public void AddPointLight()
    {
        //point light from lightfixture's points.
        if (lightfixtures != null && lightfixtures.Count > 0)
        {
            for (int i = 0; i < lightfixtures.Count; i++)
            {
                GameObject pointLight = new GameObject("pointLight" + (i + 1));
                PointLights.Add(pointLight);
                pointLight.transform.position = lightfixtures[i].transform.position;
                // Translate works in local space, and the rotation is still identity here, so this
                // is a straight 0.2 drop.
                pointLight.transform.Translate(0, -0.2f, 0);
                // Euler 90 about x turns the light's forward axis to point down.
                pointLight.transform.localRotation = Quaternion.Euler(90, 0, 0);
                pointLight.transform.SetParent(trans_lights.transform);

                Light light = pointLight.AddComponent<Light>();
                light.type = LightType.Spot;
                light.spotAngle = 170;
                light.intensity = 1f;
                light.shadows = LightShadows.Soft;
                // Colour chosen per render light mode; an unlisted mode keeps the Light's default
                // colour.
                switch (EnumList._renderLightMode)
                {
                    case EnumList.RenderLightMode.Day_4000K:
                        light.color = new Color(0.98f, 0.88f, 0.63f);
                        break;
                    case EnumList.RenderLightMode.Day_5500K:
                        light.color = new Color(0.98f, 0.96f, 0.9f);
                        break;
                    case EnumList.RenderLightMode.Day_6500K:
                        light.color = new Color(0.97f, 0.97f, 0.97f);
                        break;
                    case EnumList.RenderLightMode.Night_4000K:
                        light.color = new Color(0.98f, 0.97f, 0.95f);
                        break;
                    case EnumList.RenderLightMode.Night_6500K:
                        light.color = new Color(0.98f, 0.97f, 0.95f);
                        break;
                    default:
                        break;
                }
            }
        }//point light from room 'center'
        else if (Polygon.Contains(rooms[roomIndex].vectors, rooms[roomIndex].PolygonCenter))
        {
            GameObject pointLight = new GameObject("PointLight");
            pointLight.transform.position = new Vector3(rooms[roomIndex].PolygonCenter.x, lightHeight, rooms[roomIndex].PolygonCenter.y);
            pointLight.transform.SetParent(trans_lights.transform);

            pointLight.AddComponent<Light>();
            Light pLight = pointLight.GetComponent<Light>();
            pLight.intensity = 1.6F;                        //修改了主光源的亮度
            pLight.shadows = LightShadows.Soft;
            switch (EnumList._renderLightMode)
            {
                case EnumList.RenderLightMode.Day_4000K:
                    pLight.color = new Color(0.98f, 0.88f, 0.63f);
                    break;
                case EnumList.RenderLightMode.Day_5500K:
                    pLight.color = new Color(0.98f, 0.96f, 0.9f);
                    break;
                case EnumList.RenderLightMode.Day_6500K:
                    pLight.color = new Color(0.97f, 0.97f, 0.97f);
                    break;
                case EnumList.RenderLightMode.Night_4000K:
                    pLight.color = new Color(0.98f, 0.97f, 0.95f);
                    break;
                case EnumList.RenderLightMode.Night_6500K:
                    pLight.color = new Color(0.98f, 0.97f, 0.95f);
                    break;
                default:
                    break;
            }
            
            PointLights.Add(pointLight);
        }
        else
        {
            //这种情况，可能是漏打了灯具点位。
            CommonUtils.SetLog("room center不在房间内部，未创建主光源");
        }
    }

    public void AddSpotLight(out int numArea, out int actualNum)
    {
        // The wanted count is area / spotLightFactor, truncated, and goes out as numArea; each
        // edge caps its lights by length, and actualNum is the smaller of the two totals.
        float area = Math.Abs(rooms[roomIndex].PolygonArea());
        
        int num = (int)(area / spotLightFactor);
        numArea = num;
        
        List<Polygon.PolygonEdge> edges = rooms[roomIndex].Edges;
        int edgeCount = edges.Count;
        for (int i = 0; i < edgeCount; i++)
        {
            // Length to slots: over 16 gives 6, over 12 gives 5, over 9 gives 4, over 6 gives 3,
            // over 3 gives 2, else 1; e.g. an edge of length 7 gets 3.
            if (edges[i].length > 19)
            {
                edges[i].numOfLightCanAdd = 6;
            }
            else if (edges[i].length > 16)
            {
                edges[i].numOfLightCanAdd = 6;
            }
            else if (edges[i].length > 12)
            {
                edges[i].numOfLightCanAdd = 5;
            }
            else if (edges[i].length > 9)
            {
                edges[i].numOfLightCanAdd = 4;
            }
            else if (edges[i].length > 6)
            {
                edges[i].numOfLightCanAdd = 3;
            }
            else if (edges[i].length > 3)
            {
                edges[i].numOfLightCanAdd = 2;
            }
            else
            {
                edges[i].numOfLightCanAdd = 1;
            }
        }

        int sumOfLightsCanAdd = 0;
        foreach (var item in edges)
        {
            sumOfLightsCanAdd += item.numOfLightCanAdd;
        }
        // Example: a 5 × 4 room with factor 10 has area 20, so num is 2; edges 5, 4, 5, 4 give 2
        // slots each, 8 in all, so actualNum is 2.
        int realSPNum = Mathf.Min(num, sumOfLightsCanAdd);
        actualNum = realSPNum;
        CommonUtils.SetLog("根据面积应该创建： " + num + "盏灯光。根据边应该创建： " + sumOfLightsCanAdd + "盏灯光。最终创建： " + realSPNum + "盏灯光。");


        //方法一，在每条边上创建灯光； 方法二， 平均创建灯光

        if (num >= sumOfLightsCanAdd)
        {
            //在每条边上创建传统数量的灯光
            Vector3 p;
            // Enough lights are wanted to fill every edge, so each edge gets all its slots,
            // sumOfLightsCanAdd lights in all.
            p = new Vector3();
            for (int j = 0; j < edgeCount; j++)
            {
                List<Vector2> spot = OffsetPoint(rooms[roomIndex].vectors, edges[j].P1, edges[j].P2, edges[j].numOfLightCanAdd);
                int spotNum = spot.Count;
                for (int i = 0; i < spotNum; i++)
                {
                    p.x = spot[i].x;
                    p.y = lightHeight;
                    p.z = spot[i].y;
                    GameObject spotLight = new GameObject("spotLight" + j);
                    spotLight.transform.position = p;
                    spotLight.transform.rotation = Quaternion.Euler(90, 0, 0);
                    spotLight.transform.SetParent(trans_lights.transform);

                    spotLight.AddComponent<Light>();
                    Light sLight = spotLight.GetComponent<Light>();
                    sLight.type = LightType.Spot;
                    sLight.intensity = 1.3f;
                    sLight.shadows = LightShadows.Soft;
                    sLight.spotAngle = 85;
                    switch (EnumList._renderLightMode)
                    {
                        case EnumList.RenderLightMode.Day_4000K:
                            sLight.color = new Color(0.98f, 0.88f, 0.63f);
                            break;
                        case EnumList.RenderLightMode.Day_5500K:
                            sLight.color = new Color(0.98f, 0.96f, 0.9f);
                            break;
                        case EnumList.RenderLightMode.Day_6500K:
                            sLight.color = new Color(0.97f, 0.97f, 0.97f);
                            break;
                        case EnumList.RenderLightMode.Night_4000K:
                            sLight.color = new Color(0.98f, 0.97f, 0.95f);
                            break;
                        case EnumList.RenderLightMode.Night_6500K:
                            sLight.color = new Color(0.98f, 0.97f, 0.95f);
                            break;
                        default:
                            break;
                    }
                   
                    
                    SpotLights.Add(spotLight);
                }
            }
        }
        else
        {

            //在每条边上创建平均数量的灯光
            Vector3 p;
            p = new Vector3();

            // Round-robin: round i places the i-th slot of every edge that has one, so lights
            // spread over edges before any edge gets a second. In the 5 × 4 example, round 0
            // lights edges 0 and 1, then num reaches 0. The loop ends because num is below the
            // total slots. If area is under spotLightFactor, num starts at 0, yet one light is
            // still made before the check.
            int i = 0;
            while (true)
            {
                for (int j = 0; j < edgeCount; j++)
                {
                    // OffsetPoint returns numOfLightCanAdd points per edge and is recomputed each
                    // round.
                    List<Vector2> spot = OffsetPoint(rooms[roomIndex].vectors, edges[j].P1, edges[j].P2, edges[j].numOfLightCanAdd);
                    int spotNum = spot.Count;

                    if (spotNum > i)
                    {
                        p.x = spot[i].x;
                        p.y = lightHeight;
                        p.z = spot[i].y;
                        GameObject spotLight = new GameObject("spotLight" + j);
                        spotLight.transform.position = p;
                        spotLight.transform.rotation = Quaternion.Euler(90, 0, 0);
                        spotLight.transform.SetParent(trans_lights.transform);

                        spotLight.AddComponent<Light>();
                        Light sLight = spotLight.GetComponent<Light>();
                        sLight.type = LightType.Spot;
                        sLight.intensity = 1.3f;
                        sLight.shadows = LightShadows.Soft;
                        sLight.spotAngle = 85;
                        switch (EnumList._renderLightMode)
                        {
                            case EnumList.RenderLightMode.Day_4000K:
                                sLight.color = new Color(0.98f, 0.88f, 0.63f);
                                break;
                            case EnumList.RenderLightMode.Day_5500K:
                                sLight.color = new Color(0.98f, 0.96f, 0.9f);
                                break;
                            case EnumList.RenderLightMode.Day_6500K:
                                sLight.color = new Color(0.97f, 0.97f, 0.97f);
                                break;
                            case EnumList.RenderLightMode.Night_4000K:
                                sLight.color = new Color(0.98f, 0.88f, 0.63f);
                                break;
                            case EnumList.RenderLightMode.Night_6500K:
                                sLight.color = new Color(0.97f, 0.97f, 0.97f);
                                break;
                            default:
                                break;
                        }
                       

                        SpotLights.Add(spotLight);
                        num--;
                        if (num <= 0)
                        {
                            return;
                        }
                    }
                }
                i++;
            }
        }
    }
    #region 网棚直线点位
    //先取等分位置再偏移
    private List<Vector2> OffsetPoint(List<Vector2> polygon, Vector2 P1, Vector2 P2, int num)//计算点位
    {
        // Splits the edge into num + 1 equal parts and puts a point at each inner division. Each
        // point is then moved by spotLightOffsetFactor along the edge normal, trying the + side
        // first and otherwise the other side. Example: edge (0,0)-(6,0) with num 2 gives (2,0) and
        // (4,0), moved to y = ±1 with factor 1.
        List<Vector2> spots = new List<Vector2>();


        Vector2 v = P2 - P1;
        // A 90° turn about z makes the edge direction its left normal: (1,0) becomes (0,1).
        v = Matrix4x4.Rotate(Quaternion.Euler(0, 0, 90)) * v;
        v.Normalize();

        Vector2[] points = new Vector2[num];
        for (int i = 0; i < num; i++)
        {
            points[i] = P1 + (i + 1) * (P2 - P1) / (num + 1);//等分
            if (Polygon.Contains(polygon, points[i] + spotLightOffsetFactor * v))
            {
                spots.Add(points[i] + spotLightOffsetFactor * v);
            }
            else
            {
                spots.Add(points[i] - spotLightOffsetFactor * v);
            }
        }

        return spots;
    }

    private void CreateAuxiliaryObject()
    {


        // The copy keeps rooms unchanged. The outline is closed if open, offset by 0.3, extruded
        // 0.3 thick with the 3D wall material and lifted to 0.05 above wall height on the roof
        // layer.
        List<Vector2> points = new List<Vector2>(rooms[roomIndex].vectors);
        if (points[0] != points[points.Count - 1])
            points.Add(points[0]);

        var spot = Polygon.PolygonOffset(points.ToArray(), 0.3f);
        solidroof = MeshGenerator.O_Extrude(spot, 0.3f, DHConfig.wallMat3D, "SolidRoof");
        solidroof.transform.Translate(0, DHConfig.WallHeight + 0.05f, 0);
        solidroof.layer = LyMgr.L_RoofLayer;
    }

    private void DeCreateAuxiliaryObject()
    {
        // Removes the slab built by CreateAuxiliaryObject; EndRend calls this.
        Destroy(solidroof);
    }
    #endregion
}
