/*
 * Closes the estate search window or, for a non-empty query, opens the UIApartmentGrid window with
 * the entered text; an empty query only shows a tip. The search field comes from UIHouseBase, and
 * the base OnClose and OnSearch run first.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

/// <summary>
/// 搜索小区
/// </summary>
public class UISearchBuild : UIHouseBase {

    #region 初始化

    public override bool Init(UIData data) {
        return true;
    }

    #endregion

    #region 内部声明

    #region 字段

    #endregion

    #region 窗体载入
    #endregion

    #region 事件程序

    #region 基础

    /// <summary>
    /// 关闭
    /// </summary>
    public override void OnClose() {
        base.OnClose();
        CommInter.OnCloseWindow(PanelName.UISearchBuild, true);
    }

    /// <summary>
    /// 搜索
    /// </summary>
    public override void OnSearch() {
        base.OnSearch();
        string m_inputStr = m_searchInput.text;
        if (m_inputStr != string.Empty) {
            CommInter.OnOpenWindow(PanelName.UIApartmentGrid, new UIApartmentGridData(m_inputStr), true, null, UIManager.UITrasType.DefUI);
        } else {
            CommonUtils.SetTips(true, "请输入要搜索的小区名字");
        }

    }
    #endregion

    #endregion

    #region 方法

    #endregion

    #endregion

}
