using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Material replacement (材质替换) of a placed combined model. While the panel is open only the
/// replacement layer is shown: ChildObjMaterialController moves the model onto that layer and
/// makes its parts pickable, BackSelectObjLayer puts it back. In Plan mode parts are picked from
/// the panel's list, in Free mode by hovering and clicking them in the scene (MouseEnter).
/// </summary>
public static class MaterialTiHuanController
{
    public enum EditorStyle
    {
        Plan,
        Free
    }

    public static EditorStyle styleModel = EditorStyle.Plan;

    /// <summary>
    /// The floor plane shown under the model while replacing.
    /// </summary>
    public static GameObject plane;

    //模型各物体原来的层
    private static readonly Dictionary<GameObject, int> oriLayers = new Dictionary<GameObject, int>();
    //为自由模式拾取而加的碰撞体
    private static readonly List<Collider> addColliders = new List<Collider>();

    /// <summary>
    /// Puts obj and all its children on the replacement layer, remembering their layers, and gives
    /// each part under its "Combine" child a MouseEnter (with the part's colour) and a collider so
    /// that it can be hovered and clicked in Free mode.
    /// </summary>
    public static void ChildObjMaterialController(GameObject obj)
    {
        if (obj == null) return;
        oriLayers.Clear();
        addColliders.Clear();
        foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
        {
            // the preview plane is already on the layer and is removed on its own
            if (t.gameObject == plane) continue;
            oriLayers[t.gameObject] = t.gameObject.layer;
            t.gameObject.layer = LyMgr.L_Tihuan_material;
        }

        Transform combine = obj.transform.Find("Combine");
        if (combine == null) return;
        for (int i = 0; i < combine.childCount; i++)
        {
            Transform part = combine.GetChild(i);
            MeshRenderer render = part.GetComponent<MeshRenderer>();
            if (render == null) continue;
            MouseEnter mouseEnter = part.GetComponent<MouseEnter>();
            if (mouseEnter == null)
            {
                mouseEnter = part.gameObject.AddComponent<MouseEnter>();
            }
            mouseEnter.combineObj = combine.gameObject;
            mouseEnter.iniColor = render.material.GetColor("_Color");
            if (part.GetComponent<Collider>() == null)
            {
                MeshFilter filter = part.GetComponent<MeshFilter>();
                MeshCollider collider = part.gameObject.AddComponent<MeshCollider>();
                if (filter != null)
                {
                    collider.sharedMesh = filter.sharedMesh;
                }
                addColliders.Add(collider);
            }
        }
    }

    /// <summary>
    /// Puts the model's objects back on their own layers and takes away the pick colliders.
    /// </summary>
    public static void BackSelectObjLayer(GameObject obj)
    {
        foreach (var kv in oriLayers)
        {
            if (kv.Key != null)
            {
                kv.Key.layer = kv.Value;
            }
        }
        oriLayers.Clear();
        for (int i = 0; i < addColliders.Count; i++)
        {
            if (addColliders[i] != null)
            {
                Object.Destroy(addColliders[i]);
            }
        }
        addColliders.Clear();
        styleModel = EditorStyle.Plan;
    }

    /// <summary>
    /// Removes the floor plane shown under the model.
    /// </summary>
    public static void Delete_Plane()
    {
        if (plane != null)
        {
            Object.Destroy(plane);
        }
        plane = null;
    }
}
