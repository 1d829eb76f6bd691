/*
 * Tracks material settings for tagged models and for placed lamps, and switches both between their
 * start values and their render values. The static constructor maps enum-name segments to
 * ShaderType and RendLightType values. For each of four light kinds, it loads a start value, a
 * render value and a shared material. SetModelMat tags a clicked model, AddLight attaches a dark
 * Light to a lamp model and registers it, and DeleteLight unregisters that Light. On render start,
 * SetRendValue and OpenAllLights apply the render values; on exit, CloseAllLights and ReMatValue
 * restore the start values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


/// <summary>
/// 1.在或有的模型上,自动添加材质类型,当前材质--统一修改（渲染打开）渲染关闭时回退 --- 2
/// 2.对应的模型进行不同的材质球赋值（渲染关闭时回到默认 渲染打开时材质的数值在Update中更改）,添加光源 --- 1
/// </summary>
public class LightingBoxValueManager:MonoBehaviour
{
    public static bool setShader = true;
    /// <summary>
    /// The ShaderType name segment to apply on the next SetModelMat call, which clears it.
    /// </summary>
    public static string layer;

    //模型材质球类型初始化
    private static Dictionary<string, ShaderType> layerNames = new Dictionary<string, ShaderType>();

    //模型类型材质球类型 材质改变用
    public static Dictionary<ShaderType, List<GameObject>> shaderTyGoDict =
        new Dictionary<ShaderType, List<GameObject>>();

    //光照模型id
    private static Dictionary<string, RendLightType> rendLightIdTy = new Dictionary<string, RendLightType>();
    /// <summary>
    /// Only its type is used, to size lightGlowMats to the number of RendLightType names.
    /// </summary>
    private static RendLightType rendLightType; 

    //灯光选取的材质球
    private static Dictionary<RendLightType, LightStartCurrRendV> lightGlowMats =
        new Dictionary<RendLightType, LightStartCurrRendV>(Enum.GetNames(rendLightType.GetType()).Length);

    static LightingBoxValueManager()
    {
        string[] allLayers = Enum.GetNames(typeof(ShaderType));
        int i = 0;
        foreach (var layer in allLayers)
        {
            // i is incremented before use, so the first name maps to (ShaderType)1. Every name
            // needs an '_' or Split gives one element and [1] throws. A repeated segment makes Add
            // throw. Either way the static constructor fails, and the class cannot be used.
            i++;
            var cutName = layer.Split('_')[1];
            if (cutName != null)
            {
                layerNames.Add(cutName, (ShaderType) i);
            }
        }

        // Here i is used before it is incremented, so again the first name maps to 1.
        i = 1; //从flotr开始匹配
        allLayers = null;
        allLayers = Enum.GetNames(typeof(RendLightType));
        foreach (var layer in allLayers)
        {
            var cutName = layer.Split('_')[1];
            if (cutName != null)
            {
                rendLightIdTy.Add(cutName, (RendLightType) i);
            }

            i++;
        }

        //获取并设置每个灯具材质对应灯光的值 并保存
        //61
        var tempMat = Resources.Load("Materials/CraneLight_61") as Material;
        // The start value takes metallic and glossiness from the shared resource material, with no
        // emission and a dark, zero-range light. A missing material makes tempMat null and the
        // constructor throws.
        RendValue originV61 = new RendValue();
        originV61._Metallic = tempMat.GetFloat("_Metallic");
        originV61._Glossiness = tempMat.GetFloat("_Glossiness");
        originV61._Emission = 0;
        originV61._EmiColor = Color.black;
        originV61._Intensity = 0f;
        originV61._Range = 0f;
        var rendV61 = Resources.Load("LightingBox/RendValue/Light/CraneLight_61", typeof(RendValue)) as RendValue;
        // The render value comes from a RendValue resource. The same material object is stored as
        // currMat, so later changes to it reach every glow part that uses it.
        lightGlowMats.Add(RendLightType.CraneLight_61, new LightStartCurrRendV(originV61, rendV61, tempMat));


        //62
        tempMat = Resources.Load("Materials/WallLight_62") as Material;
        RendValue originV62 = new RendValue();
        originV62._Metallic = tempMat.GetFloat("_Metallic");
        originV62._Glossiness = tempMat.GetFloat("_Glossiness");
        originV62._Emission = 0;
        originV62._EmiColor = Color.black;
        originV62._Intensity = 0f;
        originV62._Range = 0f;
        var rendV62 = Resources.Load("LightingBox/RendValue/Light/WallLight_62", typeof(RendValue)) as RendValue;
        lightGlowMats.Add(RendLightType.WallLight_62, new LightStartCurrRendV(originV62, rendV62, tempMat));

        //63
        tempMat = Resources.Load("Materials/FloorLight_63") as Material;
        RendValue originV63 = new RendValue();
        originV63._Metallic = tempMat.GetFloat("_Metallic");
        originV63._Glossiness = tempMat.GetFloat("_Glossiness");
        originV63._Emission = 0;
        originV63._EmiColor = Color.black;
        originV63._Intensity = 0f;
        originV63._Range = 0f;
        var rendV63 = Resources.Load("LightingBox/RendValue/Light/FloorLight_63", typeof(RendValue)) as RendValue;
        lightGlowMats.Add(RendLightType.FloorLight_63, new LightStartCurrRendV(originV63, rendV63, tempMat));

        //64
        tempMat = Resources.Load("Materials/Spotlight_64") as Material;
        RendValue originV64 = new RendValue();
        originV64._Metallic = tempMat.GetFloat("_Metallic");
        originV64._Glossiness = tempMat.GetFloat("_Glossiness");
        originV64._Emission = 0;
        originV64._EmiColor = Color.black;
        originV64._Intensity = 0f;
        originV64._Range = 0f;
        var rendV64 = Resources.Load("LightingBox/RendValue/Light/Spotlight_64", typeof(RendValue)) as RendValue;
        lightGlowMats.Add(RendLightType.Spotlight_64, new LightStartCurrRendV(originV64, rendV64, tempMat));
    }



    /// <summary>
    /// 对点击模型获取id添加组件并对mat进行赋值
    /// </summary>
    /// <param name="clickGo"></param>
    public static void SetModelMat(GameObject clickGo)
    {
        //set 为null或者没有这个组件时直接返回
        if (layer == null || clickGo == null) return;
        // Scans linearly for the entry whose segment equals layer. With no match, the model is
        // left as it is but layer is still cleared.
        foreach (var type in layerNames)
        {
            if (type.Key == layer)
            {
                ModeShaderType modeShaderType = clickGo.GetComponent<ModeShaderType>();
                if (modeShaderType)
                {
                    // An already tagged model only gets its type changed. Its startRendValue from
                    // the first tagging is kept.
                    if (modeShaderType.shaderType != type.Value)
                    {
                        modeShaderType.shaderType = type.Value;
                    }
                }
                else
                {
                    modeShaderType = clickGo.AddComponent<ModeShaderType>();
                    modeShaderType.shaderType = type.Value;
                    // Works on the renderer's own material instance. Emission is turned on but
                    // black, so the look does not change until SetMat gives it a color. The
                    // current metallic and glossiness become the values that ReMatValue restores.
                    Material mat = clickGo.GetComponent<MeshRenderer>().material;
                    mat.EnableKeyword("_EMISSION");
                    mat.SetColor("_EmissionColor", Color.black);
                    RendValue startRendValue = new RendValue();
                    startRendValue._Metallic = mat.GetFloat("_Metallic");
                    startRendValue._Glossiness = mat.GetFloat("_Glossiness");
                    startRendValue._Emission = 0;
                    startRendValue._EmiColor = Color.black;
                    modeShaderType.startRendValue = startRendValue;
                }

                break;
            }
        }

        // Cleared after every call that passes the null check, so one assignment to layer tags one
        // model.
        layer = null;
    }

    /// <summary>
    /// 为当前每个场景中含有相应材质球组件的model设置渲染时的数据
    /// </summary>
    public static void SetRendValue()
    {
        // FindObjectsOfType returns only active objects, so inactive tagged models are neither
        // changed here nor restored later.
        var goArr = UnityEngine.Object.FindObjectsOfType<ModeShaderType>();

        shaderTyGoDict.Clear();
        for (int i = 0; i < goArr.Length; i++)
        {
            ShaderType shaderType = goArr[i].shaderType;
            if (shaderTyGoDict.ContainsKey(shaderType))
            {
                shaderTyGoDict[shaderType].Add(goArr[i].gameObject);
            }
            else
            {
                shaderTyGoDict.Add(shaderType, new List<GameObject>() {goArr[i].gameObject});
            }
        }

        if (shaderTyGoDict.Count <= 0) return;

        foreach (var goList in shaderTyGoDict)
        {
            // Turns the stored value back into an enum name by subtracting the one added in the
            // static constructor. If the ShaderType values run 0, 1, 2… in name order,
            // (ShaderType)1 gives the name at position 0. That name forms the resource path under
            // LightingBox/RendValue.
            string typeName = Enum.GetName(typeof(ShaderType), ((int) goList.Key) - 1);
            string path = string.Format("LightingBox/RendValue/{0}", typeName);
            var shaderV1 = Resources.Load(path, typeof(RendValue)) as RendValue;

            var goV1 = goList.Value;
            for (int i = 0; i < goV1.Count; i++)
            {
                // Each model's own material instance is edited, so models of the same type are set
                // one at a time.
                Material mat = goV1[i].GetComponent<MeshRenderer>().material;
                SetMat(mat, shaderV1);
            }
        }
    }

    public static void ReMatValue()
    {
        if (shaderTyGoDict.Count <= 0) return;
        foreach (var goList in shaderTyGoDict)
        {
            //原则上获取值的键在组件上应该有对应键
            var goV1 = goList.Value;
            for (int i = 0; i < goV1.Count; i++)
            {
                // Restores the values captured when SetModelMat first tagged the model.
                var initV = goV1[i].GetComponent<ModeShaderType>().startRendValue;
                Material mat = goV1[i].GetComponent<MeshRenderer>().material;
                SetMat(mat, initV);
            }
        }
    }

    /// <summary>
    /// 修改材质
    /// </summary>
    /// <param name="mat"></param>
    /// <param name="rendValue"></param>
    private static void SetMat(Material mat, RendValue rendValue)
    {
        mat.SetFloat("_Metallic", rendValue._Metallic);
        mat.SetFloat("_Glossiness", rendValue._Glossiness);
        // Emission scales the color: an _EmiColor of (1, 0.5, 0) with an _Emission of 2 gives an
        // emission color of (2, 1, 0). With zero or negative emission, the color becomes black and
        // the _EMISSION keyword is left as it was.
        if (rendValue._Emission > 0)
        {
            mat.EnableKeyword("_EMISSION");
            mat.SetColor("_EmissionColor", new Color(rendValue._EmiColor.r * rendValue._Emission,
                rendValue._EmiColor.g * rendValue._Emission, rendValue._EmiColor.b * rendValue._Emission));
        }
        else
        {
            mat.SetColor("_EmissionColor", Color.black);
        }
    }


    /// <summary>
    /// 加灯方法 只能对灯使用
    /// </summary>
    /// <param name="obj"></param>
    public static void AddLight(GameObject obj, string type)
    {
        if (obj != null)
        {
            // The body runs only for the entry whose key equals type, such as "61"; an unknown
            // type does nothing.
            foreach (var lightE in rendLightIdTy)
            {
                if (lightE.Key == type)
                {
                    // GetComponentsInChildren includes obj itself. Glow parts are found either by
                    // object name or by a material name that contains "lightglow".
                    Transform[] childTs = obj.GetComponentsInChildren<Transform>();
                    List<MeshFilter> meshFilters = new List<MeshFilter>();
                    foreach (var cTf in childTs)
                    {
                        
                        if (cTf.gameObject.name.Contains("lightglow_shijia") && cTf.gameObject.GetComponent<MeshFilter>())
                        {
                            meshFilters.Add(cTf.gameObject.GetComponent<MeshFilter>());
                        }

                        if (cTf.GetComponent<MeshRenderer>())
                        {
                            if ((cTf.GetComponent<MeshRenderer>().material.name).Contains("lightglow_shijia") || (cTf.GetComponent<MeshRenderer>().material.name).Contains("lightglow"))
                            {
                                if (cTf.gameObject.GetComponent<MeshFilter>())
                                {
                                    meshFilters.Add(cTf.gameObject.GetComponent<MeshFilter>());
                                }
                            }
                        }
                    }

                    if (meshFilters.Count == 1)
                    {
                        AddLight(meshFilters[0].gameObject,obj, type);
                    }
                    else if (meshFilters.Count > 1)
                    {
                        CombineInstance[] combine = new CombineInstance[meshFilters.Count];
                        for (int i = 0; i < meshFilters.Count; i++)
                        {
                            combine[i].mesh = meshFilters[i].sharedMesh;
                            // Vertices are baked in world space through localToWorldMatrix. The
                            // combined object is created at the world origin and SetParent keeps
                            // its world pose, so the merged mesh appears where the parts were.
                            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
                             // Unity defers Destroy to the end of the frame, so the original parts
                             // stay in the scene until then.
                             UnityEngine.Object.Destroy(meshFilters[i].gameObject);
                        }

                        Mesh mesh = new Mesh();
                        mesh.CombineMeshes(combine);
                        GameObject grnderGO = new GameObject("lightGlow");
                        grnderGO.AddComponent<MeshFilter>().sharedMesh = mesh;
                        grnderGO.AddComponent<MeshCollider>().sharedMesh = mesh;
                        grnderGO.AddComponent<MeshRenderer>();
                        grnderGO.transform.SetParent(meshFilters[0].gameObject.transform.parent);
                        grnderGO.layer = meshFilters[0].gameObject.layer;
                        AddLight(grnderGO, obj, type);
                    }
                    else
                    {
                        // No glow part was found, so no light is added.
                        Debug.Log("请修改灯模型命名规则");
                    }
                }
            }
        }
    }

    private static void AddLight(GameObject go, GameObject obj, string type)
    {
        // The light starts black, with zero range and zero intensity, so it has no visible effect
        // until OpenAllLights applies the render values.
        GameObject lightGO = new GameObject("TheLight");
        Light l = lightGO.AddComponent<Light>();
        l.color = Color.black;
        l.range = 0;
        l.intensity = 0;
        switch (type)
        {
            // Each kind places its light relative to obj's pivot: 1 below for "61", and 0.4, 1 and
            // 0.2 above for "62", "63" and "64".
            case "61":
                lightGO.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y - 1f,
                    obj.transform.position.z);
                l.type = LightType.Point;
                if(go.GetComponent<MeshRenderer>())
                go.GetComponent<MeshRenderer>().material =  Resources.Load<Material>("Materials/CraneLight_61");
                if (!lightGlowMats[RendLightType.CraneLight_61].lights.Contains(l))
                {
                    lightGlowMats[RendLightType.CraneLight_61].lights.Add(l);
                }

                break;
            case "62":
                lightGO.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + 0.4f,
                    obj.transform.position.z);
                l.type = LightType.Point;
                if(go.GetComponent<MeshRenderer>())
                go.GetComponent<MeshRenderer>().material =  Resources.Load<Material>("Materials/WallLight_62");
                if (!lightGlowMats[RendLightType.WallLight_62].lights.Contains(l))
                {
                    lightGlowMats[RendLightType.WallLight_62].lights.Add(l);
                }

                break;
            case "63":
                lightGO.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + 1f,
                    obj.transform.position.z);
                l.type = LightType.Point;
                if(go.GetComponent<MeshRenderer>())
                go.GetComponent<MeshRenderer>().material =  Resources.Load<Material>("Materials/FloorLight_63");
                if (!lightGlowMats[RendLightType.FloorLight_63].lights.Contains(l))
                {
                    lightGlowMats[RendLightType.FloorLight_63].lights.Add(l);
                }

                break;
            case "64":
                lightGO.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + 0.2f,
                    obj.transform.position.z);
                l.type = LightType.Spot;
                l.spotAngle = 60f;
                // Rotating 90 degrees about X turns the spotlight's forward axis straight down.
                l.transform.eulerAngles = new Vector3(90, 0, 0);
                if(go.GetComponent<MeshRenderer>())
                go.GetComponent<MeshRenderer>().material =  Resources.Load<Material>("Materials/Spotlight_64");
                if (!lightGlowMats[RendLightType.Spotlight_64].lights.Contains(l))
                {
                    lightGlowMats[RendLightType.Spotlight_64].lights.Add(l);
                }

                break;
        }

        // Parenting after placement keeps the world position set above, so the light then moves
        // with the lamp model. For a type outside "61" to "64", the light stays dark and is not
        // registered.
        lightGO.transform.SetParent(obj.transform);
    }

    /// <summary>
    /// 打开当前灯光集合所有材质球发光
    /// </summary>
    public static void OpenAllLights()
    {
        // For each kind, applies the render values to the shared material and to every registered
        // Light.
        if (lightGlowMats.Count < 1) return;
        foreach (var lgmV in lightGlowMats)
        {
            var lightV = lgmV.Value;
            SetMat(lightV.currMat, lightV.currRendV);
            if (lightV.lights.Count > 0)
            {
                for (int i = 0; i < lightV.lights.Count; i++)
                {
                    SetLightV(lightV.lights[i], lightV.currRendV);
                }
            }
        }
    }

    /// <summary>
    /// 关闭当前灯光集合所有材质球发光
    /// </summary>
    public static void CloseAllLights()
    {
        if (lightGlowMats.Count < 1) return;
        foreach (var lgmV in lightGlowMats)
        {
            var lightV = lgmV.Value;
            // Reloads the material by name from Materials instead of using currMat. The start
            // values mean no emission and dark, zero-range lights.
            SetMat(Resources.Load<Material>($"Materials/{lightV.currMat.name}") , lightV.startRendV);
            if (lightV.lights.Count > 0)
            {
                for (int i = 0; i < lightV.lights.Count; i++)
                {
                    SetLightV(lightV.lights[i], lightV.startRendV);
                }
            }
        }
    }

    public static void DeleteLight(GameObject go)
    {
        // Only models with ModelSelect are handled; m_type is compared with the segment keys in
        // rendLightIdTy.
        if (!go.GetComponent<ModelSelect>()) return;
        foreach (var idName in rendLightIdTy)
        {
            if (go.GetComponent<ModelSelect>().m_type ==idName.Key )
            {
                // Looks for a direct child named TheLight, as AddLight creates. The Light is only
                // unregistered here; its object is not destroyed.
                if (go.transform.Find("TheLight"))
                {
                    Light l = go.transform.Find("TheLight").GetComponent<Light>();
                    if (l)
                    {
                        if (lightGlowMats[idName.Value].lights.Contains(l))
                        {
                            lightGlowMats[idName.Value].lights.Remove(l);
                            Debug.Log("移除light");
                        }
                    }
                    else
                    {
                        Debug.Log("没找到要删除的灯光");
                    }
              
                }
              
            }
        }
        
    }

    /// <summary>
    /// 设置灯光值
    /// </summary>
    private static void SetLightV(Light lightC, RendValue rendV)
    {
        lightC.intensity = rendV._Intensity;
        // The light color comes from _EmiColor, the same color SetMat scales for emission.
        lightC.color = rendV._EmiColor;
        lightC.range = rendV._Range;
    }
}

/// <summary>
/// 记录灯光起始状态和对应编辑后材质球渲染数据
/// </summary>
public class LightStartCurrRendV
{
    public RendValue startRendV;
    public RendValue currRendV;
    public Material currMat;
    /// <summary>
    /// AddLight fills this list and DeleteLight removes from it; OpenAllLights and CloseAllLights
    /// set each Light in it.
    /// </summary>
    public List<Light> lights = new List<Light>();

    public LightStartCurrRendV(RendValue startV, RendValue currV, Material mat)
    {
        this.startRendV = startV;
        this.currRendV = currV;
        this.currMat = mat;
    }
}


/// <summary>
/// 光的材质球类型
/// </summary>
public class LightShaderType : MonoBehaviour
{
    public RendValue startRendValue;
    public RendLightType lightType;
    public Light currlight;
}

/// <summary>
/// 总控材质球类型 -- 针对模型渲染
/// </summary>
public class ModeShaderType : MonoBehaviour
{
    /// <summary>
    /// SetModelMat sets startRendValue once, when it first tags the model. shaderType chooses the
    /// RendValue resource that SetRendValue loads. Floors that have this component are skipped by
    /// BridgeLightingBox's floor material change.
    /// </summary>
    public RendValue startRendValue;
    public ShaderType shaderType;
}
