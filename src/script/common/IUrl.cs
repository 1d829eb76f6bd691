/*
 * Builds the request addresses for the shop server and its web pages as static strings. Most
 * entries append a controller and action pair to root, so every call carries the access keys.
 * Entries containing {0}, {1} and so on are templates for string.Format. Entries ending in "="
 * expect a single value to be appended directly. The web-page entries and the two update-manifest
 * entries are built without root and carry no keys.
 */
namespace script.common
{
    /// <summary>
    /// Static fields are initialized in the order they appear. keyID and accesskey must stay above
    /// root, and root above every entry that uses it. A field moved above what it concatenates
    /// would pick up null, which concatenates as an empty string; for keys that would yield
    /// "keyid=&amp;accesskey=".
    /// </summary>
    public class IUrl
    {
        /// <summary>
        /// Read only while root is being built. Changing these after startup does not alter root or
        /// any address already derived from it.
        /// </summary>
        static string keyID = "YOUR_KEY_ID";
        static string accesskey = "YOUR_ACCESS_KEY";   //接入key

        /// <summary>
        /// Every API address carries both keys in its query string. The trailing "&amp;" lets each
        /// entry start directly with controller=. The setting SHOP_ROOT, where it is set, names the
        /// shop server's address in place of the fixed host.
        /// </summary>
        public static string root = (System.Environment.GetEnvironmentVariable("SHOP_ROOT") ?? "https://www.mall.example/index.php?") + "keyid=" + keyID + "&accesskey=" + accesskey + "&";

        //注册接口
        public static string regin = root + "controller=sapi&action=register";

        //登录接口
        public static string login = root + "controller=sapi&action=login";
        //商品分类
        public static string goodscategory = root + "controller=sapi&action=getGoodsCategory&category_id={0}";

        //按分类busEdit.cs获取到对应分类下商品（实用于无级联情况下）
        public static string GoodsByCate = root + "controller=sapi&action=getGoodsByCate&cid={0}&curpage={1}";

        /// <summary>
        /// Unlike the GoodsByCate template, the category id is appended to the end, and no page
        /// parameter is included.
        /// </summary>
        public static string goods_by_cate = root + "controller=sapi&action=getGoodsByCate&cid=";

        //商品搜索
        public static string serach = root + "controller=sapi&action=getGoodsList&search[name]=name&search[keywords]={0}";

        // 获取品牌库搜索列表
        public static string Brand_Serach = root + "controller=sapi&action=getBrandListByGoodsCategoryId";
        //可以搜索品牌和商品
        //商品详情

        public static string goods_info = root + "controller=sapi&action=getGoodsInfo&goods_id=";


        //获取推荐商品
        public static string RecommendGoods = root + "controller=sapi&action=getGoodsList&commend_id=4";


        //按照色系获取到商品

        public static string GoodsColor = root + "controller=sapi&action=getGoodsList&color={0}";
        //最新商品
        public static string NewGoods = root + "controller=sapi&action=getGoodsList&bid={0}&color={1}&curpage={2}&commend_id=4";



        //按类别搜素材
        public static string yigui_material = root + "controller=sapis&action=materialList&curpage=";
        //素材分类
        public static string Material_Type = root + "controller=sapis&action=materialCategoryList";
        //得到素材按分类
        public static string Material_Class = root + "controller=sapis&action=materialList&cid={0}&curpage={1}";
        //关联搜索
        public static string GetRalationGoodsByCate = root + "controller=sapi&action=getRalationGoodsByCate&cid={0}&curpage={1}";

        //拼砖户型
        public static string orderDesign = root + "controller=sapis&action=orderDesign";

        //拼砖柜体

        public static string orderFloor = root + "controller=sapis&action=orderFloor";

        //按类别查询品牌 品牌分类即是产品分类cid = 6039 落地柜
        public static string brand_list_goods = root + "controller=sapi&action=brand_list&curpage={0}&cid={1}";
        //品牌搜索

        public static string Search_BrandListGoods = root + "controller=sapi&action=brand_list&curpage={0}&cid={1}&search[keywords]={2}&search[name]=name";


        //按商品品牌搜索
        public static string brandGoods = root + "controller=sapi&action=getGoodsList&bid=";

        //按商品品牌分类
        public static string brandType = root + "controller=sapis&action=getBrandCategory";

        //云渲染保存
        public static string renderImage = root + "controller=sapi&action=insertOrderImage&order_id=";

        //云渲染详情
        public static string orderImageList = root + "controller=sapi&action=orderImageList&order_id=";

        //获取户型结构详情
        public static string backHuxingOrderDeatail = root + "controller=sapi&action=getOrderDetail&token=";


        //获取户型结构Json

        public static string saveHuxingJson = root + "controller=sapi&action=getOrderAll&token={0}&curpage={1}";
        /// <summary>
        /// Each Search_ entry is its base template plus search[keywords] and search[name]=name,
        /// with the keywords in the next free placeholder. For example,
        /// string.Format(Search_saveHuxingJson, token, 2, "sofa") fills token, page 2 and the
        /// keyword. string.Format inserts the keyword text exactly as given.
        /// </summary>
        public static string Search_saveHuxingJson = root + "controller=sapi&action=getOrderAll&token={0}&curpage={1}&search[keywords]={2}&search[name]=name";

        //保存户型结构

        public static string service = root + "controller=sapi&action=createOrder";

        #region 厨柜拼砖平面图需要用到的接口
        // 小区楼盘数据
        public static string CommunityData = root + "controller=sapis&action=getVillageList&province={0}&city={1}&area={2}";
        //小区
        public static string community = root + "controller=sapis&action=getVillageList&key={0}&pagesize=6&curpage={1}";
        //户型CAD表
        public static string HouseCAD = root + "controller=sapis&action=getHouseTypePic&village_id={0}&layout={1}&acreage={2}";
        //获取模板户型数据
        public static string TempletHouse = root + "controller=sapi&action=getOrderSeller&token={0}&room_type_id={1}&room_style_id={2}";
        /// <summary>
        /// Takes four arguments in order: token, room type id, room style id, then the search
        /// keywords.
        /// </summary>
        public static string Search_TempletHouse = root + "controller=sapi&action=getOrderSeller&token={0}&room_type_id={1}&room_style_id={2}&search[keywords]={3}&search[name]=name";
        //房型
        public static string RoomType = root + "controller=sapi&action=getRoomType";
        //风格 
        public static string RoomStyle = root + "controller=sapi&action=getRoomStyle";
        ///得到市地区  (更多条件)
        public static string RegionName = root + "controller=sapi&action=getArea&token={0}&pid={1}";
        // 拼砖柜体
        public static string SpellingBrick = root + "controller=sapis&action=orderFloor";
        #endregion
        #region 素材请求接口
        //我的收藏
        public static string MyCollection = root + "controller=sapi&action=getFavoriteData&token={0}&curpage={1}";
        //添加我的收藏
        public static string AddMyCollection = root + "controller=sapis&action=inFavorite&token={0}&rid={1}";
        //删除我的收藏
        public static string CancelMyCollection = root + "controller=sapis&action=outFavorite&token={0}&rid={1}";
        #endregion
        #region 获取模型包分类
        //获取模型包分类
        public static string ModelPackageCategoryList = root + "controller=sapis&action=model_package_category_list";
        //获取模型包列表
        public static string ModelPackageList = root + "controller=sapis&action=model_package_list&cid={0}&curpage={1}";
        /// <summary>
        /// Arguments are the category id, the page and then the keywords, matching ModelPackageList
        /// with the search pair added.
        /// </summary>
        public static string Search_ModelPackageList = root + "controller=sapis&action=model_package_list&cid={0}&curpage={1}&search[keywords]={2}&search[name]=name";
        //获取模型包详情
        public static string modelPackageDetail = root + "controller=sapis&action=model_package_detail&id={0}";
        #endregion
        #region 用户广告位
        //用户广告位
        public static string AdvertisingSpace = root + "controller=sapis&action=getAdList";
        #endregion
        /// <summary>
        /// Holds the same address as goods_info, so both expect a goods id appended at the end.
        /// </summary>
        public static string Section = root + "controller=sapi&action=getGoodsInfo&goods_id=";
        #region 软件付费
        //软件付费
        public static string pay = root + "controller=sapi&action=getSoftAll&token=";
        #endregion
        #region 消费者投诉及建议
        //消费者投诉及建议
        public static string MakeComplaints = root + "controller=sapi&action=createSuggestion";
        #endregion
        #region 请求素材库背景颜色
        //请求素材库背景颜色
        public static string MapPicUrl = root + "controller=sapis&action=materialDetail&id={0}";
        #endregion
        #region 新老软件更新
        //新老软件更新
        public static string NewPCUrl = "http://download.mall.example/version/design/pc.json";
        //新老软件更新
        public static string NewMacUrl = "http://download.mall.example/version/design/mac.json";
        #endregion
        #region 购买功能
        //购买功能
        public static string BuyFunction = root + "controller=sapi&action=getSoftDetail&token={0}&oid={1}";
        #endregion

        #region 帮助和社区

        /// <summary>
        /// Must stay above commodityDetails, HelpList and the other entries that concatenate it.
        /// CommonProblem and ShortcutKey copy HelpList, so HelpList must also precede them.
        /// </summary>
        public static string wwwRoot = "http://www.mall.example/index.php?";
        //商品详情网页

        public static string commodityDetails = wwwRoot + "controller=site&action=products&id={0}";
        //帮助
        public static string HelpList = wwwRoot + "controller=site&action=help_list";
        //常见问题
        public static string CommonProblem = HelpList;
        //更新日志
        public static string UpdateLog = wwwRoot + "controller=site&action=article&id=2";
        //社区讨论
        public static string CommunityDiscussion = wwwRoot + "controller=site&action=bbs";
        //快捷键
        public static string ShortcutKey = HelpList;
        //视频教程
        public static string videoCourse = wwwRoot + "controller=site&action=video";
        #endregion
        /// <summary>
        /// Takes two arguments: the panorama id and then the order value. It uses wwwRoot, so it
        /// carries no access keys.
        /// </summary>
        public static string PanoramaImg = wwwRoot + "controller=site&action=panorama&id={0}&order={1}";
    }
}
