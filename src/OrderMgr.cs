/*
 * Saves the current house design as an order by posting several payloads to the server in a
 * coroutine: the drawn walls, rooms and decoration for each floor, the placed models grouped into
 * a goods string, and a top-down snapshot. SaveOrder is the entry point. It clears the model
 * caches, builds the detail and goods strings, then steps UpToService, which reads the lazily
 * captured CadData image. A 60-second timer only raises a flag, and SaveAutoOrder, when called,
 * turns that flag into a save. Floor data persists across calls in two static dictionaries keyed
 * by "FloorLayer" plus floorID, so each save sends the current floor together with earlier floors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alchemy;
using AnalyticGeometry2D;
using LitJson;
using UnityEngine;
using System.Timers;
using script.common;

public class OrderMgr
{
    /// <summary>
    /// Capture resolution in pixels for the snapshot methods; CreatTopCADTuzhi instead takes its
    /// size from the texture passed in.
    /// </summary>
    private static Vector2 size = new Vector2(1200f, 900f);
    /// <summary>
    /// Cached Base64 JPG of the top view; null means it must be captured again on the next read of
    /// CadData.
    /// </summary>
    private static string cadData = null;
    /// <summary>
    /// Timer interval in milliseconds, so the flag is re-evaluated every 60 seconds.
    /// </summary>
    private static readonly int distanceTime = 60000;
    public static Timer _time = new Timer(distanceTime);
    /// <summary>
    /// Written by the timer callback and read and cleared by SaveAutoOrder.
    /// </summary>
    private static bool autoSO = false;
	/// <summary>
	/// Suffix of the "FloorLayer" keys in both floor dictionaries; with "1" the current floor's key
	/// is "FloorLayer1".
	/// </summary>
	public static string floorID = "1";
	/// <summary>
	/// Per-floor goods strings in the key|count|[...] format built by Goods, holding only that
	/// floor's models; mSortGoodsData merges the other floors from here.
	/// </summary>
	public static Dictionary<string, object> FloorLayerGoodsData = new Dictionary<string, object>();
	/// <summary>
	/// Per-floor detail dictionaries; Detail serializes the whole map, so every stored floor is
	/// uploaded on each save.
	/// </summary>
	public static Dictionary<string, object> FloorLayerHouseData = new Dictionary<string, object>();
    public static string CadData
    {
        // Reading this captures a fresh snapshot whenever the cache is null, which SaveOrder
        // forces before each upload.
        get
        {
            if (cadData == null)
            {
                cadData = CreatTopCAD();
            }
            return cadData;
        }
        set { cadData = value; }
    }
    /// <summary>
    /// Hooks the callback before starting the timer, so the first tick already reaches it; calling
    /// this twice would attach the handler twice.
    /// </summary>
    public static void InitMgr()
    {
        _time.Elapsed += new ElapsedEventHandler(SetDistanceTime);
        _time.Start();
    }

    /// <summary>
    /// Runs on each timer tick and only sets the flag: autoSO becomes true while
    /// RegainHouseMgr.backmgr is non-zero and false otherwise, so no save starts from the timer
    /// thread itself.
    /// </summary>
    private static void SetDistanceTime(object source, ElapsedEventArgs e)
    {
        if (RegainHouseMgr.backmgr != 0)
        {
            autoSO = true;
        }
        else
        {
            autoSO = false;
        }
    }

    /// <summary>
    /// Saves once the timer has set the flag, and only outside the top view when models exist.
    /// </summary>
    public static void SaveAutoOrder()
    {
        // The flag is cleared only when a save is actually started, so a tick that finds the top
        // view or an empty model list leaves it set for a later call.
        if (autoSO)
        {
            if (EnumList.viewMode != Enums.ViewType.Top)
            {
                if (DataMgr.AllModelInfoList.Count != 0)
                {
                    autoSO = false;
                    SystemEvt.StartCoroutineAction(SaveOrder());
                }
            }
        }
    }

    /// <summary>
    /// Waits for the save as a nested coroutine before wiping the scene. If a save is already
    /// running, SaveOrder ends at once, so this does not wait for that save.
    /// </summary>
    public static IEnumerator NewScene()
    {
        yield return SaveOrder();
        SystemEvt.CleanData.Invoke();
        // Clearing the order id makes the next upload send an empty "id". Clearing planeName makes
        // UpToService skip uploads until a name is set again.
        script.loginRegister.LoginSucces.OrderID = null;
        PlaneUIMgr.BaseInfo.planeName = null;
        CommonUtils.SetTips(true, "新建场景", false);
    }

	/// <summary>
	/// Re-entry guard shared by every caller of SaveOrder, released on each normal exit path.
	/// </summary>
	static bool saving = false;
    public static IEnumerator SaveOrder()
    {
        if (saving) yield break;

        saving = true;
        // With nothing drawn there is nothing to save, so the guard is released and the coroutine
        // ends without uploading.
        if (DrawHouseUnit.unique.allPoints.Count == 0)
        {
            saving = false;
            yield break;
        }
        DrawHouseUnit.SetActive(false);
        // Forces CadData to capture a new snapshot when UpToService reads it for "order_img".
        CadData = null;
        // Both caches are emptied before Goods runs, because Order_Model and AddDataToOrderList
        // only add to them and AddDataToOrderList skips keys already present.
        DataMgr.OrderModelData.Clear();
        DataMgr.sameIDList.Clear();
        JieGouMgr.JieGouObjOrder();
        string orderDesign = ClosetTools.AddCabinetJsonDataToServer();

        string orderFloor = JsonMapper.ToJson(HouseDeco.SaveMatInfo());

        // The upload is stepped by hand, passing on each yielded instruction, and the flag is
        // released only after it finishes.
        IEnumerator iee = UpToService(Detail(), Goods(), orderDesign,orderFloor);
        while (iee.MoveNext())
        {
            yield return iee.Current;
        }
        saving = false;
    }


    /// <summary>
    /// Renders the drawn plan from above into a 1200x900 texture, blends the UI camera's capture
    /// over it, stores the result in CommonUtils.CADtex and returns it as Base64 JPG. The drawing
    /// events and room UI state are swapped for the capture and restored afterwards.
    /// </summary>
    public static string CreatTopCAD()
    {
        SelecteUtil.UnSelecteAll();
        Camera capturecam = new GameObject("TopCamera").AddComponent<Camera>();
        capturecam.gameObject.AddComponent<UFrame>();
        Action temp1 = UFrame.DrawSizeLineEvt;
        UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;
        System.Action temp2 = UFrame.DrawGridEvt;
        UFrame.DrawGridEvt = null;
        bool ui = HouseMng.UIactive;
        HouseMng.SetRoomUIActive(true);

        // A 90-degree pitch points the camera straight down; at height 10 over the plan's centre
        // it sees the X–Z plane.
        capturecam.transform.eulerAngles = new Vector3(90, 0, 0);
        capturecam.clearFlags = CameraClearFlags.SolidColor;
        capturecam.cullingMask = LyMgr.Mask_Capture;
        capturecam.backgroundColor = ColorMgr.capColor;
        capturecam.orthographic = true;

        Rect rect = DrawHouseUnit.unique.Rect();
        capturecam.transform.position = new Vector3(rect.center.x, 10, rect.center.y);

        // Orthographic size is half the visible height, so half the larger side plus a margin fits
        // the plan. For example, an 8 by 6 rect gives 4 + slOffset + 0.4.
        capturecam.orthographicSize = Math.Max(rect.height, rect.width) / 2 + DHConfig.slOffset + 0.4f;

        capturecam.depth = -2;
        Cam.UpdateUiPos(capturecam);
        Singleton<UIManager>.Instance.UIState(false);
        // The scene is captured while the UI manager's state is off; the UI camera is captured
        // next and alpha-blended over it.
        Texture2D tex = ShareFunction.CaptureCamera(capturecam, new Rect(0, 0, size.x, size.y));

        Texture2D UITex = null;
        UITex = ShareFunction.CaptureCamera(CommonUtils.GetUICamera(), new Rect(0, 0, size.x, size.y));
        tex = ShareFunction.AlphaBlend(tex, UITex);

        Singleton<UIManager>.Instance.UIState(true);
        UnityEngine.Object.DestroyImmediate(capturecam);
        CommonUtils.CADtex = tex;

        HouseMng.SetRoomUIActive(ui);
        UFrame.DrawGridEvt = temp2;
        UFrame.DrawSizeLineEvt = temp1;
        return Convert.ToBase64String(tex.EncodeToJPG());
    }
    /// <summary>
    /// 关于图片生成
    /// </summary>
    public static Texture2D CreatTopCADPic(bool showchicun = true, bool showjiaju = true, bool showroomname = true, bool showroomSize = true, bool bquancai = true)
    {
        SelecteUtil.UnSelecteAll();
        Camera capturecam = new GameObject("TopCamera").AddComponent<Camera>();
        capturecam.gameObject.AddComponent<UFrame>();
        bool ui = HouseMng.UIactive;
        HouseMng.SetRoomUIActive(true);
        Action temp1 = UFrame.DrawSizeLineEvt;
        // When dimensions are hidden, the size-line event is nulled and room dimension UI is
        // turned off; the saved event is put back at the end.
        if (showchicun)
        {
            UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;
            HouseMng.SetRoomChiCunActive(true);
        }
        else
        {
            UFrame.DrawSizeLineEvt = null;
            HouseMng.SetRoomChiCunActive(false);
        }
        System.Action temp2 = UFrame.DrawGridEvt;
        UFrame.DrawGridEvt = null;

        bool tempRoomVis = Message_Deal.ShowRoomName;
        bool tempAreaVis = Message_Deal.ShowArea;
        HouseMng.OnShowRoom(showroomname);
        HouseMng.OnShowArea(showroomSize);
        HouseMng.SetHouseFLActive(bquancai);
        capturecam.transform.eulerAngles = new Vector3(90, 0, 0);
        capturecam.clearFlags = CameraClearFlags.SolidColor;
        // Furniture is included only by adding its layer to the capture mask.
        if (showjiaju)
            capturecam.cullingMask = LyMgr.Mask_Capture | LyMgr.Mask_Furniture;
        else
            capturecam.cullingMask = LyMgr.Mask_Capture;
        capturecam.backgroundColor = ColorMgr.capColor;
        capturecam.orthographic = true;

        Rect rect = DrawHouseUnit.unique.Rect();
        capturecam.transform.position = new Vector3(rect.center.x, 10, rect.center.y);

        capturecam.orthographicSize = Math.Max(rect.height, rect.width) / 2 + DHConfig.slOffset + 0.4f;

        capturecam.depth = -2;
        Cam.UpdateUiPos(capturecam);
        Singleton<UIManager>.Instance.UIState(false);
        Texture2D tex = ShareFunction.CaptureCamera(capturecam, new Rect(0, 0, size.x, size.y));

        Texture2D UITex = null;
        UITex = ShareFunction.CaptureCamera(CommonUtils.GetUICamera(), new Rect(0, 0, size.x, size.y));
        tex = ShareFunction.AlphaBlend(tex, UITex);

        Singleton<UIManager>.Instance.UIState(true);
        UnityEngine.Object.DestroyImmediate(capturecam);
        CommonUtils.CADtex = tex;

        HouseMng.SetRoomUIActive(ui);
        HouseMng.OnShowRoom(tempRoomVis);
        HouseMng.OnShowArea(tempAreaVis);
        
		// The house floor is turned back on unconditionally, not to a value saved before the
		// capture.
		HouseMng.SetHouseFLActive(true);
        UFrame.DrawGridEvt = temp2;
        UFrame.DrawSizeLineEvt = temp1;
        return tex;
    }
    /// <summary>
    /// 关于图纸处理
    /// </summary>
    public static Texture2D CreatTopCADTuzhiPic1(bool showchicun = true, bool showjiaju = true, bool showroomname = true, bool showroomSize = true)
    {
        SelecteUtil.UnSelecteAll();
        Camera capturecam = new GameObject("TopCamera").AddComponent<Camera>();
        capturecam.gameObject.AddComponent<UFrame>();
        Action temp1 = UFrame.DrawSizeLineEvt;
        UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;
        System.Action temp2 = UFrame.DrawGridEvt;
        UFrame.DrawGridEvt = null;
        bool ui = HouseMng.UIactive;
        bool tempRoomVis = Message_Deal.ShowRoomName;
        bool tempAreaVis = Message_Deal.ShowArea;
        HouseMng.OnShowRoom(showroomname);
        HouseMng.OnShowArea(showroomSize);
        capturecam.transform.eulerAngles = new Vector3(90, 0, 0);
        capturecam.clearFlags = CameraClearFlags.SolidColor;
        if (showjiaju)
            capturecam.cullingMask = LyMgr.Mask_Capture | LyMgr.Mask_Furniture;
        else
            capturecam.cullingMask = LyMgr.Mask_Capture;
        capturecam.backgroundColor = ColorMgr.capColor;
        capturecam.orthographic = true;

        Rect rect = DrawHouseUnit.unique.Rect();
        capturecam.transform.position = new Vector3(rect.center.x, 10, rect.center.y);

        capturecam.orthographicSize = Math.Max(rect.height, rect.width) / 2 + DHConfig.slOffset + 0.4f;

        capturecam.depth = -2;
        Cam.UpdateUiPos(capturecam);
        Singleton<UIManager>.Instance.UIState(false);
        Camera tuzhicam = CreateTuzhiCamera();
        // The background prefab is loaded from Resources and placed at the origin, where
        // CreateTuzhiCamera looks from z = -1.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TuZhiBackGround")) as GameObject;
        obj.transform.position = new Vector3(0, 0, 0);
        Texture2D tex = ShareFunction.CaptureTwoCamera(capturecam, tuzhicam, new Rect(0, 0, size.x, size.y));
        Singleton<UIManager>.Instance.UIState(true);
        UnityEngine.Object.DestroyImmediate(capturecam);
        UnityEngine.Object.DestroyImmediate(obj);
        UnityEngine.Object.DestroyImmediate(tuzhicam);
        CommonUtils.CADtex = tex;
        HouseMng.OnShowRoom(tempRoomVis);
        HouseMng.OnShowArea(tempAreaVis);
        UFrame.DrawGridEvt = temp2;
        UFrame.DrawSizeLineEvt = temp1;
        return tex;
    }
    /// <summary>
    /// Renders only the drawing-sheet background. The input texture supplies just the width and
    /// height of the result; its pixels are not used.
    /// </summary>
    public static Texture2D CreatTopCADTuzhi(Texture2D tex)
    {
        Texture2D newTex = null;
        Camera tuzhicam = CreateTuzhiCamera();
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TuZhiBackGround")) as GameObject;
        obj.transform.position = new Vector3(0, 0, 0);
        newTex = ShareFunction.CaptureCamera(tuzhicam, new Rect(0, 0, tex.width, tex.height));
        Debug.Log("tex width=" + tex.width + " tex height=" + tex.height);
        UnityEngine.Object.DestroyImmediate(obj);
        UnityEngine.Object.DestroyImmediate(tuzhicam);
        return newTex;
    }

    /// <summary>
    /// Builds an orthographic camera at (0, 0, -1) with size 3 that culls everything except the
    /// L_TuzhiBack layer. Callers destroy its Camera component after capturing.
    /// </summary>
    private static Camera CreateTuzhiCamera()
    {
        Camera Tuzhicamera = new GameObject("tuzhiCamera").AddComponent<Camera>();
        Tuzhicamera.clearFlags = CameraClearFlags.SolidColor;
        Tuzhicamera.cullingMask = 1 << LyMgr.L_TuzhiBack;
        Tuzhicamera.backgroundColor = ColorMgr.capColor;
        Tuzhicamera.orthographic = true;
        Tuzhicamera.transform.position = new Vector3(0, 0, -1);
        Tuzhicamera.orthographicSize = 3;
        return Tuzhicamera;
    }
    /// <summary>
    /// 保存json
    /// </summary>
    private static string Detail()
    {
        // Every value is added as-is to a dictionary that JsonMapper later serializes, so these
        // keys form the saved layout for one floor.
        Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
        {
            { "point",GetPointData() },
            { "wallheight",DHConfig.WallHeight.ToString() },
            { "walls",GetEdgeData() },
            { "roomInfo",HouseMng.SaveData() },
            { "EditeRegion",EditRegion.GetSaveData() },
            { "wallHole",DWMng.SaveHoleData() },
			{ "FloorLayer", floorID},
            { "BuJian",JieGouMgr.JieGouList },
            { "TiJiaoXianIndex",HouseDeco.saveRoomIndex},
            { "DJXpx",HouseDeco.djxPx},
            { "DJXpy",HouseDeco.djxPy},
            { "DJXpz",HouseDeco.djxPz},
            { "DJXJS",HouseDeco.djxjson},
            { "ZSXJS",HouseDeco.zsxjson},
            { "ZSXpx",HouseDeco.zsxPx},
            { "ZSXpy",HouseDeco.zsxPy},
            { "ZSXpz",HouseDeco.zsxPz},
            { "ZSXname",HouseDeco.zsxName},
            { "Polygons", Zenrovik.EditPloy.EditPolyEx.SaveData()}
        };

		// Remove then Add replaces the current floor's entry; other floors' entries stay and are
		// serialized with it.
		if ( FloorLayerHouseData.ContainsKey("FloorLayer" + floorID)) {
			FloorLayerHouseData.Remove( "FloorLayer" + floorID);
			FloorLayerHouseData.Add( "FloorLayer" + floorID,data);
		} else {
			FloorLayerHouseData.Add( "FloorLayer" + floorID,data);
        }
        return JsonMapper.ToJson(FloorLayerHouseData);
    }

    /// <summary>
    /// 保存json
    /// </summary>
    private static string Goods()
    {

        // Rebuilds DataMgr.OrderModelData and adds the active models to DataMgr.sameIDList before
        // it is read below.
        Order_Model();


        string goodsInfo = string.Empty;



        if (DataMgr.sameIDList.Count != 0)
        {
            foreach (KeyValuePair<string, List<GoodsInfo>> item in DataMgr.sameIDList)
            {
				var key = item.Key;
				
				// Entries with an empty key are left out of the goods string.
				if (key == string.Empty)
					continue;
				
                List<GoodsInfo> data = item.Value;
                string sampleInfo = string.Empty;
                // Each goods id becomes "id|count|[", followed by one quoted-value object per
                // instance; the groups end with "];".
                goodsInfo += key
						+ '|'
						+ data.Count
						+ '|'
						+ '[';

                for (int i = 0; i < data.Count; i++)
                {
                    // Every value is written as a quoted string, and each object is tagged with
                    // the current floor's "FloorLayer" key.
                    sampleInfo += "{" + '"' + "px" + '"' + ':' + '"' + data[i].px + '"' + ',' +
                                  '"' + "py" + '"' + ':' + '"' + data[i].py + '"' + ',' +
                                  '"' + "pz" + '"' + ':' + '"' + data[i].pz + '"' + ',' +
                                  '"' + "rx" + '"' + ':' + '"' + data[i].rx + '"' + ',' +
                                  '"' + "ry" + '"' + ':' + '"' + data[i].ry + '"' + ',' +
                                  '"' + "rz" + '"' + ':' + '"' + data[i].rz + '"' + ',' +
                                  '"' + "sx" + '"' + ':' + '"' + data[i].sx + '"' + ',' +
                                  '"' + "sy" + '"' + ':' + '"' + data[i].sy + '"' + ',' +
                                  '"' + "sz" + '"' + ':' + '"' + data[i].sz + '"' + ',' +
                                  '"' + "src" + '"' + ':' + '"' + data[i].url + '"' + ',' +
                                  '"' + "layer" + '"' + ':' + '"' + data[i].Layer + '"' + ',' +
                                  '"' + "face" + '"' + ':' + '"' + data[i].currentFace + '"' + ',' +
                                  '"' + "width" + '"' + ':' + '"' + data[i].widths + '"' + ',' +
                                  '"' + "height" + '"' + ':' + '"' + data[i].heights + '"' + ',' +
                                  '"' + "length" + '"' + ':' + '"' + data[i].lengths + '"' + ',' +
                                  '"' + "qiangID" + '"' + ':' + '"' + data[i].qiangID + '"' + ',' +
                                  '"' + "type" + '"' + ':' + '"' + data[i].type + '"' + ',' +
                                  '"' + "floorTexIndex" + '"' + ':' + '"' + data[i].floorTexIndex + '"' + ',' +
                                  '"' + "floorTexTiledType" + '"' + ':' + '"' + data[i].floorTexTiledType + '"' + ',' +
                                  '"' + "FloorLayer" + '"' + ':' + '"' + "FloorLayer" + floorID + '"' + '}';

                    // The comma goes between objects only, and the closing "];" is added once,
                    // after the last one. Two instances of id A give "A|2|[{...},{...}];".
                    if (data.Count > 1 && i < data.Count - 1)
                    {
                        sampleInfo += ",";
                    }
                    if (i == data.Count - 1)
                    {
                        sampleInfo += ']' + ";";
                        goodsInfo += sampleInfo;
                    }
                }
            }
            // Drops the trailing ';' so groups are separated, not terminated, by it.
            if (goodsInfo != null && goodsInfo.Length > 1)
            {
                goodsInfo = goodsInfo.Remove(goodsInfo.Length - 1, 1);
            }
            // This floor's own string is kept before merging, so the floor dictionary never stores
            // goods from other floors.
            string goodsInfo_msort = goodsInfo;
            goodsInfo = mSortGoodsData(goodsInfo);
			if ( FloorLayerGoodsData.ContainsKey("FloorLayer" + floorID)) {
				FloorLayerGoodsData.Remove( "FloorLayer" + floorID);
				FloorLayerGoodsData.Add( "FloorLayer" + floorID,goodsInfo_msort);
			} else {
				FloorLayerGoodsData.Add( "FloorLayer" + floorID,goodsInfo_msort);
			}
        }
        // An empty sameIDList leaves goodsInfo empty and skips the floor bookkeeping; the result
        // still passes through DWMng.SaveData.
        return DWMng.SaveData(goodsInfo);
    }

    /// <summary>
    /// 服务器通讯
    /// </summary>
    static IEnumerator UpToService(string order_detail, string goods_info,string orderDesign,string orderFloor)
    {

        Debug.Log(orderFloor);
        // Nothing is uploaded without detail data and a non-empty plan name; the coroutine then
        // ends with no step yielded.
        if (order_detail != null && PlaneUIMgr.BaseInfo.planeName != null && PlaneUIMgr.BaseInfo.planeName.Length > 0)
        {
            WWWForm form = new WWWForm();

            if (script.loginRegister.LoginSucces.tokens != null)
            {
                form.AddField("token", script.loginRegister.LoginSucces.tokens);
            }

            form.AddField("buy_info", goods_info);
            form.AddField("order_detail", order_detail);
            // An empty id is sent when no order exists yet; a successful reply supplies the id
            // stored at the "code" 200 branch.
            form.AddField("id", script.loginRegister.LoginSucces.OrderID ?? string.Empty);
            form.AddField("delivery_id", "3");
            form.AddField("accept_time", "任意");
            form.AddField("payment", "15");
            form.AddField("order_message", string.Empty);
            form.AddField("tax_title", string.Empty);
            form.AddField("num", "1");
            form.AddField("origin", "vr");
            form.AddField("order_img", CadData);
            form.AddField("name", PlaneUIMgr.BaseInfo.planeName);

            if (PlaneUIMgr.BaseInfo.telphone != null)
            {
                form.AddField("mobile", PlaneUIMgr.BaseInfo.telphone);
                form.AddField("room_type_id", script.loginRegister.LoginSucces.OrderID ?? string.Empty);
                if (PlaneUIMgr.BaseInfo.UserName != null)
                {
                    form.AddField("accept_name", PlaneUIMgr.BaseInfo.UserName);
                }
                form.AddField("built_area", PlaneUIMgr.PlaneInfo.text_build);
                form.AddField("house_type", PlaneUIMgr.PlaneInfo.buildType ?? string.Empty);
                form.AddField("room_style_id", PlaneUIMgr.BaseInfo.fengge ?? string.Empty);
                form.AddField("room_type_id", PlaneUIMgr.BaseInfo.houseType ?? string.Empty);
                form.AddField("village_id", PlaneUIMgr.PlaneInfo.propertiesType ?? string.Empty);
            }

            WWW www = new WWW(IUrl.service, form);

            while (www.isDone == false)
            {
                // Shows uploadProgress plus 25 times progress, with no decimals. For example, 1 +
                // 0.4 * 25 gives "11%".
                string str = "上传进度" + (www.uploadProgress + www.progress * 25).ToString("F0") + "%";
                CommonUtils.SetTips(true, str, true);
                // Yields once per frame until the request completes, updating the tip each time.
                yield return Message_Deal.IEwaitForEndOfFrame;
            }


            if (www.error == null)
            {
                // The reply is parsed as JSON with "code", "data" and "id" fields; "data" is shown
                // as the tip text in both branches.
                JsonData data = JsonMapper.ToObject(www.text);
                if (data["code"].ToString() == "200")
                {
                    CommonUtils.SetTips(true, data["data"].ToString(), false);
                    // The new order id must be stored before form2 and form3 are built, since both
                    // send it as "orderId".
                    script.loginRegister.LoginSucces.OrderID = data["id"].ToString();

                    WWWForm form2 = new WWWForm();

                    if (script.loginRegister.LoginSucces.tokens != null)
                    {
                        form2.AddField("token", script.loginRegister.LoginSucces.tokens);
                    }
                    form2.AddField("orderId", script.loginRegister.LoginSucces.OrderID);
                    form2.AddField("json", orderDesign);


                    WWWForm form3 = new WWWForm();

                    if (script.loginRegister.LoginSucces.tokens != null)
                    {
                        form3.AddField("token", script.loginRegister.LoginSucces.tokens);
                    }
                    form3.AddField("orderId", script.loginRegister.LoginSucces.OrderID);
                    form3.AddField("json", orderFloor);

                    // The design JSON and the floor material JSON are posted one after the other,
                    // each awaited before being disposed.
                    WWW www2 = new WWW(IUrl.orderDesign, form2);
                    yield return www2;
                    www2.Dispose();
                    WWW www3 = new WWW(IUrl.orderFloor, form3);
                    yield return www3;
                    www3.Dispose();
                    if (XuanRanPanel.isCreateRenderingPanel)
                    {
                        XuanRanPanel.InitialRender();
                        RenderSet.CreateRenderPlane();
                    }

                }
                else
                {
                    CommonUtils.SetTips(true, data["data"].ToString(), false);
                }
            }
            else
            {
                Debug.Log("保存失败");
                CommonUtils.SetTips(true, "保存失败", false);
                Debug.Log(www.error);
            }
            www.Dispose();


            // Yields one final value, which SaveOrder passes on before releasing its guard.
            yield return true;
        }
        else
        {
            Debug.Log("break");
            yield break;
        }
    }

    private static void Order_Model()
    {
        // Uses Unity's object truth test, so a missing or destroyed model root skips all grouping
        // and leaves the caches empty.
        if (!DownAssetController.Model)
        {
            return;
        }

        ModelInfo[] models = DownAssetController.Model.transform.GetComponentsInChildren<ModelInfo>();
        List<OrderModelData> tempList = GetActiveObj(models);
        ArrangementModel(tempList);
        AddDataToOrderList();
    }

    /// <summary>
    /// Wraps each model whose own GameObject is active, pairing it with its info JSON for grouping
    /// by "id".
    /// </summary>
    private static List<OrderModelData> GetActiveObj(ModelInfo[] models)
    {
        List<OrderModelData> tempList = new List<OrderModelData>();
        for (int i = 0; i < models.Length; i++)
        {
            if (models[i].gameObject.activeSelf)
            {
                ModelInfo model = models[i];
                OrderModelData OMD = new OrderModelData
                {
                    obj = models[i].gameObject,
                    json = model.info.json
                };
                tempList.Add(OMD);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Groups models by their JSON "id". For each entry, later entries with the same id are added
    /// and removed, scanning backwards so RemoveAt does not shift unvisited indices. Each model is
    /// therefore added exactly once. Ids [A, B, A, A] add A at 0, 3 and 2, then B.
    /// </summary>
    private static void ArrangementModel(List<OrderModelData> tList)
    {
        if (tList.Count != 0)
        {
            for (int i = 0; i < tList.Count; i++)
            {
                string id = tList[i].json["id"].ToString();
                AddNewModelData(tList[i]);
                for (int q = tList.Count - 1; q > i; q--)
                {
                    if (tList[q].json["id"].ToString() == id)
                    {
                        AddNewModelData(tList[q]);
                        tList.RemoveAt(q);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Get-or-create for the list under this id in DataMgr.OrderModelData.
    /// </summary>
    private static void AddNewModelData(OrderModelData info)
    {
        string key = info.json["id"].ToString();
        List<OrderModelData> tempList;
        if (DataMgr.OrderModelData.TryGetValue(key, out tempList))
        {
            tempList.Add(info);
            return;
        }
        else
        {
            List<OrderModelData> newList = new List<OrderModelData>();
            newList.Add(info);
            tempList = newList;
            DataMgr.OrderModelData.Add(key, tempList);
            return;
        }
    }

    /// <summary>
    /// Converts each id group into GoodsInfo entries taken from the objects' world position, Euler
    /// rotation and local scale. Every entry carries the group size as num and type "1", and the
    /// remaining fields are left empty.
    /// </summary>
    private static void AddDataToOrderList()
    {
        foreach (KeyValuePair<string, List<OrderModelData>> dic in DataMgr.OrderModelData)
        {
            List<GoodsInfo> goodsInfo = new List<GoodsInfo>();
            for (int i = 0; i < dic.Value.Count; i++)
            {
                GameObject obj = dic.Value[i].obj;
                Vector3 pos = obj.transform.position;
                // This local holds the local scale and hides the static capture size field inside
                // this method.
                Vector3 size = obj.transform.localScale;
                Vector3 rotation = obj.transform.eulerAngles;

                GoodsInfo _goodsInfo = new GoodsInfo();


                _goodsInfo.good_name = obj.gameObject.name;
                _goodsInfo.goods_id = dic.Key.ToString();
                _goodsInfo.num = dic.Value.Count.ToString();

                _goodsInfo.px = pos.x.ToString();
                _goodsInfo.py = pos.y.ToString();
                _goodsInfo.pz = pos.z.ToString();

                _goodsInfo.rx = rotation.x.ToString();
                _goodsInfo.ry = rotation.y.ToString();
                _goodsInfo.rz = rotation.z.ToString();

                _goodsInfo.sx = size.x.ToString();
                _goodsInfo.sy = size.y.ToString();
                _goodsInfo.sz = size.z.ToString();

                _goodsInfo.url = string.Empty;
                _goodsInfo.Layer = string.Empty;
                _goodsInfo.widths = string.Empty;
                _goodsInfo.heights = string.Empty;
                _goodsInfo.lengths = string.Empty;
                _goodsInfo.currentFace = string.Empty;
                _goodsInfo.qiangID = string.Empty;
                _goodsInfo.type = "1";
                _goodsInfo.floorTexIndex = string.Empty;
                _goodsInfo.floorTexTiledType = string.Empty;

                goodsInfo.Add(_goodsInfo);
            }
            // An id already present in sameIDList keeps its existing list, and the new one is
            // discarded.
            if (!DataMgr.sameIDList.ContainsKey(dic.Key.ToString()))
            {
                DataMgr.sameIDList.Add(dic.Key, goodsInfo);
            }
        }
    }

    /// <summary>
    /// Merges the current floor's goods string with every other floor's string stored in
    /// FloorLayerGoodsData. Matching goods ids have their counts summed and their instance lists
    /// joined. For example, "A|2|[x,y]" with another floor's "A|1|[z];B|1|[w]" gives
    /// "A|3|[x,y,z];B|1|[w]".
    /// </summary>
    private static string mSortGoodsData(string str)
    {
        string goodsInfo = str;
        string[] sampleGoodsInfos = goodsInfo.Split(';');
        List<GoodsDataInfo> lstGoodsInfo = new List<GoodsDataInfo>();
        for (int i = 0; i < sampleGoodsInfos.Length; i++)
        {
            string[] infos = sampleGoodsInfos[i].Split('|');
            // Brackets are stripped so the instance lists of several floors can be joined with
            // commas and rebracketed once.
            string instanceData = infos[2].Replace("[", string.Empty);
            instanceData = instanceData.Replace("]", string.Empty);
            GoodsDataInfo newInfo = new GoodsDataInfo();
            newInfo.goodID = infos[0];
            newInfo.num = infos[1];
            newInfo.detail = instanceData;
            lstGoodsInfo.Add(newInfo);
        }
		// With no stored floors, the input is returned unchanged.
		if ( FloorLayerGoodsData.Count > 0 ) {
			foreach ( KeyValuePair<string,object> info in FloorLayerGoodsData ) {
				// The current floor is skipped because its goods come from the string passed in.
				if ( ("FloorLayer"+floorID) == info.Key )
					continue;
				string sampleGoodsInfo = info.Value as string;
				string[] sampleinfos = sampleGoodsInfo.Split (';');
				for (int j = 0; j < sampleinfos.Length; j++) {
					string[] infos2 = sampleinfos[j].Split('|');
                    string instanceData = infos2[2].Replace("[", string.Empty);
                    instanceData = instanceData.Replace("]", string.Empty);
					bool isSame = false;
					for (int k = 0; k < lstGoodsInfo.Count; k++) {
						if ( lstGoodsInfo[k].goodID == infos2[0] ) {
							// The counts are strings, so they are parsed, added and written back;
							// a non-numeric count makes int.Parse throw.
							lstGoodsInfo[k].num = (int.Parse(lstGoodsInfo[k].num) + int.Parse(infos2[1])).ToString();
							lstGoodsInfo[k].detail += "," + instanceData;
							isSame = true;
						}
					}
					if (!isSame) {
						GoodsDataInfo newInfo = new GoodsDataInfo();
						newInfo.goodID = infos2[0];
						newInfo.num = infos2[1];
						newInfo.detail = instanceData;
						lstGoodsInfo.Add (newInfo);
					}
				}
			}
			string res = string.Empty;
			for (int i = 0; i < lstGoodsInfo.Count; i++) {
				if (i == (lstGoodsInfo.Count - 1)) {
					res += lstGoodsInfo [i].goodID + "|" + lstGoodsInfo [i].num + "|[" + lstGoodsInfo [i].detail + "]";
				} else {
					res += lstGoodsInfo [i].goodID + "|" + lstGoodsInfo [i].num + "|[" + lstGoodsInfo [i].detail + "];";
				}
				str = res;
			}
			return str;
		} else {
        return str;
		}
    }

    /// <summary>
    /// Writes both endpoints of every edge under keys p0, p1, and so on. A corner shared by two
    /// edges therefore appears twice, and three edges give p0 to p5.
    /// </summary>
    private static Dictionary<string, PointInfo> GetPointData()
    {
        Dictionary<string, PointInfo> points = new Dictionary<string, PointInfo>();
        int index = 0;
        Dictionary<Edge, Edge>.Enumerator enumerator = DrawHouseUnit.unique.allEdges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The plan's 2D y is saved as pz, matching the top camera's X–Z view.
            points.Add("p" + index++, new PointInfo(enumerator.Current.Value.p1));
            points.Add("p" + index++, new PointInfo(enumerator.Current.Value.p2));
        }
        return points;
    }
    private static Dictionary<string, EdgeInfo> GetEdgeData()
    {
        Dictionary<string, EdgeInfo> edge = new Dictionary<string, EdgeInfo>();
        int index = 0;
        Dictionary<Edge, Edge>.Enumerator enumerator = DrawHouseUnit.unique.allEdges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Every edge value is cast to DHEdge for its width, so any other Edge type there
            // throws; keys run e0, e1, and so on in the same order as the points.
            edge.Add("e" + index++, new EdgeInfo((DHEdge)enumerator.Current.Value));
        }
        return edge;
    }

    /// <summary>
    /// Looks up the history record only when the list has entries; currentID must then be a valid
    /// index into HistroyRecodList.
    /// </summary>
    public static void SetOrderDataOfHistroyCtr(int currentID)
    {
        if (HistroyRecodMgr.HistroyRecodList.Count != 0)
        {
            HistroyData hisdata = HistroyRecodMgr.HistroyRecodList[currentID];
            switch (hisdata.type)
            {
                case "0":
                    break;
            }
        }
    }
}

/// <summary>
/// Pairs a material id, defaulting to "0", with an edges string.
/// </summary>
public class Polygondata
{
    public string matID = "0";
    public string edges;
    public Polygondata(string matID, string edges)
    {
        this.matID = matID;
        this.edges = edges;
    }
}

/// <summary>
/// Pairs a scene object with the JSON whose "id" groups it into a goods entry.
/// </summary>
public class OrderModelData
{
    public GameObject obj;
    public JsonData json;
}
public class PointInfo
{
    public string px;
    public string pz;
    /// <summary>An edit region's edge type, on both of the edge's points.</summary>
    public string type;
    /// <summary>
    /// Stores coordinates as strings, with the 2D y kept as pz.
    /// </summary>
    public PointInfo(Point p)
    {
        px = p.x.ToString();
        pz = p.y.ToString();
    }
}
public class EdgeInfo
{
    public string p1x;
    public string p1z;
    public string p2x;
    public string p2z;

    public string width;
    /// <summary>
    /// Stores both endpoints and the wall width as strings, with each 2D y kept as a z value.
    /// </summary>
    public EdgeInfo(DHEdge e)
    {
        p1x = e.p1.x.ToString();
        p1z = e.p1.y.ToString();
        p2x = e.p2.x.ToString();
        p2z = e.p2.y.ToString();
        width = e.width.ToString();
    }
}
public class CubeInfo
{
    public string cubeID;
    public string cubeHeight;
    public string cubeHouDu;
}

/// <summary>
/// One goods id during the floor merge; num stays a string and is parsed only when counts are
/// added.
/// </summary>
public class GoodsDataInfo
{
    public string goodID;
    public string num;
    public string detail;
}
/// <summary>
/// Static plan and customer fields that UpToService copies into the order form. BaseInfo.planeName
/// must be non-empty for any upload to happen.
/// </summary>
public class PlaneUIMgr
{
    public struct BaseInfo
    {
        public static string planeName;
        public static string UserName;
        public static string telphone;
        public static string fengge;
        public static string houseType;
    }
    public struct PlaneInfo
    {
        public static string text_build;
        public static string text_taonei;
        public static string buildType;
        public static string shi;
        public static string ting;
        public static string wei;
        public static string chu;
        public static string cityType;
        public static string propertiesType;
    }
}
