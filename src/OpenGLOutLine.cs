/*
 * Ties StrokeMgr's outline drawing to this component's lifecycle. Enabling and disabling toggle
 * StrokeMgr.Display, destroying calls StrokeMgr.Destroy, and every OnRenderObject callback asks
 * StrokeMgr to stroke this transform with the stored line type, cabinet type and drawing way.
 */
using UnityEngine;

public class OpenGLOutLine : MonoBehaviour
{
    private StrokeMgr.GLType mGLType;
    public StrokeMgr.GLType MGLType {
        get { return mGLType; }
        set { mGLType = value; }
    }
    private StrokeMgr.CabinetType cabinetType;

    public StrokeMgr.CabinetType CabinetType
    {
        get { return cabinetType; }
        set { cabinetType = value; }
    }

private StrokeMgr.DrawLineWay drwaLineWay;
    public StrokeMgr.DrawLineWay DrawLineWay
    {
        get { return drwaLineWay; }
        set { drwaLineWay = value; }
    }

    //启用  （1）择要绘制轮廓的对象
    private void OnEnable()
    {
        StrokeMgr.Display(true);
    }
    //关闭
    private void OnDisable()
    {
        StrokeMgr.Display(false);
    }
   
    //销毁
    private void OnDestroy()
    {
        StrokeMgr.Destroy();
    }
    /// <summary>
    /// When set, outlines use ColorMgr.blackColor; otherwise they use the green
    /// ColorMgr.strokeColor.
    /// </summary>
    public bool m_type=false;//测试卡牌勾画
    public void OnRenderObject()
    {
        if (m_type)
        {
            StrokeMgr.mStrokeCube(transform, mGLType,CabinetType,DrawLineWay, ColorMgr.blackColor);
        }
        else
        {
            StrokeMgr.mStrokeCube(transform, mGLType,CabinetType,DrawLineWay, ColorMgr.strokeColor);
        }
    }
    
}
