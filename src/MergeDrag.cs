/*
 * Shows eight drag handles on the top face of a selected object's box collider and turns drags on
 * them into new scale and position values for that object. The handles live under pointsParent,
 * which is attached to allParent, the container chosen for the current click mode.
 * CreateParentTran sets that container and CreateEightPoints then builds or reuses the handles.
 * Handle i is named i and stored at dragPoints[i]. SetPointPosition and mGetPoint share one slot
 * order, so during a drag a handle's name picks its opposite slot (i + 4 mod 8), which stays
 * fixed. All state is static and shared by every caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using script.common;
using Enums;

public class MergeDrag
{
	/// <summary>
	/// Tag and layer name for the handles, filled by SetLayer for the current mode and read right
	/// after each call.
	/// </summary>
	private static string m_tag;
    private static string m_layer;
    /// <summary>
    /// Scratch reference used only while the existing handles are re-tagged.
    /// </summary>
    private static Transform m_trans;
    //记录每层所有顶点
    public static List<GameObject> dragPoints = new List<GameObject>();
    /// <summary>
    /// Loaded once on first use and kept for later builds; PinHuaPointDrag swaps these on start, on
    /// press and on release.
    /// </summary>
    public static Material SelectedMat,UnselctedMat;//选中的拖拽点的材质和未选中的材质
    public static GameObject pointsParent;//拖拽点的父节点
    /// <summary>
    /// Mode the handles were last set up for; PinHuaPointDrag reads it to choose which object a
    /// handle drag resizes.
    /// </summary>
    public static ClickModeType currClickType = ClickModeType.None;
    /// <summary>
    /// CreateEightPoints fetches this only when it is null, so callers that change mode call
    /// CreateParentTran first.
    /// </summary>
    public static GameObject allParent;
    /// <summary>
    /// Object being moved or resized; ObjectDrag and PinHuaMgr set it before the handles are built.
    /// </summary>
    public static GameObject targetObject;
    /// <summary>
	/// 点击空白处，拖拽点消失
	/// </summary>
	public static void MergeDragUpdate()
	{
        // Only runs while the handles are visible; a click that hits anything other than a
        // structural part, a ceiling or a water-channel object hides them. A click that hits
        // nothing leaves them as they are.
        if (Input.GetMouseButtonDown(0) && pointsParent != null && pointsParent.activeSelf)
		{
            // Clicks in any other view mode leave the handles as they are.
            if (EnumList.viewMode == Enums.ViewType.Free || EnumList.viewMode == Enums.ViewType.Top)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
                {
                    if (!hit.collider.gameObject.CompareTag("JieGou") && !hit.collider.gameObject.CompareTag("Jiaju_roof") && !hit.collider.gameObject.CompareTag("PinHua"))
                    {
                        HideShowPoints(false);
                    }
                }
            }
		}
	}
    /// <summary>
    /// 生成父节点
    /// </summary>
    /// <param name="clickMode"></param>
    public static void CreateParentTran(ClickModeType clickMode)
    {
        // Because the mode is stored here, a following CreateEightPoints call with the same mode
        // finds no mode change and keeps the existing handles.
        currClickType = clickMode;
        // Any mode not listed leaves allParent as it was.
        switch (clickMode)
        {
            case ClickModeType.JieGou:
                allParent = JieGouMgr.JieGouParent;
                break;
            case ClickModeType.DiaoDing:
                allParent = DownAssetController.Model;
                break;
            case ClickModeType.ShuiMoDao:
                allParent = PinHuaMgr.pinHuaObjParent;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 创建包围盒8个角点
    /// </summary>
    /// <param name="clickMode"></param>
    /// <param name="cubeObj"></param>
    public static void CreateEightPoints(ClickModeType clickMode, GameObject cubeObj)
    {
        if (allParent == null)
        {
            CreateParentTran(clickMode);
        }
        // Existing handles are moved under this mode's container and given its tag and layer. The
        // tag matters because MergeDragUpdate hides the handles on any click whose hit lacks one
        // of the three mode tags.
        if (pointsParent != null)
        {
            SetLayer(clickMode);
            pointsParent.transform.SetParent(allParent.transform);
            pointsParent.tag = m_tag;
            pointsParent.layer = LayerMask.NameToLayer(m_layer);
            for (int i = 0; i < pointsParent.transform.childCount; i++)
            {
                m_trans = pointsParent.transform.GetChild(i);
                m_trans.gameObject.layer = LayerMask.NameToLayer(m_layer);
                m_trans.gameObject.tag = m_tag;
            }
        }
        // On a mode switch the old handle set is cleared and destroyed so that the count check
        // below rebuilds all eight with the right drag components under a new parent. Destroy is
        // deferred to the end of the frame, so the field is cleared at once.
        if (currClickType != clickMode)
        {
            currClickType = clickMode;
            dragPoints.Clear();
            UnityEngine.Object.Destroy(pointsParent);
            pointsParent = null;
        }
        // The materials load only when a field is still empty, so later builds reuse them.
        if (SelectedMat == null || UnselctedMat == null)
        {
            SelectedMat = Resources.Load("ShuiDao/Materials/selectedMat") as Material;
            UnselctedMat = Resources.Load("ShuiDao/Materials/UnselectMat") as Material;
            Resources.UnloadUnusedAssets();
        }
        // Handles are built only when none exist, so repeated selections move the same eight
        // objects instead of making new ones.
        if (dragPoints.Count == 0)
        {
            SetLayer(clickMode);
            GameObject point = Resources.Load<GameObject>("ShuiDao/Prefabs/Anchor");
            Resources.UnloadUnusedAssets();
            // A new parent starts at the origin with unit scale before it is attached to the
            // container.
            if (pointsParent == null)
            {
                pointsParent = new GameObject("PointsParent");
                pointsParent.transform.localPosition = Vector3.zero;
                pointsParent.transform.localScale = Vector3.one;
                pointsParent.transform.SetParent(allParent.transform);
                pointsParent.tag = m_tag;
                pointsParent.layer = LayerMask.NameToLayer(m_layer);
            }
            // Every mode gets PinHuaPointDrag; structure mode also adds JieGouDragPointMgr.
            for (int i = 0; i < 8; i++)
            {
				GameObject point1 = UnityEngine.Object.Instantiate(point);
                point1.transform.localPosition = Vector3.zero;
                point1.transform.SetParent(pointsParent.transform);
                switch (clickMode)
                {
                    case ClickModeType.JieGou:
                        point1.AddComponent<JieGouDragPointMgr>();
                        point1.AddComponent<PinHuaPointDrag>();
                        break;
                    case ClickModeType.DiaoDing:
                        point1.AddComponent<PinHuaPointDrag>();
                        break;
                    case ClickModeType.ShuiMoDao:
                        point1.AddComponent<PinHuaPointDrag>();
                        break;
                }
                dragPoints.Add(point1);
                // OnDragPoint matches this slot-number name to find the handle's opposite.
                point1.name = i.ToString();
                point1.tag = m_tag;
                point1.layer = LayerMask.NameToLayer(m_layer);
            }
        }
        // Runs whether the handles are new or reused, so they always land on the given object.
        SetPointPosition(cubeObj, dragPoints);
    }
    /// <summary>
    /// The stored fields are the result. The empty return value carries nothing.
    /// </summary>
    private static string SetLayerStr(string tag, string layer)
    {
        m_tag = tag;
        m_layer = layer;
        return string.Empty;
    }
    /// <summary>
    /// Structure mode uses JieGou for tag and layer, ceilings Jiaju_roof for both, and the
    /// water-channel mode layer EditRegion with tag PinHua; any other mode keeps layer Default.
    /// </summary>
    private static string SetLayer(ClickModeType clickMode)
    {
        string layerStr = "Default";
        string tagStr = string.Empty;
        switch (clickMode)
        {
            case ClickModeType.JieGou:
                layerStr = "JieGou";
                tagStr = "JieGou";
                break;
            case ClickModeType.DiaoDing:
                layerStr = "Jiaju_roof";
                tagStr = "Jiaju_roof";
                break;
            case ClickModeType.ShuiMoDao:
                layerStr = "EditRegion";
                tagStr = "PinHua";
                break;
        }
        return SetLayerStr(tagStr, layerStr);
    }
    /// <summary>
    /// 拖拽点改变包围盒大小
    /// </summary>
    /// <param name="target">拖拽的GameObject</param>
    /// <param name="targetPoint">拖拽点</param>
    public static void DragPoint(GameObject target, GameObject targetPoint)
    {
        // The target is resized first, then the handles move onto the new box, so the dragged
        // handle follows the changed edge.
        OnDragPoint(target, targetPoint);
        SetPointPosition(target, dragPoints);
    }
    /// <summary>
    /// 改变包围盒大小，四个角随之移动
    /// </summary>
    public static void DragCubeObj(GameObject cubeObj)
    {
        // Nothing to update before any handles exist.
        if (dragPoints.Count <= 0 || cubeObj == null)
        {
            return;
        }
        SetPointPosition(cubeObj, dragPoints);
    }
    /// <summary>
    /// 设置拖拽点位置,8个角
    /// </summary>
    private static void SetPointPosition(GameObject target, List<GameObject> points)
    {
        if (target == null)
        {
            return;
        }
        Vector3 center = target.transform.GetComponent<BoxCollider>().center;
        // Half extents, so center ± size gives the faces in local space.
        Vector3 size = target.transform.GetComponent<BoxCollider>().size / 2f;
        // Handles are raised this far above the top face so they sit just over it rather than in
        // it.
        float y = 0.001f;
        // Example: a collider centred at 0 with size (2, 1, 4) gives slot 0 at local (-1, 0.501,
        // 2) and slot 3 at (1, 0.501, 0) before TransformPoint.
        List<Vector3> AnchorPos = new List<Vector3>() {
            new Vector3(center.x - size.x,center.y + size.y + y,center.z + size.z),
            new Vector3(center.x,center.y + size.y + y,center.z + size.z),
            new Vector3(center.x + size.x,center.y + size.y + y,center.z + size.z),
            new Vector3(center.x + size.x,center.y + size.y + y,center.z),
            new Vector3(center.x + size.x,center.y + size.y + y,center.z - size.z),
            new Vector3(center.x,center.y + size.y + y,center.z - size.z),
            new Vector3(center.x - size.x,center.y + size.y + y,center.z - size.z),
            new Vector3(center.x - size.x,center.y + size.y + y,center.z),
        };
        for (int i = 0; i < AnchorPos.Count; i++)
        {
            // The list must hold at least eight handles; an empty list stops at once.
            if (points.Count <= 0)
            {
                return;
            }
            GameObject pointi = points[i];
            Vector3 anchorWorldPos = target.transform.TransformPoint(AnchorPos[i]);
            pointi.transform.localPosition = anchorWorldPos;
            // Copying the target's rotation keeps the handles aligned with its axes.
            pointi.transform.eulerAngles = target.transform.eulerAngles;
            pointi.SetActive(true);
        }
    }
    /// <summary>
    /// Resizes the target so the dragged handle follows the mouse on the floor and the opposite
    /// handle stays put. A drag off the floor layer leaves the target as it is; with no button held,
    /// j stays at the world origin.
    /// </summary>
    private static void OnDragPoint(GameObject target, GameObject targetPoint)
    {
        if (target == null || targetPoint == null)
        {
            return;
        }
        Vector3 j = Vector3.zero;//鼠标点击处的点
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer"))) //只计算地板层碰撞点
            {
                j = hit.point;
                // The hit is brought to the target's height, so sizes are measured across the
                // floor only.
                j.y = target.transform.position.y;
            }
            else return;
        }
        //原来的包围盒大小
        BoxCollider b = target.transform.GetComponent<BoxCollider>();
        if (b == null)
        {
            return;
        }
        // Mouse point in the target's local space, used to hold edge handles to one axis.
        Vector3 v = target.transform.InverseTransformPoint(j); ;

        float db0 = 0.0f;
        float db1 = 0.0f;
        // Edge handles move along a single local axis. Handles 1 and 5 keep only the local z of
        // the mouse, 3 and 7 only its x, and the result goes back to world space, so moving the
        // mouse across that axis changes nothing.
        if (targetPoint.name == "1" || targetPoint.name == "3" || targetPoint.name == "5" || targetPoint.name == "7")
        {
            switch (targetPoint.name)
            {
                case "1":
                    v = new Vector3(0, 0, v.z);
                    break;
                case "3":
                    v = new Vector3(v.x, 0, 0);
                    break;
                case "5":
                    v = new Vector3(0, 0, v.z);
                    break;
                case "7":
                    v = new Vector3(v.x, 0, 0);
                    break;
            }
            j = target.transform.TransformPoint(v);
        }else if(targetPoint.name == "0" || targetPoint.name == "2" || targetPoint.name == "4" || targetPoint.name == "6")
        {
            // World corners of the top face: ol is slot 0, or slot 2, oo slot 4 and ot slot 6.
            // olor is then the box width, olot its depth and laoo the 0–4 diagonal.
            Vector3 ol = mGetPoint(target, 0);
            Vector3 oo = mGetPoint(target, 4);
            Vector3 or = mGetPoint(target, 2);
            Vector3 ot = mGetPoint(target, 6);

            float olor = Vector3.Distance(ol, or);
            float olot = Vector3.Distance(ol, ot);
            float laoo = Vector3.Distance(ol, oo);
            // Example: a top face 3 wide and 4 deep has a diagonal of 5, so db0 = 0.6 and db1 =
            // 0.8. SetScale splits the new diagonal by these ratios to keep the proportions.
            db0 = olor / laoo;//是0的宽与4的宽的比值
            db1 = olot / laoo;//是0的高与4的高的比值
            if (targetPoint.name == "0" || targetPoint.name == "4")
            {
                //直线oo:olo0 y = kx+b  z = k(x-m)+n
                float k = (ol.z - oo.z) / (ol.x - oo.x);

                // Foot of the perpendicular from the mouse to the line z = k(x − oo.x) + oo.z, so
                // the corner slides only along the 0–4 diagonal. Example: with k = 1, oo at the
                // origin and the mouse at (2, 0), x = (0 + 1·0 + 2)/2 = 1 and z = 1.
                float x = (k * k * oo.x + k * (j.z - oo.z) + j.x) / (k * k + 1);
                float z = k * (x - oo.x) + oo.z;
                j = new Vector3(x, j.y, z);

            }
            else if (targetPoint.name == "2" || targetPoint.name == "6")
            {
                //直线o2o6 y = kx+b z = k(x-m)+n
                float k = (or.z - ot.z) / (or.x - ot.x);

                // The same projection, onto the 2–6 diagonal through ot.
                float x = (k * k * ot.x + k * (j.z - ot.z) + j.x) / (k * k + 1);
                float z = k * (x - ot.x) + ot.z;
                j = new Vector3(x, j.y, z);
            }
        }
        // Each handle is measured against its opposite slot, which SetScale keeps in place.
        switch (targetPoint.name)
        {
            case "1":
                SetScale(target, "5", j, "forward", db0, db1);
                break;
            case "3":
                SetScale(target, "7", j, "right",db0, db1);
                break;
            case "5":
                SetScale(target, "1", j, "forward",db0, db1);
                break;
            case "7":
                SetScale(target, "3", j, "right",db0, db1);
                break;


            case "0":
                SetScale(target, "4", j, "dengbi", db0, db1);
                break;
            case "2":
                SetScale(target, "6", j, "dengbi", db0, db1);
                break;
            case "4":
                SetScale(target, "0", j, "dengbi",db0,db1);
                break;
            case "6":
                SetScale(target, "2", j, "dengbi",db0,db1);
                break;
        }
    }

    /// <summary>
    /// Returns the world position of slot i on the collider's top face, in the same order as
    /// SetPointPosition but without the lift. Any other index returns Vector3.zero.
    /// </summary>
    private static Vector3 mGetPoint(GameObject target, int i)
    {
		Vector3 pi = Vector3.zero;
        Vector3 center = target.GetComponent<BoxCollider>().center;
        Vector3 size = target.GetComponent<BoxCollider>().size / 2f;
        switch (i)
        {
            case 0:
                pi = target.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z + size.z));
                break;
            case 4:
                pi = target.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z - size.z));
                break;
            case 2:
                pi = target.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z + size.z));
                break;
            case 6:
                pi = target.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z - size.z));
                break;
            case 1:
                pi = target.transform.TransformPoint(new Vector3(center.x, center.y + size.y, center.z + size.z));
                break;
            case 3:
                pi = target.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z));
                break;
            case 5:
                pi = target.transform.TransformPoint(new Vector3(center.x, center.y + size.y, center.z - size.z));
                break;
            case 7:
                pi = target.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z));
                break;
        }

        return pi;
    }

    /// <summary>
    /// The distance from pos to the fixed opposite point becomes the new world extent. Dividing it
    /// by the collider size gives a scale, because world extent is scale times size. Example:
    /// forward with size.z 1 and distance 2.5 gives scale.z 2.5. The target then moves to the
    /// midpoint, which keeps the opposite handle where it was.
    /// </summary>
    private static void SetScale(GameObject target, string name, Vector3 pos, string driction = null, float db0 = 0, float db1 = 0) {
        Vector3 targetScale = target.transform.localScale;
        Vector3 anotherPoint = mGetPoint(target, int.Parse(name));
        // The fixed point is brought to pos's height, so only floor distance counts.
        anotherPoint.y = pos.y;
        float distance = Vector3.Distance(pos, anotherPoint);
        Vector3 center = (pos + anotherPoint) / 2f;
        Vector3 size = target.GetComponent<BoxCollider>().size;
        // A null or unknown direction keeps the scale but still moves the target to the midpoint.
        switch (driction)
        {
            case "forward":
                targetScale = new Vector3(targetScale.x, targetScale.y, distance / size.z);
                break;
            case "right":
                targetScale = new Vector3(distance / size.x, targetScale.y, targetScale.z);
                break;
            case "dengbi":
                float distanceDeng = Vector3.Distance(pos, anotherPoint);
                // Example: db0 0.6, db1 0.8, a new diagonal of 10 and a unit collider give a scale
                // of 6 by 8.
                targetScale = new Vector3(db0 * distanceDeng / size.x, targetScale.y, db1 * distanceDeng / size.z);
                break;

            default:
                break;
        }
        // x and z never go below 0.1, so a drag onto the opposite handle leaves a small box
        // instead of a flat one; y is never changed here.
        float minValue = 0.1f;
        if (targetScale.x <= minValue)
        {
            targetScale.x = minValue;
        }
        if (targetScale.z <= minValue)
        {
            targetScale.z = minValue;
        }
        target.transform.localScale = targetScale;
        target.transform.position = center;
    }

    /// <summary>
    /// 隐藏显示拖拽点
    /// </summary>
    public static void HideShowPoints(bool bl)
	{
        // Shows or hides the whole set through its parent; does nothing when no handles exist.
        if (pointsParent != null)
        {
            pointsParent.SetActive(bl);
        }
	}

    /// <summary>
    /// 移动物体
    /// </summary>
    public static void SetPosition(GameObject obj, Vector3 offset)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The object moves only when the ray hits the floor; a miss leaves it in place.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer"))) //只计算地板层碰撞点
        {
            Vector3 poss = hit.point + offset;
            // The object keeps its height; only its place across the floor follows the mouse.
            poss.y = obj.transform.position.y;
            Debug.Log(poss.y);

            obj.transform.position = poss;

            script.common.AttachMgr.AttachCtr(obj, 1 << LayerMask.NameToLayer("WallLayer"), obj.transform.forward, true, 0.3f);
        }
    }
}
