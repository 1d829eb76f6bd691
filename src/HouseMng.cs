/*
 * Rebuilds the 3D scene for every house in DrawHouseUnit.unique.houseData and keeps the objects it
 * creates in static dictionaries. Houses and rooms are keyed by a Point of (house index, room
 * index). RefreshHouses tears down the old walls, floors, roofs and labels, then creates outer
 * walls, a top cap, and for each room its inner walls, floor, roof and a name/area label. Room
 * names live in roomsInfos, which survives rebuilds: entries for rooms that still exist keep their
 * name, and the others are pruned. The other members toggle labels, roofs and furniture layers,
 * handle the rename panel, and save or restore room names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using DG.Tweening;

public class HouseMng
{
    #region 创建场景物体
    private static Transform draft2D = null;
    private static Transform house3D = null;
    private static Transform houseFL = null;
    static Transform root = null;
    /// <summary>
    /// Created on first access, and created again whenever the cached transform is null; Draft2D,
    /// House3D and HouseFL are lazily parented under it in the same way.
    /// </summary>
    public static Transform Root
    {
        get
        {
            if (root == null)
            {
                root = new GameObject("ROOT").transform;
            }
            return root;
        }
    }
    public static Transform Draft2D
    {
        get
        {
            if (draft2D == null)
            {
                draft2D = new GameObject("Draft2D").transform;
                draft2D.SetParent(Root);
            }
            return draft2D;
        }
    }
    static string curHuxingName = "未命名户型";
    public static string CurHuxingName { get => curHuxingName; set => curHuxingName = value; }

    public static Transform House3D
    {
        get
        {
            if (house3D == null)
            {
                house3D = new GameObject("House3D").transform;
                house3D.SetParent(Root);
            }
            return house3D;
        }
    }
    public static Transform HouseFL
    {
        get
        {
            if (houseFL == null)
            {
                houseFL = new GameObject("HouseFloor").transform;
                houseFL.SetParent(Root);
            }
            return houseFL;
        }
    }
    public static void SetHouseFLActive(bool b) { HouseFL.gameObject.SetActive(b); }

    #endregion
    public static Dictionary<int, Transform> houses = new Dictionary<int, Transform>();
    /// <summary>
    /// Key is Point(houseIndex, roomIndex); rooms, roomsInfos, floorObjs and roofObjs all use the
    /// same key, so house 0, room 2 is (0, 2) in each of them.
    /// </summary>
    public static Dictionary<AnalyticGeometry2D.Point, Transform> rooms = new Dictionary<AnalyticGeometry2D.Point, Transform>();
    public static Dictionary<AnalyticGeometry2D.Point, RoomInfo> roomsInfos = new Dictionary<AnalyticGeometry2D.Point, RoomInfo>();

    public static Dictionary<GameObject, Vector3> sizeLineUi = new Dictionary<GameObject, Vector3>();//尺寸标注UI
    public static Dictionary<AnalyticGeometry2D.Point, GameObject> floorObjs = new Dictionary<AnalyticGeometry2D.Point, GameObject>();
    /// <summary>
    /// Holds the previous floors during a rebuild; it is filled and emptied within RefreshHouses,
    /// and it has to be empty on entry because Add throws on a duplicate key.
    /// </summary>
    static Dictionary<AnalyticGeometry2D.Point, GameObject> floorToDel = new Dictionary<AnalyticGeometry2D.Point, GameObject>();
    static Dictionary<AnalyticGeometry2D.Point, GameObject> roofObjs = new Dictionary<AnalyticGeometry2D.Point, GameObject>();
    static Dictionary<int, GameObject> outWallGap = new Dictionary<int, GameObject>();
    #region 总面积
    static float totalArea = 0;
    #endregion
    /// <summary>
    /// Indices come from the enumeration order of houseData, so a room's key and saved name follow
    /// its position in that order rather than its geometry.
    /// </summary>
    public static void RefreshHouses()
    {
        House3D.gameObject.SetActive(false);
        #region 清空
        foreach (var item in houses)
            UnityEngine.Object.Destroy(item.Value.gameObject);
        houses.Clear();

        foreach (var item in sizeLineUi)
        {
            UnityEngine.Object.Destroy(item.Key);
        }
        sizeLineUi.Clear();
        #endregion
        // Keeps the old keys as removal candidates and drops each one again once its room is
        // rebuilt below; whatever keys are left afterwards are deleted from roomsInfos.
        var roomsToDel = RefreshRoomInfo();
        rooms.Clear();
        #region 删除地板
        // Old floors are only detached here; they stay in the scene until the new floors exist and
        // are destroyed near the end of the method.
        foreach (var item in floorObjs)
        {
            floorToDel.Add(item.Key, item.Value);
        }
        foreach (var item in floorToDel)
        {
            floorObjs.Remove(item.Key);
        }
        #endregion
        foreach (var item in roofObjs)
        {
            UnityEngine.Object.Destroy(item.Value);
        }
        roofObjs.Clear();
        foreach (var item in outWallGap)
        {
            UnityEngine.Object.Destroy(item.Value);
        }
        outWallGap.Clear();
        int houseIndex = 0;
        totalArea = 0;//算总面积
        foreach (var house in DrawHouseUnit.unique.houseData)
        {
            var housePara = new GameObject("House" + houseIndex);
            houses.Add(houseIndex, housePara.transform);
            housePara.transform.SetParent(House3D);
            #region 外墙
            var outWallsParent = new GameObject("OutWalls");
            outWallsParent.transform.SetParent(housePara.transform);
            // house.Key holds the outer wall segments; each one builds its own wall mesh, and
            // MatsUtil.Get by the wall's name restores any material stored for that name.
            for (int i = 0; i < house.Key.Count; i++)
            {
                #region 创建外墙
                var outWallName = "House" + houseIndex + "outWall" + i;
                var wall = house.Key[i].CreateWall(outWallName, DHConfig.wallMat3D);
                #region 设置材质
                MatsUtil.SetMat(MatsUtil.Get(outWallName, 0), wall, null);
                #endregion
                wall.transform.SetParent(outWallsParent.transform);
                wall.layer = LyMgr.L_WallLayer;
                wall.tag = "WALL";
                #endregion
            }

            #region 外墙内缩底面
            // One plane at wall height covering the outer walls and the room outlines, stored per
            // house in outWallGap.
            var outWallGapg = MeshGenerator.T_Plane(house.Key, house.Value, DHConfig.WallHeight, false, "House" + houseIndex + "Roof", DHConfig.wallMat2D);
            outWallGapg.transform.SetParent(housePara.transform);
            outWallGapg.layer = LyMgr.L_WallLayer;
            outWallGapg.tag = "WALL";
            outWallGap.Add(houseIndex, outWallGapg);
            #endregion
            #endregion
            #region 内墙、地板、屋顶等
            for (int j = 0; j < house.Value.Count; j++)
            {
                #region 算出点坐标集
                // Each room is a closed list of segments, so the start point p1 of each segment
                // gives the polygon's vertices in order.
                var roomPoints = new List<AnalyticGeometry2D.Point>(house.Value[j].Count);
                for (int n = 0; n < house.Value[j].Count; n++)
                {
                    roomPoints.Add(house.Value[j][n].p1);
                }
                #endregion
                var room = new GameObject("Room" + j);
                room.transform.SetParent(housePara.transform);
                var index = new AnalyticGeometry2D.Point(houseIndex, j);
                rooms.Add(index, room.transform);
                #region 房间名
                roomsToDel.Remove(index);
                var ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("WallLine2D/RoomInfo"));
                if (roomsInfos.ContainsKey(index))
                {
                    roomsInfos[index].uiObj = ui;
                    // RefreshRoomInfo has just set uiPos to null, so the label centre is
                    // recomputed from the current outline; only the name carries over.
                    if (roomsInfos[index].uiPos == null)
                        roomsInfos[index].uiPos = Polygon.CalcCenter(roomPoints);
                }
                else
                {
                    roomsInfos.Add(index, new RoomInfo(ui, Polygon.CalcCenter(roomPoints), "未命名"));
                }
                ui.transform.SetParent(CommonUtils.IsImportObj());
                //设置尺寸
                ui.transform.localScale = Vector3.one;
                // The label is placed once, from the room centre at floor level (y = 0) projected
                // through the main camera, so a later camera move does not reposition it.
                ui.transform.localPosition = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(new Vector3(roomsInfos[index].uiPos.x, 0, roomsInfos[index].uiPos.y)));

                var roomName = ui.transform.Find("name").GetComponent<Text>();
                roomName.gameObject.SetActive(ShowRoom);
                roomName.text = roomsInfos[index].roomName;
                var areaText = ui.transform.Find("area").GetComponent<Text>();
                areaText.gameObject.SetActive(ShouArea);
                // Also added to the running total; for example an area of 12.3456 is shown as
                // "12.35m²".
                var area = Polygon.Area(roomPoints);
                totalArea += area;
                var areaStr = area.ToString("f2");                
                areaText.text = areaStr + "m²";
                #endregion
                var walls = new GameObject("walls");
                walls.transform.SetParent(room.transform);
                for (int i = 0; i < house.Value[j].Count; i++)
                {
                    #region 创建内墙
                    var innerWallName = "Room" + j + "wall" + i;
                    var wall = house.Value[j][i].CreateWall(innerWallName, DHConfig.wallMat3D);
                    // The wall is tagged with its room key so later code can find the owning room
                    // from a hit wall.
                    wall.AddComponent<ObjectMeta>().index = index;
                    wall.transform.SetParent(walls.transform);
                    wall.layer = LyMgr.L_WallLayer;
                    wall.tag = "WALL";
                    #region 设置材质
                    MatsUtil.SetMat(MatsUtil.Get(innerWallName, 0), wall, null);
                    #endregion
                    #endregion
                }
                #region 创建地板
                var floorName = room.name + "_Floor";
                var floor = MeshGenerator.T_Plane(roomPoints, 0f, false, floorName, DHConfig.floorMat);
                var meta = floor.AddComponent<ObjectMeta>();
                meta.index = index;
                floor.layer = LayerMask.NameToLayer("FloorLayer");
                floor.tag = "FLOOR";
                #region 设置材质
                var matIsOn = MatsUtil.SetMat(MatsUtil.Get(floorName, 0), floor, null);
                // Falls back to the default floor texture only when no stored material was applied
                // and GetDefaultTex has already loaded floorTex.
                if (!matIsOn && DHConfig.floorTex != null)
                {
                    var tempTexs = new List<Texture>();
                    tempTexs.Add(DHConfig.floorTex);
                    MatInfoEx mei = new MatInfoEx(tempTexs, floor, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0, 0, 0, 1f, 0.6f, 0.6f, null);
                    mei.matUVInfo.mainTexIds = new List<string>() { DHConfig.defaultFloorID.ToString() };
                    mei.matUVInfo.programMapType = Enums.ProgramMapType.WuFengZhiPu;
                    MatsUtil.SetMat(mei, floor, null);
                }
                #endregion
                floor.transform.SetParent(HouseFL);
                // Added under a fresh Point(houseIndex, j), which equals index.
                floorObjs.Add(new AnalyticGeometry2D.Point(houseIndex, j), floor);
                #endregion
                #region 屋顶
                var roofName = "roof" + j;
                var roof = MeshGenerator.T_Extrude(roomPoints, null, 0.01f, DHConfig.roofMat, roofName);
                // Outline relative to the polygon centre, reversed and given a downward normal for
                // the PolygonInfo component on the roof.
                var pointList = new List<Vector3>(roomPoints.Count);
                var center = Polygon.CalcCenter(roomPoints.ToArray());
                for (int i = 0; i < roomPoints.Count; i++)
                {
                    pointList.Add(new Vector3(roomPoints[i].x - center.x, 0, roomPoints[i].y - center.y));
                }
                var poly = roof.AddComponent<PolygonInfo>();
                pointList.Reverse();
                poly.polygon = pointList;
                poly.polyNormal = Vector3.down;
                // Raised after extrusion so the roof sits on top of the walls, lowered by 2 when
                // roofs are hidden; RoofVisible then shifts it by ±2.
                roof.transform.Translate(0, DHConfig.WallHeight + (roofVisible ? 0f : -2f), 0);

                roof.AddComponent<ObjectMeta>();
                roof.layer = LyMgr.L_RoofLayer;
                roof.tag = "roof";
                roof.transform.SetParent(room.transform);
                roofObjs.Add(new AnalyticGeometry2D.Point(houseIndex, j), roof);

                #region 设置材质
                MatsUtil.SetMat(MatsUtil.Get(roofName, 0), roof, null);
                #endregion
                #endregion
            }
            #endregion
            houseIndex++;
        }
        // Keys still left here belong to rooms that no longer exist after this rebuild.
        foreach (var item in roomsToDel)
        {            
            roomsInfos.Remove(item);
        }
        #region 销毁地板
        foreach (var item in floorToDel)
        {
            UnityEngine.Object.Destroy(item.Value);
        }
        floorToDel.Clear();
        #endregion
        // Door and window objects are asked to refit, since the walls they belong to were
        // recreated.
        foreach (var item in DWMng.dwObjs)
        {
            item.FixDW(null);
        }
        if (LinMoTuMgr.copyCAD != null && LinMoTuMgr.copyCAD.activeSelf)//临摹图地板
        {
            LinMoTuMgr.SetFloorTransparent(new Color(1, 1, 1, 0.5f));
        }
    }
    /// <summary>
    /// Destroying Root takes the draft, 3D and floor containers with it; the labels are parented
    /// elsewhere, so they are destroyed one by one.
    /// </summary>
    public static void Clear()
    {
        if (Root) GameObject.Destroy(Root.gameObject);
        houses.Clear();
        rooms.Clear();
        roofObjs.Clear();
        floorObjs.Clear();
        outWallGap.Clear();

        foreach (var item in sizeLineUi)
        {
            UnityEngine.Object.Destroy(item.Key);
        }
        sizeLineUi.Clear();
        foreach (var item in roomsInfos)
        {
            UnityEngine.Object.Destroy(item.Value.uiObj);
        }
        roomsInfos.Clear();
    }
    /// <summary>
    /// Destroys every current room label and clears its position but keeps the RoomInfo, so names
    /// survive the rebuild.
    /// </summary>
    static HashSet<AnalyticGeometry2D.Point> RefreshRoomInfo()
    {
        var temp = new HashSet<AnalyticGeometry2D.Point>();
        foreach (var item in roomsInfos)
        {
            temp.Add(item.Key);
            UnityEngine.Object.Destroy(item.Value.uiObj);
            item.Value.uiPos = null;
        }
        return temp;
    }
    public static bool UIactive = true;
    /// <summary>
    /// Unlike SetRoomChiCunActive, this toggles the room labels and the size labels together and
    /// records the state in UIactive.
    /// </summary>
    public static void SetRoomUIActive(bool b)
    {
        UIactive = b;
        foreach (var item in roomsInfos)
        {
            item.Value.uiObj.SetActive(b);
        }
        foreach (var item in sizeLineUi)
        {
            item.Key.SetActive(b);
        }
    }
    public static void SetRoomChiCunActive(bool b)
    {
        foreach (var item in sizeLineUi)
        {
            item.Key.SetActive(b);
        }
    }
    static bool showRoom = true;
    /// <summary>
    /// Names only show when the flag is on and the view is Top or TwoD; for example, in any other
    /// view the getter is false even with showRoom true.
    /// </summary>
    public static bool ShowRoom { get => showRoom && (EnumList.viewMode == Enums.ViewType.Top || EnumList.viewMode == Enums.ViewType.TwoD); }
    public static void OnShowRoom(bool b)
    {
        // Compares the raw flag, not the view-dependent getter, so a change is kept in any view.
        if(showRoom == b) return;
        showRoom = b;
        foreach (var item in roomsInfos)
        {
            item.Value.uiObj.transform.Find("name").gameObject.SetActive(b);
        }
    }

    static bool shouArea = true;
    public static bool ShouArea { get => shouArea && (EnumList.viewMode == Enums.ViewType.Top || EnumList.viewMode == Enums.ViewType.TwoD); }
    /// <summary>
    /// Like OnShowRoom, this applies b directly to every existing area label, whatever the current
    /// view mode.
    /// </summary>
    public static void OnShowArea(bool b)
    {
        if(shouArea == b) return;
        shouArea = b;
        foreach (var item in roomsInfos)
        {
            item.Value.uiObj.transform.Find("area").gameObject.SetActive(b);
        }
    }

    static bool roofVisible = true;
    /// <summary>
    /// Roofs are moved down or back up by 2 units, not deactivated, and roofVisible records which
    /// of the two positions they are in.
    /// </summary>
    public static void RoofVisible(bool b)
    {
        if (b == roofVisible) return;
        roofVisible = !roofVisible;
        if(b)
        {           
            foreach (var item in roofObjs)
            {
                item.Value.transform.Translate(0, 2f, 0);
            }
        }
        else
        {            
            foreach (var item in roofObjs)
            {
                item.Value.transform.Translate(0, -2f, 0);
            }
        }
    }
    public static void OnShowTopFurniture(bool b)
    {
        if (b == LyMgr.Contain(Camera.main.cullingMask, LyMgr.L_Jiaju_roof))
        {
            return;
        }
        // XOR flips the layer's bit in Mask_2D; the guard above only lets it through when the
        // camera's current state differs from b, so the bit ends up matching b.
        LyMgr.Mask_2D ^= 1 << LyMgr.L_Jiaju_roof;
        Cam.CullingMask = LyMgr.Mask_2D;
    }
    public static void OnShowGrondFurniture(bool b)
    {
        if (b == LyMgr.Contain(Camera.main.cullingMask, LyMgr.L_Jiaju_floor))
        {
            return;
        }
        LyMgr.Mask_2D ^= 1 << LyMgr.L_Jiaju_floor;
        Cam.CullingMask = LyMgr.Mask_2D;
    }
    /// <summary>
    /// 获取当前房间名
    /// </summary>
    /// <param name="index">房间序号</param>
    public static string GetRoomName(AnalyticGeometry2D.Point index)
    {
        if (index != null && roomsInfos.ContainsKey(index))
        {
            // Reads the label text, not RoomInfo.roomName; the rename handler and Regain write
            // both, so the two stay equal.
            return roomsInfos[index].uiObj.transform.Find("name").GetComponent<Text>().text;
        }
        return "未命名";
    }

    #region 总面积
    public static float GetTotalArea()
    {
        return totalArea;
    }
    #endregion

    #region 尺寸标注UI创建
    public static void CreateSizeLineUI(Vector3 p1, Vector3 p2)
    {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("WallLine2D/Text"));
        Text text = go.GetComponent<Text>();
        // Distance shown in thousandths of a world unit, rounded; for example, points 2.345 apart
        // give "2345".
        text.text = ((int)Math.Round(Vector3.Distance(p1, p2) * 1000)).ToString();
        // Equal x means the line runs along z, so the text is turned 90° to follow it.
        if (p1.x == p2.x)
        {
            go.transform.Rotate(0, 0, 90f);
        }
        go.transform.SetParent(CommonUtils.IsImportObj());
        go.transform.localScale = Vector3.one / 3;//缩小3倍
        // The world midpoint is stored with the label, but the position is set here from the
        // current main-camera projection.
        sizeLineUi.Add(go, (p1 + p2) / 2);
        go.transform.localPosition = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(sizeLineUi[go]));
    }
    #endregion

    #region 房间编辑面板
    static AnalyticGeometry2D.Point roomIDX = null;
    /// <summary>
    /// Each call adds On_Mess to the handler again, so every open should be matched by one
    /// CloseRoomPanel to avoid applying a rename twice.
    /// </summary>
    public static void OpenRoomPanel(AnalyticGeometry2D.Point index)
    {
        CommInter.OnOpenWindow(PanelName.UIRoomPanel);
        roomIDX = index;
        MessageInterface<MessageDef.OnRoomName>.msgHandler += On_Mess;
    }
    public static void CloseRoomPanel()
    {
        CommInter.OnCloseWindow(PanelName.UIRoomPanel);
        roomIDX = null;
        MessageInterface<MessageDef.OnRoomName>.msgHandler -= On_Mess;
    }
    /// <summary>
    /// Renames only while a panel is open for a room that still exists; messages arriving after
    /// CloseRoomPanel are ignored.
    /// </summary>
    static void On_Mess(MessageDef.OnRoomName info)
    {
        if (roomIDX != null && roomsInfos.ContainsKey(roomIDX))
        {
            roomsInfos[roomIDX].roomName = info.arg_name;
            roomsInfos[roomIDX].uiObj.transform.Find("name").GetComponent<Text>().text = roomsInfos[roomIDX].roomName;
        }
    }
    #endregion
    public class RoomInfo
    {
        public GameObject uiObj;
        public AnalyticGeometry2D.Point uiPos;
        public string roomName;
        public RoomInfo(GameObject ui, AnalyticGeometry2D.Point cener, string name)
        {
            this.uiObj = ui;
            this.uiPos = cener;
            this.roomName = name;
        }
    }

    /// <summary>
    /// hi and ri hold the key's x (house index) and y (room index) as strings; Regain parses them
    /// back with int.Parse.
    /// </summary>
    public class Info
    {
        public string hi;
        public string ri;
        public string name;
        public Info(AnalyticGeometry2D.Point p, string name)
        {
            hi = p.x.ToString();
            ri = p.y.ToString();
            this.name = name;
        }
    }
    #region 存档

    public static List<Info> SaveData()//存档
    {
        var list = new List<Info>();
        foreach (var item in roomsInfos)
        {
            list.Add(new Info(item.Key, item.Value.roomName));
        }
        return list;
    }
    /// <summary>
    /// Only rooms already in roomsInfos are renamed, so this has to run after RefreshHouses has
    /// built the rooms; saved entries for other indices are skipped.
    /// </summary>
    public static void Regain(LitJson.JsonData data)//获取
    {
        for (int i = 0; i < data.Count; i++)
        {
            var idx = new AnalyticGeometry2D.Point(int.Parse(data[i]["hi"].ToString()), int.Parse(data[i]["ri"].ToString()));
            if (roomsInfos.ContainsKey(idx))
            {
                roomsInfos[idx].roomName = data[i]["name"].ToString();
                roomsInfos[idx].uiObj.transform.Find("name").GetComponent<Text>().text = roomsInfos[idx].roomName;
            }
        }
    }

    #endregion
}
