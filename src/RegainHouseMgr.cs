/*
 * Rebuilds a saved house plan from the server. RegainHouseData clears the static lists and starts
 * StartRegain. StartRegain saves any current plan, clears the scene, downloads the order and reads
 * the floor layer chosen by OrderMgr.floorID. From that layer it restores, in this order: wall
 * height, walls, polygons, rooms, TiJiaoXian, ceiling and decorating lines, wall holes, goods with
 * their doors and windows, closets, edit regions and materials. toltal, count and dwCount are
 * static counters shared with the wait panel's progress and with RegainEditeRegion, which waits on
 * dwCount.
 */
using Alchemy;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using script.common;
using script.loginRegister;
using Zenrovik.EditPloy;

/// <summary>
/// 恢复门窗和模型
/// </summary>
public class RegainHouseMgr
{
    //恢复中为open,恢复完成为close
    public static BackMgr backmgr = BackMgr.close;
    public enum BackMgr { open = 0, close };

    /// <summary>
    /// Holds the goods of type "1" on the current floor layer; RegainModel rebuilds it and hands it
    /// to RestoreModels.
    /// </summary>
    public static List<GoodData> modelList = new List<GoodData>();

    //------------------------新增户型--恢复数据-----------10.10------------------------------
    public static List<JsonData> Floor_hpoint_List = new List<JsonData>();
    /// <summary>
    /// RegainModel appends each order's goods_info here and walks every entry, so anything left in
    /// the list would be restored again; RegainHouseData clears it first.
    /// </summary>
    public static List<JsonData> Floor_goods_List = new List<JsonData>();
    

    /// <summary>
    /// toltal sums the material entries plus the goods and doors/windows; count starts at zero, and
    /// both are passed to the progress event.
    /// </summary>
    public static float toltal = 0;  //初始化所有buff，移除踢脚线，天花线，装饰线
    public static float count = 0;   //初始化商品模型，异形组合体
    public static float dwCount = 0; //初始化门窗

    /// <summary>
    /// 恢复数据
    /// </summary>
    public static void RegainHouseData(int orderID, bool changeID, bool m_ison = false)
    {
        // Cleared before the coroutine starts, so RegainModel sees only this order's goods.
        modelList.Clear();
        Floor_hpoint_List.Clear();
        Floor_goods_List.Clear();

        // Run through SystemEvt, because this class is not a MonoBehaviour and cannot start
        // coroutines itself.
        SystemEvt.StartCoroutineAction(StartRegain(orderID, changeID, m_ison));
    }
    static IEnumerator StartRegain(int orderID, bool changeID, bool m_ison = false)
    {
        // The current order is saved first only when the plan has walls, and the save finishes
        // before anything is cleared.
        if(DrawHouseUnit.unique.allEdges.Count != 0)
        {
            //先保存上份订单
            yield return OrderMgr.SaveOrder();
        }
        SystemEvt.CleanData();
        Mess.OnViewState(Enums.ViewType.TwoD);
        // The counters are reset after the cleanup and before the wait panel shows them, so
        // progress starts at 0 of 0.
        count = 0;
        toltal = 0;
        dwCount = 0;
        CommInter.OnOpenTopPanel(PanelName.UIWaitFor, UIManager.UITrasType.TopUI);
        UFrame.IsWaitForProgressEvt(count, toltal);
        backmgr = BackMgr.open;
        string m_url = string.Empty;
        // When m_ison is true, no order URL is built and m_url stays empty.
        if(!m_ison)
        {
            m_url = IUrl.backHuxingOrderDeatail + LoginSucces.tokens + "&oid=" + orderID;
        }
        Debug.Log("oid=" + orderID);
        using (WWW www = new WWW(m_url))
        {
            yield return www;
            Debug.Log(www.text);
            #region 恢复门窗，模型
            // On a network error nothing is restored, and the wait panel opened above is closed.
            if (www.isDone && www.error == null)
            {
                JsonData json = JsonMapper.ToObject(www.text);
                ShareFunction.SaveLog(Application.persistentDataPath + "/", "log.txt", www.text);
                // Any code other than "200" logs an error and only closes the wait panel.
                if (json["code"].ToString() == "200")
                {
                    JsonData data = json["data"];
                    // The loaded order's id becomes the current order only when changeID is set;
                    // the user id is always taken over.
                    if (changeID)
                    {
                        LoginSucces.OrderID = data["id"].ToString();
                    }
                    LoginSucces.uid = data["user_id"].ToString();

                    ShareFunction.SaveLog(Application.persistentDataPath + "/", "regain_detail.txt", ConvertToUTF8(data["order_detail"].ToString()));
                    JsonData orderDetail = JsonMapper.ToObject(ConvertToUTF8(data["order_detail"].ToString()));

                    // floorMaxID is set to the number of top-level entries in order_detail, whose
                    // layers are looked up as FloorLayer<N>.
                    Message_Deal.floorMaxID = orderDetail.Count;
                    Floor_hpoint_List.Add(orderDetail);

                    // Only one layer is rebuilt: with OrderMgr.floorID 2, FloorLayer2 is read.
                    JsonData floor = orderDetail["FloorLayer" + OrderMgr.floorID];
                  
                    JsonData mats = null;
                    // Materials come from the layer's Mat_Info, or else from the json string of
                    // the first floor_info entry. Their count feeds toltal, and they are applied
                    // only after the edit regions.
                    if (ReadJSON.ContainsKey(floor, "Mat_Info"))
                    {
                        mats = floor["Mat_Info"];
                        toltal += mats.Count; 
                    }
                    else if(ReadJSON.ContainsKey(data, "floor_info"))
                    {
                        JsonData floorinfo = data["floor_info"];
                        if (floorinfo.Count != 0)
                        {
                            mats = JsonMapper.ToObject(floorinfo[0]["json"].ToString());
                            toltal += mats.Count;
                        }

                    }

                    if(floor.ContainsKey("wallheight"))
                    {
                        DHConfig.WallHeight = float.Parse(floor["wallheight"].ToString());
                    }
                    // A layer with walls holds edge records that carry their own widths; otherwise
                    // the point pairs are used with DHConfig.wallWidth.
                    if(floor.ContainsKey("walls"))
                    {
                        Debug.Log("边恢复");
                        RegainWallsEdge(floor["walls"]);
                    }
                    else
                    {
                        RegainWalls(floor["point"]);
                    }

                    // The zoom is taken from the walls just built, plus 3.
                    Cam.SetOrthoSize(DrawHouseUnit.unique.OrthographicSize() + 3);
                    if (ReadJSON.ContainsKey(floor, "Polygons") && floor["Polygons"].Count != 0)
                    {
                        EditPolyEx.Regain(floor["Polygons"]);
                    }
                    if (ReadJSON.ContainsKey(floor, "roomInfo"))
                    {
                        HouseMng.Regain(floor["roomInfo"]);
                    }
                    if(ReadJSON.ContainsKey(floor, "TiJiaoXianIndex"))
                    {
                        // Each entry is an index passed to HouseDeco.KickingLine. The line is
                        // parented under Room0_Floor, which must exist by this point.
                        foreach(object o in floor["TiJiaoXianIndex"])
                        {
                            GameObject kickingLine = HouseDeco.KickingLine(Texture2D.whiteTexture, int.Parse(o.ToString()));
                            kickingLine.transform.SetParent(GameObject.Find("Room0_Floor").transform);                
                        }
                    }
                    if(ReadJSON.ContainsKey(floor, "DJXpx"))
                    {
                        // DJXpx, DJXpy and DJXpz are parallel arrays with one position per line,
                        // and every ceiling line uses the first profile in DJXJS.
                        for (int i = 0; i < floor["DJXpx"].Count; i++)
                        {
                            Vector3 pos = new Vector3(float.Parse(floor["DJXpx"][i].ToString()), float.Parse(floor["DJXpy"][i].ToString()), 
                                float.Parse(floor["DJXpz"][i].ToString()));
                            Debug.Log(pos);
                            HouseDeco.CeilingLine(pos,
                                GetProfile(floor["DJXJS"][0].ToString()));
                        }
                    }
                    if(ReadJSON.ContainsKey(floor, "ZSXpx"))
                    {
                        // Same parallel-array layout as the ceiling lines, plus ZSXname for each
                        // line's wall; ZSXJS[0] is the profile for all of them.
                        for (int i = 0;i < floor["ZSXpx"].Count; i++)
                        {
                            Vector3 pos = new Vector3(float.Parse(floor["ZSXpx"][i].ToString()), 
                                float.Parse(floor["ZSXpy"][i].ToString()),
                                float.Parse(floor["ZSXpz"][i].ToString()));
                            // Only the wall's name is saved: the wall is found by it under House3D,
                            // in whichever house and room it stands.
                            List<Transform> walls = new List<Transform>();
                            ShareFunction.FindChild(HouseMng.House3D, new HashSet<string> { floor["ZSXname"][i].ToString() }, ref walls);
                            // A wall with the saved name must exist under House3D, because
                            // walls[0] is used directly.
                            HouseDeco.DecoratingLine(walls[0].gameObject, pos, 
                                GetProfile(floor["ZSXJS"][0].ToString()));
                        }
                    }
                    // Wall holes saved on the layer go straight to DWMng.RestoreDW; the doors and
                    // windows among the goods follow in RegainModel.
                    if (ReadJSON.ContainsKey(floor, "wallHole"))
                    {
                        List<DWMng.Info> infos = new List<DWMng.Info>();
                        for (int i = 0; i < floor["wallHole"].Count; i++)
                        {
                            infos.Add(new DWMng.Info(floor["wallHole"][i]));
                        }
                        DWMng.RestoreDW(infos);
                    }

                    // Goods are filtered by OrderMgr.floorID, while the BuJian list is read from
                    // FloorLayer1 as passed here.
                    RegainModel(data["goods_info"], orderDetail["FloorLayer1"]);
                    // The plan's closets, as orderDesign saved them.
                    if (ReadJSON.ContainsKey(data, "design_info"))
                    {
                        ClosetTools.RegainYGData(data["design_info"]);
                    }

                    // Edit regions wait on dwCount before restoring, and materials are restored
                    // only after that.
                    yield return RegainEditeRegion(floor);
                    RegainMats(mats);
                    if (ReadJSON.ContainsKey(floor, "Polygons") && floor["Polygons"].Count != 0)
                    {
                        //还原结构体
                        EditPolyEx.Context.CompileModel();
                    }

                    //等待Edges计算完成
                    yield return new WaitForSeconds(0.03f);

                    // The mNull callback runs only if one is set. Then the selection is cleared,
                    // the object from CommonUtils.IsImportObj() and the door/window UI are shown,
                    // and the wait panel is closed.
                    if (InputEvt.mNull != null)
                    {
                        InputEvt.mNull();
                    }
                    SelecteUtil.UnSelecteAll();
                    CommonUtils.IsImportObj().gameObject.SetActive(true);
                    DWMng.UI_Visible(true);
                    CommInter.OnCloseWindow(PanelName.UIWaitFor, true);
                }
                else
                {
                    Debug.LogError("code == 100");
                    CommInter.OnCloseWindow(PanelName.UIWaitFor, true);
                }
            }
            else
            {
                CommInter.OnCloseWindow(PanelName.UIWaitFor, true);
            }
            #endregion
        }
    }

    /// <summary>
    /// Parses a JSON array of {x, y} objects: [{"x":0,"y":0},{"x":0.02,"y":0.01}] gives two points,
    /// and an empty array gives an empty profile.
    /// </summary>
    static Vector2[] GetProfile(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        Vector2[] profile = new Vector2[data.Count];
        for (int i = 0; i < data.Count; i++)
        {
            profile[i] = new Vector2(float.Parse(data[i]["x"].ToString()),
                float.Parse(data[i]["y"].ToString()));
        }
        return profile;
    }

    /// <summary>
    /// Appends data to Floor_goods_List, then walks every stored entry; each has a goods_id and a
    /// goods_detail JSON string of placements. Placements with isDW become door/window infos
    /// whatever their floor; the others are kept only when type is "1" and FloorLayer matches the
    /// current floor. Then the progress total is raised, doors/windows and models are started, and
    /// the BuJian parts are built.
    /// </summary>
    static void RegainModel(JsonData data, JsonData jiegoudata)
    {
        modelList.Clear();
        Floor_goods_List.Add(data);
        List<DWMng.Info> dws = new List<DWMng.Info>();
        for (int m = 0; m < Floor_goods_List.Count; m++)
        {
            JsonData  data_m = Floor_goods_List[m];
            for (int i = 0; i < data_m.Count; i++)
            {
                JsonData goodsDetail = JsonMapper.ToObject(data_m[i]["goods_detail"].ToString());
                for (int k = 0; k < goodsDetail.Count; k++)
                {
                    if (ReadJSON.ContainsKey(goodsDetail[k], "isDW"))
                    {
                        DWMng.Info dw = new DWMng.Info(goodsDetail[k]);
                        dws.Add(dw);
                        continue;
                    }
                    // A GoodData is built for every placement that is not a door or window, so
                    // each one needs px to sz and type even when it is then dropped.
                    GoodData goodData = new GoodData
                    {
                        goodID = data_m[i]["goods_id"].ToString(),
                        position = new Vector3(GetJsonValue(goodsDetail, k, "px"), GetJsonValue(goodsDetail, k, "py"),
                        GetJsonValue(goodsDetail, k, "pz")),
                        angle = new Vector3(GetJsonValue(goodsDetail, k, "rx"), GetJsonValue(goodsDetail, k, "ry"),
                        GetJsonValue(goodsDetail, k, "rz")),
                        scale = new Vector3(GetJsonValue(goodsDetail, k, "sx"), GetJsonValue(goodsDetail, k, "sy"),
                        GetJsonValue(goodsDetail, k, "sz")),
                        goodType = goodsDetail[k]["type"].ToString()
                    };
                    if(goodsDetail[k]["type"].ToString() == "1" && goodsDetail[k]["FloorLayer"].ToString() == "FloorLayer" + OrderMgr.floorID)
                    {
                        modelList.Add(goodData);
                    }
                }
            }
        }
        
        // With 3 models and 2 doors/windows, 5 is added to whatever the materials already counted.
        toltal += (modelList.Count + dws.Count);
        // RegainEditeRegion waits on this value.
        dwCount = dws.Count;
        // With nothing to load, both counters become 0.01, so the total is non-zero and count
        // equals it.
        if(toltal == 0)
        {
            count = toltal = 0.01f;
        }
        UFrame.IsWaitForProgressEvt(count, toltal);
        DWMng.RestoreDW(dws);
        RestoreModels(modelList);

        //异形组合体
        if (jiegoudata.ContainsKey("BuJian") && jiegoudata["BuJian"].Count != 0)
        {
            LoadJieGou(jiegoudata["BuJian"]);
        }
    }

    /// <summary>
    /// Starts one Model.DownGood coroutine per good and returns without waiting for any of them.
    /// </summary>
    static void RestoreModels(List<GoodData> datas)
    {
        for (int j = 0; j < datas.Count; j++)
        {
            SystemEvt.StartCoroutineAction(Model.DownGood(datas[j], null, true));
        }
    }

    /// <summary>
    /// 恢复异形组合体
    /// </summary>
    /// <param name="bujian"></param>
    static void LoadJieGou(JsonData bujian)
    {
        // Entries without goodID are skipped. jiegouType picks the part that
        // JieGouMgr.CreateBuJian builds, and the stored position, Euler angles and scale are
        // applied directly.
        List<GoodData> datas = new List<GoodData>();
        for (int i = 0; i < bujian.Count; i++)
        {
            if (!ReadJSON.ContainsKey(bujian[i], "goodID"))
            {
                continue;
            }
            GoodData goodData = new GoodData
            {
                goodID = bujian[i]["goodID"].ToString(),
                position = new Vector3(GetJsonValue(bujian, i, "px"), GetJsonValue(bujian, i, "py"),
                GetJsonValue(bujian, i, "pz")),
                angle = new Vector3(GetJsonValue(bujian, i, "rx"), GetJsonValue(bujian, i, "ry"),
                GetJsonValue(bujian, i, "rz")),
                scale = new Vector3(GetJsonValue(bujian, i, "sx"), GetJsonValue(bujian, i, "sy"),
                GetJsonValue(bujian, i, "sz")),
                goodType = bujian[i]["jiegouType"].ToString()
            };
            datas.Add(goodData);

        }
        for (int j = 0; j < datas.Count; j++)
        {
            GoodData m_goodData = datas[j];
            GameObject m_good = JieGouMgr.CreateBuJian(m_goodData.goodType, true);
            m_good.transform.position = m_goodData.position;
            m_good.transform.eulerAngles = m_goodData.angle;
            m_good.transform.localScale = m_goodData.scale;
            m_good.transform.position = m_goodData.position;
        }

    }

    /// <summary>
    /// Reads goodsDetail[k][str] as a float; a missing key or non-numeric text throws, which stops
    /// the calling coroutine.
    /// </summary>
    static float GetJsonValue(JsonData goodsDetail, int k, string str)
    {
        return float.Parse(goodsDetail[k][str].ToString());
    }

    /// <summary>
    /// Points are read from keys p0, p1 and so on, with px and pz as the 2D x and y. Consecutive
    /// pairs form edges, so six points give p0-p1, p2-p3 and p4-p5, all with DHConfig.wallWidth.
    /// The house is then recalculated and the camera centred.
    /// </summary>
    static void RegainWalls(JsonData wallPoints)
    {
        List<Vector2> points = new List<Vector2>();
        for (int n = 0; n < wallPoints.Count; n++)
        {
            JsonData pos = wallPoints["p" + n];
            float px = float.Parse(pos["px"].ToString());
            float pz = float.Parse(pos["pz"].ToString());
            points.Add(new Vector2(px, pz));
        }
        List<AnalyticGeometry2D.Edge> edges = new List<AnalyticGeometry2D.Edge>();
        for (int n = 0; n * 2 < points.Count; n++)
        {
            edges.Add(new DHEdge(new DHPoint(points[n * 2].x, points[n * 2].y),
                new DHPoint(points[n * 2 + 1].x, points[n * 2 + 1].y),
                DHConfig.wallWidth, DrawHouseUnit.unique));
        }
        DrawHouseUnit.unique.AddEdges(edges);
        DrawHouseUnit.unique.CalcHouse();
        Cam.Top(DrawHouseUnit.unique.Center(10));
    }

    /// <summary>
    /// Edges are read from keys e0, e1 and so on, each with its own end points and width, and are
    /// added through AddNonCrossEdges rather than AddEdges.
    /// </summary>
    static void RegainWallsEdge(JsonData walledges)
    {
        List<DHEdge> edges = new List<DHEdge>();
        for (int i = 0; i < walledges.Count; i++)
        {
            JsonData edge = walledges["e" + i];
            DHPoint p1 = new DHPoint(float.Parse(edge["p1x"].ToString()), float.Parse(edge["p1z"].ToString()));
            DHPoint p2 = new DHPoint(float.Parse(edge["p2x"].ToString()), float.Parse(edge["p2z"].ToString()));
            DHEdge e = new DHEdge(p1, p2, float.Parse(edge["width"].ToString()), DrawHouseUnit.unique);
            edges.Add(e);
        }
        DrawHouseUnit.unique.AddNonCrossEdges(edges);
        DrawHouseUnit.unique.CalcHouse();
        Cam.Top(DrawHouseUnit.unique.Center(10));
    }

    static void RegainMats(JsonData mats)
    {
        if (mats != null)
        {
            SystemEvt.StartCoroutineAction(HouseDeco.RestoreMat(mats));
        }
    }

    /// <summary>
    /// 恢复优化区域
    /// </summary>
    /// <param name="floor"></param>
    /// <returns></returns>
    static IEnumerator RegainEditeRegion(JsonData floor)
    {
        if(!ReadJSON.ContainsKey(floor, "EditeRegion"))
        {
            yield break;
        }
        JsonData edrgs = floor["EditeRegion"];
        // Waits one end of frame per pass while dwCount is above 1; with at most one door or
        // window it goes on at once.
        while (dwCount > 1)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        Dictionary<string, List<AnalyticGeometry2D.Point>> infos = new Dictionary<string, List<AnalyticGeometry2D.Point>>();
        Dictionary<string, List<Enums.EdgeType>> types = new Dictionary<string, List<Enums.EdgeType>>();
        // Each key is one region, kept with its points and edge types under the same key for
        // EditRegion.Restore.
        foreach (KeyValuePair<string, JsonData> kv in edrgs)
        {
            List<AnalyticGeometry2D.Point> points = new List<AnalyticGeometry2D.Point>();
            List<Enums.EdgeType> edgeTypes = new List<Enums.EdgeType>();
            for (int i = 0; i < kv.Value.Count; i++)
            {
                // Points are px/pz pairs. A type is read from points 0, 2, 4 and so on, so four
                // points give two types.
                points.Add(new EdPoint(float.Parse(kv.Value[i]["px"].ToString()),
                    float.Parse(kv.Value[i]["pz"].ToString())));
                // An edge's type is on its points; a plan saved without types has normal edges.
                if (i % 2 == 0) edgeTypes.Add(ReadJSON.ContainsKey(kv.Value[i], "type") ? (Enums.EdgeType)Enum.Parse(typeof(Enums.EdgeType), kv.Value[i]["type"].ToString()) : Enums.EdgeType.normal);
            }
            infos.Add(kv.Key, points);
            types.Add(kv.Key, edgeTypes);
        }
        EditRegion.Restore(infos, types);
        yield return null;
    }

    static string ConvertToUTF8(string str)
    {
        Regex reg = new Regex(@"(?i)\\[uU]([0-9a-f]{4})");
        return reg.Replace(str.Replace("#", @"\"), delegate (Match m) { return ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString(); });
    }
}
