/*
 * Snaps a structural object against nearby walls. Four child markers named "1", "5", "3" and "7"
 * each cast a ray on the WallLayer, pointing forward, back, right and left. Any hit closer than
 * 0.3 units moves the object so that marker lands on the hit point, then aligns it through
 * AttachMgr.SetAnagle. For objects whose name contains "hengliang", a snap also sets JieGouMgr's
 * parallel axis if none is set yet: x for forward or back, z for right or left.
 */
using UnityEngine;

public class JieGouAttachMgr
{
    public static void SetObjPos(GameObject obj)
    {
        Transform t1 = obj.transform.Find("1");
        Transform t5 = obj.transform.Find("5");
        Transform t3 = obj.transform.Find("3");
        Transform t7 = obj.transform.Find("7");
        RaycastHit hit;
        // The rays run in order and each one reads its marker's current position, so a snap from
        // an earlier ray shifts the origin of the later ones.
        if (Physics.Raycast(t1.position, t1.forward, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
        {
            UpdateP(hit, obj, t1.transform.position, "forward", t1.forward);
        }
        if (Physics.Raycast(t5.position, -t5.forward, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
        {
            UpdateP(hit, obj, t5.transform.position, "back", -t5.forward);
        }
        if (Physics.Raycast(t3.position, t3.right, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
        {
            UpdateP(hit, obj, t3.transform.position, "right", t3.right);
        }
        if (Physics.Raycast(t7.position, -t7.right, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
        {
            UpdateP(hit, obj, t7.transform.position, "left", -t7.right);
        }
    }

    private static void UpdateP(RaycastHit hit, GameObject obj, Vector3 a1, string str, Vector3 direction)
    {
        if (hit.distance < 0.3f)
        {
            // Moves the whole object by the gap between the marker and the hit point; with the
            // object at (0,0,0), the marker at (1,0,0) and the hit at (1.2,0,0), the new position
            // is (0.2,0,0).
            Vector3 a = obj.transform.position + hit.point - a1;
            obj.transform.position = a;
            script.common.AttachMgr.SetAnagle(hit, obj, direction, false);
            // Only the first qualifying snap sets the axis, because later calls find it is no
            // longer none.
            if (str == "forward" || str == "back")
            {
                if (JieGouMgr._pingXingAxis == JieGouMgr.PingXingAxis.none)
                {
                    if (obj.name.Contains("hengliang"))
                    {
                        JieGouMgr._pingXingAxis = JieGouMgr.PingXingAxis.x;
                    }
                }
            }
            else if (str == "right" || str == "left")
            {
                if (JieGouMgr._pingXingAxis == JieGouMgr.PingXingAxis.none)
                {
                    if (obj.name.Contains("hengliang"))
                    {
                        JieGouMgr._pingXingAxis = JieGouMgr.PingXingAxis.z;
                    }
                }
            }
        }
    }
}
