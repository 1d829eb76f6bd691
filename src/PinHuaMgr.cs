using UnityEngine;

public class PinHuaMgr
{
    public static GameObject pinHuaObjParent = null;
    public enum CanPinHua
    {
        Yes = 0,
        No = 1
    }
    public static CanPinHua canPinHua;
    /// <summary>
    /// Sets only the direct children of the parent. PinHua editing is enabled only when those
    /// children are on the EditRegion layer.
    /// </summary>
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
    /// 生成水磨石纹理材质
    /// </summary>
    /// <param name="go"></param>
    /// <param name="tex"></param>
    public static void SetPlaneTexture(GameObject go, Texture2D tex)
    {
        // Renderer.material creates a per-object material instance, so the texture change affects
        // only this object.
        go.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
    }
}
