/*
 * Creates water-jet medallion planes under one shared parent, selects them for editing with
 * MergeDrag's handles and answers the panel's reset and delete messages. Create builds a textured
 * rectangle, gives it a box collider and ObjectDrag, records its first position and scale in
 * origins and then calls Select. Reset and delete both act on MergeDrag.targetObject. SetLayer
 * moves all medallions to one layer and sets canPinHua to Yes only for the edit-region layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinHuaMgr
{
    /// <summary>
    /// Made on the first Create, under the edited region's parent when a region is being edited.
    /// </summary>
    public static GameObject pinHuaObjParent = null;
    public enum CanPinHua
    {
        Yes = 0,
        No = 1
    }
    public static CanPinHua canPinHua;
    public static void SetLayer(LayerMask Layer)
    {
        if (pinHuaObjParent == null)
        {
            return;
        }
        if (pinHuaObjParent.transform.childCount > 0)
        {
            for (int i = 0; i < pinHuaObjParent.transform.childCount; i++)
            {
                // Only direct children change layer.
                pinHuaObjParent.transform.GetChild(i).gameObject.layer = Layer;
            }
        }
        if (Layer == LyMgr.L_EditRegion)
        {
            canPinHua = CanPinHua.Yes;
        }
        else
        {
            canPinHua = CanPinHua.No;
        }
    }
    /// <summary>
    /// Suffix for medallion names; it only grows, so each name differs.
    /// </summary>
    static int num = 0;
    /// <summary>
    /// Where each medallion was laid and how big, so that reset can put it back.
    /// </summary>
    static readonly Dictionary<GameObject, KeyValuePair<Vector3, Vector3>> origins = new Dictionary<GameObject, KeyValuePair<Vector3, Vector3>>();

    /// <summary>
    /// Lays a water-jet medallion (水刀拼花) of the good's size, with its picture, at point on the
    /// surface whose regions are being edited, and selects it.
    /// </summary>
    public static GameObject Create(Vector3 point, Texture2D tex, Vector2 size)
    {
        if (pinHuaObjParent == null)
        {
            pinHuaObjParent = new GameObject("PinHuaParent");
            if (EditRegion.curEditRg != null)
            {
                pinHuaObjParent.transform.SetParent(EditRegion.curEditRg.parent, false);
            }
        }
        // The rectangle is centred on the origin, so the medallion's pivot is its centre and lands
        // at point.
        List<Vector2> pl = new List<Vector2>
        {
            new Vector2(-size.x / 2, -size.y / 2), new Vector2(size.x / 2, -size.y / 2),
            new Vector2(size.x / 2, size.y / 2), new Vector2(-size.x / 2, size.y / 2)
        };
        // The material is instantiated, so each medallion keeps its own texture.
        GameObject go = MeshGenerator.T_Plane(pl, 0, false, "PinHua" + num++, UnityEngine.Object.Instantiate(Resources.Load("Materials/Mat")) as Material);
        go.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUV(go.GetComponent<MeshFilter>().mesh, size, Vector2.zero, 0, Enums.AlignmentType.CenterCenter, false);
        UnityEngine.Object.Destroy(go.GetComponent<PolygonInfo>());
        go.transform.SetParent(pinHuaObjParent.transform);
        // Just above the region's planes (0.01), so it shows over the floor it is laid on.
        go.transform.position = new Vector3(point.x, point.y + 0.002f, point.z);
        go.tag = "PinHua";
        go.layer = EditRegion.curEditRg != null ? LyMgr.L_EditRegion : LyMgr.L_FloorLayer;
        // The collider is added after the mesh exists so Unity fits it to the mesh; MergeDrag
        // places the handles from this collider.
        go.AddComponent<BoxCollider>();
        go.AddComponent<ObjectDrag>();
        SetPlaneTexture(go, tex);
        // Recorded after placement, so reset returns the medallion to where it was laid.
        origins[go] = new KeyValuePair<Vector3, Vector3>(go.transform.position, go.transform.localScale);
        Select(go);
        return go;
    }

    /// <summary>
    /// Shows the medallion's eight handles and the reset/delete buttons beside it.
    /// </summary>
    public static void Select(GameObject go)
    {
        MergeDrag.targetObject = go;
        MergeDrag.CreateParentTran(ClickModeType.ShuiMoDao);
        MergeDrag.CreateEightPoints(ClickModeType.ShuiMoDao, go);
        CommInter.OnOpenWindow(PanelName.UIMedallionReset);
        MessageInterface<MessageDef.OnParquet>.Dispatch(new MessageDef.OnParquet { po = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(go.transform.position)) });
        // Removing before adding keeps a single subscription however often Select runs.
        MessageInterface<MessageDef.OnResetMedalion>.msgHandler -= OnReset;
        MessageInterface<MessageDef.OnResetMedalion>.msgHandler += OnReset;
        MessageInterface<MessageDef.OnDestroyMedalion>.msgHandler -= OnDestroy;
        MessageInterface<MessageDef.OnDestroyMedalion>.msgHandler += OnDestroy;
    }

    static void OnReset(MessageDef.OnResetMedalion arg)
    {
        // The message's content is not read; the target is whatever the handles are on, and
        // objects not made here are ignored.
        GameObject go = MergeDrag.targetObject;
        if (go == null || !origins.ContainsKey(go))
            return;
        go.transform.position = origins[go].Key;
        go.transform.localScale = origins[go].Value;
        // Handles move onto the restored box.
        MergeDrag.DragCubeObj(go);
    }

    static void OnDestroy(MessageDef.OnDestroyMedalion arg)
    {
        GameObject go = MergeDrag.targetObject;
        if (go == null || !origins.ContainsKey(go))
            return;
        origins.Remove(go);
        // The target is cleared before Destroy, which also runs ObjectDrag.OnDestroy on the
        // medallion.
        MergeDrag.targetObject = null;
        MergeDrag.HideShowPoints(false);
        UnityEngine.Object.Destroy(go);
        CommInter.OnCloseWindow(PanelName.UIMedallionReset, true);
    }

    /// <summary>
    /// 生成水磨石纹理材质
    /// </summary>
    /// <param name="go"></param>
    /// <param name="tex"></param>
    public static void SetPlaneTexture(GameObject go, Texture2D tex)
    {
        // Renderer.material returns this object's own material instance.
        go.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
    }
}
