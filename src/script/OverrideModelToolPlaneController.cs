/*
 * Carries out the product toolbar's actions on the currently selected model. GetSelectObj stores
 * the selection in a static ProductTool that every method shares. CommonFun records SType and then
 * dispatches a button name to material replacement, copy, model replacement, mirroring, rotation
 * or deletion. Copy, rotation and deletion write history records, and model replacement maps some
 * category ids, downloads a goods list and opens the product slider panel through coroutines.
 * SetNull clears the selection, after which CommonFun does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using script;
using script.common;
using UnityEngine;
using UnityEngine.UI;


namespace script
{
    /// <summary>
    /// 商品工具栏按钮工能函数
    /// </summary>
    public class OverrideModelToolPlaneController
    {  
        /// <summary>
        /// The private constructor leaves the static instance as the only object of this class.
        /// </summary>
        private OverrideModelToolPlaneController(){}

        public static readonly OverrideModelToolPlaneController instance=new OverrideModelToolPlaneController();
        /// <summary>
        /// Reads and writes the static _pTool, so this instance member and the static methods see
        /// one shared value.
        /// </summary>
        public ProductTool pTool
        {
            get { return _pTool; }
            set { _pTool = value; }
        }

        public static Action<string, string> SelectType;

        public static ToolSelect SType
        {
            get { return sType; }
            set { sType = value; }
        }

        private static ProductTool _pTool = new ProductTool();//工具实例
        private static ToolSelect sType = ToolSelect.None;//对当前的type只进行设置和返回，并不进行操作
        public enum ToolSelect
        {
            TiHuanMaterial,
            Copy,
            TiHuanModel,
            FanZhuan,
            XuanZhuan,
            ShouCang,
            Del,
            Tip,
            None
        }
        /// <summary>
        /// Camera culling mask saved by SetCameraRenderLayer before it switches to the replacement
        /// mask.
        /// </summary>
        public static int initLayer = 0;
        /// <summary>
        /// View mode saved when material replacement starts.
        /// </summary>
        public static Enums.ViewType oriView = Enums.ViewType.ThreeD;

        public static void GetSelectObj(GameObject obj)//获取模型脚本进行操作
        {           
            // A new ProductTool is made for each selection, and instance.pTool is pointed at that
            // same object.
            _pTool = new ProductTool {current = obj};
            instance.pTool = _pTool;
        }

        private static void SetCameraRenderLayer()
        {
            initLayer = Camera.main.cullingMask;
            Camera.main.cullingMask = LyMgr.Mask_TiHuan;
        }

        public static void CommonFun(string m_name, string m_type)//商品功能函数
        {
            // Without a selection, every action is ignored and SType is left unchanged.
            if (_pTool.current == null)
            {
                return;
            }
            else
            {
                // An unmatched name leaves SType unchanged; ShouCang and Tip only set SType.
                switch (m_name)
                {
                    case "TiHuanMaterial":
                        SType = ToolSelect.TiHuanMaterial;
                        // Needs a ComebinMesheDemo component on the selection. BuildFloor sets
                        // MaterialTiHuanController.plane before ChildObjMaterialController is
                        // called.
                        _pTool.current.GetComponent<ComebinMesheDemo>().StartInit();
                        oriView = EnumList.viewMode;
                        Message_Deal.IsTagType(true, MainState.ReplacementModel);//设置当前视图状态
                        CommInter.OnOpenWindow(PanelName.UITihuanMaterial, new UITihuanMaterialData(_pTool.current), true);
                        BuildFloor();
                        SetCameraRenderLayer();
                        MaterialTiHuanController.ChildObjMaterialController(_pTool.current);
                        break;
                    case "Copy":
                        SType = ToolSelect.Copy;
                        Copy();
                        break;
                    case "TiHuanModel":
                        SType = ToolSelect.TiHuanModel;
                        CommInter.OnCloseWindow(PanelName.UIProduct);//模型替换将产品库关闭，为解决相机问题
                        // The flag is set before TiHuanModel starts the download that fills the
                        // panel.
                        FunctionInterFace.modelTiHuan = FunctionInterFace.ModelTiHuan.open;
                        //设置商品
                        TiHuanModel(m_type);
                        break;
                    case "FanZhuan":
                        SType = ToolSelect.FanZhuan;
                        FanZhuan();//X轴反转
                        break;
                    case "XuanZhuan":
                        SType = ToolSelect.XuanZhuan;
                        XuanZhuan();
                        break;
                    case "ShouCang":
                        SType = ToolSelect.ShouCang;
                        break;
                    case "Del":
                        SType = ToolSelect.Del;
                        Del();
                        break;
                    case "Tip":
                        SType = ToolSelect.Tip;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a half-scale plane child 0.01 above the object's origin on the replacement layer.
        /// Its MeshCollider is removed, so the plane has no collider.
        /// </summary>
        private static void BuildFloor()
        {
            if (_pTool.current)//创建地面，更改其材质
            {
                GameObject obj = _pTool.current;
                Vector3 size = obj.GetComponent<BoxCollider>().bounds.size;
                GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
                plane.transform.SetParent(obj.transform);
                plane.transform.localPosition = new Vector3(0, 0.01f, 0);
                plane.transform.localScale = Vector3.one / 2;
                plane.transform.eulerAngles = new Vector3(0, 0, 0);
                plane.layer = LyMgr.L_Tihuan_material;
                MonoBehaviour.Destroy(plane.GetComponent<MeshCollider>());
                plane.GetComponent<MeshRenderer>().material = Resources.Load<Material>("materials/Plane");
                MaterialTiHuanController.plane = plane;
            }
        }

        public static void DelMiaoBian(ToolSelect type)
        {
            
        }
        /// <summary>
        /// 商品复制
        /// </summary>
        private static void Copy()
        {
            if (!_pTool.current)
                return;
            // The rayParent child is hidden before Instantiate so the clone copies it hidden; it
            // also stays hidden on the original.
            if (_pTool.current.transform.Find("rayParent"))
            {
                _pTool.current.transform.Find("rayParent").gameObject.SetActive(false);
            }

                GameObject temp = UnityEngine.Object.Instantiate(_pTool.current);//_pTool.current可选 temp 是产生的克隆物体
                temp.transform.SetParent(_pTool.current.transform.parent);
                temp.transform.position = _pTool.current.transform.position;
                temp.transform.localScale = _pTool.current.transform.localScale;
                temp.tag = _pTool.current.tag;
                temp.layer = _pTool.current.layer;
                // The clone is named a new GUID, then "&", then the id from the original's info
                // JSON.
                temp.name = ShareFunction.GetGUID() + "&" + _pTool.current.GetComponent<ModelInfo>().info.json["id"];
                temp.GetComponent<ModelInfo>().info = _pTool.current.GetComponent<ModelInfo>().info;
                DataMgr.AllModelInfoList.Add(temp);
                HistroyRecode(temp, HistroyRecodMgr.MgrType.copy);
        }
        /// <summary>
        /// 一条记录是删除、新增、旋转、镜像或新增或移动结构记录一条信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="copy"></param>
        private static void HistroyRecode(GameObject obj, HistroyRecodMgr.MgrType copy)
        {
            CommonUtils.SetLog("复制记录");
            Vector3 pos = obj.transform.position;
            Vector3 size = obj.transform.localScale;
            Vector3 angle = obj.transform.eulerAngles;
            // Info always comes from the current selection, not from obj; for a copy the clone
            // holds the same info.
            CurrentGoodInfo info = _pTool.current.GetComponent<ModelInfo>().info;
            HistroyRecodMgr.RecodData(obj.name, null, info.json, "1", null, pos, size, angle, info.type, copy);
        }
        /// <summary>
        /// 替换商品功能接口
        /// </summary>
        /// <param name="m_type"></param>
        public static void TiHuanModel(string m_type)
        {
            // Categories 51 and 52 become 166, and 41, 42 and 43 become 165; any other id is kept.
            if (m_type == "51" || m_type == "52")
            {
                m_type = "166";
            }
            else if (m_type == "41" || m_type == "42" || m_type == "43")
            {
                m_type = "165";
            }
            CommData.curSpecies = m_type;
            


            // The request asks for one page of goods in the chosen category, at the slider panel's
            // current page index.
            string Strattibutes = IUrl.goods_by_cate + CommData.curSpecies + "&curpage=" + UICommSliderPanel.pageIndex;

            //替换模型
            SystemEvt.StartCoroutineAction(LoadModel(Strattibutes, m_type));
        }

        private static IEnumerator LoadModel(string src, string typeID)
        {
            WWW www = new WWW(src);
            yield return www;
            // On a network error or a code other than "200", nothing is opened.
            if (www.isDone && www.error == null)
            {

                JsonData json = JsonMapper.ToObject(www.text);
                if (json["code"].ToString() == "200")
                {
                   
                    yield return CreateContain(json["data"].Count - 1, json["data"], typeID);
                }
            }
        }
        /// <summary>
        /// 生成产品界面
        /// </summary>
        /// <param name="value"></param>
        /// <param name="info"></param>
        /// <param name="typeID"></param>
        /// <returns></returns>
        private static IEnumerator CreateContain(int value, JsonData info, string typeID)
        {
            EnumList.m_commType = CommIngType.modelLibrary;
            CommInter.OnOpenWindow(PanelName.UICommSliderPanel, new UICommSliderPanelData(CommIngType.none, 0, 1, null), true, UIMain.share_panelTrans, UIManager.UITrasType.DefUI);
            // Uses the same category mapping as TiHuanModel before the species list is refreshed.
            if (typeID == "51" || typeID == "52")
            {
                yield return FunctionInterFace.RefreshSpeciesList("166", null, EnumList.OnGoodsClass.none, string.Empty);
            }
            else if (typeID == "41" || typeID == "42" || typeID == "43")
            {
                yield return FunctionInterFace.RefreshSpeciesList("165", null, EnumList.OnGoodsClass.none, string.Empty);
            }
            else
            {
                yield return FunctionInterFace.RefreshSpeciesList(typeID, null, EnumList.OnGoodsClass.none, string.Empty);
            }
        }




        private static void CreateGoodsBtn(GameObject parent, string typeID)
        {
            GameObject child = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("m_Main/Main_Buzhi/child"));
            child.transform.SetParent(parent.transform);
            child.transform.localPosition = Vector3.zero;
            child.transform.localScale = Vector3.one;
            Resources.UnloadUnusedAssets();

        }
        /// <summary>
        /// Handles entries 0 to Count - 2 and pairs entry i with child i, so the parent needs at
        /// least that many children, each with "Image" and "tihuan" children.
        /// </summary>
        private static IEnumerator LoadData(JsonData info, GameObject parent)
        {
            for (int i = 0; i < info.Count - 1; i++)
            {
                parent.transform.GetChild(i).name = info[i]["goods_id"].ToString();
                GameObject rawImg = parent.transform.GetChild(i).transform.Find("Image").gameObject;
                parent.transform.GetChild(i).gameObject.AddComponent< DownAssetManager>();
                parent.transform.GetChild(i).transform.Find("tihuan").gameObject.SetActive(true);
                SystemEvt.StartCoroutineAction(LoadImg(rawImg, info[i]["img"].ToString()));
            }
            yield return true;
        }
        private static IEnumerator LoadImg(GameObject obj, string src)
        {
            WWW www = new WWW(src);

            yield return www;
            // The image object may have been destroyed during the download, so it is checked
            // again.
            if (www.isDone && www.error == null && obj)
            {
                obj.GetComponent<RawImage>().texture = www.texture;
            }
        }


        /// <summary>
        /// 沿x轴翻转
        /// </summary>
        private static void FanZhuan()
        {
            Vector3 vector3 = _pTool.current.transform.localScale;
            // Negating the z scale mirrors the model along z; a second call restores it. No
            // history record is written.
            _pTool.current.transform.localScale = new Vector3(vector3.x, vector3.y, -vector3.z);
        }

        /// <summary>
        /// 沿y轴
        /// </summary>
        private static void XuanZhuan()
        {
            Vector3 vector3 = _pTool.current.transform.eulerAngles;
            // Each call adds 90 degrees about y, so four calls make a full turn, and each writes a
            // normal history record.
            _pTool.current.transform.eulerAngles = new Vector3(vector3.x, vector3.y + 90, vector3.z);
            HistroyRecode(_pTool.current, HistroyRecodMgr.MgrType.normal);
        }



        private static void Del()
        {
            if (_pTool.current)
            {
                // The history record is written before Delete, while the object still exists.
                HistroyRecode(_pTool.current, HistroyRecodMgr.MgrType.destroy);
                _pTool.current.GetComponent<SelecteUtil>().Delete();
            }
        }


        public static void SetNull()
        {
            // instance.pTool refers to the same ProductTool, so it also sees the cleared
            // selection.
            _pTool.current = null;
        }
    }

}
