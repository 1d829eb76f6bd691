using UnityEngine;

/// <summary>
/// While a good downloads, its stand-in (the progress bar, or the model itself) follows the mouse
/// over the surface its placement code belongs on: the floor, the roof or a wall face. A left
/// click that is not on the UI drops it where it is. While something follows the mouse, the drag
/// components leave the mouse alone (mGetBool).
/// </summary>
public class DowningMoveCtr : MonoBehaviour
{
    public enum LayerType
    {
        Floor,
        Roof,
        Face
    }

    /// <summary>
    /// The surface of the last placed good; ReceiveMessage.SetCompont sets it from the placement
    /// code.
    /// </summary>
    public static LayerType type = LayerType.Floor;

    /// <summary>
    /// The object that follows the mouse.
    /// </summary>
    public static GameObject obj;

    /// <summary>
    /// The placement code of the good being downloaded; it picks the surface to follow.
    /// </summary>
    public string layer;

    private static DowningMoveCtr following;

    public static bool mGetBool()
    {
        return following != null && obj != null;
    }

    void OnEnable()
    {
        following = this;
    }

    void OnDisable()
    {
        if (following == this)
        {
            following = null;
        }
    }

    void Update()
    {
        if (obj == null)
        {
            enabled = false;
            return;
        }
        if (Input.GetMouseButtonDown(0) && !ShareFunction.CursorOnGUI)
        {
            // Dropped: it stays where it is and the drag components take the mouse back.
            enabled = false;
            return;
        }
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        Vector3 point;
        if (MousePoint(cam, layer, out point))
        {
            obj.transform.position = point;
        }
    }

    /// <summary>
    /// Where the mouse meets the surface of the placement code, if it does. Over the roof (lowered
    /// on the ceiling plan) a good stays at wall height, as TuoDongRoof keeps roof goods.
    /// </summary>
    internal static bool MousePoint(Camera cam, string layer, out Vector3 point)
    {
        RaycastHit hit;
        int mask = SurfaceMask(layer);
        bool over = Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask);
        point = mask == 1 << LyMgr.L_RoofLayer ? new Vector3(hit.point.x, DHConfig.WallHeight, hit.point.z) : hit.point;
        return over;
    }

    internal static int SurfaceMask(string layer)
    {
        LayerType surface = type;
        switch (layer)
        {
            case "1":
            case "63":
                surface = LayerType.Floor;
                break;
            case "2":
            case "201":
            case "61":
            case "64":
                surface = LayerType.Roof;
                break;
            case "3":
            case "62":
                surface = LayerType.Face;
                break;
        }
        switch (surface)
        {
            case LayerType.Roof:
                return 1 << LyMgr.L_RoofLayer;
            case LayerType.Face:
                return 1 << LyMgr.L_WallLayer;
            default:
                return 1 << LyMgr.L_FloorLayer;
        }
    }
}
