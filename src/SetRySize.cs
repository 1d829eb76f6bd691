/*
 * Rescales this object's mesh to match a model's stored product size when the static ScaleOffset
 * delegate names this object. Each instance subscribes on Start and unsubscribes on destroy.
 * SetScaleValue sets the x and z scale to mesh width times the requested x scale over the product
 * width, and keeps y.
 */
using UnityEngine;

public class SetRySize : MonoBehaviour {

    public static System.Action<Vector3, string, GameObject> ScaleOffset;
    public Vector3 initSize;

    private void Start()
    {
        // Subscribes on Start and unsubscribes in OnDestroy.
        ScaleOffset += SetScaleValue;
    }
    private void OnDestroy()
    {
        ScaleOffset -= SetScaleValue;
    }
    public void SetScaleValue(Vector3 scale, string name,GameObject model)
    {
        if (this.name == name)
        {
            Vector3 size1 = model.GetComponent<ModelInfo>().info.size;//预设产品
            Vector3 size2 = this.GetComponent<MeshFilter>().mesh.bounds.size;//控件模型
            float magic = size2.x * scale.x / size1.x;
            transform.localScale = new Vector3(magic, transform.localScale.y, magic);
            CommonUtils.SetLog("you hen da de wenti");
        }
    }
}
