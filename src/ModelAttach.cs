/*
 * Snaps an object against nearby colliders. It may first turn the object to face a surface under
 * the mouse, then casts rays outward from the four corners of its box collider's middle slice. On
 * a hit, it slides the object so that corner sits gap (0.01) from the surface. The result wraps
 * the hit normal, or is null when nothing is hit or there is no BoxCollider.
 */
using UnityEngine;

public class ModelAttach
{
    //mouse 墙检测
    public static AttachInfo ATC(Transform trans, int layerMask, float attachDistanse,
        bool isChangeDirection = true)
    {
        RaycastHit mRHit;
        // The turn happens only when isChangeDirection is set and the mouse ray hits layer 8
        // within 1.2 units of the object; the object's forward is then aligned with the hit
        // normal.
        if (isChangeDirection &&
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),
                out mRHit, float.MaxValue, 1 << 8)
            && Vector3.Distance(mRHit.point, trans.position) < 1.2f)
        {
            // A normal exactly opposite to forward gets a fixed 180-degree turn about y, since
            // FromToRotation between opposite vectors has no single axis.
            if (mRHit.normal == -Vector3.forward)
                trans.rotation = new Quaternion(0, 1, 0, 0);
            else
                trans.rotation = Quaternion.FromToRotation(Vector3.forward, mRHit.normal);
        }
        BoxCollider col = trans.GetComponent<BoxCollider>();
        if (col == null)
        {
            Debug.Log("No Collider");
            return null;
        }

        Vector3 center = col.size / 2f;
        Vector3 point = trans.TransformPoint(col.center);
        Vector3 point1 = trans.TransformPoint(new Vector3(col.center.x - center.x,
            col.center.y, col.center.z + center.z));
        Vector3 point2 = trans.TransformPoint(new Vector3(col.center.x + center.x,
            col.center.y, col.center.z + center.z));
        Vector3 point3 = trans.TransformPoint(new Vector3(col.center.x - center.x,
            col.center.y, col.center.z - center.z));
        Vector3 point4 = trans.TransformPoint(new Vector3(col.center.x + center.x,
            col.center.y, col.center.z - center.z));

        // Each direction sums two edge directions into a diagonal pointing out of a corner.
        // Corners 1 to 4 sit at local (-x,+z), (+x,+z), (-x,-z) and (+x,-z); forward leaves corner
        // 1, right corner 2, left corner 3 and back corner 4.
        Vector3 forward = (point1 - point2).normalized + (point1 - point3).normalized;
        Vector3 right = (point2 - point1).normalized + (point2 - point4).normalized;

        Vector3 left = -right;
        Vector3 back = -forward;

        RaycastHit hit, hit2, hit3, hit4;
        bool confictLeft = false, confictRight = false, confictBack = false, confictForwrad = false;

        confictLeft = Physics.Raycast(point1, forward, out hit, attachDistanse, layerMask);
        confictRight = Physics.Raycast(point2, right, out hit2, attachDistanse, layerMask);
        confictBack = Physics.Raycast(point3, left, out hit3, attachDistanse, layerMask);
        confictForwrad = Physics.Raycast(point4, back, out hit4, attachDistanse, layerMask);

        // Hits are tried in the order corner 3, 4, 1, 2, and only the first moves the object. It
        // shifts toward the surface by the corner's perpendicular distance less gap, keeping its
        // height. For example, a hit 0.4 away at 60 degrees between normal and right is 0.2 off,
        // so the object moves 0.19 and stops 0.01 away.
        if (confictBack)
        {
            Vector3 p = point - hit3.normal * (hit3.distance * Mathf.Cos(Mathf.Deg2Rad * (Vector3.Angle(hit3.normal, right))) - gap);
            trans.position = new Vector3(p.x, trans.position.y, p.z);
            return new AttachInfo(hit3.normal);
        }
        if (confictForwrad)
        {
            Vector3 p = point - hit4.normal * (hit4.distance * Mathf.Cos(Mathf.Deg2Rad * (Vector3.Angle(hit4.normal, forward))) - gap);
            trans.position = new Vector3(p.x, trans.position.y, p.z);
            return new AttachInfo(hit4.normal);
        }
        if (confictLeft)
        {
            Vector3 p = point - hit.normal * (hit.distance * Mathf.Cos(Mathf.Deg2Rad * (Vector3.Angle(hit.normal, back))) - gap);
            trans.position = new Vector3(p.x, trans.position.y, p.z);
            return new AttachInfo(hit.normal);
        }
        if (confictRight)
        {
            Vector3 p = point - hit2.normal * (hit2.distance * Mathf.Cos(Mathf.Deg2Rad * (Vector3.Angle(hit2.normal, left))) - gap);
            trans.position = new Vector3(p.x, trans.position.y, p.z);
            return new AttachInfo(hit2.normal);
        }
        return null;
    }

    static readonly float gap = 0.01f;

    public class AttachInfo
    {
        Vector3 normal;

        public AttachInfo(Vector3 normal)
        {
            this.normal = normal;
        }
    }
}
