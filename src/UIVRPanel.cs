/*
 * Top-level category picker for the VR menu. Start adds a hidden background and wires each
 * category button to OnBtn with its array index. OnBtn maps the index to a ClassificationID and
 * publishes it in the shared EnumList.Classification, then shows the child panel and hides this
 * one. The close button only hides the panel.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using script.common;

/// <summary>
/// 功能描述:VR的大分类脚本
/// </summary>
public class UIVRPanel : MonoBehaviour {

    //存储颜色按、钮大分类家具、输出家具、电器、输出、灯光、输出、硬装、输出、装饰、输出、衣柜、输出、
    public Button[] m_btn;
    public UIWrapContent m_cotent;
    GameObject m_go;
    GameObject m_goBg;
    public Button m_closeBtn;

    public GameObject m_childPanel;

    private ClassificationID m_classType; //接口调用
    // Use this for initialization
    void Start() {
        //加载个背景
        m_goBg = UIManager.Instance.AddPrefabs(gameObject.transform, "VrnewItems_bg", Vector3.one);
        m_goBg.SetActive(false);
        for (int i = 0; i < m_btn.Length; i++) {
            // Copies the loop counter so each listener keeps its own index; capturing i directly
            // would give every button the value m_btn.Length that is left after the loop ends.
            int m_index = i;
            m_btn[i].onClick.AddListener(() => {
                OnBtn(m_index);
            });
        }
        m_closeBtn.onClick.AddListener(OnClose);
    }

    /// <summary>
    /// Indexes 0 to 6 select a category; any other index leaves m_classType unchanged, so the
    /// previous choice is published again.
    /// </summary>
    private void OnBtn(int i) {
        if (i==0) {

            m_classType = ClassificationID.FurnitureID;

        } else if (i == 1) {

            m_classType = ClassificationID.AnEWlectricApplianceID;

        } else if (i == 2) {

            m_classType = ClassificationID.KitchenAndToiletID;

        } else if (i == 3) {

            m_classType = ClassificationID.LightingID;

        } else if (i == 4) {

            m_classType = ClassificationID.DecorateID;

        } else if (i == 5) {

            m_classType = ClassificationID.HardClothingID;


        } else if (i == 6) {

            m_classType = ClassificationID.WorkClothesID;
        }
        // This is set before the child panel is activated, so code that reads
        // EnumList.Classification when enabled, as UIVRTagPanel.OnEnable does, sees the new
        // category.
        EnumList.Classification = m_classType;
        m_childPanel.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭VR按钮的方法
    /// </summary>
    private void OnClose() {
        this.gameObject.gameObject.SetActive(false);
    }
}
