/*
 * Shows two draggable canvas handles at the left and right ends of an object's box collider.
 * Dragging one rescales JieGouDrag.lastEelecObj along x so that end follows the mouse while the
 * other end stays put. The handles live in the shared static BoundList, which GetTwoBoundPos
 * fetches from MBaseEvent.Instane and so must run before any drag. ShareFunction.SetTarget is
 * called with 0 on press and 2 on release, and BoundTwo acts only when the call with 1 returns the
 * dragged handle.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragRectMgr
{
    public static List<GameObject> BoundList;
    /// <summary>
    /// 获得BoundingBox左右两端的点。
    /// </summary>
    public static void GetTwoBoundPos(GameObject obj)
    {
        // The collider's world center is brought back into local space to pair with the local
        // size. The two points are the box's left and right ends along local x at that center.
        Vector3 P1 = obj.GetComponent<BoxCollider>().bounds.center;
        Vector3 size = obj.GetComponent<BoxCollider>().size / 2;
        BoundList = MBaseEvent.Instane.BoundList;
        P1 = obj.transform.InverseTransformPoint(P1);
        Vector3 v3 = new Vector3(P1.x - size.x, P1.y, P1.z);
        Vector3 v4 = new Vector3(P1.x + size.x, P1.y, P1.z);
        CreateUIBtn(new Vector3[] { v3, v4 }, obj);
    }

    private static void CreateUIBtn(Vector3[] v, GameObject obj)
    {
        // Unless the list already holds one handle per point, a new hidden handle set is created
        // and appended; otherwise the existing handles, in the same order as the points, are
        // moved.
        if (BoundList.Count != v.Length)
        {
            Sprite sp = Resources.Load<Sprite>("png/m_render/m_know");
            Resources.UnloadUnusedAssets();
            for (int i = 0; i < v.Length; i++)
            {
                Vector3 pos = v[i];
                pos = obj.transform.TransformPoint(pos);
                Vector3 pos2 = Camera.main.WorldToScreenPoint(pos);
                Vector2 pos3 = ShareFunction.TurnToUGUI(pos2);
                CreateUI(i, sp).transform.localPosition = pos3;
            }
            return;
        }
        else if (BoundList.Count == v.Length)
        {
            for (int i = 0; i < v.Length; i++)
            {
                Vector3 pos = v[i];
                pos = obj.transform.TransformPoint(pos);
                Vector3 pos2 = Camera.main.WorldToScreenPoint(pos);
                Vector2 pos3 = ShareFunction.TurnToUGUI(pos2);
                BoundList[i].transform.localPosition = pos3;
            }
        }
    }

    public static void VisibleCtr(bool bl)
    {
        if (BoundList == null)
            return;
        for (int i = 0; i < BoundList.Count; i++)
        {
            if (BoundList[i])
            {
                BoundList[i].SetActive(bl);
            }
        }
    }

    private static GameObject CreateUI(int num, Sprite sp)
    {
        // BoundTwo reads the index in the name: Move0 is the left end and Move1 the right end.
        GameObject go = new GameObject("Move" + num);
        go.transform.SetParent(CommonUtils.SetCanvas());
        go.AddComponent<UnityEngine.UI.Image>().sprite = sp;
        go.GetComponent<UnityEngine.UI.Image>().color = new Color32(206, 231, 255, 128);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(28, 28);
        go.transform.localScale = Vector3.one;
        go.SetActive(false);
        UIEventTriggerListener.Get(go).onEnter = OnEnter;
        UIEventTriggerListener.Get(go).onExit = OnExit;
        UIEventTriggerListener.Get(go).onDrag = OnDrag;
        UIEventTriggerListener.Get(go).onDown = OnMouseDown;
        UIEventTriggerListener.Get(go).onUp = OnMouseUp;
        BoundList.Add(go);
        return go;
    }

    private static void OnEnter(GameObject obj)
    {
        obj.GetComponent<UnityEngine.UI.Image>().color = new Color32(111, 184, 255, 255);
    }

    private static void OnExit(GameObject obj)
    {
        obj.GetComponent<UnityEngine.UI.Image>().color = new Color32(206, 231, 255, 128);
    }

    private static void OnDrag(GameObject obj)
    {
        int count = BoundList.Count;
        if (count == 2)
        {
            BoundTwo(obj);
            return;
        }
    }

    private static void OnMouseDown(GameObject obj)
    {
        ShareFunction.SetTarget(0, obj);
    }

    private static void OnMouseUp(GameObject obj)
    {
        ShareFunction.SetTarget(2, null);
    }

    public static void BoundTwo(GameObject obj)
    {
        if (ShareFunction.SetTarget(1, null) != obj)
        {
            return;
        }

        // The mouse is unprojected 100 units from the camera and then flattened. Its world y is
        // set to 0.1, and in the object's local space y becomes 0 and z the center's z.
        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100));
        pos.y = 0.1f;
        Vector3 P1 = JieGouDrag.lastEelecObj.GetComponent<BoxCollider>().bounds.center;

        Vector3 center = JieGouDrag.lastEelecObj.GetComponent<BoxCollider>().size / 2;
        P1 = JieGouDrag.lastEelecObj.transform.InverseTransformPoint(P1);
        Vector3 P2 = Vector3.zero;
        Vector3 P3 = Vector3.zero;
        Vector3 pos1 = JieGouDrag.lastEelecObj.transform.InverseTransformPoint(pos);
        pos1.z = P1.z;
        pos1.y = 0;
        // Move1 keeps the left end fixed and puts the right end at the mouse, and Move0 does the
        // reverse. Any other name leaves both points at zero, which the clamp below turns into the
        // minimum width.
        if (obj.name == "Move1")
        {
            P2 = new Vector3(P1.x - center.x, P1.y, P1.z);
            P3 = new Vector3(pos1.x, P1.y, P1.z);
        }
        else if (obj.name == "Move0")
        {
            P2 = new Vector3(pos1.x, P1.y, P1.z);
            P3 = new Vector3(P1.x + center.x, P1.y, P1.z);
        }
        float widthCurrent = center.x * 2;
        Vector3 localScale = JieGouDrag.lastEelecObj.transform.localScale;
        Vector3 position = JieGouDrag.lastEelecObj.transform.position;
        Vector3 P22 = JieGouDrag.lastEelecObj.transform.TransformPoint(P2);
        Vector3 P33 = JieGouDrag.lastEelecObj.transform.TransformPoint(P3);
        // World span over local width gives the new x scale. For example, a local width of 2 with
        // the ends dragged 3 world units apart yields 1.5, and the object is centered between the
        // ends at its old height.
        float widthMove = Vector3.Distance(P22, P33) / widthCurrent;
        Vector3 positionOffset = (P22 + P33) / 2;
        positionOffset.y = position.y;
        // Scales at or below 0.2 are held at 0.2 and the object is not moved.
        if (widthMove <= 0.2f)
        {
            widthMove = 0.2f;
        }
        else
        {
            JieGouDrag.lastEelecObj.transform.position = positionOffset;
        }
        JieGouDrag.lastEelecObj.transform.localScale = new Vector3(widthMove, localScale.y, localScale.z);
        // The handles follow the new ends; the local end points are unchanged because only scale
        // and position moved.
        CreateUIBtn(new Vector3[] { new Vector3(P1.x - center.x, P1.y, P1.z), new Vector3(P1.x + center.x, P1.y, P1.z) }, JieGouDrag.lastEelecObj);
    }
}
