/*
 * Handles a catalog item in the closet UI: pressing it downloads that goods item and places a new
 * cabinet object in the scene. OnPointerDown switches the selection mode to Closet, closes the
 * yiGui gate and starts LoadBoard. LoadBoard fetches goods info for this GameObject's name, used
 * as the goods id, and shows a progress bar. LoadBlock then reports download progress, and Load
 * builds the object either from the JSON package or from an AES-encrypted asset bundle, then
 * names, tags, outlines and records it in CabinetData.CabinetObjsDic with its size limits and
 * parameters. The static events let other code react when the object is assigned, finished and
 * released, and mInUI reopens the gate.
 */
using Alchemy;
using DG.Tweening;
using LitJson;
using script;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class YiGui_BanJianDownLoad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private static YiGui_BanJianDownLoad instance=null;
    private YiGui_BanJianDownLoad()
    {
    }
    public static YiGui_BanJianDownLoad Instance{
        get{
            if (instance == null)
            {
                instance = new YiGui_BanJianDownLoad();
                return instance;
            }
            else
                return instance;
        }
    }
    /// <summary>
    /// Raised by the loadedObj setter on every assignment, including the null assigned in
    /// OnPointerUp.
    /// </summary>
    public static System.Action<GameObject> LoadedObjEvt;
    /// <summary>
    /// Raised once Load has finished naming, tagging and sizing the object, before it is pushed
    /// onto the revoke stack.
    /// </summary>
    public static System.Action<GameObject> LoadedObjCplEvt;
    public static System.Action<GameObject> PointUpEvt;
#pragma warning disable
    public static Define.SelectStatus _oldModel;
    /// <summary>
    /// Setting OldModel also sets isMove to true, so each OnPointerDown marks a move when it saves
    /// the previous selection mode.
    /// </summary>
    public static Define.SelectStatus OldModel
    {
        get { return _oldModel; }
        set { _oldModel = value ; isMove = true; }
    }
    public static bool isMove = false;

    public static int _layer;
    public static int Layer {
        get { return _layer; }
        set { _layer = value; }
    }
    GameObject _loadedObj;
    /// <summary>
    /// Every set goes through LoadedObjEvt, so listeners see both the new object and the later
    /// reset to null.
    /// </summary>
    private GameObject loadedObj{
        get{ return _loadedObj; }
        set{ _loadedObj = value;  if (LoadedObjEvt != null) LoadedObjEvt(_loadedObj); }
    }
    public void OnPointerDown(PointerEventData data)
    {
        CommonUtils.SetLog("OnPointerDown" + gameObject.name);
		// Order matters: OldModel has to read Define.selectModel before it is overwritten with
		// Closet.
		OldModel = Define.selectModel;
		ClosetDrag.isRotate = false;
		Define.selectModel = Define.SelectStatus.Closet;
        // The yiGui gate allows one load at a time: it is closed here and reopened only by mInUI,
        // so presses made while it is CLOSE start nothing.
        if(EnumList.yiGui == EnumList.YiGui.OPEN)
        {
            EnumList.yiGui = EnumList.YiGui.CLOSE;
            InputEvt.updateEvt += mInUI;
            YiGuiViewCtr.UpdateDargState();
                StartCoroutine(LoadBoard());
        }
    }

    /// <summary>
    /// Load sets kickingHeight and isAngularLine from a child named diban-qian, and AddAdvParameter
    /// reads them later; both keep their previous values when no such child exists.
    /// </summary>
    private float kickingHeight;
    private int isAngularLine;
    public void OnPointerUp(PointerEventData data)
    {
        CommonUtils.SetLog("OnPointerUp" + gameObject.name);
        YiGuiViewCtr.UpdateDargState();
        // PointUpEvt fires only after a load has assigned loadedObj; clearing it afterwards raises
        // LoadedObjEvt with null.
        if (loadedObj)
        {
            if(PointUpEvt!=null)

            PointUpEvt(loadedObj);
            
            loadedObj = null;
        }
    }

    IEnumerator LoadBoard()
    {
        // The GameObject name doubles as the goods id, so it has to be an integer string or
        // int.Parse for the progress bar throws a FormatException.
        string url = script.common.IUrl.goods_info + gameObject.name;
        WWW wwwInfo = new WWW(url);
        GameObject pBar = CommonUtils.LoadProgressbar(int.Parse(gameObject.name), gameObject.name, "0");
        DowningMoveCtr.obj = pBar;
        pBar.AddComponent<DowningMoveCtr>().layer = "1";
        pBar.SetActive(true);

        yield return wwwInfo;
        if (wwwInfo.isDone && wwwInfo.error == null)
        {
            StartCoroutine(LoadBlock(url,wwwInfo,pBar));
        }
    }

    IEnumerator LoadBlock(string url,WWW wwwInfo,GameObject pBar)
    {
        var json = JsonMapper.ToObject(wwwInfo.text);
        Debug.Log(wwwInfo.text);
        
        bool istrue = false;
        // When data has a pc URL, that download drives the progress bar; otherwise Load runs
        // straight away.
        if (ReadJSON.ContainsKey(json["data"], "pc"))
        {      
            istrue = true;
            url = json["data"]["pc"].ToString();
        }        
        if (istrue)
        {
            using (var _www = new WWW(url))
            {
                // Each frame the first child's Y scale is set to the download progress from 0 to
                // 1, so 0.4 shows the bar 40% full; the using block disposes the request
                // afterwards.
                while (!_www.isDone)
                {
                    yield return Message_Deal.IEwaitForEndOfFrame;
                    pBar.transform.GetChild(0).localScale = new Vector3(1, _www.progress, 1);
                }
                yield return _www;
            }   
        }
	    // Yielding Load's enumerator runs it as a nested coroutine, so LoadBlock finishes only
	    // after Load does.
	    yield return Load(json,pBar);

    }
    
    IEnumerator Load(JsonData jsonObj, GameObject pBar)
    {
        string success = jsonObj["code"].ToString();

        // A server code of 100 ends the load with a log before any object is built.
        if(success == "100")
        {
            CommonUtils.SetLog("服务器加载数据错误____code 100____");
            yield break;
        }
        JsonData arr = jsonObj["data"]["package"];
        var m_name = string.Empty;
        if (ReadJSON.ContainsKey(jsonObj["data"], "name"))
        {       
            m_name = jsonObj["data"]["name"].ToString();
        }
        //施工方式
        string place = "0";
        if (ReadJSON.ContainsKey(jsonObj["data"], "Placementmethod"))
        {       
            place = jsonObj["data"]["Placementmethod"].ToString();
        }
        int layer = 0;
        if (ReadJSON.ContainsKey(jsonObj["data"], "layer"))       
            layer = int.Parse(jsonObj["data"]["layer"].ToString());
        string adaptObject = string.Empty;
        if (ReadJSON.ContainsKey(jsonObj["data"], "Adaptationobject"))
        {       
            adaptObject = jsonObj["data"]["Adaptationobject"].ToString();
        }
        string pc = string.Empty;
        string web = string.Empty;
        string ios = string.Empty;
        string android = string.Empty;

        if (ReadJSON.ContainsKey(jsonObj["data"], "pc"))           
            pc = jsonObj["data"]["pc"].ToString();

        if (ReadJSON.ContainsKey(jsonObj["data"], "web"))
            web = jsonObj["data"]["web"].ToString();

        if (ReadJSON.ContainsKey(jsonObj["data"], "ios"))
            ios = jsonObj["data"]["ios"].ToString();

        if (ReadJSON.ContainsKey(jsonObj["data"], "android"))
            android = jsonObj["data"]["android"].ToString();
        

        BoxData boxData = null;
        // A non-empty package builds the object from JSON; an empty one falls back to the pc asset
        // bundle, and without a pc URL the coroutine ends without any object.
        if (arr.ToString() != string.Empty)
        {
            boxData = ClosetJsonMgr.ParseJsonToData(arr, m_name, layer.ToString());
            loadedObj = boxData.box;
        }
        else
        {
            arr = jsonObj["data"];
            CommonUtils.SetLog("判断是否存在字段");
            if (ReadJSON.ContainsKey(arr, "pc")) //性能优先级
            {

                var www = new WWW(arr["pc"].ToString());
                yield return www;
                byte[] dec = AESEncryption.AESDecrypt(www.bytes, CommData.key);
                AssetBundleCreateRequest bundle = AssetBundle.LoadFromMemoryAsync(dec);
                yield return bundle;
                var objRef = bundle.assetBundle.mainAsset;

                AssetBundle bundleO = bundle.assetBundle;
                // The bundle's main asset is loaded by name as a GameObject asynchronously, and
                // the result is instantiated.
                AssetBundleRequest rqLoad = bundleO.LoadAssetAsync<GameObject>(bundleO.mainAsset.name);
                yield return rqLoad;

                GameObject obj = Instantiate(rqLoad.asset) as GameObject;
                ClosetJsonMgr.ParseObjToData(obj, m_name,layer.ToString());
                loadedObj = obj;
                // Unload(false) frees the bundle data while keeping the instance.
                bundle.assetBundle.Unload(false);
            }
            else
            {
                yield break;
            }
        }

        Destroy(pBar);
        // The current time is appended so that the name, which later keys CabinetObjsDic and
        // FrameDataDic, varies between loads; the next lines strip slashes, colons and spaces from
        // it.
        loadedObj.name += DateTime.Now;
        loadedObj.name = loadedObj.name.Replace("/", string.Empty);//Name带有“/” ，会生成带 /   之后的配置不会到相应文件夹
        loadedObj.name = loadedObj.name.Replace(":", string.Empty);//去掉“：” ，json读取会出错
        loadedObj.name = loadedObj.name.Replace(" ", string.Empty);//去掉 空格 防止读取错误
        // The outline starts disabled; BoundsLine.DrawLine enables it when the object is selected.
        loadedObj.AddComponent<OpenGLOutLine>().enabled = false;
        OpenGLOutLine ogl = loadedObj.GetComponent<OpenGLOutLine>();
		ogl.MGLType = StrokeMgr.GLType.STROKE_RAY_INPUT;	        //绘线方式
		ogl.CabinetType = StrokeMgr.CabinetType.HOME_CUSTOMIZATION; //绘线展示范围
        ogl.DrawLineWay = StrokeMgr.DrawLineWay.Vertex;             //绘线方式 Vertex：顶点绘线  Model:模型绘线
            
        //框架属性 进入关联柜状态    把下面的高度设置为2000
        if (boxData != null && boxData.type == BoxType.Frame)
        {
            // Dictionary.Add throws if a frame with the same name is already recorded.
            ClosetTools.FrameDataDic.Add(loadedObj.name, new FrameData { lowerCabHeight = 2000 });
        }

        //设置落地类型
        SetCabinetTag(layer);
        //设置默认落地高度
        SetDefaultOffground(layer);
        SelectionMgr.Instance.couldSelected = true;


        int fixedScale = 0;
        string wLimit = string.Empty;
        string dLimit = string.Empty;
        string hLimit = string.Empty;
        //自动计算框架设置
        if (layer != (int)Define.LayerMask.TailorHole && layer != (int)Define.LayerMask.SidePillar && layer != 88)
        {
            if (ReadJSON.ContainsKey(jsonObj["data"], "variable"))
            {
                //变黄点 固定字段
                fixedScale = int.Parse(jsonObj["data"]["variable"].ToString());
            }
            if (ReadJSON.ContainsKey(jsonObj["data"], "Sizeinterval"))
            {
                //范围值
                string temp = jsonObj["data"]["Sizeinterval"].ToString();
                // Semicolons become commas before Sizeinterval is parsed as JSON, so x, y and z
                // each hold a "min-max" string such as 200-1200.
                JsonData limitArr = JsonMapper.ToObject(temp.Replace(";", ","));
                if (ReadJSON.ContainsKey(limitArr, "x"))
                {
                    wLimit = limitArr["x"].ToString();
                }
                if (ReadJSON.ContainsKey(limitArr, "y"))
                {
                    dLimit = limitArr["y"].ToString();
                }
                if (ReadJSON.ContainsKey(limitArr, "z"))
                {
                    hLimit = limitArr["z"].ToString();
                }
            }
        }

        // A missing limit splits into a one-element array and keeps the defaults. Only a two-part
        // width range triggers parsing of all three ranges; for example, x = 200-1200 gives wMin
        // 200 and wMax 1200.
        string[] wArr = wLimit.Split('-');
        string[] dArr = dLimit.Split('-');
        string[] hArr = hLimit.Split('-');
        float wMin = 0.2f;
        float wMax = 2400;
        float dMin = 0.2f;
        float dMax = 4800;
        float hMin = 0.2f;
        float hMax = 2400;

        if (wArr.Length == 2)
        {
            wMin = float.Parse(wArr[0]);
            wMax = float.Parse(wArr[1]);
            dMin = float.Parse(dArr[0]);
            dMax = float.Parse(dArr[1]);
            hMin = float.Parse(hArr[0]);
            hMax = float.Parse(hArr[1]);
        }
        int wAdapt = 0;
        int hAdapt = 0;
        int dAdapt = 0;
        // Adaptationobject is a comma list of axis codes: 1 sets wAdapt, 2 sets dAdapt and 3 sets
        // hAdapt, each to its own code, so "1,3" gives wAdapt 1, dAdapt 0, hAdapt 3.
        string[] adapt = adaptObject.Split(',');
        foreach (var item in adapt)
        {
            if (item == "1")
            {
                wAdapt = int.Parse(item);
            }
            else if (item == "2")
            {
                dAdapt = int.Parse(item);
            }
            else if (item == "3")
            {
                hAdapt = int.Parse(item);
            }
        }
        Debug.Log("wAda: " + wAdapt + " dAda: " + dAdapt + " hAda: " + hAdapt);

        if (LoadedObjCplEvt != null)
            LoadedObjCplEvt(loadedObj);

         // ----推入撤销栈  做记录
        Alchemy.ClosetTools.AddRevokeStack(loadedObj);
		// A child named diban-qian sets kickingHeight to its scaled collider height (child Y scale
		// × collider Y size × parent Y scale) and marks an angular line; for example, 1 × 0.08 × 1
		// gives 0.08, which AddAdvParameter stores as 80.
		foreach (Transform item in loadedObj.transform)
		{
			if (item.name == "diban-qian")
			{
				BoxCollider endbc = item.GetComponent<BoxCollider>();
				float height = item.localScale.y * endbc.size.y * loadedObj.transform.localScale.y; 
				kickingHeight = height;
                isAngularLine = 1;
			}
		}
        //通知修改高度的scale
        MessageInterface<MessageDef.OnOffground>.Dispatch(new MessageDef.OnOffground() { offground = ClosetScale.offGround });

        BoxCollider bc = loadedObj.GetComponent<BoxCollider>();
        // Only the first object under a name is recorded; an existing entry just has its offground
        // reset to 0.
        if (!CabinetData.CabinetObjsDic.ContainsKey(loadedObj.name))
        {
            CabinetInfo info = new CabinetInfo();
            info.origionID = this.name;                 //原始id
            info.bc_size = bc.size;                     //size
            info.bc_center = bc.center;                 //center
            info.layer = layer;
            info.isAutoFixed = true;
            info.thisObj = loadedObj;
            info.fixedScale = fixedScale;               //固定值
            info.placeMethod = int.Parse(place);       //施工方式 0内置
            info.offground = ClosetScale.offGround;    //落地高度
            info.pc = pc;
            info.web = web;
            info.ios = ios;
            info.android = android;
            info.wAdapt = wAdapt;
            info.dAdapt = dAdapt;
            info.hAdapt = hAdapt;
            info.xScale = loadedObj.transform.localScale.x;
            info.yScale = loadedObj.transform.localScale.y;
            info.zScale = loadedObj.transform.localScale.z;
            info.wMin = wMin;
            info.wMax = wMax;
            info.dMin = dMin;
            info.dMax = dMax;
            info.hMin = hMin;
            info.hMax = hMax;
            // AddAdvParameter reads kickingHeight and isAngularLine, so it has to run after the
            // diban-qian scan above.
            info.paraAttribute = AddAdvParameter(loadedObj.name);
            foreach (Transform item in loadedObj.transform)
            {
                int isn = item.GetInstanceID();
                info.oriChildScale.Add(isn, item.localScale);
            }
            CabinetData.CabinetObjsDic.Add(loadedObj.name, info);
        }
        else
        {
            CabinetData.CabinetObjsDic[loadedObj.name].offground = 0;
        }
    }
    /// <summary>
    /// 添加高级选项参数
    /// </summary>
    /// <param name="name">水柜名+CloneID</param>
    /// <returns></returns>
    private MessageDef.ParaAttr AddAdvParameter(string name)
    {
        // The name picks the parameter set, and the first matching substring wins. The first
        // branch takes the frame parameters from ClosetParameter. The second adds kickingHeight ×
        // 1000 (0.08 gives 80), the angular-line flag and a backplane value of 1. The third adds a
        // kicking height of 80 in the 50–200 range and an angular line of 1, but only when the
        // current selection is tagged ClosetFloor. Any other name returns an empty attribute set.
        MessageDef.ParaAttr attr = new MessageDef.ParaAttr();
		if (name.Contains("框架"))
        {
			attr = ClosetParameter.RefreshFrameParameter();
		}
		else if (name.Contains("单元柜"))
        {
			MessageDef.ParaName ksH = new MessageDef.ParaName();
			ksH.arg_value = System.Convert.ToInt32(kickingHeight * 1000);
			ksH.arg_IntervalValue = new Vector2();
			ksH.arg_parame = MessageDef.AdvParameters.KickingHeight;
			attr.attrDic.Add(MessageDef.AdvParameters.KickingHeight, ksH);

			MessageDef.ParaName ag = new MessageDef.ParaName();
			ag.arg_value = isAngularLine;
			ag.arg_IntervalValue = new Vector2();
			ag.arg_parame = MessageDef.AdvParameters.AngularLine;
			attr.attrDic.Add(MessageDef.AdvParameters.AngularLine, ag);
			
			MessageDef.ParaName bp = new MessageDef.ParaName();
			bp.arg_value = 1;
			bp.arg_IntervalValue = new Vector2();
			bp.arg_parame = MessageDef.AdvParameters.Backplane;
			attr.attrDic.Add(MessageDef.AdvParameters.Backplane, bp);
		}

		else if (name.Contains("开门") ||name.Contains("双门") || name.Contains("双开"))
        {
            // SelectionMgr.selectedObj has to be non-null here, or CompareTag throws.
            if (SelectionMgr.selectedObj.CompareTag("ClosetFloor"))
            {
			MessageDef.ParaName ksH = new MessageDef.ParaName();
			ksH.arg_value = 80;
			ksH.arg_IntervalValue = new Vector2(50, 200);
			ksH.arg_parame = MessageDef.AdvParameters.KickingHeight;
			attr.attrDic.Add(MessageDef.AdvParameters.KickingHeight, ksH);

			MessageDef.ParaName ag = new MessageDef.ParaName();
			ag.arg_value = 1;
			ag.arg_parame = MessageDef.AdvParameters.AngularLine;
			attr.attrDic.Add(MessageDef.AdvParameters.AngularLine, ag);
            }
		}
		return attr;
    }
    /// <summary>
    /// 设置默认现实高度
    /// </summary>
    /// <param name="layer"></param>
    private void SetDefaultOffground(int layer)
    {
        // Runs before the CabinetInfo is built, so info.offground and the OnOffground message
        // carry this value; layers without a case reset it to 0.
        if (layer == (int)Define.LayerMask.Ceil)
        {
            ClosetScale.offGround = 2000;
        }
        else if (layer == (int)Define.LayerMask.KitchenBox)
        {
            ClosetScale.offGround = 100;
        }
        else if (layer == (int)Define.LayerMask.Upper)
        {
            ClosetScale.offGround = 1700;
        }
        else
            ClosetScale.offGround = 0;
    }
    /// <summary>
    /// 设置落地类型标签
    /// </summary>
    /// <param name="layer"></param>
    private void SetCabinetTag(int layer)
    {
        // Layers without a case leave the object's tag unchanged.
        if (layer == (int)Define.LayerMask.Frame)
        {
            loadedObj.tag = "Frame";
        }
        else if (layer == (int)Define.LayerMask.Ground)
        {
            loadedObj.tag = "ClosetFloor";
        }
        else if (layer == (int)Define.LayerMask.Ceil)
        {
            loadedObj.tag = "ClosetCeil";
        }
        else if (layer == (int)Define.LayerMask.KitchenBox)
        {
            loadedObj.tag = "KitchenBox";
        }
        else if (layer == (int)Define.LayerMask.Upper)
        {
            loadedObj.tag = "KitchenCeil";
        }
        else if (layer == (int)Define.LayerMask.Connector)
        {
            loadedObj.tag = "GroupBoard";
        }
        else if (layer == (int)Define.LayerMask.TailorHole)
        {
            loadedObj.tag = "Door";
        }
        else if (layer == (int)Define.LayerMask.SidePillar)
        {
            loadedObj.tag = "Pillar";
        }
        else if (layer == (int)Define.LayerMask.VerticalLintel)
        {
            loadedObj.tag = "Lintel";
        }
    }


    void mInUI()
    {
        // Runs on every input update while a load is gated. Leaving the UI reopens the gate and
        // lets the load continue. Releasing the mouse while still over the UI also stops all
        // coroutines, which cancels the download.
        if(!ShareFunction.CursorOnGUI)
        {
            EnumList.yiGui = EnumList.YiGui.OPEN;
            InputEvt.updateEvt -= mInUI;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            EnumList.yiGui = EnumList.YiGui.OPEN;
            StopAllCoroutines();
            InputEvt.updateEvt -= mInUI;
        }
    }
}
