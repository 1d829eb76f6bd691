/*
 * Wires nine top-bar buttons to analytics reports. Each click dispatches one WriteInCountly
 * message with a fixed CountlyType and CommIngType.none. ReceiveMessage.OnWriteInCountly then adds
 * the main-state prefix and reports it. Because the type is never none, the CommIngType part is
 * ignored there.
 */
using UnityEngine;
using UnityEngine.UI;


public class TopHyState : MonoBehaviour
{
    public Button m_DistributionBtn;
    public Button m_loopBtn;
    public Button m_LampControlBtn;
    public Button m_PipelineLayoutBtn;
    public Button m_showBtn;
    public Button m_chexiaoBtn;
    public Button m_huifuBtn;
    public Button m_cleanBtn;
    public Button m_drawingBtn;

    /// <summary>
    /// All nine button fields must be assigned before Start runs. Only five buttons get a tooltip
    /// and a BtnChangePanel through SetTips.
    /// </summary>
    void Start()
    {
        m_DistributionBtn.onClick.AddListener(OnDistribution);
        m_loopBtn.onClick.AddListener(OnLoop);
        m_LampControlBtn.onClick.AddListener(OnLampControl);
        m_PipelineLayoutBtn.onClick.AddListener(OnPipelineLayout);
        m_showBtn.onClick.AddListener(OnShow);
        m_chexiaoBtn.onClick.AddListener(OnChexiao);
        m_huifuBtn.onClick.AddListener(OnHuifu);
        m_cleanBtn.onClick.AddListener(OnClean);
        m_drawingBtn.onClick.AddListener(OnDrawing);
        SetTips(m_DistributionBtn.transform, "配电");
        SetTips(m_loopBtn.transform, "回路");
        SetTips(m_LampControlBtn.transform, "灯控");
        SetTips(m_PipelineLayoutBtn.transform, "管线布置");
        SetTips(m_drawingBtn.transform, "图纸");
    }

    /// <summary>
    /// Example: while the main state is HyModule, this click is reported as 水电_配电.
    /// </summary>
    void OnDistribution()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Distribution, arg_commInyType = CommIngType.none });
        Debug.LogError("配电");
    }

    void OnLoop()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Loop, arg_commInyType = CommIngType.none });
        Debug.LogError("回路");
    }

    void OnLampControl()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.LampControl, arg_commInyType = CommIngType.none });
        Debug.LogError("灯控");
    }

    void OnPipelineLayout()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.PipelineLayout, arg_commInyType = CommIngType.none });
        Debug.LogError("管线布置");
    }

    void OnShow()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Show, arg_commInyType = CommIngType.none });
        Debug.LogError("显示");
    }

    /// <summary>
    /// OnChexiao and OnHuifu report Revoke and Recovery, which OnWriteInCountly labels 撤销 and 恢复.
    /// </summary>
    void OnChexiao()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Revoke, arg_commInyType = CommIngType.none });
        Debug.LogError("撤销");
    }

    void OnHuifu()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Recovery, arg_commInyType = CommIngType.none });
        Debug.LogError("恢复");
    }

    void OnClean()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.Cleans, arg_commInyType = CommIngType.none });
        Debug.LogError("清空");
    }

    void OnDrawing()
    {
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.DrawLine, arg_commInyType = CommIngType.none });
        Debug.LogError("图纸");
    }


    /// <summary>
    /// Registers the tooltip text for the given button through Message_Deal.UISmallTips, then adds
    /// a BtnChangePanel to the same object. Calling it twice on one button adds a second component.
    /// </summary>
    void SetTips(Transform m_trans, string m_str)
    {
        Message_Deal.UISmallTips(m_str, m_trans);
        m_trans.gameObject.AddComponent<BtnChangePanel>();
    }
}
