/*
 * Binds three buttons in Start to handlers that each only write their label with Debug.LogError.
 * Listeners are added on each Start and are never removed here.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComponentLibrary : MonoBehaviour
{
    public Button m_FlatPanelBtn;//平面板件
    public Button m_LoftingBtn;//放样
    public Button m_GridBtn;//网格

    void Start()
    {
        m_FlatPanelBtn.onClick.AddListener(OnFlatPanel);
        m_LoftingBtn.onClick.AddListener(OnLofting);
        m_GridBtn.onClick.AddListener(OnGrid);
    }

    //平面板件
    private void OnFlatPanel()
    {
        Debug.LogError("平面板件");
    }
    //放样
    private void OnLofting()
    {
        Debug.LogError("放样");
    }
    //网格
    private void OnGrid()
    {
        Debug.LogError("网格");
    }
}
