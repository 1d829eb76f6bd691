/*
 * Holds data for one structural model: the axis string read by JieGouDrag, a goods ID, a stored
 * size, and a Size property.
 */
using UnityEngine;

/// <summary>
/// Description :结构模型信息脚本
/// </summary>
public class JieGouInfo : MonoBehaviour
{
    public string axis;
    public string goodID = string.Empty;
    public Vector3 size = Vector3.zero;
    Material mat;
    Texture tex;
    public Vector3 Size
    {
        get
        {
            // Multiplying by Vector3.one leaves each component unchanged, so Size always equals
            // localScale.
            return new Vector3(Vector3.one.x * transform.localScale.x,
                Vector3.one.y * transform.localScale.y,
                Vector3.one.z * transform.localScale.z);
        }
    }

    void Start()
    {
    }

    public void ColliderMgr()
    {
        GetComponent<BoxCollider>().enabled = true;
    }
}
