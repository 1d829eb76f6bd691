/*
 * Drives the hard-decoration mode of the house editor through static members only. A catalogue
 * pick arrives as a message, sets clickType and starts a texture download on SystemEvt.TexCorou.
 * The next left click in the scene then uses the downloaded textures to tile a surface, loft a
 * kicking, ceiling or decorating line, or place a medallion. Mouse-up opens tool and tips windows
 * for the hit surface, and property messages edit the UVs, scale or textures of surfaces
 * registered in MatsUtil. Initialize must run before pattern picks are heard, and SaveMatInfo and
 * RestoreMat write and read MatsUtil entries in one shared field order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LitJson;
using Alchemy;
using System.Collections;
using Zenrovik.EditPloy;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 硬装
/// </summary>
public class HouseDeco
{
    /// <summary>
    /// Textures of the last finished download. GetTextures and GetTexture replace the list and
    /// CleanBuff empties it. ClickOnObj and DecoratingLine wrap it in a new List for each
    /// MatInfoEx, so a later download does not change the list a placed material holds.
    /// </summary>
    private static List<Texture>
    textures = new List<Texture>(); //下载的贴图
    //存储 各种程序化平铺生成的贴图
    private static Texture tmpTex = null;
    /// <summary>
    /// Passed by ref to every FloorTiledMgr pattern call in CreareTileTex, so all patterns share
    /// this one image slot.
    /// </summary>
    private static Texture2D noBorderImage;
    /// <summary>
    /// Texture IDs of the current pick: either a pattern's fixed list from GetIDs or the single
    /// catalogue id. ClickOnObj copies them into mainTexIds, which is where SaveMatInfo reads them
    /// back.
    /// </summary>
    private static List<string> Ids = new List<string>();
    /// <summary>
    /// Pattern applied by the next ProgramTex click. Pattern-list picks set it from the message;
    /// seamless materials force WuFengZhiPu and plain floor tiles force ZhiPu.
    /// </summary>
    public static Enums.ProgramMapType texType = Enums.ProgramMapType.ZhiPu;
    /// <summary>
    /// Catalogue record of the last single-texture pick. GetProfile reads its package section for
    /// line profiles, and CleanBuff drops it.
    /// </summary>
    public static LitJson.JsonData json = null;
    /// <summary>
    /// Tile size built from the record's L and W, each divided by 1000. It falls back to 0.6 by 0.6
    /// when either value comes out zero.
    /// </summary>
    private static Vector2 size = new Vector2(0.6f, 0.6f);

    /// <summary>
    /// Decides what the next left click in the scene does. ClickOnObj switches on it, and most of
    /// its cases set it back to None after one use.
    /// </summary>
    public static Enums.LMClickType clickType = Enums.LMClickType.None;
    /// <summary>
    /// False while a download runs. ClickOnObj ignores every click until GetTextures or GetTexture
    /// sets it back.
    /// </summary>
    private static bool readyToClick = true;
    /// <summary>
    /// Object under the cursor when MatInfoCheck last showed its details. DestroyObj deletes it
    /// from the delete button.
    /// </summary>
    public static GameObject hitObj;
    /// <summary>
    /// Room index of each kicking-line click that found a room. It is appended before the line is
    /// built, so it also records rooms whose KickingLine call returned null.
    /// </summary>
    public static List<int> saveRoomIndex = new List<int>();

    #region 保存的JSON数据

    //业主平铺顶角线生成好的平面坐标数据
    public static List<string> djxPx = new List<string>(); //x
    /// <summary>
    /// CeilingLine appends the clicked point's x, y and z as strings to djxPx, djxPy and djxPz in
    /// that order. Each click adds one entry, even a click outside any room.
    /// </summary>
    public static List<string> djxPy = new List<string>(); //z
    public static List<string> djxPz = new List<string>(); //y
    /// <summary>
    /// GetProfile with index 1 appends each ceiling-line profile here as JSON text; nothing in this
    /// class clears these lists.
    /// </summary>
    public static List<string> djxjson = new List<string>(); //直接存储 解析后的 檐口线截面

    //业主平铺装饰线生成好的平面坐标数据
    public static List<string> zsxjson = new List<string>(); //直接存储 解析后的 装饰线截面
    /// <summary>
    /// DecoratingLine appends the hit normal's x, y and z here and the surface name to zsxName.
    /// Each click adds one entry, whether or not a line can be built.
    /// </summary>
    public static List<string> zsxPx = new List<string>();
    public static List<string> zsxPy = new List<string>();
    public static List<string> zsxPz = new List<string>();
    public static List<string> zsxName = new List<string>();
    #endregion

    /// <summary>
    /// Set by every pick handler and cleared at the start of CreateYingZhuangUI on each mouse-up
    /// over a non-tile surface.
    /// </summary>
    public static bool flag = false;
    public static bool selecFlag = false;

    /// <summary>
    /// Offset from the click point to a grabbed tile's position, recorded when ClickOnObj grabs a
    /// YZ_ceramicTile with no pick pending.
    /// </summary>
    public static Vector3 offset = new Vector3();
    public static bool aterialReplace = false;

    /// <summary>
    /// The payProject guard turns a repeat call into a no-op, so OnItemClick is subscribed only
    /// once per entry into the mode.
    /// </summary>
    public static void Initialize()
    {
        if (EnumList.payProject == EnumList.PayProjec.YingZhuang)
            return;
        EnumList.payProject = EnumList.PayProjec.YingZhuang;
        Debug.Log("初始化");
        // Pattern-list clicks reach OnItemClick only after this subscription; UnInitialize removes
        // it as its last step.
        MessageInterface<MessageDef.OnProgrammeType>.msgHandler += OnItemClick;
        UModelerEditor.Instance.Start();
    }

    /// <summary>
    /// Undoes Initialize: it resets the mode, ends the editor, closes the windows, clears the
    /// mode's tags and the last input action, and finally unsubscribes. A second call stops at the
    /// guard.
    /// </summary>
    public static void UnInitialize()
    {
        if (EnumList.payProject == EnumList.PayProjec.NONE)
            return;
        EnumList.payProject = EnumList.PayProjec.NONE;
        UModelerEditor.Instance.UnInitial();
        CloseUI();
        Debug.Log("注销");

        //清理标签
        Message_Deal.IsTagType(false, MainState.YingZhuang);
        InputEvt.lastAction = null;
        UModelerEditor.Instance.End();
        //直接 return，导致 无法注销
        MessageInterface<MessageDef.OnProgrammeType>.msgHandler -= OnItemClick;
    }

    private static void CloseUI()
    {
        CommInter.OnCloseWindow(PanelName.UIRegionalSetting, true);
        CommInter.OnCloseWindow(PanelName.UITools, true);
    }
    /// <summary>
    /// 程序化平铺事件 列表点击
    /// </summary>
    private static void OnItemClick(MessageDef.OnProgrammeType arg)
    {
        // Puts the next click into pattern tiling and swaps Ids for the pattern's fixed ID list,
        // which DownTex then downloads. Coroutines still running from an earlier pick are stopped
        // first.
        clickType = Enums.LMClickType.ProgramTex;
        flag = true;
        selecFlag = true;
        texType = arg.arg_type;
        Ids = new List<string>(GetIDs(texType));
        SystemEvt.TexCorou.StopAllCoroutines(); //有时因为多次点击而导致报错
        // tmpTex keeps the list thumbnail for later previews, and the same texture becomes the
        // cursor once the download ends.
        tmpTex = arg.arg_texrure;
        SystemEvt.TexCorou.StartCoroutine(DownTex(arg.arg_texrure));
    }

    /// <summary>
    /// Shows the wait cursor, downloads every ID in Ids through GetTextures, then turns the picked
    /// texture into the cursor. Clicks stay blocked from the start until GetTextures sets
    /// readyToClick again.
    /// </summary>
    private static IEnumerator DownTex(Texture2D tex)
    {
        readyToClick = false;
        CursorCtr.Apply(Enums.CursorStyle.Wait, 0f, 0f);
        yield return GetTextures(Ids);      //获取贴图
        CursorCtr.Apply(CommonUtils.ConvertPictures(tex), 0f, 0f);
        SystemEvt.TexCorou.StopAllCoroutines(); //下载贴图后停止继续下载
        yield return null;
    }
    /// <summary>
    /// Parses each ID to an int, so a non-numeric ID throws FormatException. It then pumps
    /// TexsData.GetTexturs step by step, waiting for the end of the frame between steps, and takes
    /// the enumerator's final Current as the texture array.
    /// </summary>
    private static IEnumerator GetTextures(List<string> picIDs)
    {
        int[] ids = new int[picIDs.Count];
        for (int i = 0; i < picIDs.Count; ++i)
        {
            ids[i] = int.Parse(picIDs[i]);
        }

        IEnumerator ie = TexsData.GetTexturs(ids);
        while (ie.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        textures.Clear();
        textures = new List<Texture>(ie.Current as Texture[]);
        // Clicks are accepted again only once textures holds the new set.
        readyToClick = true;

        yield return true;
    }
    /// <summary>
    /// 单贴图事件 檐口线 踢脚线 装饰线必须 瓷砖 砖quan/屏蔽波打线
    /// </summary>
    private static IEnumerator DownTexByUrl(JsonData json, Texture mouseTex, bool tile)
    {
        // Single-texture path for lines, tiles and medallions: the wait cursor shows while
        // GetTexture loads the record's img. A tile pick then clears the cursor because GetTexture
        // has built a tile object to place; other picks show the picked texture.
        readyToClick = false;
        tmpTex = mouseTex;
        CursorCtr.Apply(Enums.CursorStyle.Wait, 0f, 0f);
        yield return GetTexture(json, tile);
        if (tile)
        {
            CursorCtr.Apply((Texture2D)null, 0f, 0f);
        }
        else
        {
            CursorCtr.Apply(CommonUtils.ConvertPictures((Texture2D)mouseTex), 0f, 0f);
        }
        SystemEvt.TexCorou.StopAllCoroutines(); //下载贴图后停止继续下载
        yield return null;
    }
    /// <summary>
    /// Loads the one texture named by the record's img field and reads its size JSON into size.
    /// When tile is true it also builds a fresh drag tile of that size for Tile.
    /// </summary>
    private static IEnumerator GetTexture(JsonData json, bool tile)
    {
        IEnumerator ie = TexsData.GetTextur(json["img"].ToString());
        while (ie.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        textures.Clear();
        textures = new List<Texture>() { ie.Current as Texture };

        //方案 有的材质 尺寸超过初始贴图的数量级 分母变大
        JObject o2 = JsonConvert.DeserializeObject<JObject>(json["size"].ToString());
        // Only the keys L and W are used. Empty values are skipped and other keys are ignored, so
        // a missing key keeps 0.6. Example: {"L":"800","W":"400"} gives l 0.8 and w 0.4.
        IEnumerator<KeyValuePair<string, JToken>> kv = o2.GetEnumerator();
        float l = 600f / 1000f; float w = 600f / 1000f;
        while (kv.MoveNext())
        {
            if (kv.Current.Value.ToString().Length == 0)
                continue;
            if (kv.Current.Key == "L")
            {
                l = float.Parse(kv.Current.Value.ToString()) / 1000f;
                continue;
            }
            if (kv.Current.Key == "W")
            {
                w = float.Parse(kv.Current.Value.ToString()) / 1000f;
                continue;
            }
        }
        size = new Vector2(l, w);
        // A zero in either dimension resets both: L "0" with W "400" gives 0.6 by 0.6, not 0.6 by
        // 0.4.
        if (size.x == 0f || size.y == 0f)
        {
            size = new Vector2(0.6f, 0.6f);
        }

        #region  瓷砖正确写法
        if (tile)
        {
            // Tile.flag makes CreateTileUI swallow the next mouse-up, so placing this new tile
            // does not open the tile editor.
            Tile.flag = true;
            Tile.tileSize = size;
            // A drag tile from an earlier pick that was never placed is destroyed before the
            // replacement is built.
            if (Tile.dragObj)
            {
                Debug.Log("Destroy(Tile.dragObj)");
                GameObject.Destroy(Tile.dragObj);
            }
            // Quad corners run (0,0), (0,h), (w,h), (w,0). A 0.8 by 0.4 tile gives (0,0), (0,0.4),
            // (0.8,0.4), (0.8,0).
            var tileVerts = new Vector2[4] {
            new Vector2(0, 0), new Vector2(0, Tile.tileSize.y),
            Tile.tileSize, new Vector2(Tile.tileSize.x, 0)
        };
            // Tile.num is incremented after use, so each created tile gets a different Tile<n>
            // name.
            Tile.dragObj = Tile.CreateTileObj(tileVerts, textures[0], "Tile" + Tile.num++);
            Tile.firstTile = true; //直接贴图 第一次的标记
        }
        #endregion

        readyToClick = true;
        yield return true;
    }

    /// <summary>
    /// 会使用到檐口 装饰 踢脚
    /// </summary>
    public static void OnOnlyTexture(MessageDef.IsOnlyTexture arg)
    {
        // The record, thumbnail and id are stored before the switch because ClickOnObj, ShowInfo
        // and SaveMatInfo read them after the download. A category not listed below stores them,
        // starts no download and leaves clickType as it was.
        json = arg.arg_jsondata;
        tmpTex = arg.arg_texture;
        flag = true;
        selecFlag = true;
        Ids.Clear();
        Ids.Add(arg.arg_id);
        switch (arg.arg_Type)
        {
            case CommData.CateGoryType.crownMouldingID://顶角线
                clickType = Enums.LMClickType.dingjiaoxian;

                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                break;
            case CommData.CateGoryType.decorativeLineID://装饰线
                clickType = Enums.LMClickType.DecoratingLine;

                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                break;
            case CommData.CateGoryType.SkirtingLineID://踢脚线
                clickType = Enums.LMClickType.KickingLine;

                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                break;
            case CommData.CateGoryType.CeramicTileID://瓷砖
                // With the tile tool active the texture becomes a drag tile and clickType is left
                // unchanged. Otherwise the next click tiles a whole surface with ProgramTex, using
                // whatever texType was set last.
                if (Tile.Active)
                {
                    SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, true));
                }
                else    //业主平铺
                {
                    clickType = Enums.LMClickType.ProgramTex;
                    SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                }
                break;
        }
    }

    //私有通讯协议  最好走流程 所以绝大多数不会用到
    public static void OnTexItemClick(MessageDef.IsCommTexture arg)
    {
        //由UModeler 3d视角到 2d视角的切换， 这时要进行一次 点击
        flag = true;
        selecFlag = true;
        tmpTex = arg.arg_texture;
        json = arg.arg_jsondata;
        // Stops any download still running from an earlier pick, so it cannot finish after this
        // one.
        SystemEvt.TexCorou.StopAllCoroutines();

        Ids.Clear();
        Ids.Add(arg.arg_id);
        // CommIngType values with no case here only store the pick and leave clickType unchanged.
        switch (arg.arg_Type)
        {
            case CommIngType.yz_Carpet://地毯; 瓷砖缝
            case CommIngType.yz_Floor://地板
            case CommIngType.yz_wallpaper://墙纸
            case CommIngType.yz_WallCloth://墙布
            case CommIngType.cell_tuliao://涂料; 硅胶/玻璃胶
            case CommIngType.cell_youqi://腻子/石材胶
                // Seamless surfaces always tile as WuFengZhiPu. The thumbnail is put into textures
                // at once, and DownTex then replaces it with the download of arg_id.
                clickType = Enums.LMClickType.ProgramTex;
                texType = Enums.ProgramMapType.WuFengZhiPu;
                textures.Clear();
                textures.Add(arg.arg_texture);
                SystemEvt.TexCorou.StopAllCoroutines();
                SystemEvt.TexCorou.StartCoroutine(DownTex(arg.arg_texture as Texture2D));
                break;
            case CommIngType.yz_ceramicTile:    //瓷砖
            case CommIngType.yz_grindingKnife:  //马赛克
            case CommIngType.cell_koubian:      //砖缝; 扣边胶
                // A water-jet medallion picked while a surface's regions are edited is laid as a
                // medallion where the surface is clicked next.
                if (arg.arg_Type == CommIngType.yz_grindingKnife && EditRegion.curEditRg != null)
                {
                    SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                    clickType = Enums.LMClickType.GrindingKnife;
                }
                else if (Tile.Active)
                {
                    // With the tile tool on, the pick becomes a drag tile, as in OnOnlyTexture.
                    SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, true));
                }
                else
                {
                    //选择地面执行
                    SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                    clickType = Enums.LMClickType.ProgramTex;
                    texType = Enums.ProgramMapType.ZhiPu; //默认执行  平铺全部制品有用到
                }
                break;
            case CommIngType.yz_Bodaxian:       //波打线
                // Only the click mode is set; nothing is downloaded. ClickOnObj has no Bodaxian
                // case, so the next scene click does nothing with this pick.
                clickType = Enums.LMClickType.Bodaxian;
                Debug.Log("未处理");
                break;
            case CommIngType.yz_KickingLine://踢脚
                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                clickType = Enums.LMClickType.KickingLine;
                break;
            case CommIngType.yz_DecoratingLine://装饰线
                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                clickType = Enums.LMClickType.DecoratingLine;
                break;
            case CommIngType.cell_DecoratingLine://墙顶线 腰线
                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                // ClickOnObj treats cell_DecoratingLine as a no-op, so this pick only downloads
                // the texture.
                clickType = Enums.LMClickType.cell_DecoratingLine;
                break;
            case CommIngType.cell_dingjiaoxian://顶角线
                SystemEvt.TexCorou.StartCoroutine(DownTexByUrl(arg.arg_jsondata, arg.arg_texture, false));
                clickType = Enums.LMClickType.dingjiaoxian;
                break;
        }
    }

    /// <summary>
    /// 左键按下
    /// </summary>
    public static void _LeftMouseButtonDown()
    {
        // Clicks over the GUI and clicks in the YiGui and ChuGui modes are ignored.
        if (ShareFunction.CursorOnGUI ||
            EnumList.payProject == EnumList.PayProjec.YiGui || EnumList.payProject == EnumList.PayProjec.ChuGui)
            return;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The ray skips the three Jiaju layers. If those layers were 8, 9 and 10, the mask would
        // be the camera's culling mask with bits 0x700 cleared.
        int mask = Camera.main.cullingMask & ~(1 << LyMgr.L_Jiaju_wall | 1 << LyMgr.L_Jiaju_floor | 1 << LyMgr.L_Jiaju_roof);
        
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
        {
            ClickOnObj(hit);
            // After the click is handled, the hit object also gets the lighting material when
            // LightingBoxValueManager.setShader is on.
            if(LightingBoxValueManager.setShader)
                LightingBoxValueManager.SetModelMat(hit.collider.gameObject);
        }
        else if (Tile.Active)
        {
            // Clicking empty space with the tile tool releases both the drag tile and the selected
            // tile.
            Tile.dragObj = null;
            Tile.seltObj = null;
        }

        if (Tile.Active)
        {
            // Only the first click after a tile download starts padding with the new drag tile.
            // firstTile is cleared on every click with the tool on, so later clicks skip this.
            if (Tile.dragObj && Tile.firstTile)
            {
                Tile.StartPadding(Tile.dragObj);
                Tile.dragObj = null;
            }
            Tile.firstTile = false;
        }
    }
    /// <summary>
    /// 实时更新模型材质信息
    /// </summary>
    public static void MatInfoCheck()
    {
        // Shows the details of the material under the cursor, but only while no pick is pending;
        // EditPolyUtil handles are skipped.
        if (ShareFunction.CursorOnGUI)
            return;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, Camera.main.cullingMask))
        {
            if (!hit.collider.CompareTag("EditPolyUtil"))
            {
                if (clickType == Enums.LMClickType.None)
                {
                    // hitObj is cleared while ShowInfo opens its windows and set afterwards, so
                    // the delete button's DestroyObj removes this hit object.
                    hitObj = null;
                    ShowInfo(MatsUtil.TryGetMatInfo(hit));
                    hitObj = hit.collider.gameObject;
                }
            }
        }
    }
    /// <summary>
    /// Mouse-up opens tool windows for the hit surface. It does nothing over the GUI, while
    /// editable-poly elements are selected, while the camera animates, or outside the YingZhuang
    /// mode.
    /// </summary>
    public static void _LeftMouseButtonUp()
    {
        if (ShareFunction.CursorOnGUI || Zenrovik.EditPloy.EditPolyEx.SelectedElements.Count != 0 || Cam.InAnimation ||
            EnumList.payProject != EnumList.PayProjec.YingZhuang)
            return;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, Camera.main.cullingMask))
        {
            CreateYingZhuangUI(hit);
            // With the tile tool on, a selected tile is padded. Every release over a surface then
            // drops the drag tile and ends the current placement.
            if (Tile.Active)
            {
                CreateTileUI(hit.collider.gameObject);
                if (Tile.tileSeltObj)
                {
                    Tile.Padding();
                }
                Tile.dragObj = null;        //瓷砖是直接贴图
                Tile.firstTile = false;
                Tile.EndTilePading();
            }
        }
    }

    //escape
    public static void OnESC()
    {
        // Cancels any pending pick; with the tile tool on it also ends tile placement.
        CleanBuff();
        //构件缓存也 全部清理 保证平铺的体验效果流畅
        if (Tile.Active)
        {
            Tile.firstTile = false;
            Tile.EndTilePading();
            //是正常的 可以移除操作的体验
        }

        if (ShareFunction.CursorOnGUI)
            return;
    }

    /// <summary>
    /// Resets the pick state only when a pick is pending: it stops downloads, restores the cursor,
    /// re-enables clicks and drops the textures, ids and record.
    /// </summary>
    private static void CleanBuff()
    {
        if (clickType != Enums.LMClickType.None)
        {
            clickType = Enums.LMClickType.None;
            SystemEvt.TexCorou.StopAllCoroutines();
            CursorCtr.Apply((Texture2D)null, 0f, 0f);
            readyToClick = true;
            Ids.Clear();
            textures.Clear();
            json = null;    //屏蔽后楼梯没有颜色
        }
    }

    //创建ui
    private static void CreateYingZhuangUI(RaycastHit hit)
    {
        //避免与瓷砖缝冲突
        if (hit.collider.gameObject.layer == LyMgr.L_Tile)
            return;
        // flag is cleared before the branch, so in the else branch below only an open region edit
        // stops the tips strip.
        flag = false;
        PolygonInfo polyInfo = hit.collider.GetComponent<PolygonInfo>();
        // A surface with a PolygonInfo gets a tool window whose buttons are collected in d. Any
        // other surface only gets the tips strip, and only for the tags listed below.
        if (polyInfo)
        {
            Dictionary<ToolTypes, Action> d = new Dictionary<ToolTypes, Action>();
            // The orthographic view offers Tile.Boda and Tile.YaoXian when the tile tool is on,
            // otherwise a switch to 3D. The perspective view offers a 2D section view and
            // MaterialReplace.
            if (Camera.main.orthographic)//是否处于2D模式下 先排除编辑器模式的编辑多边形
            {
                if (Tile.Active)  //模式设定 避免假性操作
                {
                    d.Add(ToolTypes.Copy, delegate
                    {
                        Tile.Boda();    //波打线
                        CommInter.OnCloseWindow(PanelName.UITools, true);
                    });
                    d.Add(ToolTypes.Move, delegate
                    {
                        Tile.YaoXian();//腰线
                        CommInter.OnCloseWindow(PanelName.UITools, true);
                    });
                }
                else
                {
                    d.Add(ToolTypes.m_3d, delegate
                    {
                        UModelerEditor.Switch3D(Enums.ViewType.ThreeD);
                        CommInter.OnCloseWindow(PanelName.UITools, true);
                    });
                }
            }
            else
            {
                d.Add(ToolTypes.m_2d, delegate //只是表现层 3维体切面视角
                {
                    UModelerEditor.SwichView(polyInfo);
                    CommInter.OnCloseWindow(PanelName.UITools, true);
                });
                d.Add(ToolTypes.MaterialReplace, delegate
                {
                    SimplePolygon poly = new SimplePolygon(polyInfo);
                    poly.Invert(); //转变为贴图 2D 平面 墙转换平面
                    Tile.StartTile(poly);
                    CommInter.OnCloseWindow(PanelName.UITools, true);
                });
            }
            // Rotation and Cleans are offered only when MatsUtil holds material info for the hit.
            if (MatsUtil.TryGetMatInfo(hit) != null)    //非贴图平铺类
            {
                // Each press turns the mesh UVs a further 90 degrees about (0.5, 0.5). Example: uv
                // (1, 0.5) becomes offset (0.5, 0), rotates to (0, 0.5), and ends at (0.5, 1).
                d.Add(ToolTypes.Rotation, delegate      //uv贴图旋转
                {
                    List<Vector2> uv = new List<Vector2>(hit.collider.gameObject.GetComponent<MeshFilter>().mesh.uv);
                    // The angle is given in degrees and converted to radians for Mathf.Cos and
                    // Mathf.Sin.
                    float angle = 90 * Mathf.Deg2Rad;
                    for (int i = 0; i < uv.Count; i++)
                    {
                        Vector2 vec = uv[i] - new Vector2(0.5f, 0.5f);
                        vec = new Vector2(vec.x * Mathf.Cos(angle) - vec.y * Mathf.Sin(angle),
                            vec.x * Mathf.Sin(angle) + vec.y * Mathf.Cos(angle));
                        vec = vec + new Vector2(0.5f, 0.5f);
                        uv[i] = vec;
                    }
                    hit.collider.gameObject.GetComponent<MeshFilter>().mesh.SetUVs(0, uv);
                });
                // Cleans puts DHConfig.floorMat with floorTex back on FLOOR objects and
                // DHConfig.wallMat3D on WALL objects. Any other tag is left unchanged, and the
                // MatsUtil entry stays in both cases.
                d.Add(ToolTypes.Cleans, delegate
                {
                    string _tag = hit.collider.gameObject.tag;
                     MatInfoEx info =MatsUtil.TryGetMatInfo(hit);
                    switch (_tag)
                    {
                        case "FLOOR":
                            hit.collider.gameObject.GetComponent<MeshRenderer>().material = (Material)DHConfig.floorMat;
                            hit.collider.gameObject.GetComponent<MeshRenderer>().material.mainTexture = DHConfig.floorTex;
                            break;
                        case "WALL":
                            hit.collider.gameObject.GetComponent<MeshRenderer>().material =(Material) DHConfig.wallMat3D;
                            break;
                        default:
                            break;
                    }
                });
            }

            // The tips button opens the surface's edit/clear/help strip (UICommTips): its edit
            // splits the surface into regions.
            if (!Camera.main.orthographic && EditRegion.curEditRg == null)
            {
                d.Add(ToolTypes.Tips, delegate
                {
                    CommInter.OnCloseWindow(PanelName.UITools, true);
                    OpenTips(hit.collider.gameObject);
                });
            }
            // The tool window opens offset from the cursor by 100 pixels in x and 30 in y, applied
            // to Input.mousePosition before the conversion to UGUI space.
            CommInter.OnOpenWindow(PanelName.UITools, 
                new UIToolsData(d, ShareFunction.TurnToUGUI(Input.mousePosition + new Vector3(100f, 30f, 0f))),
                    true);
        }
        else
        {
            if (flag || EditRegion.curEditRg != null)
                return;

            // Only these tags get the tips strip; any other surface without a PolygonInfo opens no
            // window.
            switch (hit.collider.tag)
            {
                case "WALL":
                case "FLOOR":
                case "tile_cube":
                case "tile_floor":
                case "YZ_BoDa":
                case "YZ_ceramicTile":
                case "EditRegion_Edge":
                case "EditRegion_PL":
                case "roof"://生成屋顶材质
                    OpenTips(hit.collider.gameObject);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Opens the edit, clear and help strip at the cursor offset by (180, -40) in UGUI space, and
    /// binds each of its buttons to obj.
    /// </summary>
    private static void OpenTips(GameObject obj)
    {
        Vector2 p = (Vector2)ShareFunction.TurnToUGUI(Input.mousePosition);
        p += new Vector2(180f, -40f);
        CommInter.OnOpenWindow(PanelName.UICommTips, new UICommTipsData(p, null, null,
            //编辑
            delegate { EditeBtn(obj); },
            //清除
            delegate { ClearBtn(obj); },
            //帮助
            delegate { HelpBtn(obj); }),
            true);
    }
    /// <summary>
    /// 瓷砖属性变更
    /// </summary>
    public static void OnTilePropertyChange(MessageDef.OnEditorFloorTile arg)
    {
        // Works on the MatsUtil entry under material slot 0 for this object's name;
        // Bodaxian_WuJiao entries ignore these edits.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        if (info.YZ_Type == Enums.YZ_type.Bodaxian_WuJiao)
            return;

        // The new offset, angle and alignment are stored first, because the UVs below are rebuilt
        // from the stored values.
        info.matUVInfo.ofstX = arg.arg_x;
        info.matUVInfo.ofstY = arg.arg_y;
        info.matUVInfo.angle = arg.arg_angle;

        info.matUVInfo.aliType = arg.arg_alignMent; //调等级时不回调

        // Walls are flattened first: the polygon is centred, turned so its normal points up, then
        // turned so its first edge points along +Z. That gives a flat outline whose bounds
        // T_BuildUV can map.
        if (arg.arg_obj.CompareTag("WALL"))
        {
            PolygonInfo polyInfo = arg.arg_obj.GetComponent<PolygonInfo>();
            Quaternion g1 = Quaternion.FromToRotation(polyInfo.polyNormal, Vector3.up);
            List<Vector3> path = new List<Vector3>(polyInfo.polygon);
            Vector3 centre = AnalyticGeometry3D.CalcCenter(path.ToArray());
            for (int i = 0; i < path.Count; i++)
            {
                path[i] = path[i] - centre;
            }
            for (int i = 0; i < path.Count; i++)
            {
                path[i] = g1 * path[i];
            }
            Quaternion g2;
            // FromToRotation has no unique axis for opposite vectors, so an edge pointing exactly
            // along -Z uses the fixed 180-degree turn about Y, quaternion (0, 1, 0, 0).
            if ((path[1] - path[0]).normalized == -Vector3.forward)
            {
                g2 = new Quaternion(0, 1, 0, 0);
            }
            else
            {
                g2 = Quaternion.FromToRotation(path[1] - path[0], Vector3.forward);
            }
            for (int i = 0; i < path.Count; i++)
            {
                path[i] = g2 * path[i];
            }
            // The temporary mesh carries only vertices, so RecalculateBounds can give T_BuildUV
            // the flattened extent. Offsets are passed divided by 1000: an ofstX of 250 becomes
            // 0.25.
            Mesh t_mesh = new Mesh() { vertices = path.ToArray() };
            t_mesh.RecalculateBounds();
            arg.arg_obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUV(t_mesh, new Vector2(info.matUVInfo.width, info.matUVInfo.height),
                new Vector2(info.matUVInfo.ofstX / 1000f, info.matUVInfo.ofstY / 1000f), info.matUVInfo.angle, info.matUVInfo.aliType, false);
        }
        else
        {
            //贴图横向偏移
            arg.arg_obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUV(arg.arg_obj.GetComponent<MeshFilter>().mesh, new Vector2(info.matUVInfo.width, info.matUVInfo.height),
                new Vector2(info.matUVInfo.ofstX / 1000f, info.matUVInfo.ofstY / 1000f), info.matUVInfo.angle, info.matUVInfo.aliType, false);
        }
    }
    /// <summary>
    /// 瓷砖 移铺
    /// </summary>
    public static void OnTilePropertyMaterialMoveChange(MessageDef.OnEditorYiZhuangTile arg)
    {
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        // arg_Smesh is the edited mesh itself (MeshFilter.mesh hands out one copy), so the UVs are
        // shifted by the change from the offset stored before.
        float oldX = info.matUVInfo.ofstX, oldY = info.matUVInfo.ofstY;
        info.matUVInfo.ofstX = arg.arg_x;
        info.matUVInfo.ofstY = arg.arg_y;

        Vector2[] smshUvs = arg.arg_Smesh.uv;
        Mesh t_mesh = arg.arg_obj.GetComponent<MeshFilter>().mesh;
        MeshRenderer t_meshRender = arg.arg_obj.GetComponent<MeshRenderer>();
        Vector2[] uvs = t_mesh.uv;
        Vector2[] newUvs = new Vector2[uvs.Length];
        //	1、Slider横向偏移
        if (arg.arg_x != 0 || arg.arg_y != 0)
        {
            // Each UV is shifted by the change in offset divided by 2000. Example: ofstX going
            // from 100 to 300 moves every u by 0.1.
            for (int j = 0; j < newUvs.Length; j++)
            {
                //	X方向的偏移 
                newUvs[j] = new Vector2(uvs[j].x + (info.matUVInfo.ofstX - oldX) / 2000, uvs[j].y + (info.matUVInfo.ofstY - oldY) / 2000);
            }
            t_mesh.uv = newUvs;
        }
        else
        {

            // Both offsets are zero at this point, so both branches run. The second writes last
            // and takes the stored offset off again.
            if (arg.arg_x == 0)
            {
                for (int j = 0; j < newUvs.Length; j++)
                {
                    //	X方向的偏移 
                    newUvs[j] = new Vector2(smshUvs[j].x, uvs[j].y + info.matUVInfo.ofstY / 2000);
                }
                t_mesh.uv = newUvs;
            }
            if (arg.arg_y == 0)
            {
                for (int j = 0; j < newUvs.Length; j++)
                {
                    //	X方向的偏移 
                    newUvs[j] = new Vector2(uvs[j].x - oldX / 2000, uvs[j].y - oldY / 2000);

                }
                t_mesh.uv = newUvs;
            }
        }
    }

    /// <summary>
    /// 瓷砖 旋转
    /// </summary>
    public static void OnTilePropertyMaterialRotateChange(MessageDef.OnEditorYiZhuangTile arg)
    {
        // Stores the angle, then either restores the source mesh's UVs (angle 0) or rotates the
        // current UVs about (0.5, 0.5). Successive non-zero angles therefore stack on one another.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        info.matUVInfo.angle = arg.arg_angle;
        Mesh t_mesh = arg.arg_obj.GetComponent<MeshFilter>().mesh;
        List<Vector2> uv = new List<Vector2>(t_mesh.uv);
        //	第一：解决不旋转时 还原
        if(info.matUVInfo.angle == 0)
        {
            // The loop copies each UV unchanged, so angle 0 gives exactly arg_Smesh's UVs.
            List<Vector2> tt1 = new List<Vector2>(arg.arg_Smesh.uv);
            for (int i = 0; i < tt1.Count; ++i)
            {
                tt1[i] = new Vector2(tt1[i].x, tt1[i].y);
            }
            t_mesh.SetUVs(0, tt1);
        }
        else
        {
            // Example at 180 degrees: uv (0.2, 0.5) becomes offset (-0.3, 0), turns to (0.3, 0),
            // and ends at (0.8, 0.5).
            for (int i = 0; i < uv.Count; i++)
            {
                Vector2 vec = uv[i] - new Vector2(0.5f, 0.5f);
                // The angle is in degrees and is converted to radians for Mathf.Cos and Mathf.Sin.
                float rad = info.matUVInfo.angle * Mathf.Deg2Rad;
                vec = new Vector2(vec.x * Mathf.Cos(rad) - vec.y * Mathf.Sin(rad),
                    vec.x * Mathf.Sin(rad) + vec.y * Mathf.Cos(rad));
                vec = vec + new Vector2(0.5f, 0.5f);
                uv[i] = vec;
            }
            t_mesh.SetUVs(0, uv);
        }
    }

    /// <summary>
    /// 瓷砖 尺寸更改
    /// </summary>
    public static void OnTilePropertyMaterialWideAndHighChange(MessageDef.OnEditorYiZhuangTile arg)
    {
        // Stores the new size, then compares the texture's pixel size with arg_Swidth and
        // arg_Shigh. When they match, the UVs are written back unchanged; otherwise each
        // coordinate is scaled by the texture size over the new size.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        // The texture size is read from the tile object being edited.
        int modleW =arg.arg_obj.GetComponent<MeshRenderer>().material.mainTexture.width;
        int modleH =arg.arg_obj.GetComponent<MeshRenderer>().material.mainTexture.height;
        Mesh t_mesh = arg.arg_obj.GetComponent<MeshFilter>().mesh;
        info.matUVInfo.height = arg.arg_high;
        info.matUVInfo.width = arg.arg_width;
        Mesh t_meh = arg.arg_obj.GetComponent<MeshFilter>().mesh;
        Texture tex= arg.arg_obj.GetComponent<MeshRenderer>().material.mainTexture;
        Vector2[] uvs = t_meh.uv;
        Vector2[] newUvs = new Vector2[uvs.Length];
        if (modleW == arg.arg_Swidth && modleH == arg.arg_Shigh)
        {
            t_meh.uv = t_mesh.uv;
        }
        else
        {
            // Example: a 512-pixel-wide texture with a width of 256 doubles every u, and a
            // matching height ratio scales v the same way.
            for (int j = 0; j < newUvs.Length; j++)
            {
                newUvs[j] = new Vector2(uvs[j].x * (tex.width / info.matUVInfo.width), uvs[j].y * (tex.height / info.matUVInfo.height));
            }
            t_meh.uv = newUvs;
        }
    }

    /// <summary>
    /// 瓷砖 缩放
    /// </summary>
    public static void OnTilePropertyScaleChange(MessageDef.OnEditorYiZhuangModel arg)
    {
        // Scale values are tenths taken off 1: Scale_x 2 gives an X scale of 0.8, and 10 gives 0.
        // The Y scale always stays 1.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        info.Scale_x = arg.arg_Scale_x;
        info.Scale_y = arg.arg_Scale_y;
        //缩放
        info.obj.transform.localScale = new Vector3(1 - info.Scale_x / 10, 1, 1 - info.Scale_y / 10);
    }
    /// <summary>
    /// 瓷砖缝宽度
    /// </summary>
    public static void OnWidthChange(MessageDef.OnEditorWidthTile arg)
    {
        // Bodaxian_WuJiao entries ignore the joint width; all others store it and rebuild their
        // material through MatsUtil.SetMat.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        if (info.YZ_Type == Enums.YZ_type.Bodaxian_WuJiao)
            return;

        info.matUVInfo.lineWidth = arg.arg_width;
        Debug.Log(info.matUVInfo.lineWidth);
        MatsUtil.SetMat(info, null, null);
    }

    //材质球被更换
    public static void OnTexChangge(MessageDef.OnReMaterial arg)
    {
        // Replaces the entry's texture list. Bodaxian_WuJiao objects get texs[0] on every material
        // slot directly, and all others are rebuilt by MatsUtil.SetMat.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        info.texs = arg.arg_texture;

        if (info.YZ_Type == Enums.YZ_type.Bodaxian_WuJiao)
        {
            //注意本文件的平铺逻辑 只有从本文件经过的才会改变原有的平铺 
            Material[] materials = info.obj.GetComponent<MeshRenderer>().materials;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].mainTexture = info.texs[0];
            }
        }
        else
        {
            //此imgID 与服务器的不通用
            MatsUtil.SetMat(info, null, null);
        }
    }

    //材质替换了
    public static void OnTexChangge(MessageDef.OnNotifyMatModif arg)
    {
        // Same steps as the OnReMaterial overload, with the single notified texture wrapped in a
        // new list.
        MatInfoEx info = MatsUtil.Get(arg.arg_obj.name, 0);
        info.texs = new List<Texture>() { arg.arg_texture };

        if (info.YZ_Type == Enums.YZ_type.Bodaxian_WuJiao)
        {
            //注意本文件的平铺逻辑 只有从本文件经过的才会改变原有的平铺 
            Material[] materials = info.obj.GetComponent<MeshRenderer>().materials;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].mainTexture = info.texs[0];
            }
        }
        else
        {
            //此imgID 与服务器的不通用
            MatsUtil.SetMat(info, null, null);
        }
    }
    //编辑 ui功能
    private static void EditeBtn(GameObject obj)
    {
        // Only in the YingZhuang mode is the object split into an EditRegion. When one is made,
        // the editor's done button is bound to OnEndEditeBtn for that region.
        CommInter.OnCloseWindow(PanelName.UIRegionalSetting, true);

        if (EnumList.payProject == EnumList.PayProjec.YingZhuang)
        {
            EditRegion _region = EditRegion.EditeRegion(obj);
            if (_region != null)
            {
                CommonUtils.SetEditorButton(true, delegate { OnEndEditeBtn(_region); });
            }
        }
    }
    /// <summary>
    /// Undoes decoration on obj according to its tag. Placed items are destroyed, region pieces get
    /// their original texture back, and walls and floors return to origTex. Both restoring cases
    /// reset the UV size to 1 and drop the MatsUtil entry.
    /// </summary>
    private static void ClearBtn(GameObject obj)
    {
        CommInter.OnCloseWindow(PanelName.UIRegionalSetting, true);

        switch (obj.tag)
        {
            case "tile_cube":
            case "tile_floor":
            case "PinHua":
            case "YZ_DecoratingLine":
            case "YZ_ceramicTile":
            case "YZ_KickingLine":
            case "YZ_BoDa":
                GameObject.Destroy(obj);
                break;
            case "EditRegion_Edge":
            case "EditRegion_PL":
                MatInfoEx info1 = MatsUtil.Get(obj.name, 0);
                if (info1 != null)
                {
                    info1.MainTex = info1.origTex; //恢复原始的 记录
                    obj.GetComponent<MeshRenderer>().material.mainTexture = info1.MainTex;
                    info1.matUVInfo.width = 1.0f;
                    info1.matUVInfo.height = 1.0f;
                    obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUVW(obj.GetComponent<MeshFilter>().mesh, 1.0f, 1.0f, 1.0f);
                    MatsUtil.Remove(obj.name, 0);
                }
                else
                {
                    Debug.Log("none info");
                }
                break;
            case "WALL":
            case "FLOOR":
                MatInfoEx info2 = MatsUtil.Get(obj.name, 0);
                if (info2 != null)
                {
                    if (info2.origTex)
                        info2.MainTex = info2.origTex;
                    obj.GetComponent<MeshRenderer>().material.mainTexture = info2.origTex;
                    info2.matUVInfo.width = 1.0f;
                    info2.matUVInfo.height = 1.0f;
                    obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUVW(obj.GetComponent<MeshFilter>().mesh, 1.0f, 1.0f, 1.0f);
                    MatsUtil.Remove(obj.name, 0);
                }
                else
                {
                    Debug.Log("none info");
                }
                break;
        }
    }
    private static void HelpBtn(GameObject obj)
    {
        Debug.Log("帮助");
    }

    /// <summary>
    /// Finishes the region edit and returns the view to 3D; a null region does nothing.
    /// </summary>
    public static void OnEndEditeBtn(EditRegion _region)
    {
        if (_region == null)
            return;
        _region.OnDoneEditeBtn();
        Mess.OnViewState(Enums.ViewType.ThreeD);
    }
    /// <summary>
    /// 创建平铺按钮
    /// </summary>
    private static void CreateTileUI(GameObject obj)
    {
        // Consumes the one-shot Tile.flag set by GetTexture and opens nothing on that release.
        if (Tile.flag)
        {
            Tile.flag = false;
            return;
        }

        if (obj.CompareTag("YZ_ceramicTile"))
        {
            Vector2 p = (Vector2)ShareFunction.TurnToUGUI(Input.mousePosition);
            p += new Vector2(80, 40);
            CommInter.OnOpenWindow(PanelName.UICommEditor, new UICommEditorData(
                EditorType.tile, 
                p,
                //缩放
                delegate { },//由UICommScale在勾选缩放时 处理
                //移动
                delegate
                {
                    // Move hands the tile back to Tile as the drag object and closes the editor.
                    Tile.dragObj = obj;
                    CommInter.OnCloseWindow(PanelName.UICommEditor, false);
                },
                //拷贝
                delegate
                {
                    // Copy clones the tile under a new Tile<n> name and adds it to the region
                    // being edited. It marks the clone as a first tile, so the next click starts
                    // padding with it.
                    GameObject newObj = GameObject.Instantiate(obj);
                    newObj.name = "Tile" + Tile.num++;
                    EditRegion.curEditRg.AddObj(newObj);
                    Tile.dragObj = newObj;
                    Tile.firstTile = true;
                    CommInter.OnCloseWindow(PanelName.UICommEditor, false);
                },
                //清除
                delegate
                {
                    ClearBtn(obj);
                    CommInter.OnCloseWindow(PanelName.UICommEditor, false);
                },
                null), 
                    true);
        }
    }
    /// <summary>
    /// 点击场景中的物体
    /// </summary>
    private static void ClickOnObj(RaycastHit hit)
    {
        // Clicks during a download, and clicks on the earth object, are ignored.
        if (!readyToClick || hit.collider.CompareTag("earth"))//点击到Earth不做任何操作
            return;
        GameObject obj = hit.collider.gameObject;

        MatInfoEx info;
        switch (clickType)
        {
            case Enums.LMClickType.ProgramTex: //表面平铺
                // The entry takes copies of textures and Ids, so later picks do not change it. It
                // also keeps the surface's original texture from any earlier entry, so ClearBtn
                // and Clear can put it back; EditPolyUtil objects get no original.
                info = new MatInfoEx(new List<Texture>(textures),
                    obj, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp);
                if (!obj.CompareTag("EditPolyUtil"))
                    info.origTex = MatsUtil.Get(hit.collider.name, 0)?.origTex;
                info.matUVInfo.mainTexIds = new List<string>(Ids);
                info.matUVInfo.programMapType = texType;
                // height takes size.x, which comes from the record's L, and width takes size.y,
                // from W. With L 800 and W 400 that is height 0.8 and width 0.4.
                info.matUVInfo.height = size.x; //换算为 了物理尺寸
                info.matUVInfo.width = size.y;
                if (MatsUtil.SetMat(info, null, null) == null)
                {
                    CommonUtils.SetTips(true, "暂未实现此拼法");
                }
                // Holding left Ctrl keeps the pick active, so several surfaces can be tiled in a
                // row.
                if (!Input.GetKey(KeyCode.LeftControl))
                {
                    CursorCtr.Apply((Texture2D)null, 0f, 0f);
                    clickType = Enums.LMClickType.None;
                }
                break;
            case Enums.LMClickType.KickingLine://踢脚线
                // A kicking line starts from a floor click. Decorating lines, tile_cube objects
                // and walls cancel the pick with a tip.
                if (hit.collider.CompareTag("YZ_DecoratingLine") || hit.collider.name.Contains("tile_cube") || hit.collider.CompareTag("WALL"))
                {
                    CommonUtils.SetTips(true, "请选择地面");
                    CursorCtr.Apply((Texture2D)null, 0f, 0f);
                    clickType = Enums.LMClickType.None;
                    return;
                }
                // A click outside every room shows a tip but keeps the pick active, so the user
                // can click again.
                int roomIndex = -1;
                roomIndex = DrawHouseUnit.unique.CheckWhichRoomIn(hit.point);
                if (roomIndex == -1)
                {
                    CommonUtils.SetTips(true, "请点击房间内区域" + hit.point);
                    return;
                }

                // The line is built with textures[0] only.
                GameObject go = KickingLine(textures[0], roomIndex);
                saveRoomIndex.Add(roomIndex);
                if (go == null)
                {
                    return;
                }
                go.transform.SetParent(obj.transform);
                info = new MatInfoEx(new List<Texture>(textures), go, Enums.YZ_type.KickingLine, Enums.AlignmentType.LeftUp);
                // The line is named KickingLine_<room>, so a second line in the same room finds
                // the first one's entry, destroys that object and takes over the name. Each room
                // keeps one kicking line.
                MatInfoEx info3 = MatsUtil.Get(go.name, 0);
                if (info3 != null)
                {
                    GameObject.DestroyImmediate(info3.obj);
                    MatsUtil.Remove(go.name, 0);
                }
                info.matUVInfo.mainTexIds = new List<string>(Ids);
                MatsUtil.Add(go.name, 0, info);     //直接添加 并不替换

                CursorCtr.Apply((Texture2D)null, 0f, 0f);
                clickType = Enums.LMClickType.None;
                break;
            case Enums.LMClickType.DecoratingLine://装饰线
                // Index 2 also appends the package JSON to zsxjson. DecoratingLine builds the line
                // and ends the pick itself.
                Vector2[] profile = GetProfile(json, 2);
                DecoratingLine(obj, hit.normal, profile);
                break;
            case Enums.LMClickType.GrindingKnife:
                // The medallion is created at the hit point from the downloaded texture and the
                // record's size.
                PinHuaMgr.Create(hit.point, textures[0] as Texture2D, size);
                CursorCtr.Apply((Texture2D)null, 0f, 0f);
                clickType = Enums.LMClickType.None;
                break;
            case Enums.LMClickType.cell_DecoratingLine:     //ui界面选择地面后点击了 地面 不会生成任何的物体
                break;
            case Enums.LMClickType.dingjiaoxian:
                // Without a record there is no profile, so the click is ignored and the pick stays
                // active.
                if (json == null)
                    return;
                Vector2[] profile1 = GetProfile(json, 1);
                // CeilingLine finds the room from the hit point; a click outside any room shows a
                // tip and keeps the pick.
                GameObject go1 = CeilingLine(hit.point, profile1);
                if (go1 == null)
                {
                    return;
                }
                go1.transform.SetParent(obj.transform);
                // Ceiling lines are registered as KickingLine, so ShowInfo opens them through that
                // case. A new line whose name matches an earlier one destroys and replaces it.
                info = new MatInfoEx(new List<Texture>(textures), go1, Enums.YZ_type.KickingLine, Enums.AlignmentType.LeftUp);
                MatInfoEx info1 = MatsUtil.Get(go1.name, 0);
                if (info1 != null)
                {
                    GameObject.DestroyImmediate(info1.obj);
                    MatsUtil.Remove(go1.name, 0);
                }
                MatsUtil.Add(go1.name, 0, info);//直接添加并不替换

                CursorCtr.Apply((Texture2D)null, 0f, 0f);
                clickType = Enums.LMClickType.None;

                break;
            case Enums.LMClickType.None:
                // With no pick pending, pressing on a tile grabs it for moving and records the
                // grab offset. Pressing anywhere else releases any grabbed tile.
                if (obj.CompareTag("YZ_ceramicTile"))//拖拽平铺
                {
                    offset = obj.transform.position - hit.point;
                    Tile.dragObj = obj;
                    Tile.seltObj = obj; //只有移铺的操作 才会进行赋值
                }
                else
                {
                    Tile.dragObj = null;
                    Tile.seltObj = null;
                }
                break;
        }
    }
    /// <summary>
    /// 资源属性刻画
    /// </summary>
    private static void ShowInfo(MatInfoEx info)
    {
        if(info == null)
            return;//打开ui之后一般都不会经过这里 玩家有左键输入

        info.profileTex = tmpTex; //装饰线 踢脚线的预览贴图
        // Line objects arm the delete button and open the section window with a matching
        // CommIngType; kicking-line entries open with yz_DecoratingLine. Other surfaces open
        // wallpaper or tile settings.
        switch (info.YZ_Type)
        {
            case Enums.YZ_type.DecoratingLine:
                OpenDeleteUI();
                CommInter.OnOpenWindow(PanelName.UILineSection,
                    new UILineSectionData(info, CommIngType.cell_DecoratingLine, info.obj), true);
                break;
            case Enums.YZ_type.KickingLine:
                OpenDeleteUI();
                CommInter.OnOpenWindow(PanelName.UILineSection,
                    new UILineSectionData(info, CommIngType.yz_DecoratingLine, info.obj),
                        true);
                break;
            case Enums.YZ_type.DingJiaoXian:
                OpenDeleteUI();
                CommInter.OnOpenWindow(
                    PanelName.UILineSection,
                        new UILineSectionData(info, CommIngType.cell_dingjiaoxian, info.obj),
                            true);
                break;
            default:
                // A wall papered seamlessly (wallpaper, wall cloth, paint) opens the wallpaper's
                // attributes; tiled surfaces open the tile settings.
                if (info.obj.CompareTag("WALL") && info.matUVInfo.programMapType == Enums.ProgramMapType.WuFengZhiPu)
                {
                    ModelAttribute_WallPaper.GetAttributevalue(info, info.MainTex);
                    break;
                }
                CommInter.OnOpenWindow(PanelName.UIRegionalSetting,
                    new UIRegionalSettingData(info),
                        true);
                break;

        }
    }
    /// <summary>
    /// 开启删除图标
    /// </summary>
    private static void OpenDeleteUI()
    {
        // The delete button calls DestroyObj, which closes the section window and removes hitObj.
        CommonUtils.SetDel(true, DestroyObj, EnumList.IsDel.yingzhuan_del);
    }
    /// <summary>
    /// 删除物体
    /// </summary>
    private static void DestroyObj()
    {
        CloseProUI();
        GameObject.Destroy(hitObj);
    }
    private static void CloseProUI()
    {
        CommInter.OnCloseWindow(PanelName.UILineSection, true);
        CommonUtils.SetDel(false, null, EnumList.IsDel.none);
    }



    /// <summary>
    /// 恢复界面 或者批量平铺也会用到
    /// </summary>
    public static Texture CreareTileTex(MatInfoEx info)
    {
        // Each case trims info.texs to the first N textures the pattern needs and passes them to
        // FloorTiledMgr, together with the shared noBorderImage and the joint width truncated to
        // int (2.9 becomes 2). info.texs must hold at least N textures, or the index throws. Types
        // with no case return texs[0], or null for an empty list.
        switch (info.matUVInfo.programMapType)
        {
            #region 1种
            // Seamless tiling needs no generated image, so the single texture is returned as it
            // is.
            case Enums.ProgramMapType.WuFengZhiPu:
                info.texs = new List<Texture>() { info.texs[0] };
                return info.texs[0];
            case Enums.ProgramMapType.JiaoCuoPu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanJiaoPu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.SanJiaoPu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanLiuJiuPu:
                info.texs = new List<Texture>() { info.texs[0] };
                return FloorTiledMgr.SanLiuJiuPu((Texture2D)info.texs[0], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanJiaoPu_2:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.SanJiaoPu_2((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JianGePu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JianGePu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.ZhiPu:
                info.texs = new List<Texture>() { info.texs[0] };
                return FloorTiledMgr.ZhiPu((Texture2D)info.texs[0], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.FengChePu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.FengChePu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.XuanFengPu:
                info.texs = new List<Texture>() { info.texs[0] };
                return FloorTiledMgr.XuanFengPu((Texture2D)info.texs[0], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan://大砖前小砖
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);

            #endregion
            #region 2种 图纸自带顺序
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_201:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_201((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_202:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_202((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 3种
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_301:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_301((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_302:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_302((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_303:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_303((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.GongZiPu:
                info.texs = new List<Texture>() { info.texs[0] };
                return FloorTiledMgr.GongZiPu((Texture2D)info.texs[0], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.CuoWeiPu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.CuoWeiPu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.BianZhiPu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.BianZhiPu((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.LiTiPu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.LiTiPu((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanWeiYiTi:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.SanWeiYiTi((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_304:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.DaZhuanQianXiaoZhuan_304((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.XingGuangCuiCan:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.XingGuangCuiCan((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.FengChePu_2:
                //1  2边  大砖 小砖      1  3斜边  小砖 大砖
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.FengChePu_2((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.pxcw_2_1:
                //行与行之间产生位置偏移地平铺 
                //半砖错位/1/2错位
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.PingXingCuoWei21((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.jingzipu_2_1:
                //京字铺 产品-- 2  1
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JingZiPu21((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.jjxy:
                //交错相依
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JinJinXiangYi((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 4种
            case Enums.ProgramMapType.LiuJiaoPu:
                //六边铺
                info.texs = new List<Texture>() { info.texs[0] };
                return FloorTiledMgr.LiuBianPu((Texture2D)info.texs[0], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.pingxingpu_1_1:
                //1  1 朝向菱形视觉凸显 
                //合二为一成多中心 铺贴形式    //带中心点的铺法
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.PingXingPu1((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.tizipu_3:
                //3  1 预览都有了  斜边有大砖，有小砖
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.TiZiPu3((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.PingXingPu41111:
                //四边 平行铺
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3] };
                return FloorTiledMgr.PingXingPu41111((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu282:
                //图中图 两边占比大一点的交错铺法
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu282((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu3222:
                //每行分别铺 交错铺
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.JiaoCuoPu3222((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.yugupin:
                //鱼骨拼铺法 产品
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.YuGuPin((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.fengchepu_3_1:
                // Needs five textures. GetIDs has no case for this type, so a pattern-list pick
                // downloads its seven default IDs.
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3], info.texs[4] };
                return FloorTiledMgr.FengChePu31((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], (Texture2D)info.texs[4],
                    info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.fengchepu_3_2:
                // Reads seven textures, exactly the length of GetIDs' default list.
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3], info.texs[4], info.texs[5], info.texs[6] };
                return FloorTiledMgr.FengChePu32((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], (Texture2D)info.texs[4],
                    (Texture2D)info.texs[5], (Texture2D)info.texs[6],
                        info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion

            #region 2种 图纸自带顺序
            case Enums.ProgramMapType.fengchepu_3:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.FengChePu3((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.fengchepu_4:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                //四象限图像不需要偏移
                return FloorTiledMgr.FengChePu4((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.fengchepu_7:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                //扩张平移 按比例来偏移 大小砖搭配 
                return FloorTiledMgr.FengChePu7((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.fengchepu_8:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3] };
                //扩张平移 按比例来偏移 大小砖搭配 
                return FloorTiledMgr.FengChePu8
                    ((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 魔方铺系列
            case Enums.ProgramMapType.MoFang211:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.MoFangPu211((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang241:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.MoFangPu241((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang246:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.MoFangPu246((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang253:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.MoFangPu253((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang3184:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.MoFangPu3184((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang38122:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.MoFangPu38122((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang3984:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.MoFangPu3984((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion

            #region 系列 双拼工字铺 横竖拼
            case Enums.ProgramMapType.spgzp_1:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.ShuangPinGongZi1((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.spgzp_2:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.ShuangPinGongZi2((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 横竖拼系列
            case Enums.ProgramMapType.hsp_1:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.HengShuPin1((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.tizipu_2:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.TiZiPu2((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.TiZiPu4:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.TiZiPu4((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.TiZiPu5:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.TiZiPu5((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.TiZiPu7:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.TiZiPu7((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.TiZiPu8:
                //三大一小
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3] };
                return FloorTiledMgr.TiZiPu8((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu211:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu211((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu222:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu222((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu242:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu242((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.JiaoCuoPu281:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.JiaoCuoPu281((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.jinzipu:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.JingZiPu31((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 横竖拼系列
            case Enums.ProgramMapType.hsp_2:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3] };
                return FloorTiledMgr.HengShuPu25((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.hsp_3:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.HengShuPu32((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.hsp_4:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.HengShuPu43((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanWeiYiTi_2:
                //品牌改名 右斜光(非行)
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.SanWeiYiTi2((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 魔方iD
            case Enums.ProgramMapType.pingxingpu_7_1:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1],
            info.texs[2], info.texs[3], info.texs[4], info.texs[5], info.texs[6] };
                return FloorTiledMgr.PingXing71((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3],
                    (Texture2D)info.texs[4], (Texture2D)info.texs[5], (Texture2D)info.texs[6],
                    info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.SanJiaoXingPuFa3:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.SanJiaoXingPuFa3((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 方向性铺法
            case Enums.ProgramMapType.FengChePuQianXiaoZhuan304:
                //rgb
                //与3/4型风车铺法组合45度丛横拼扩张平移 图纸自带顺序
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.FengCheQianXiaoZhuan3448((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2],
                    info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.tizipu_shuang:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.TiZiPuShuang((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.PingXingPu223:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.PingXingPu223((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.PingXingPu3511:
                //带中心点  艺术拼装
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.PingXingPu3511((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.PingXingPu221:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1] };
                return FloorTiledMgr.PingXingPu221((Texture2D)info.texs[0], (Texture2D)info.texs[1], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.DaZhuanQianXiaoSanJiaoZhuan:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.DaZhuanQianXiaoSanJiaoZhuan((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.XingGuangCuiCan_2:
                //rbg
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.XingGuangCuiCan2((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            #region 系列 魔方布拼铺法
            case Enums.ProgramMapType.MoFang_JuXing_1:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2], info.texs[3] };
                return FloorTiledMgr.MoFangJuXing1((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2], (Texture2D)info.texs[3],
                    info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            case Enums.ProgramMapType.MoFang_JuXing_2:
                info.texs = new List<Texture>() { info.texs[0], info.texs[1], info.texs[2] };
                return FloorTiledMgr.MoFangJuXing2((Texture2D)info.texs[0], (Texture2D)info.texs[1], (Texture2D)info.texs[2],
                    info.obj, ref noBorderImage, (int)info.matUVInfo.lineWidth);
            #endregion
            default:
                if (info.texs != null && info.texs.Count > 0)
                    return info.texs[0];
                return null;
        }
    }

    //根据类型获取贴图ID
    private static string[] GetIDs(Enums.ProgramMapType type)
    {
        // Each case returns the catalogue IDs that GetTextures downloads for a pattern list pick.
        // The count matches the textures CreareTileTex reads for that pattern: ZhiPu needs one,
        // and JianGePu needs two.
        switch (type)
        {
            #region 1种
            case Enums.ProgramMapType.ZhiPu:
                return new string[] { "4754" };
            case Enums.ProgramMapType.JianGePu://扩张平移
                return new string[] { "4253", "4257" };
            case Enums.ProgramMapType.SanLiuJiuPu:
                return new string[] { "4253" };
            case Enums.ProgramMapType.FengChePu:
                return new string[] { "4763", "4764" };
            case Enums.ProgramMapType.SanJiaoPu:
            case Enums.ProgramMapType.SanJiaoPu_2://扩张平移
                return new string[] { "4253", "4257" };
            case Enums.ProgramMapType.JiaoCuoPu:
                return new string[] { "4253", "4257" };//扩张平移
            case Enums.ProgramMapType.XuanFengPu:
                return new string[] { "4429" };
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan://大砖前小砖
                return new string[] { "4663", "4662" };
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_201:
                //扩张平移接缝上体现的少 没有把位置进行偏移 只是把截取比例变过来 
                return new string[] { "4264", "4297", "4293" };
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_202:
                //扩张平移接缝上体现的少 没有把位置进行偏移 只是把截取比例变过来 
                return new string[] { "4267", "4297", "4293" };
            #endregion
            #region 2种
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_301:
                //扩张平移接缝上体现的少 没有把位置进行偏移 只是把截取比例变过来 
                return new string[] { "4270", "4297", "4293" };
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_302:
                //扩张平移接缝上体现的少 没有把位置进行偏移 只是把截取比例变过来 
                return new string[] { "4273", "4297", "4293" };
            //横向 扩张平移 箭头方向
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_303:
                return new string[] { "4276", "4297", "4293" };
            case Enums.ProgramMapType.GongZiPu:         //工字铺
                return new string[] { "4763" };
            case Enums.ProgramMapType.CuoWeiPu:           //扩张平移
                return new string[] { "4380", "4381" };
            case Enums.ProgramMapType.BianZhiPu:
                return new string[] { "4253", "4257" };
            case Enums.ProgramMapType.LiTiPu:
            case Enums.ProgramMapType.SanWeiYiTi:
                return new string[] { "4276", "4297", "4293" };
            case Enums.ProgramMapType.DaZhuanQianXiaoZhuan_304:
                //扩张平移不重复
                return new string[] { "4253", "4257" };
            case Enums.ProgramMapType.XingGuangCuiCan:
                return new string[] { "4253", "4257" };
            case Enums.ProgramMapType.FengChePu_2:
                //1  2边  大砖 小砖      1  3斜边  小砖 大砖
                //扩张平移
                return new string[] { "4253", "4257" };
            // This type has no case in CreareTileTex, so the default branch uses its single
            // texture as it is.
            case Enums.ProgramMapType.BoDao_WuJiaoZhuan:
                return new string[] { "5668" };
            #endregion
            // Types without a case get seven IDs, enough for any case in CreareTileTex, whose
            // largest cases read seven textures.
            default:
                //混杂 所有的都有
                return new string[] { "4276", "4297", "4293",
            "4253", "4257","4267","4662" };
        }
    }
    /// <summary>
    /// 小插件模拟C++的共用体
    /// </summary>
    public static List<AnalyticGeometry2D.Point> Demo(object a)
    {
        // Returns the argument itself when it is a generic IList. Any other argument throws. A
        // generic list of another element type, such as List<int>, passes the check but fails the
        // cast with InvalidCastException.
        List<AnalyticGeometry2D.Point> pp = new List<AnalyticGeometry2D.Point>();
        object dd = a;
        Type type = a.GetType();
        if (dd is IList && type.IsGenericType)
        {
            IList list = (IList)dd;
            pp = (List<AnalyticGeometry2D.Point>)list;
        }
        else
        {
            throw new Exception("parm is not my type");
        }

        return pp;
    }
    /// <summary>
    /// Builds a closed ceiling line for the room that contains hitPoint. The room outline is lifted
    /// to wall height, given one winding and closed, and the profile is lofted along it downward
    /// with a plain grey material.
    /// </summary>
    public static GameObject CeilingLine(Vector3 hitPoint, Vector2[] profile)
    {
        //为了房间中 有多个功能   取得到 地面/天花板的多边形结构
        Debug.Log(hitPoint);
        AnalyticGeometry2D.Point retPoint;
        List<AnalyticGeometry2D.Point> path = DrawHouseUnit.unique.CheckRoomPoly(hitPoint, out retPoint);
        //存储 坐标
        Debug.Log(path);
        djxPx.Add(hitPoint.x.ToString());
        djxPy.Add(hitPoint.y.ToString());
        djxPz.Add(hitPoint.z.ToString());
        // Outside any room there is no outline. The tip is shown, and returning null tells
        // ClickOnObj to keep the pick.
        if (path == null)
        {
            CommonUtils.SetTips(true, "请点击房间内区域");
            return null;
        }
        List<Vector3> verRect = new List<Vector3>(path.Count);
        for (int index = 0; index < path.Count; index++)
        {
            verRect.Add(new Vector3(path[index].x,DHConfig.WallHeight,path[index].y));
        }
        //顶角线 也只是一个折线 可顺时针 可逆时针 跟 面反转是 二维平面的概念 三维并不存在
        if (Polygon.Area(path) > 0)
        {
            // A path with positive Polygon.Area is lofted in reverse order, so outlines of either
            // winding reach T_Lofting with one winding.
            verRect.Reverse();
        }
        // The closing point is appended only when the outline is still open, so n corners become
        // n+1 points.
        if (verRect[0] != verRect[verRect.Count - 1])
        {
            verRect.Add(verRect[0]);
        }
        UnityEngine.Material mat = UnityEngine.Object.Instantiate(Resources.Load("Materials/Mat")) as UnityEngine.Material;
        mat.color = new Color(0.75f, 0.75f, 0.75f);
        mat.SetFloat("_Metallic", 0f);
        mat.SetFloat("_Glossiness", 0f);
        GameObject obj;
        List<Vector3[]> paths = new List<Vector3[]>();
        paths.Add(verRect.ToArray());
        // The name joins the integer parts of retPoint: (3.7, 2.1) gives CeilingLine_32.
        obj = MeshGenerator.T_Lofting(paths, profile, mat, Vector3.down,
            "CeilingLine_" + (int)retPoint.x + (int)retPoint.y);
        SystemEvt.StartCoroutineAction(MeshGenerator.SmoothMesh(obj.GetComponent<MeshFilter>().mesh, 30));             //普通挤出同理

        obj.layer = LayerMask.NameToLayer("RoofLayer");
        obj.tag = "Ceil_DingJiaoXian";
        obj.AddComponent<ObjectMeta>();
        // The collider shares the lofted mesh, so raycasts in later clicks and in MatInfoCheck can
        // hit the line.
        obj.AddComponent<MeshCollider>().sharedMesh = obj.GetComponent<MeshFilter>().mesh;
        return obj;
    }
    /// <summary>
    /// Lofts a decorating line around the clicked surface's polygon and parents it to that surface.
    /// It registers the line in MatsUtil as DecoratingLine_&lt;surface name&gt;, replacing any
    /// earlier line of that surface. A surface without a PolygonInfo gets a tip, and the pick ends
    /// either way.
    /// </summary>
    public static void DecoratingLine(GameObject hitObj, Vector3 hitnormal, Vector2[] profile)
    {
        zsxPx.Add(hitnormal.x.ToString());
        zsxPy.Add(hitnormal.y.ToString());
        zsxPz.Add(hitnormal.z.ToString());
        zsxName.Add(hitObj.name);
        // isOut is fixed at true, so a path whose Polygon.Area is negative is reversed and any
        // other path is kept.
        bool isOut = true;
        PolygonInfo info = hitObj.GetComponent<PolygonInfo>();
        if (info != null)
        {
            List<Vector3> path = new List<Vector3>(info.polygon);
            if (path[0] != path[path.Count - 1])//首位相接
            {
                path.Add(path[0]);
            }
            if (Polygon.Area(path) < 0) //顶角线沿着 中轴线的方向
            {
                if (isOut)//向外部扩展
                {
                    path.Reverse();
                }
            }
            else
            {
                if (!isOut)//向外部扩展
                {
                    path.Reverse();
                }
            }
            GameObject go = CreateDecoratObj(textures, path.ToArray(), hitnormal, hitObj.name, profile);
            // worldPositionStays false plus a zero local position keep the lofted points relative
            // to the surface's own transform.
            go.transform.SetParent(hitObj.transform, false);
            go.layer = hitObj.layer;
            go.transform.localPosition = Vector3.zero;

            MatInfoEx info2 = new MatInfoEx(new List<Texture>(textures),
                go, Enums.YZ_type.DecoratingLine, Enums.AlignmentType.LeftUp);
            MatInfoEx info1 = MatsUtil.Get(go.name, 0);
            if (info1 != null)
            {
                GameObject.DestroyImmediate(info1.obj);
                MatsUtil.Remove(go.name, 0);
            }
            MatsUtil.Add(go.name, 0, info2);//直接添加并不替换

            // profileTex keeps the picked thumbnail for the section window that ShowInfo opens for
            // this line.
            MatsUtil.SetMat(info2, go);

            info2.profileTex = tmpTex;
        }
        else
        {
            CommonUtils.SetTips(true, "此区域无法生成装饰线条");
        }
        CursorCtr.Apply((Texture2D)null, 0f, 0f);
        clickType = Enums.LMClickType.None;
    }

    /// <summary>
    /// Reads the record's package array as profile points, one Vector2 per element from its x and y
    /// fields. Index 1 also logs the JSON to djxjson, and index 2 logs it to zsxjson. Example:
    /// [{"x":"0","y":"0"},{"x":"0.02","y":"0.05"}] gives (0, 0) and (0.02, 0.05).
    /// </summary>
    private static Vector2[] GetProfile(JsonData json, int index)
    {
        //区分截面  yz_DecoratingLine   yz_KickingLine    cell_DecoratingLine cell_dingjiaoxian
        JsonData json_package = JsonMapper.ToObject(json["package"].ToString());
        //C++端需要通过此json 重新建模
        if (index == 1) //cell_dingjiaoxian
        {
            djxjson.Add(json_package.ToJson());
        }
        if (index == 2) //装饰线
        {
            zsxjson.Add(json_package.ToJson());    //转换类型
        }

        Vector2[] array = new Vector2[json_package.Count];
        for (int i = 0; i < json_package.Count; i++)
        {
            //获得cell_xxx.xml中的截面图的随机图片上面的顶点信息
            array[i] = new Vector2(float.Parse(json_package[i]["x"].ToString()), float.Parse(json_package[i]["y"].ToString()));
        }

        return array;
    }
    /// <summary>
    /// 踢脚线 按房间编号沿墙体内侧生成 门洞处断开
    /// </summary>
    /// <param name="_tex"></param>
    /// <param name="roomIndex"></param>
    /// <returns></returns>
    public static GameObject KickingLine(Texture _tex, int roomIndex)
    {
        //0. 找到 墙体 + 门洞的多边形轮廓 生成 倒置法 墙体 闭合曲线 按法线方向 折出 在底部踢脚
        //1. 取得墙体 顶点值数据  计算墙体法线方向
        List<AnalyticGeometry2D.Point> path = new List<AnalyticGeometry2D.Point>(DrawHouseUnit.unique.regions[roomIndex]);
        // newLines and newEdges are filled in step, one pair per room edge found in allEdges, so
        // index i of one matches index i of the other.
        List<AnalyticGeometry2D.Edge> newLines = new List<AnalyticGeometry2D.Edge>(); //一个墙体是多个异面边组成
        List<DHEdge> newEdges = new List<DHEdge>();           //底角边  多边形边的数据
        List<AnalyticGeometry2D.Edge> newLines1 = new List<AnalyticGeometry2D.Edge>();  //开洞的边

        // Closing the outline lets the edge loop below also visit the edge from the last corner
        // back to the first.
        if (path[0] != path[path.Count - 1])
        { 
            path.Add(path[0]);
        }
        AnalyticGeometry2D.Edge e;

        List<Vector2[]> pointsDW = new List<Vector2[]>();
        List<Vector3[]> paths = new List<Vector3[]>();

        //整段剪切
        Vector2[] eX = Polygon.PolygonOffset(path, -DHConfig.wallWidth / 2);
        // eX is the room outline offset by minus half a wall width. Its points, placed 0.01 above
        // the floor, are the path used when no wall has an opening.
        Vector3[] wallBorder = new Vector3[eX.Length];
        for (int i = 0; i < eX.Length; i++)
        {
            wallBorder[i] = new Vector3(eX[i].x, 0.01f, eX[i].y);
        }

        //查找墙体底边边缘---由 局域化的底边拓展为 全局化 的底边 这样无缝连接
        bool b = false;
        // b records whether any wall of the room has doors or windows. With none, the whole offset
        // outline is lofted as one path.
        for (int i = 0; i < path.Count - 1; i++)
        {
            AnalyticGeometry2D.Edge edge = new AnalyticGeometry2D.Edge(path[i], path[i + 1]);
            //查找哈希表
            if (DrawHouseUnit.unique.allEdges.TryGetValue(edge, out e))
            {
                //添加边界的二维 point 
                newLines.Add(edge);
                //添加边界的数据
                newEdges.Add(e as DHEdge);
                if ((e as DHEdge).dws.Count != 0)
                {
                    b = true;
                }
            }
        }
        if (b == false)
        {
            paths.Add(wallBorder);
        }
        else
        {
            //2. 下一步:根据没有门洞到有门洞 遍历墙体各个段落 
            for (int i = 0; i < newEdges.Count; i++)
            {
                //获墙体单位法线  单边 墙体沿着法线的方向 平移90/0.95m(中轴线)
                Vector2 normal = (newLines[i].Normal()).normalized * DHConfig.wallWidth / 2;
                // Points along each wall are keyed by their distance from the wall's start in eX,
                // so the SortedDictionary lists them in order along the wall. The start has key 0
                // and the end has the wall's length. Two points at the same distance make Add
                // throw ArgumentException.
                SortedDictionary<float, Vector2> dic = new SortedDictionary<float, Vector2>();
                Vector2 p1 = new Vector2(eX[i].x, eX[i].y);
                dic.Add(0, p1);
                dic.Add(Vector2.Distance(new Vector2(eX[i + 1].x, eX[i + 1].y), p1), new Vector2(eX[i + 1].x, eX[i + 1].y));

                //获得该墙面上的所有门洞/窗洞
                DWinfo[] dw = new DWinfo[newEdges[i].dws.Count];
                newEdges[i].dws.CopyTo(dw);
                //根据值做偏移
                for (int j = 0; j < dw.Length; j++)
                {
                    //门洞
                    if (dw[j].heightFromGround < 0.1f)
                    {
                        // Only openings whose heightFromGround is below 0.1 count as doors. Their
                        // two corners, shifted by half a wall width along the wall normal, are cut
                        // into the wall.
                        Vector2 p2 = new Vector2(dw[j].p0.position.x, dw[j].p0.position.z) + normal;//门洞的一个顶点
                        dic.Add(Vector3.Distance(p2, p1), p2);
                        Vector2 p3 = new Vector2(dw[j].p1.position.x, dw[j].p1.position.z) + normal;//门洞的另一个顶点
                        dic.Add(Vector3.Distance(p3, p1), p3);
                    }
                }
                Vector2 currP = new Vector2();
                AnalyticGeometry2D.Edge e1;
                // Walking the sorted points, every second point closes a segment that starts at
                // the point before it, so the gaps between segments are the doorways. Example: a
                // wall from 0 to 4 with a door from 1 to 2 gives segments 0-1 and 2-4.
                bool flag = false;
                //将上面的所有门洞/窗洞和墙体进行相交检测 分开存储
                foreach (var v in dic)
                {
                    if (flag)
                    {
                        e1 = new AnalyticGeometry2D.Edge(new AnalyticGeometry2D.Point(currP.x, currP.y), new AnalyticGeometry2D.Point(v.Value.x, v.Value.y));
                        newLines1.Add(e1);
                    }
                    currP = v.Value;
                    flag = !flag;
                }
            }

            //存储段落的左右边界顶点数据 重新载入 封闭数据
            pointsDW.Clear();
            List<Vector2> tmp = new List<Vector2>();
            if (newLines1.Count != 0)
            {
                // A segment whose start equals the previous segment's end is chained onto the same
                // polyline; a mismatch starts a new polyline.
                tmp.Add(new Vector2(newLines1[0].p1.x, newLines1[0].p1.y));
                tmp.Add(new Vector2(newLines1[0].p2.x, newLines1[0].p2.y));
                for (int i = 1; i < newLines1.Count; i++)
                {
                    if (newLines1[i].p1 == newLines1[i - 1].p2)
                    {
                        tmp.Add(new Vector2(newLines1[i].p2.x, newLines1[i].p2.y));
                    }
                    else
                    {
                        //坐标之间遍历不做平移处理
                        pointsDW.Add(tmp.ToArray());
                        tmp.Clear();
                        tmp.Add(new Vector2(newLines1[i].p1.x, newLines1[i].p1.y));
                        tmp.Add(new Vector2(newLines1[i].p2.x, newLines1[i].p2.y));
                    }
                }
                pointsDW.Add(tmp.ToArray());

                /*添加墙体头和尾首位相连的判断 有良好的 缝合效果 */
                if (pointsDW[0][0] == pointsDW[pointsDW.Count - 1][pointsDW[pointsDW.Count - 1].Length - 1])
                {
                    // When the first polyline starts where the last one ends, the outline wraps
                    // past its first corner. The last polyline, minus its duplicate end point, and
                    // the first are then joined into one.
                    tmp.Clear();
                    List<Vector2> temp = new List<Vector2>(pointsDW[pointsDW.Count - 1]);
                    temp.RemoveAt(temp.Count - 1);
                    tmp.AddRange(temp);
                    tmp.AddRange(pointsDW[0]);
                    pointsDW.RemoveAt(pointsDW.Count - 1);
                    pointsDW.RemoveAt(0);
                    pointsDW.Add(tmp.ToArray());
                }
            }

            //根据偏移量 生成轨迹挤出坐标
            for (int i = 0; i < pointsDW.Count; i++)
            {
                // Each polyline becomes a loft path 0.01 above the floor.
                Vector3[] pathV2 = new Vector3[pointsDW[i].Length];
                for (int j = 0; j < pathV2.Length; j++)
                {
                    pathV2[j] = new Vector3(pointsDW[i][j].x, 0.01f, pointsDW[i][j].y);
                }
                paths.Add(pathV2);
            }
        }

        //开始挤出 按路径生成模型
        Vector2[] profile = new Vector2[] { new Vector2(0, 0), new Vector2(0, 0.1f),
        new Vector2(0.015f, 0.1f), new Vector2(0.015f, 0), new Vector2(0, 0) };
        //生成模型
        Material mat1 = UnityEngine.Object.Instantiate(Resources.Load("Materials/Mat")) as Material;
        // The material takes the texture only when one is given; otherwise it keeps the texture of
        // the loaded material.
        if (_tex != null)
        {
            mat1.mainTexture = _tex;
        }
        mat1.SetFloat("_Metallic", 0.3f);
        mat1.SetFloat("_Glossiness", 0.5f);
        // Lofting along Vector3.up with the 0.015 by 0.1 rectangle gives a strip 0.1 high and
        // 0.015 thick on every path. ClickOnObj uses the KickingLine_<room> name to replace an
        // earlier line of the same room.
        GameObject finnal = MeshGenerator.T_Lofting(paths, profile, mat1, Vector3.up, "KickingLine_" + roomIndex);
        finnal.layer = LayerMask.NameToLayer("FloorLayer");
        finnal.tag = "YZ_KickingLine";
        finnal.AddComponent<ObjectMeta>();
        finnal.AddComponent<MeshCollider>().sharedMesh = finnal.GetComponent<MeshFilter>().mesh;
        return finnal;
    }
    /// <summary>
    /// 装饰线
    /// </summary>
    private static GameObject CreateDecoratObj(List<Texture> _tex, Vector3[] path, Vector3 hitnormal, string name, Vector2[] profile)
    {
        // Builds a grey material textured with the first texture in the list; a null or empty list
        // leaves the main texture null. The path is lofted along the hit normal under the name
        // DecoratingLine_<name>.
        Material mat = UnityEngine.Object.Instantiate(Resources.Load("Materials/Mat")) as Material;
        mat.color = new Color(0.8f, 0.8f, 0.8f);
        mat.SetFloat("_Metallic", 0.33f);
        mat.SetFloat("_Glossiness", 0.6f);
        Texture tmpTex1 = null;
        if (_tex != null && _tex.Count > 0)
        {
            tmpTex1 = _tex[0];
        }
        mat.mainTexture = tmpTex1;

        GameObject go;
        List<Vector3[]> tfs = new List<Vector3[]>();
        tfs.Add(path);
        //装饰线缺陷 只能 倒角 退化 这是模型自身导致的问题 与 渲染性能 无关
        go = MeshGenerator.T_Lofting(tfs, profile, mat, hitnormal, "DecoratingLine_" + name);
        go.tag = "YZ_DecoratingLine";
        SystemEvt.StartCoroutineAction(MeshGenerator.SmoothMesh(go.GetComponent<MeshFilter>().mesh, 30));             //普通挤出同理
        go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().mesh;
        return go;
    }
    public static void Clear()
    {
        // For every MatsUtil entry whose object GameObject.Find locates by name, the first
        // material's texture and MainTex go back to origTex and the UV size is reset to 1. Every
        // EditRegion is then cleared and the region table emptied; the MatsUtil entries themselves
        // stay.
        var dic = MatsUtil.GetEnumerator();
        while (dic.MoveNext())
        {
            GameObject obj = GameObject.Find(dic.Current.Key);
            if (obj != null)
            {
                //1.--还原材质
                //没该材质 会报错
                Material[] mats = obj.GetComponent<MeshRenderer>().materials;
                mats[0].mainTexture = dic.Current.Value.origTex;
                dic.Current.Value.MainTex = dic.Current.Value.origTex; //平铺功能要执行复原动作 便于多次平铺
                //2.--数据归零
                dic.Current.Value.matUVInfo.width = 1.0f;
                dic.Current.Value.matUVInfo.height = 1.0f;
                //T_BuildUVW 有调用 平铺贴图数据 
                obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUVW(obj.GetComponent<MeshFilter>().mesh, dic.Current.Value.matUVInfo.width, dic.Current.Value.matUVInfo.height, dic.Current.Value.matUVInfo.width);
            }
        }
        var d = EditRegion.allEdRegions.GetEnumerator();
        while (d.MoveNext())
        {
            d.Current.Value.Clear();
        }
        EditRegion.allEdRegions.Clear();
    }

    public static List<Dictionary<string, List<string>>> SaveMatInfo()
    {
        // Writes one sheet per MatsUtil entry: objName, floorTiledType as the enum's int,
        // stitchingIDs when ids exist, and otherInfo as [aliType, width, height, lineWidth, ofstX,
        // ofstY, angle]. RestoreMat reads otherInfo back in the same order.
        List<Dictionary<string, List<string>>> sheets = new List<Dictionary<string, List<string>>>();//材质球资格库
        var dic = MatsUtil.GetEnumerator();
        while (dic.MoveNext())
        {
            Dictionary<string, List<string>> sheetDict = new Dictionary<string, List<string>>();//材质球资源索引
            List<string> objName = new List<string> { dic.Current.Key };
            List<string> tiledType = new List<string> { ((int)dic.Current.Value.matUVInfo.programMapType).ToString() };
            sheetDict.Add("objName", objName);
            sheetDict.Add("floorTiledType", tiledType);//1-26 小于这个数都属于第二种平铺方式

            List<string> texIDs = new List<string>();//ID没有数据是由于当前操作不是程序化平铺，而是使用了自带的材质
            // Entries with null mainTexIds get no stitchingIDs key, and RestoreMat skips those
            // sheets.
            if (dic.Current.Value.matUVInfo.mainTexIds != null)
            {
                for (int i = 0; i < dic.Current.Value.matUVInfo.mainTexIds.Count; i++)
                {
                    texIDs.Add(dic.Current.Value.matUVInfo.mainTexIds[i].ToString());
                }
                sheetDict.Add("stitchingIDs", texIDs);
            }

            // Example: a tile placed from L 800 and W 400 with a joint width of 2 and no offset or
            // turn writes [<aliType>, "0.4", "0.8", "2", "0", "0", "0"], because ClickOnObj stores
            // width from W and height from L.
            List<string> q = new List<string>
            {
                ((int)dic.Current.Value.matUVInfo.aliType).ToString(),
                dic.Current.Value.matUVInfo.width.ToString(),
                dic.Current.Value.matUVInfo.height.ToString(),
                dic.Current.Value.matUVInfo.lineWidth.ToString(),
                dic.Current.Value.matUVInfo.ofstX.ToString(),
                dic.Current.Value.matUVInfo.ofstY.ToString(),
                dic.Current.Value.matUVInfo.angle.ToString()
            };
            sheetDict.Add("otherInfo", q);

            sheets.Add(sheetDict);
        }
        return sheets;
    }

    /// <summary>
    /// 贴图数据应用到指定的ID上面，
    /// 如果是自带的材质球，数据不会被保存
    /// </summary>
    public static IEnumerator RestoreMat(JsonData jsondata)
    {
        // Matches each saved sheet to a scene object under HouseMng.Root by name and restores it
        // in its own Restore coroutine. Sheets without objName, or whose object is not found, only
        // advance the progress counter. Sheets without stitchingIDs are skipped without advancing
        // it.
        for (int i = 0; i < jsondata.Count; ++i)
        {
            if (ReadJSON.ContainsKey(jsondata[i], "objName"))
            {
                string objName = jsondata[i]["objName"][0].ToString();
                Enums.ProgramMapType floorTiledType = (Enums.ProgramMapType)int.Parse(jsondata[i]["floorTiledType"][0].ToString());
                string[] stitchingIDs = null;
                if (ReadJSON.ContainsKey(jsondata[i], "stitchingIDs"))
                {
                    stitchingIDs = new string[jsondata[i]["stitchingIDs"].Count];
                }
                else
                {
                    continue;
                }
                for (int j = 0; j < jsondata[i]["stitchingIDs"].Count; ++j)
                {
                    stitchingIDs[j] = jsondata[i]["stitchingIDs"][j].ToString();
                }
                float[] otherInfo = new float[jsondata[i]["otherInfo"].Count];
                for (int j = 0; j < otherInfo.Length; ++j)
                {
                    otherInfo[j] = float.Parse(jsondata[i]["otherInfo"][j].ToString());
                }

                // Names saved as JSON carry the object name and a material id. Names with a hyphen
                // are split at it: Wall_3-2 gives Wall_3 and material id 2. Any other name keeps
                // id 0.
                int matID = 0;
                //区分
                if (objName.Contains("{") && objName.Contains("}"))
                {//EditPolyUtil
                    LitJson.JsonData nameJsondata = LitJson.JsonMapper.ToObject(objName);
                    objName = nameJsondata["name"].ToString();
                    matID = int.Parse(nameJsondata["id"].ToString());
                }
                else if (objName.Contains("-"))//模型结构也做了 共同处理
                {
                    string[] strs = objName.Split('-');
                    matID = int.Parse(strs[1]);
                    objName = strs[0];
                }

                //查找的范围 已经加大
                List<Transform> rets = new List<Transform>();
                Transform parent = HouseMng.Root; 
                HashSet<string> set = new HashSet<string>();
                set.Add(objName);
                ShareFunction.FindChild(parent, set, ref rets);
                if (rets.Count == 0)
                {
                    if (Alchemy.UFrame.IsWaitForProgressEvt != null)
                    {
                        Alchemy.UFrame.IsWaitForProgressEvt(++(RegainHouseMgr.count), RegainHouseMgr.toltal);
                    }
                    continue;
                }
                
                // Restore runs as a separate coroutine, so this loop can finish before any texture
                // is loaded.
                SystemEvt.StartCoroutineAction(Restore(rets[0].gameObject, floorTiledType, stitchingIDs, otherInfo, matID));
            }
            else
            {
                if (Alchemy.UFrame.IsWaitForProgressEvt != null)
                {
                    Alchemy.UFrame.IsWaitForProgressEvt(++(RegainHouseMgr.count), RegainHouseMgr.toltal);
                }
            }
        }
        yield return null;
    }
    private static IEnumerator Restore(GameObject obj, Enums.ProgramMapType tiledType, string[] strs, float[] propts, int matID)
    {
        // Downloads each saved ID in order. If any download yields nothing, the progress counter
        // advances and the restore stops without applying anything.
        if (obj == null)
        {
            Debug.Log(obj);
            if (Alchemy.UFrame.IsWaitForProgressEvt != null)
            {
                Alchemy.UFrame.IsWaitForProgressEvt(++(RegainHouseMgr.count), RegainHouseMgr.toltal);
            }
            yield return null;
        }
        List<Texture> texs = new List<Texture>();
        Enums.YZ_type YZtype = Enums.YZ_type.ProgramTex;
        List<string> ids = new List<string>();
        for (int i = 0; i < strs.Length; i++)
        {
            ids.Add(strs[i]);
            IEnumerator ie = TexsData.GetTextur(int.Parse(strs[i]));
            while (ie.MoveNext())
            {
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
            if (ie.Current == null)
            {
                Debug.Log(ie.Current);
                if (Alchemy.UFrame.IsWaitForProgressEvt != null)
                {
                    Alchemy.UFrame.IsWaitForProgressEvt(++(RegainHouseMgr.count), RegainHouseMgr.toltal);
                }
                yield break;//下载不到 重试
            }
            texs.Add(ie.Current as Texture);

            SystemEvt.StopCorouttineAction(ie);
        }
        // propts follows the otherInfo order of SaveMatInfo: 0 alignment, 1 width, 2 height, 3
        // joint width, 4 and 5 offsets, 6 angle.
        Enums.AlignmentType aliType = (Enums.AlignmentType)(int)propts[0];
        float ofx = propts[4];
        float ofy = propts[5];
        float angle = propts[6];
        float lineWid = propts[3];
        float width = propts[1];
        float height = propts[2];
        MatInfoEx info = new MatInfoEx(texs, obj, YZtype, aliType, ofx, ofy, angle, lineWid, width, height);
        info.matUVInfo.programMapType = tiledType; //迁移 平铺
        info.matUVInfo.mainTexIds = ids;      //保存自带ID
        info.MatID = matID;
        // For editable-poly objects, the material count is set by SetMatsLength(matID) and the
        // texture is put on that slot of EditablePoly.ActiveObj. The entry is registered under the
        // active object's name rather than obj's.
        if (obj.CompareTag("EditPolyUtil"))
        {
            EditablePoly.ActiveObj.SetMatsLength(matID);//材质个数变化 之后对所有数据使用都折腾
            EditablePoly.ActiveObj.materials[matID].mainTexture = info.MainTex;//给原始物体添加纹理,这里占用了前role1个材质ID 
            MatsUtil.Add(EditablePoly.ActiveObj.name, info.MatID, info); //重新绑定
        }
        else
        {
            MatsUtil.SetMat(info);
        }
        // A finished restore advances the shared progress counter, the same as every skipped or
        // failed sheet does.
        if (Alchemy.UFrame.IsWaitForProgressEvt != null)
        {
            Alchemy.UFrame.IsWaitForProgressEvt(++(RegainHouseMgr.count), RegainHouseMgr.toltal);
        }
    }
}
