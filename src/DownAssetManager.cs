using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a goods button (named after the goods id) and puts that good into the scene when the
/// button is clicked: doors and windows (placement codes 41-53) go through DWMng; while the model
/// replace tool is on, the good replaces the selected model; any other good is downloaded with a
/// progress bar that follows the mouse over its surface and is placed where the bar stands when
/// the download ends.
/// </summary>
public class DownAssetManager : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// The good's placement code ("layer" in the server's data).
    /// </summary>
    public string type;

    /// <summary>
    /// The list the button belongs to.
    /// </summary>
    public CommIngType commingType;

    /// <summary>
    /// True while this button's good is downloading; a second click meanwhile does nothing.
    /// </summary>
    public bool m_ison;

    /// <summary>
    /// The list row the button shows.
    /// </summary>
    public JsonData jsonData;

    public void OnPointerClick(PointerEventData eventData)
    {
        OnDown();
    }

    private void OnDown()
    {
        int goodID;
        if (m_ison || !int.TryParse(gameObject.name, out goodID))
        {
            return;
        }
        // In hard decoration a surface good (tile, floor, wallpaper, paint, trim line) is not placed:
        // HouseDeco takes it and lays it on the surface clicked next.
        if (EnumList.payProject == EnumList.PayProjec.YingZhuang && IsSurfaceGood(EnumList.m_commType))
        {
            Transform frame = transform.Find("frame");
            MessageInterface<MessageDef.IsCommTexture>.Dispatch(new MessageDef.IsCommTexture
            {
                arg_Type = EnumList.m_commType,
                arg_texture = frame != null ? frame.GetComponent<UnityEngine.UI.RawImage>().texture : null,
                arg_id = gameObject.name,
                arg_jsondata = jsonData
            });
            return;
        }
        string layer = type;
        if (string.IsNullOrEmpty(layer) && jsonData != null && ReadJSON.ContainsKey(jsonData, "layer"))
        {
            layer = jsonData["layer"].ToString();
        }
        switch (layer)
        {
            case "41":
            case "42":
            case "43":
            case "51":
            case "52":
            case "53":
                DWMng.CreateDW(goodID, layer);
                return;
        }
        if (script.OverrideModelToolPlaneController.SType == script.OverrideModelToolPlaneController.ToolSelect.TiHuanModel && CommData.m_seleObject != null)
        {
            Model.Repalce(CommData.m_seleObject, goodID);
            script.OverrideModelToolPlaneController.SType = script.OverrideModelToolPlaneController.ToolSelect.None;
            return;
        }
        SystemEvt.StartCoroutineAction(Place(goodID, layer));
    }

    private IEnumerator Place(int goodID, string layer)
    {
        m_ison = true;
        GoodData data = new GoodData
        {
            goodID = goodID.ToString(),
            position = StartPosition(layer),
            angle = Vector3.zero,
            scale = Vector3.one,
            size = Vector3.one,
            center = Vector3.zero,
            goodType = layer
        };
        GameObject pBar = CommonUtils.LoadProgressbar(goodID, gameObject.name, layer);
        pBar.transform.position = data.position;
        DowningMoveCtr.obj = pBar;
        pBar.AddComponent<DowningMoveCtr>().layer = layer;

        // The download is stepped here so that the spot where the bar stands when it ends is
        // where the model goes.
        IEnumerator down = Model.DownGood(data, pBar, false);
        int count = DataMgr.AllModelInfoList.Count;
        while (true)
        {
            if (pBar)
            {
                data.position = pBar.transform.position;
            }
            if (!down.MoveNext())
            {
                break;
            }
            yield return down.Current;
        }
        if (DataMgr.AllModelInfoList.Count > count)
        {
            // The step that ended the download added the placed model last; undo hides it again.
            GameObject placed = DataMgr.AllModelInfoList[DataMgr.AllModelInfoList.Count - 1];
            ModelInfo modelInfo = placed.GetComponent<ModelInfo>();
            HistroyRecodMgr.RecodData(placed.name, null, modelInfo.info.json, "1", null, placed.transform.position, placed.transform.localScale, placed.transform.eulerAngles, modelInfo.info.type, HistroyRecodMgr.MgrType.build);
        }
        if (pBar)
        {
            Destroy(pBar);
        }
        if (DowningMoveCtr.obj == pBar)
        {
            DowningMoveCtr.obj = null;
        }
        if (this != null)
        {
            m_ison = false;
        }
    }

    private static bool IsSurfaceGood(CommIngType type)
    {
        switch (type)
        {
            case CommIngType.yz_ceramicTile:
            case CommIngType.yz_Carpet:
            case CommIngType.yz_Floor:
            case CommIngType.yz_wallpaper:
            case CommIngType.yz_WallCloth:
            case CommIngType.yz_KickingLine:
            case CommIngType.yz_grindingKnife:
            case CommIngType.yz_DecoratingLine:
            case CommIngType.yz_Bodaxian:
            case CommIngType.cell_dingjiaoxian:
            case CommIngType.cell_tuliao:
            case CommIngType.cell_youqi:
            case CommIngType.cell_koubian:
            case CommIngType.cell_DecoratingLine:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Where the mouse points on the floor, else where the middle of the view meets it, else the
    /// origin. A roof good (by DowningMoveCtr's surface for its placement code) starts where the
    /// mouse points on the roof, at wall height as DowningMoveCtr keeps it, while the roof is there.
    /// </summary>
    private static Vector3 StartPosition(string layer)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return Vector3.zero;
        }
        Vector3 point;
        if (DowningMoveCtr.SurfaceMask(layer) == 1 << LyMgr.L_RoofLayer && DowningMoveCtr.MousePoint(cam, layer, out point))
        {
            return point;
        }
        int floor = 1 << LyMgr.L_FloorLayer;
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, floor))
        {
            return hit.point;
        }
        if (Physics.Raycast(cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)), out hit, Mathf.Infinity, floor))
        {
            return hit.point;
        }
        return Vector3.zero;
    }
}
