/*
 * Shows loading progress. It fetches an image into the RawImage, and while the panel exists it
 * updates a fill bar and a percentage label from each OnProgress message. It subscribes in Start
 * and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProgress : UIBase
{
    Text m_text;
    Image m_barImg;
    RawImage m_sp;
    public override bool Init(UIData data)
    {
        return true;
    }

    protected override void Start()
    {
        base.Start();
        m_text = transform.Find("label").GetComponent<Text>();
        m_barImg = transform.Find("bar").GetComponent<Image>();
        m_sp = transform.Find("RawImage").GetComponent<RawImage>();
        SystemEvt.StartCoroutineAction(FunctionInterFace.GetAdSpList(script.common.IUrl.AdvertisingSpace, 12, m_sp, null));
        MessageInterface<MessageDef.OnProgress>.msgHandler += new MessageInterface<MessageDef.OnProgress>.MessageHandle(OnProgressRate);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing a newly created delegate works because delegates compare equal by target and
        // method.
        MessageInterface<MessageDef.OnProgress>.msgHandler -= new MessageInterface<MessageDef.OnProgress>.MessageHandle(OnProgressRate);
    }

    private void OnProgressRate(MessageDef.OnProgress arg)
    {
        m_barImg.fillAmount = arg.arg_progressRate;
        // The rate is a 0..1 fraction used directly as the fill amount; 0.456 shows as 46%.
        m_text.text = Mathf.Round(arg.arg_progressRate * 100f) + "%";

    }
   
}
