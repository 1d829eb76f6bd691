/*
 * Places scene lights for a room polygon and keeps them under one root transform. OnInit creates
 * that root, then calls AddPointLight. AddPointLight either hangs a downward spot light under each
 * object in m_LightFixedObjList or, when that list is null or empty, puts a single point light at
 * the room centre. AddSpotLight is a separate public entry that sizes a row of downward spot
 * lights along the walls from the room area and edge lengths. It uses OffsetPoint to spread
 * positions along each edge and move them off the wall. Each light's color comes from
 * EnumList._renderLightMode, and the created objects go into m_PointLights or m_SpotLights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Polygon;

public class LRenderSolution : RenderSolution
{
    public float spotLightFactor;//增加一盏spotlight灯光，需要的面积大小
    public float spotLightOffsetFactor;//增加一盏spotlight灯光，距离墙壁的距离

    public LRenderSolution() { }

    /// <summary>
    /// Sets the tuning values that AddSpotLight and OffsetPoint read: one spot light per 3 square
    /// units of floor area, and a 0.3-unit offset from the wall. They must be set before
    /// AddSpotLight runs, since it divides by spotLightFactor.
    /// </summary>
    public override void PreInit()
    {
        this.spotLightFactor = 3f;
        this.spotLightOffsetFactor = 0.3f;
    }

    public override void OnInit()
    {
        // The root is created before anything else because every light built afterwards is
        // parented to m_SelfLightRoot.
        m_SelfLightRoot = new GameObject("LRenderSolution").transform;
        DrLightSet();
        AddPointLight();
    }


    private void DrLightSet()
    {

    }

    /// <summary>
    /// 添加点光源
    /// </summary>
    public void AddPointLight()
    {
        // Fixture branch: one light per fixture object. The room-centre fallback below runs only
        // when this list is null or empty.
        if (m_LightFixedObjList != null && m_LightFixedObjList.Count > 0)
        {
            for (int i = 0; i < m_LightFixedObjList.Count; i++)
            {
                // Names are 1-based, so the first fixture gives "pointLight1".
                GameObject light = new GameObject("pointLight" + (i + 1));
                // The object is registered in m_PointLights before it is configured; the list
                // holds the GameObject, not the Light component.
                m_PointLights.Add(light);
                light.transform.position = m_LightFixedObjList[i].transform.position;
                light.transform.Translate(0, -0.2f, 0);//点光源也要下移0.2m，使得浴室与室外才有亮光感
                // Translate above ran while the rotation was still identity, so the 0.2 drop is
                // straight down in world space. Euler(90,0,0) then turns the light's forward axis
                // to point down.
                light.transform.localRotation = Quaternion.Euler(90, 0, 0);
                // SetParent keeps the world position and rotation already set, so doing this step
                // last does not move the light.
                light.transform.SetParent(m_SelfLightRoot);
                Light l = light.AddComponent<Light>();
                // Although named pointLight, fixture lights are spot lights, and the 170° cone
                // covers almost the whole half-space below the fixture.
                l.type = LightType.Spot;
                l.spotAngle = 170;
                l.intensity = 1f;
                l.shadows = LightShadows.Soft;

                // Color depends only on the global render mode; a mode with no case keeps the
                // color the new Light starts with.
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
                // The polygon's 2D x,y map to world x,z, and the light hangs at height
                // m_LightHigh.
                light.transform.position = new Vector3(MainRoom.PolygonCenter.x, m_LightHigh, MainRoom.PolygonCenter.y);
                light.transform.SetParent(m_SelfLightRoot);
                // No type is set here, so this light keeps Unity's default Point type, unlike the
                // fixture lights.
                light.AddComponent<Light>();

                Light l = light.GetComponent<Light>();
                l.intensity = 1.6f;
                l.shadows = LightShadows.Soft;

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
                // On this path no light at all is created and m_PointLights is left unchanged.
                CommonUtils.SetLog("room center不在房间内部，未创建主光源");
            }
        }
    }

    /// <summary>
    /// 添加聚光灯
    /// </summary>
    public void AddSpotLight(out int numArea, out int actualNum)
    {
        // numArea reports the area-based count before any cap, and actualNum reports the capped
        // count. Both out values are assigned before either return below.
        var area = Math.Abs(MainRoom.PolygonArea());//传入的多边形面积 永正
        // The (int) cast truncates: an area of 20 with spotLightFactor 3 gives 6.67, so num is 6.
        // An area under 3 gives 0.
        var num = (int)(area / spotLightFactor);//用面积算出增加灯光数量
        numArea = num;//创建灯光数量
        var edges = MainRoom.Edges;//边list
        var count = edges.Count;//边数
        // Each edge gets a slot cap from its length. The thresholds are strict, so an edge exactly
        // 6 long gets 2, not 3, and any edge of 3 or less still gets 1.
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
        // count2 is the total slot capacity over all edges; for a 6×5 rectangle the caps are
        // 2,2,2,2, so count2 is 8.
        int count2 = 0;
        foreach (var item in edges)//计算当前边排序规则可增加的灯光数量
        {
            count2 += item.numOfLightCanAdd;
        }
        var n = Mathf.Min(num, count2);//聚光灯数量取面积和边算出来数量的最小值
        actualNum = n;
        CommonUtils.SetLog("根据面积应该创建： " + num + "盏灯光。根据边应该创建： " + count2 + "盏灯光。最终创建： " + n + "盏灯光。");
        // Worked case: a 6×5 room has area 30, so num is 10, which is at least count2 (8). This
        // branch then fills every slot of every edge and creates 8 lights, matching actualNum.
        if (num >= count2)//增加灯光位置分布种植均匀状态
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 v3 = new Vector3();
                // OffsetPoint returns exactly numOfLightCanAdd points, one per slot along the
                // edge.
                var offsetPoints = OffsetPoint(MainRoom.vectors, edges[i].P1, edges[i].P2, edges[i].numOfLightCanAdd);//内偏点集
                var offCount = offsetPoints.Count;
                for (int j = 0; j < offCount; j++)
                {
                    v3.x = offsetPoints[j].x;
                    v3.y = m_LightHigh;//聚光灯高度
                    v3.z = offsetPoints[j].y;

                    // The name carries the edge index, not a running count, so lights on the same
                    // edge share a name.
                    GameObject light = new GameObject("spotLight" + i);
                    light.transform.position = v3;
                    // Euler(90,0,0) aims the spot straight down onto the floor.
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
            // Round-robin: pass m takes the m-th slot of each edge that has one, so lights spread
            // over all edges before any edge gets a second. The loop has no exit test of its own
            // and ends through the return below, which is reached because num is below count2.
            // Example: area 18 gives num 6 against 8 slots in a 6×5 room; pass 0 places 4 lights,
            // and pass 1 places 2 on the first two edges and returns.
            for (int m = 0; ; m++)
            {
                for (int i = 0; i < edges.Count; i++)
                {
                    // Points are recomputed on every pass from the same inputs, so index m refers
                    // to the same slot each time.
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

                        // num counts the lights still to place.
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
        // Rotating the edge direction 90° about z turns (dx, dy) into (-dy, dx), a perpendicular
        // to the edge. Normalizing makes spotLightOffsetFactor a distance in world units.
        Vector2 offset = P2 - P1;
        offset = Matrix4x4.Rotate(Quaternion.Euler(0, 0, 90)) * offset;
        offset.Normalize();//边的法向量
        Vector2[] addPoints = new Vector2[num];//增加的点

        for (int i = 0; i < num; i++)
        {
            // Slots split the edge into num+1 equal parts and skip both ends: num 3 on an edge
            // from (0,0) to (4,0) gives (1,0), (2,0) and (3,0).
            addPoints[i] = P1 + (i + 1) * (P2 - P1) / (num + 1);//等比例分配点集

            // The point is moved along the normal first; if that lands outside the polygon, it is
            // moved to the other side without a second test. With normal (0,1) and factor 0.3,
            // slot (1,0) becomes (1,0.3) or (1,-0.3).
            if (Polygon.Contains(polygon, addPoints[i] + spotLightOffsetFactor * offset))//增加点在多边形内部
            {
                lis.Add(addPoints[i] + spotLightOffsetFactor * offset);
            }
            else//增加点在多边形外部
            {
                lis.Add(addPoints[i] - spotLightOffsetFactor * offset);
            }
        }
        // A num of 0 yields an empty list.
        return lis;
    }
}
