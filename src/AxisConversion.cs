/*
 * Wraps a model in a new pivot object that carries the model's merged mesh, a mesh collider and a
 * box collider sized to its renderer bounds. The model is then offset so its horizontal bounds
 * center lies over the pivot, and the pivot stays at the model's original position and height. The
 * model's own colliders are destroyed, an optional layer code adjusts the box or the model, and
 * the caller receives the pivot.
 */
using CurvedUI;
using UnityEngine;

public class AxisConversion {

    /// <param name="obj">实例对象</param>
    /// <param name="layer">用来判断</param>
    public static GameObject ResetCenterPosition(GameObject obj, string layer=null)
    {
        //获取中心
        GameObject center = new GameObject();
        obj.transform.SetParent(center.transform);
        center.transform.position = obj.transform.position;
        center.tag = obj.tag;
        Transform c = center.transform;
        Vector3 cpos = c.position;
        Quaternion crot = c.rotation;
        Vector3 cscale = c.localScale;
        c.position = Vector3.zero;
        c.rotation = Quaternion.Euler(Vector3.zero);
        c.localScale = Vector3.one;
        MeshFilter[] meshs = obj.GetComponentsInChildren<MeshFilter>();
        Collider[] cc = obj.transform.GetComponentsInChildren<Collider>();
        foreach (Collider c1 in cc)
        {
            Object.Destroy(c1);
        }
        CombineInstance[] com = new CombineInstance[meshs.Length];
        for (int i = 0; i < meshs.Length; i++)
        {
            com[i].mesh = meshs[i].mesh;
            com[i].transform = obj.transform.worldToLocalMatrix * meshs[i].transform.localToWorldMatrix;
        }
        Mesh m = new Mesh();
        m.CombineMeshes(com);
        c.AddComponentIfMissing<MeshFilter>().mesh = m;
        //获取小块
        Vector3 cen = Vector3.zero;
        Renderer[] rs = c.transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            cen += r.bounds.center;
        }
        cen /= rs.Length;
        // The bounds start as a point at the average renderer center and grow over each renderer
        // whose name lacks "bashou", so those parts never widen the box; with no renderers the
        // average divides by zero.
        Bounds b = new Bounds(cen, Vector3.zero);
        foreach (Renderer r in rs)
        {
            if (!r.name.Contains("bashou"))
            {
                b.Encapsulate(r.bounds);
            }
        }
        MeshCollider mc = center.AddComponent<MeshCollider>();
        Vector3 centerPos = b.center - c.position;
        BoxCollider bc = center.AddComponent<BoxCollider>();
        // The pivot is at the origin here, so centerPos is the bounds center. For example, a model
        // at (2,0,3) with bounds center (2.5,1,3) gives bc.center (0.5,1,0), the pivot returns to
        // x 2, z 3, and the model's local offset becomes (-0.5,0,0).
        bc.center = new Vector3(centerPos.x - cpos.x, centerPos.y, centerPos.z - cpos.z);
        bc.size = b.size;
        center.transform.position = new Vector3(centerPos.x - bc.center.x,
            obj.transform.position.y, centerPos.z - bc.center.z);
        obj.transform.localPosition = -new Vector3(bc.center.x,0, bc.center.z);
        // The box then rests on top of the pivot. Layers "2", "61" and "64" hang it below instead,
        // and "52" resets the model's scale, moves it half the box depth plus 0.025 along its own
        // z and turns it 180 degrees about y.
        bc.center = new Vector3(0, bc.size.y / 2, 0);
        if (layer != null)
        {
            switch (layer)
            {
                case "1":
                    bc.center = new Vector3(0, bc.size.y / 2, 0);
                    break;
                case "2":
                    bc.center = new Vector3(0, -bc.size.y / 2, 0);
                    break;
                case "3":
                    bc.center = new Vector3(0, bc.size.y / 2, 0);
                    break;
                case "52":
                    obj.transform.localScale = Vector3.one;
                    obj.transform.Translate(0, 0, bc.size.z / 2 + 0.025f);
                    obj.transform.Rotate(0, 180, 0);
                    break;
                case "61":
                case "64":
                    bc.center = new Vector3(0, -bc.size.y / 2, 0);
                    break;
                default:
                    break;
            }
        }
        
        return center;
    }
}
