/*
 * Resets the scene by emptying static stores held across many managers, and owns the static list
 * of spawned model objects and the order data that other code fills. CleanScenes runs
 * CleanFurniture first, which destroys every tracked model and closes the related tool and product
 * windows. It then clears the remaining stores and switches the view back to 2D.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataMgr
{
    public static void CleanScenes()
    {
        Debug.Log("清空画布执行这里");
        CleanFurniture();
        DrawHouseUnit.unique.Clear();
        HouseMng.Clear();
        EditRegion.DeleteAll();
        HouseDeco.Clear();
        MatsUtil.Clear();
        DWMng.Clean();
        sameIDList.Clear();
        JieGouMgr.CleanData();
        ClearAttrPlan();
        DWinfo.hole_frame.Clear();
        Mess.OnViewState(Enums.ViewType.TwoD);
    }

    public static void CleanFurniture()
    {
        InputEvt.mNull?.Invoke();
        OrderModelData.Clear();
        CleanModel();
    }

    private static void ClearAttrPlan()
    {
        CommonUtils.CloseAttr(AttrNameType.struct_zhuzi);
    }

    public static List<GameObject> AllModelInfoList = new List<GameObject>();
    public static Dictionary<string, List<GoodsInfo>> sameIDList = new Dictionary<string, List<GoodsInfo>>();

    private static void CleanModel()
    {
        // Returns early on an empty list, so the tool, selection and product-window calls below
        // run only after at least one model was destroyed.
        if (AllModelInfoList.Count == 0) return;
        for (int i = 0; i < AllModelInfoList.Count; i++)
        {
            Object.Destroy(AllModelInfoList[i]);
        }
        AllModelInfoList.Clear();
        OperateTool.UpdateTool(null);
        ModelSelect.CloseUI(null);
        CommInter.OnCloseWindow(PanelName.UIProduct, true);
    }

    public static Dictionary<string, List<OrderModelData>> OrderModelData = new Dictionary<string, List<OrderModelData>>();
}
