/*
 * Accepts any UIData without reading it and in Start wires just the close button, which closes
 * this window; the toggles and objects get no listeners here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;


public class UILlighting : UIBase
{


	public Toggle[] m_togg;

	public GameObject[] m_obj;

	public Button m_closeBtn;
   
    public override bool Init(UIData data)
    {
        m_IsNull = true;

		return true;
    }
    
	protected override void Start()
	{
		base.Start();

        m_closeBtn.onClick.AddListener(OnClose);
	}
    private void OnClose() {
        CommInter.OnCloseWindow(PanelName.UILlighting, true);
    }



}
