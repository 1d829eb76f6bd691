/*
 * Records editing steps for undo and redo, and replays a chosen step. `RecodData` appends each
 * step to a dictionary keyed by its index and reports the newest index to `MainFrame`.
 * `CheXiaoAndHuiFuMgr` branches on the step's type. Type "0" restores a wall or floor texture.
 * Type "1" starts a coroutine: it first reverses the neighbouring step according to the last
 * applied operation type and the undo/redo direction in `MainFrame.histroyType`, then one frame
 * later applies the chosen step's transform and visibility. `oldMgrType` carries the last applied
 * operation type between calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
/// <summary>
/// 历史数据管理
/// </summary>
public class HistroyRecodMgr
{
    /// <summary>
    /// 操作步骤记录
    /// </summary>
    public static Dictionary<int, HistroyData> HistroyRecodList = new Dictionary<int, HistroyData>();
    /// <summary>
    /// 记录操作
    /// </summary>
    /// <param name="objName">物体名</param>
    /// <param name="face">模型上材质的面名</param>
    /// <param name="tex">修改前的材质</param>
    /// <param name="type">模型类型--->墙地是一种，其他是一种</param>
    /// <param name="position">位置</param>
    /// <param name="scale">大小</param>
    /// <param name="anagle">角度</param>
    /// <param name="json">模型数据</param>
    /// <param name="typeKey">模型的关键字</param>
    public static void RecodData(string objName, Texture2D tex, JsonData json, string type, string face,
      Vector3 position, Vector3 scale, Vector3 anagle, string typeKey, MgrType mgrType)
    {
        HistroyData data = new HistroyData();
        
        data.objName = objName;
        data.position = position;
        data.scale = scale;
        data.anagle = anagle;


        data.tex = tex;
        if (json != null)
        {
            // The model ID is read from the JSON "id" field when JSON is given.
            data.modelID = json["id"].ToString();
        }



        data.type = type;
        data.face = face;
        data.typeKey = typeKey;
        data.mgrType = mgrType;
        if (json != null)
        {
            data.json = json;
        }
        // Keys equal the current count, so they stay 0..Count−1 because nothing here removes
        // entries.
        HistroyRecodList.Add(HistroyRecodList.Count, data);

        // `MainFrame` is opened first when its callback is null; the call below assumes it is set
        // by then.
        if (MainFrame.valueCount == null)
        {
            CommonUtils.SetCanvas().Find("UIComm/GongJu/mainFrame").GetComponent<MainFrame>().Open();
        }
        MainFrame.valueCount(HistroyRecodList.Count - 1);

        CommonUtils.SetLog("记录操作步骤数据");
    }


	///<Summary>
    /// 撤销/回复管理
	///1.撤销改变反射的数据
	///2.撤销(回复)新建的模型
	///3.撤销(回复)复制的模型
	///4.材质的变换
	///</Summary>
    public static void CheXiaoAndHuiFuMgr(int currentID)
    {

        HistroyData data;
        // An unknown index is ignored.
        if (HistroyRecodList.TryGetValue(currentID, out data))
        {
            string objName = data.objName;
            switch (data.type)
            {
                case "0":
                    // Type "0" acts only if the named object exists in the scene. Type "1" always
                    // starts the coroutine.
                    if (GameObject.Find(objName) != null)
                    {
                        QiangCubeMgr(objName, data, currentID);
                    }
                    break;
                case "1":
                    SystemEvt.StartCoroutineAction(OldCtr(currentID, data));
                    break;
            }
        }

    }
    /// <summary>
    /// 操作类型记录
    /// </summary>
    private static MgrType oldMgrType = MgrType.none;
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum MgrType
    {
        build,
        destroy,
        copy,
        normal,
        none
    }

    private static void MgrTypectr(HistroyData data, int currentID)
    {
        switch (data.mgrType)
        {
            case MgrType.build:
                BuildCtr(data, currentID);
                break;
            case MgrType.copy:
                CopyCtr(data, currentID);
                break;
            case MgrType.destroy:
                DestroyCtr(data, currentID);
                break;
            case MgrType.normal:
                ModelMgr(data.objName, data, Visiable.visi);
                break;
        }
        oldMgrType = data.mgrType;
    }

    /// <summary>
    /// 旧的操作撤销回复记录
    /// </summary>
    /// <param name="currentID"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    private static IEnumerator OldCtr(int currentID, HistroyData data)
    {
        // On the first replay there is no previous type. If the target is the second-to-last
        // record, the last record's type is used. Example: with 5 records, replaying 3 uses record
        // 4's type.
        if (oldMgrType == MgrType.none)
        {
            if (currentID == HistroyRecodList.Count - 2)
            {
                oldMgrType = HistroyRecodList[currentID + 1].mgrType;
            }
        }

        switch (oldMgrType)
        {
            case MgrType.build:
                OldBuildCtr(currentID);
                break;
            case MgrType.copy:
                OldCopyCtr(currentID);
                break;
            case MgrType.destroy:
                OldDestroyCtr(currentID);
                break;
        }

        // Waits one frame so the reversal of the old step is applied before the target step.
        yield return true;
        MgrTypectr(data, currentID);
    }

    /// <summary>
    /// 记录显隐的枚举值
    /// </summary>
    public enum Visiable
    {
        visi,
        unvisi
    }

    /// <summary>
    /// 旧的数据的删除撤销回复
    /// </summary>
    /// <param name="currentID"></param>
    private static void OldDestroyCtr(int currentID)
    {
        switch (MainFrame.histroyType)
        {
            // Undo hides the object of the next record (`currentID` + 1); redo hides the object of
            // the previous record (`currentID` − 1).
            case MainFrame.HistroyType.CheXiao:
                {
                    HistroyData oldData;
                    if (currentID + 1 < HistroyRecodList.Count)
                    {
                        if (HistroyRecodList.TryGetValue(currentID + 1, out oldData))
                        {
                            ModelMgr(oldData.objName, oldData, Visiable.unvisi);
                        }
                    }
                }
                break;
            case MainFrame.HistroyType.HuiFu:
                {
                    HistroyData oldData;
                    if (currentID - 1 >= 0)
                    {
                        if (HistroyRecodList.TryGetValue(currentID - 1, out oldData))
                        {
                            ModelMgr(oldData.objName, oldData, Visiable.unvisi);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 旧的数据的复制撤销回复
    /// </summary>
    /// <param name="currentID"></param>
    private static void OldCopyCtr(int currentID)
    {
        switch (MainFrame.histroyType)
        {
            // Undo hides the next record's object; redo shows the previous record's object.
            case MainFrame.HistroyType.CheXiao:
                {
                    if (currentID + 1 < HistroyRecodList.Count)
                    {
                        HistroyData oldData = HistroyRecodList[currentID + 1];
                        ModelMgr(oldData.objName, oldData, Visiable.unvisi);
                    }
                }
                break;
            case MainFrame.HistroyType.HuiFu:
                {
                    HistroyData oldData;
                    if (currentID - 1 >= 0)
                    {
                        if (HistroyRecodList.TryGetValue(currentID - 1, out oldData))
                        {
                            ModelMgr(oldData.objName, oldData, Visiable.visi);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 旧的建模记录的撤销回复管理
    /// </summary>
    /// <param name="currentID"></param>
    private static void OldBuildCtr(int currentID)
    {
        switch (MainFrame.histroyType)
        {
            // Same direction rule as copy: undo hides the next record, redo shows the previous
            // one.
            case MainFrame.HistroyType.CheXiao:
                {
                    HistroyData oldData;
                    if (currentID + 1 < HistroyRecodList.Count)
                    {
                        if (HistroyRecodList.TryGetValue(currentID + 1, out oldData))
                        {
                            ModelMgr(oldData.objName, oldData, Visiable.unvisi);
                        }
                    }
                }
                break;
            case MainFrame.HistroyType.HuiFu:
                {
                    HistroyData oldData;
                    if (currentID - 1 >= 0)
                    {
                        if (HistroyRecodList.TryGetValue(currentID - 1, out oldData))
                        {
                            CommonUtils.SetLog("旧恢复");
                            ModelMgr(oldData.objName, oldData, Visiable.visi);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 数据操作 新建---撤销--恢复 
    /// </summary>
    #region
    private static void BuildCtr(HistroyData data, int currentID)
    {


        // Both directions show the object; when `histroyType` is neither, nothing happens.
        switch (MainFrame.histroyType)
        {
            case MainFrame.HistroyType.CheXiao:

                    ModelMgr(data.objName, data, Visiable.visi);

                break;
            case MainFrame.HistroyType.HuiFu:

                    ModelMgr(data.objName, data, Visiable.visi);

                break;
        }
    }

    /// <summary>
    /// 复制
    /// </summary>
    /// <param name="data"></param>
    private static void CopyCtr(HistroyData data, int currentID)
    {

        switch (MainFrame.histroyType)
        {
            case MainFrame.HistroyType.CheXiao:

                    ModelMgr(data.objName, data, Visiable.visi);

                break;
            case MainFrame.HistroyType.HuiFu:

                    ModelMgr(data.objName, data, Visiable.visi);
                
                break;
        }
    }

    private static void DestroyCtr(HistroyData data, int currentID)
    {

        // Hides the object whatever the direction.
        ModelMgr(data.objName, data, Visiable.unvisi);   
    }

    private static GameObject FindObj(string name)
    {
        // Searches by name under the "Model" object.
        Transform temp = GameObject.Find("Model").transform.Find(name);
        if (temp != null)
        {
            return temp.gameObject;
        }
        return null;
    }
    #endregion

    private static void QiangCubeMgr(string objName, HistroyData data, int currenID)
    {
        // For names containing "cube", only the material whose name equals the recorded face gets
        // the stored texture. For "floor", the single material gets it.
        if (objName.Contains("cube"))
        {
            GameObject obj = GameObject.Find(objName);
            Material[] mats = obj.GetComponent<MeshRenderer>().materials;
            for (int i = 0; i < mats.Length; i++)
            {
                if (mats[i].name == data.face)
                {
                    mats[i].SetTexture("_MainTex", data.tex);
                    MainFrame.histroyType = MainFrame.HistroyType.None;
                    break;
                }
            }
        }
        else if (objName.Contains("floor"))
        {
            GameObject obj = GameObject.Find(objName);
            Material mat = obj.GetComponent<MeshRenderer>().material;
            mat.SetTexture("_MainTex", data.tex);
            MainFrame.histroyType = MainFrame.HistroyType.None;
        }
        // The order data is set for this step even when neither name branch matched.
        OrderMgr.SetOrderDataOfHistroyCtr(currenID);
        CommonUtils.SetLog("撤销回复墙地的材质+恢复/撤销到那一步就修改那一步的订单数据");

    }

    public static Visiable visiable = Visiable.unvisi;

    /// <summary>
    /// 点击撤销按钮改变模型状态
	/// 模型管理
    /// </summary>
    private static void ModelMgr(string objName,HistroyData data, Visiable able)
    {
        // A record whose object is no longer under "Model" is skipped.
        GameObject obj = FindObj(objName);
        if (!obj)
        {
            return;
        }
        // The tool is detached before the transform changes and reattached afterwards, so it
        // follows the moved object.
        OperateTool.UpdateTool(null);
        obj.transform.position = data.position;
        obj.transform.localScale = data.scale;
        obj.transform.eulerAngles = data.anagle;
        
        OperateTool.UpdateTool(obj.transform);
        // Resets the direction so a later call does not repeat it, and resets the open type.
        MainFrame.histroyType = MainFrame.HistroyType.None;

        switch (able)
        {
            case Visiable.visi:
                obj.SetActive(true);
                break;
            case Visiable.unvisi:
                obj.SetActive(false);
                break;

        }

        MainFrame.histroyType = MainFrame.HistroyType.None;
        MainFrame.openType = MainFrame.OpenType.noraml;
    }
}


/// <summary>
/// 编辑的历史记录
/// </summary>
public class HistroyData
{
    /// <summary>
    /// 编辑的数据
    /// </summary>
    public Vector3 position;
    public Vector3 scale;
    public Vector3 anagle;
    /// <summary>
    /// Texture captured before the change; type "0" steps restore it.
    /// </summary>
    public Texture2D tex;
    /// <summary>
    /// The model ID is only filled when JSON was given.
    /// </summary>
    public string modelID;

    /// <summary>
    /// 操作的类型
    /// </summary>
    public string type;
    /// <summary>
    /// 面
    /// </summary>
    public string face;
    /// <summary>
    /// 物体的名
    /// </summary>
    public string objName;

    /// <summary>
    /// 操作的类型
    /// </summary>
    public string typeKey;

    /// <summary>
    /// Chooses how a type "1" step is replayed and how it reverses its neighbour.
    /// </summary>
    public HistroyRecodMgr.MgrType mgrType;

	/// <summary>
	/// Kept only when non-null.
	/// </summary>
	public JsonData json;
}
