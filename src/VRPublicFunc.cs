/*
 * Static helpers. GetColliderSize measures a BoxCollider in millimetres, CollisionMove pushes an
 * overlapping object onto a ring around another, and GetJsonData reads one field from an element
 * of a JSON array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VRPublicFunc
{
    /// <summary>
    /// Returns the size in millimetres. bounds is already in world space, so it already
    /// includes the scale.
    /// </summary>
    public static Vector3 GetColliderSize(Transform trans)
    {
        //该物体碰撞盒子原始大小
        BoxCollider bc = trans.GetComponent<BoxCollider>();
        if (bc == null)
        {
            // A missing BoxCollider yields Vector3.zero rather than an error.
            Debug.Log("不存在BoxCollider");
            return Vector3.zero;
        }

        Vector3 v3 = new Vector3(bc.bounds.size.x,
                                     bc.bounds.size.y,
                                      bc.bounds.size.z);

        // Converts metres to millimetres; for example, a 0.8 m bound gives 800.
        Vector3 v3Return = v3 * 1000;

        return v3Return;
    }

    /// <summary>
    /// Step counter shared by every CollisionMove call, so successive calls place objects at
    /// different points on the ring.
    /// </summary>
    static float j = -60;
    //碰撞后
    public static void CollisionMove(Transform trans, Transform trans1)
    {
        if (trans1 == null || trans == null || trans.GetComponent<BoxCollider>() == null || trans1.GetComponent<BoxCollider>() == null)
        {
            return;
        }
        //两物体相撞产生的响应
        Vector3 v3c1 = trans.GetComponent<BoxCollider>().bounds.size;
        //v3c1对角线
        float r1 = Mathf.Sqrt(v3c1.x * trans.localScale.x / 2 * (v3c1.x * trans.localScale.x / 2) + v3c1.z * trans.localScale.z / 2 * (v3c1.z * trans.localScale.z / 2));

        Vector3 v3c2 = trans1.GetComponent<BoxCollider>().bounds.size;
        float r2 = Mathf.Sqrt(v3c2.x * trans1.localScale.x / 2 * (v3c2.x * trans1.localScale.x / 2) + v3c2.z * trans1.localScale.z / 2 * (v3c2.z * trans1.localScale.z / 2));

        //两原点的距离
        float dis = Vector3.Distance(trans.position, trans1.position);
        // Objects whose centres are farther apart than r2 are left alone.
        if (dis > r2)
        {
            return;
        }

        //r1:方块产品  r2:房间产品
        float x = (r2 + r1) * Mathf.Cos(j + 90 + Mathf.PI) / 1.5f;
        float z = (r2 + r1) * Mathf.Sin(j + 90 + Mathf.PI) / 1.5f;
        j += 60;
        trans.position = new Vector3(trans1.position.x + x, trans.position.y, trans1.position.z + z);
    }

    /// <summary>
    /// 获取json对应K/V值
    /// </summary>
    public static string GetJsonData(LitJson.JsonData json, int i, string str)
    {
        // json must be an array whose element i is an object; a missing or null key returns null.
        if (((IDictionary)json[i]).Contains(str) && json[i][str] != null)
        {
            return json[i][str] + "";
        }
        return null;
    }
}
