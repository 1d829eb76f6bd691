/*
 * Builds the full lighting setup for a room: the same fixture-or-centre lights and area-sized wall
 * spot lights as LRenderSolution, plus a downward directional fill light and trilight ambient
 * colors. LightRenderManager creates this solution. OnInit creates the root first, then the fill
 * light, then the point lights, then the ambient settings, and parents every created light under
 * m_SelfLightRoot. AmbientLightSet writes global RenderSettings, so its effect reaches the whole
 * scene rather than only objects under the root. The room-centre light here also leaves out the
 * LyMgr.L_Jiaju_roof layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StandarRenderSolution : RenderSolution
{
    public float spotLightFactor;//增加一盏spotlight灯光，需要的面积大小
    public float spotLightOffsetFactor;//增加一盏spotlight灯光，距离墙壁的距离

    private List<Light> WindowScatteringLight = new List<Light>();

    public StandarRenderSolution() { }

    /// <summary>
    /// Same tuning as in LRenderSolution: 3 square units of floor per spot light and a 0.3-unit
    /// wall offset, read later by AddSpotLight and OffsetPoint.
    /// </summary>
    public override void PreInit()
    {
        this.spotLightFactor = 3f;
        this.spotLightOffsetFactor = 0.3f;
    }

    public override void OnInit()
    {
        // Created first because each later step parents its lights to this root.
        m_SelfLightRoot = new GameObject("LRenderSolution").transform;
        AddDefualtLightSet();
        DrLightSet();
        AddWindowSimulateLight();
        AddPointLight();
        AmbientLightSet();
    }

    protected override void Realse()
    {
        WindowScatteringLight.Clear();
    }
    private void AmbientLightSet()
    {
        // Trilight mode lights surfaces from three colors by facing: sky for up-facing, equator
        // for sideways and ground for down-facing. Here the sky is a 70% grey while ground and
        // equator are white.
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
        RenderSettings.ambientGroundColor = Color.white;
        RenderSettings.ambientSkyColor = new Color(0.7f, 0.7f, 0.7f);
        RenderSettings.ambientEquatorColor = Color.white;
    }
    private void AddDefualtLightSet()
    {
        // A directional light at 0.6 intensity pointing straight down gives every surface some
        // direct light regardless of the room lights. Only its rotation matters, not its position.
        Light l = new GameObject("DefualtLight").AddComponent<Light>();
        l.intensity = 0.6f;
        // The rotation is set before SetParent, which keeps world orientation, so the light still
        // points down under the root.
        l.transform.rotation = Quaternion.Euler(90, 0, 0);
        l.transform.SetParent(m_SelfLightRoot);
        l.type = LightType.Directional;
    }

    /// <summary>
    /// 添加窗户散射模拟灯光
    /// </summary>
    private void AddWindowSimulateLight()
    {
    }

    private void DrLightSet()
    {

    }

    /// <summary>
    /// 添加点光源
    /// </summary>
    public void AddPointLight()
    {
        // Fixture lights: a 170° downward spot per fixture object, 0.2 below it. The room-centre
        // fallback runs only when the list is null or empty.
        if (m_LightFixedObjList != null && m_LightFixedObjList.Count > 0)
        {
            for (int i = 0; i < m_LightFixedObjList.Count; i++)
            {
                GameObject light = new GameObject("pointLight" + (i + 1));

                // Registered before configuration; m_PointLights holds the GameObjects.
                m_PointLights.Add(light);
                light.transform.position = m_LightFixedObjList[i].transform.position;
                light.transform.Translate(0, -0.2f, 0);//点光源也要下移0.2m，使得浴室与室外才有亮光感
                // Translate ran with identity rotation, so the drop is along world -y;
                // Euler(90,0,0) then aims the cone down.
                light.transform.localRotation = Quaternion.Euler(90, 0, 0);
                light.transform.SetParent(m_SelfLightRoot);
                Light l = light.AddComponent<Light>();
                l.type = LightType.Spot;
                l.spotAngle = 170;
                l.intensity = 1f;
                l.shadows = LightShadows.Soft;

                // A render mode with no case leaves the Light's starting color.
                switch (EnumList._renderLightMode)
                {
                    case EnumList.RenderLightMode.Day_4000K:
                        l.color = new Color(0.98f, 0.88f, 0.63f);
                        break;
                    case EnumList.RenderLightMode.Day_5500K:
                        l.color = new Color(0.98f, 0.96f, 0.9f);
                        break;
                    case EnumList.RenderLightMode.Day_6500K:
                        l.color = new Color(0.97f, 0.97f, 0.97f);
                        break;
                    case EnumList.RenderLightMode.Night_4000K:
                        l.color = new Color(0.98f, 0.97f, 0.95f);
                        break;
                    case EnumList.RenderLightMode.Night_6500K:
                        l.color = new Color(0.98f, 0.97f, 0.95f);
                        break;

                }
            }
        }
        else
        {
            if (Polygon.Contains(MainRoom.vectors, MainRoom.PolygonCenter))//当点在多边形内部，默认room中心为最佳光源位置
            {
                GameObject light = new GameObject("PointLight");
                // Room x,y map to world x,z at height m_LightHigh.
                light.transform.position = new Vector3(MainRoom.PolygonCenter.x, m_LightHigh, MainRoom.PolygonCenter.y);
                light.transform.SetParent(m_SelfLightRoot);
                // No type is set, so this stays a point light.
                light.AddComponent<Light>();

                // After intensity and shadows, the cullingMask line clears the bit for layer
                // LyMgr.L_Jiaju_roof, so this light skips objects on that layer. For example, a
                // layer index of 9 clears bit value 512.
                Light l = light.GetComponent<Light>();
                l.intensity = 1.6f;
                l.shadows = LightShadows.Soft;
                //剔除屋顶
                l.cullingMask &= ~(1 << LyMgr.L_Jiaju_roof);

                switch (EnumList._renderLightMode)
                {
                    case EnumList.RenderLightMode.Day_4000K:
                        l.color = new Color(0.98f, 0.88f, 0.63f);
                        break;
                    case EnumList.RenderLightMode.Day_5500K:
                        l.color = new Color(0.98f, 0.96f, 0.9f);
                        break;
                    case EnumList.RenderLightMode.Day_6500K:
                        l.color = new Color(0.97f, 0.97f, 0.97f);
                        break;
                    case EnumList.RenderLightMode.Night_4000K:
                        l.color = new Color(0.98f, 0.97f, 0.95f);
                        break;
                    case EnumList.RenderLightMode.Night_6500K:
                        l.color = new Color(0.98f, 0.97f, 0.95f);
                        break;
                }

                m_PointLights.Add(light);
            }
            else
            {
                // No light is created when the centre falls outside the room.
                CommonUtils.SetLog("room center不在房间内部，未创建主光源");
            }   

        }
    }

    /// <summary>
    /// 添加聚光灯
    /// </summary>
    public void AddSpotLight(out int numArea, out int actualNum)
    {
        // numArea is the raw area count and actualNum the capped one; both are assigned before
        // either return below.
        var area = Math.Abs(MainRoom.PolygonArea());//传入的多边形面积 永正
        // (int) truncates: an area of 20 divided by 3 is 6.67, giving 6.
        var num = (int)(area / spotLightFactor);//用面积算出增加灯光数量
        numArea = num;//创建灯光数量
        var edges = MainRoom.Edges;//边list
        var count = edges.Count;//边数
        // Strict thresholds: length 9 gives 3 while 9.01 gives 4, and edges of 3 or less still get
        // 1.
        for (int i = 0; i < count; i++)//按边长确定可增加灯光数量
        {
            if (edges[i].length > 19f)
            {
                edges[i].numOfLightCanAdd = 6;
            }
            else if (edges[i].length > 16f)
            {
                edges[i].numOfLightCanAdd = 6;
            }
            else if (edges[i].length > 12f)
            {
                edges[i].numOfLightCanAdd = 5;
            }
            else if (edges[i].length > 9f)
            {
                edges[i].numOfLightCanAdd = 4;
            }
            else if (edges[i].length > 6f)
            {
                edges[i].numOfLightCanAdd = 3;
            }
            else if (edges[i].length > 3f)
            {
                edges[i].numOfLightCanAdd = 2;
            }
            else
            {
                edges[i].numOfLightCanAdd = 1;
            }
        }
        // count2 is the total slot capacity: a 4×4 square has four edges of length 4, each capped
        // at 2, so count2 is 8.
        int count2 = 0;
        foreach (var item in edges)//计算当前边排序规则可增加的灯光数量
        {
            count2 += item.numOfLightCanAdd;
        }
        var n = Mathf.Min(num, count2);//聚光灯数量取面积和边算出来数量的最小值
        actualNum = n;
        CommonUtils.SetLog("根据面积应该创建： " + num + "盏灯光。根据边应该创建： " + count2 + "盏灯光。最终创建： " + n + "盏灯光。");
        // When the area asks for at least as many lights as there are slots, every slot on every
        // edge gets a light. The number created then equals count2 and actualNum.
        if (num >= count2)//增加灯光位置分布种植均匀状态
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 v3 = new Vector3();
                // OffsetPoint gives one point per slot, numOfLightCanAdd points in all.
                var offsetPoints = OffsetPoint(MainRoom.vectors, edges[i].P1, edges[i].P2, edges[i].numOfLightCanAdd);//内偏点集
                var offCount = offsetPoints.Count;
                for (int j = 0; j < offCount; j++)
                {
                    v3.x = offsetPoints[j].x;
                    v3.y = m_LightHigh;//聚光灯高度
                    v3.z = offsetPoints[j].y;

                    // The name holds only the edge index.
                    GameObject light = new GameObject("spotLight" + i);
                    light.transform.position = v3;
                    light.transform.rotation = Quaternion.Euler(90, 0, 0);
                    light.transform.SetParent(m_SelfLightRoot);

                    light.AddComponent<Light>();
                    Light l = light.GetComponent<Light>();
                    l.type = LightType.Spot;
                    l.intensity = 1.3f;
                    l.shadows = UnityEngine.LightShadows.Soft;
                    l.spotAngle = 85;

                    switch (EnumList._renderLightMode)
                    {
                        case EnumList.RenderLightMode.Day_4000K:
                            l.color = new Color(0.98f, 0.88f, 0.63f);
                            break;
                        case EnumList.RenderLightMode.Day_5500K:
                            l.color = new Color(0.98f, 0.96f, 0.9f);
                            break;
                        case EnumList.RenderLightMode.Day_6500K:
                            l.color = new Color(0.97f, 0.97f, 0.97f);
                            break;
                        case EnumList.RenderLightMode.Night_4000K:
                            l.color = new Color(0.98f, 0.97f, 0.95f);
                            break;
                        case EnumList.RenderLightMode.Night_6500K:
                            l.color = new Color(0.98f, 0.97f, 0.95f);
                            break;

                    }
                    m_SpotLights.Add(light);
                }
            }
        }
        else
        {
            // In this branch num is below count2, and a num of zero means no spot light is
            // created.
            if (num <= 0)
            {
                return;
            }
            Vector3 v3 = new Vector3();
            // Round-robin over edges by slot index m, ending only at the return below; since num
            // is below count2, num reaches zero before the slots run out. For the 4×4 square, num
            // is 5: pass 0 places 4 lights, and pass 1 places one on the first edge and returns.
            for (int m = 0; ; m++)
            {
                for (int i = 0; i < edges.Count; i++)
                {
                    // Recomputed each pass from the same inputs, so slot m stays the same point.
                    var offsetPoints = OffsetPoint(MainRoom.vectors, edges[i].P1, edges[i].P2, edges[i].numOfLightCanAdd);//内偏点集
                    var offCount = offsetPoints.Count;
                    if (offCount > m)
                    {
                        v3.x = offsetPoints[m].x;
                        v3.y = m_LightHigh;//聚光灯高度
                        v3.z = offsetPoints[m].y;

                        GameObject light = new GameObject("spotLight" + i);
                        light.transform.position = v3;
                        light.transform.rotation = Quaternion.Euler(90, 0, 0);
                        light.transform.SetParent(m_SelfLightRoot);

                        light.AddComponent<Light>();
                        Light l = light.GetComponent<Light>();
                        l.type = LightType.Spot;
                        l.intensity = 1.3f;
                        l.shadows = UnityEngine.LightShadows.Soft;
                        l.spotAngle = 85;

                        switch (EnumList._renderLightMode)
                        {
                            case EnumList.RenderLightMode.Day_4000K:
                                l.color = new Color(0.98f, 0.88f, 0.63f);
                                break;
                            case EnumList.RenderLightMode.Day_5500K:
                                l.color = new Color(0.98f, 0.96f, 0.9f);
                                break;
                            case EnumList.RenderLightMode.Day_6500K:
                                l.color = new Color(0.97f, 0.97f, 0.97f);
                                break;
                            case EnumList.RenderLightMode.Night_4000K:
                                l.color = new Color(0.98f, 0.88f, 0.63f);
                                break;
                            case EnumList.RenderLightMode.Night_6500K:
                                l.color = new Color(0.97f, 0.97f, 0.97f);
                                break;
                        }
                        m_SpotLights.Add(light);

                        // num now counts lights still to place.
                        num--;
                        if (num <= 0)
                        {
                            return;
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// 根据边的内外偏 添加聚光灯位置
    /// </summary>
    /// <param name="polygon"></param>
    /// <param name="P1"></param>
    /// <param name="P2"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    private List<Vector2> OffsetPoint(List<Vector2> polygon, Vector2 P1, Vector2 P2, int num)
    {
        List<Vector2> lis = new List<Vector2>();
        Vector2 offset = P2 - P1;
        // Rotates the edge direction 90° about z, giving (-dy, dx). After normalizing, each move
        // below is exactly spotLightOffsetFactor units.
        offset = Matrix4x4.Rotate(Quaternion.Euler(0, 0, 90)) * offset;
        offset.Normalize();//边的法向量
        Vector2[] addPoints = new Vector2[num];//增加的点

        for (int i = 0; i < num; i++)
        {
            // Slot i sits at (i+1)/(num+1) along the edge, so no slot touches a corner: num 2 on a
            // 3-long edge gives points 1 and 2 units from P1.
            addPoints[i] = P1 + (i + 1) * (P2 - P1) / (num + 1);//等比例分配点集

            // Tries the normal side first and falls back to the opposite side without testing it.
            // With factor 0.3, edge point (1,0) and normal (0,1), the result is (1,0.3) if that is
            // inside, else (1,-0.3).
            if (Polygon.Contains(polygon, addPoints[i] + spotLightOffsetFactor * offset))//增加点在多边形内部
            {
                lis.Add(addPoints[i] + spotLightOffsetFactor * offset);
            }
            else//增加点在多边形外部
            {
                lis.Add(addPoints[i] - spotLightOffsetFactor * offset);
            }
        }
        return lis;
    }
}
