/*
 * Runs the main screen's left column of first-level tags: choosing a toggle turns its name into a
 * CommIngType, shows the matching "panel_" child of panelTrans and opens that category's content.
 * Start caches the model and combination grids and shares them through static fields. OnInit
 * chooses between showing the tags and hiding them from EnumList.m_mainState, and every toggle
 * that is turned on broadcasts the chosen type through two messages.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIMain : UIBase {

    public GameObject logoImg;

    public GameObject Togg1Obj;

    public Toggle[] Togg1;

    public Transform panelTrans;

    /// <summary>
    /// Static copy of panelTrans, set in Start, so code without a reference to this instance can
    /// reach the panel container.
    /// </summary>
    public static Transform share_panelTrans;

    public GameObject modelObj;

    public GameObject combinationObj;

    RectTransform modelRectTrans;

    RectTransform combinationTrans;

    GridLayoutGroup modelGrid;

    GridLayoutGroup combinationGrid;
    public CommIngType commType;

    public GameObject m_bgObj;

    GameObject m_qigeObj;

    GameObject m_shuomodaObj;
    GridLayoutGroup m_grid;

    UIWrapContent myContent;

    UIMy myUI;

    /// <summary>
    /// Always returns true after OnInit.
    /// </summary>
    public override bool Init(UIData data)
    {
        OnInit();
        return true;
    }
    #region 二级面板
    private void OnInit()
    {
        // Tags are shown and wired only in the default main state; in any other state except
        // YingZhuang the column is hidden.
        if (EnumList.m_mainState == default(MainState))
        {
            OnSetLeftTagShow(true);

            for (int i = 0; i < Togg1.Length; i++)
            {
                Toggle togg1 = Togg1[i];
                // Clearing first keeps one listener per toggle when Init runs again.
                togg1.onValueChanged.RemoveAllListeners();
                togg1.onValueChanged.AddListener(delegate (bool b)
                {
                    OnTogg(togg1);
                });
            }
            
            // Unity's Toggle fires onValueChanged only when the value changes, so OnTogg is also
            // called directly; this way the first panel opens even when the toggle was already on.
            Togg1[0].isOn = true;

            OnTogg(Togg1[0]);
        }
        else if(EnumList.m_mainState != MainState.YingZhuang)
        {
            OnSetLeftTagShow(false);
        }
    }

    /// <summary>
    /// These cached components are used when OnPanel sizes the model and combination lists.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        OverrideGoodsCatalog.modelObj = modelObj;
        OverrideGoodsCatalog.combinationObj = combinationObj;

        share_panelTrans = panelTrans;
        modelRectTrans = modelObj.GetComponent<RectTransform>();
        combinationTrans = combinationObj.GetComponent<RectTransform>();
        modelGrid = modelObj.GetComponent<GridLayoutGroup>();
        combinationGrid = combinationObj.GetComponent<GridLayoutGroup>();
    }
    
    /// <summary>
    /// 二级菜单
    /// </summary>
    private void OnTogg(Toggle toggle)
    {
        // The toggle's name carries the panel number, read from its seventh character onward.
        CommonUtils.SetTagTogg(toggle);
        string mtag = toggle.name;
        int length = mtag.Length;
        // Same as Substring(6): a name such as "Toggle3" of length 7 gives "3", which becomes
        // CommIngType 3 and the panel "panel_3".
        string Sub = mtag.Substring(length - (length - 6));

        if (EnumList.m_mainState == MainState.YingZhuang)
        {
            // In the YingZhuang state, 50 is added to the number, so "3" becomes 53, both for the
            // type and for the panel name.
            Sub = (int.Parse(Sub) + 50).ToString();
        }
        
        EnumList.m_commType = (CommIngType)int.Parse(Sub);
        commType = EnumList.m_commType;
        if (toggle.isOn)
        {
            
            // "panel_5" is looked up by name after OnPanel has activated a panel, and its list is
            // refreshed from index 0 with an empty string argument.
            if(commType == CommIngType.myRecord)
            {
                OnPanel(Sub, toggle.isOn);
                var myPanel = GameObject.Find("panel_5");
                myContent = myPanel.GetComponent<UIMy>().wrapContent;
                IEnumerator IE = myPanel.GetComponent<UIMy>().RefreshSpeciesList(0, myContent, string.Empty);
                SystemEvt.StartCoroutineAction(IE);
            }
            // The default type and yangbanjian open at once; every other type opens only when
            // CommonUtils.SetHouseTips(true) returns true.
            if (commType == default(CommIngType) || commType == CommIngType.yangbanjian)
            {
                OnPanel(Sub, toggle.isOn);
            }
            else
            {
                if (CommonUtils.SetHouseTips(true))
                {
                    OnPanel(Sub, toggle.isOn);
                }
            }

            // Both messages are sent whenever the toggle is on, whether or not a panel was opened.
            MessageInterface<MessageDef.IsTag>.Dispatch(new MessageDef.IsTag() { m_IngType = commType });

            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly()
            {
                arg_type = CommData.CountlyType.none,
                arg_commInyType = commType,
            });
        }
    }

    /// <summary>
    /// Exactly one child, the one named "panel_" plus str, stays active; all other children are
    /// deactivated.
    /// </summary>
    private void OnPanel(string str, bool iSon)
    {
        for (int i = 0; i < panelTrans.childCount; i++)
        {
            GameObject obj = panelTrans.GetChild(i).gameObject;
            if (obj.name == "panel_" + str)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
        }
        if (commType == CommIngType.modelLibrary)
        {
            // The list height is one row per child; for a cell height of 100, a spacing of 10 and
            // 5 children it is 550.
            modelRectTrans.sizeDelta = new Vector2(modelRectTrans.sizeDelta.x, (modelGrid.cellSize.y + modelGrid.spacing.y) * modelObj.transform.childCount);
            modelObj.SetActive(true);
        }
        else
        {
            modelObj.SetActive(false);
        }

        if (commType == CommIngType.CombinatorialLibrary)
        {
            combinationTrans.sizeDelta = new Vector2(combinationTrans.sizeDelta.x, (combinationGrid.cellSize.y + combinationGrid.spacing.y) * combinationObj.transform.childCount);
            combinationObj.SetActive(true);
        }
        else
        {
            combinationObj.SetActive(false);
        }

        CommonUtils.SortUI(Togg1Obj.transform, 10);
        //跳转过来的
        if (iSon)
        {
            // Only the model and combination libraries open the slider panel under panelTrans;
            // brandHall and yangbanjian call their own static initialisers.
            if (commType == CommIngType.modelLibrary || commType == CommIngType.CombinatorialLibrary)
            {
                CommInter.OnOpenWindow(PanelName.UICommSliderPanel, new UICommSliderPanelData(commType, 10, 1, null), true, panelTrans, UIManager.UITrasType.DefUI);
            }
            else if (commType == CommIngType.brandHall)
            {
                UIBrand.OnInit();
            }
            else if(commType == CommIngType.yangbanjian)
            {
                UIYangBanJian.OnExtInit();
            }
        }
    }
    #endregion

    /// <summary>
    /// 设置左边tag是否显示
    /// </summary>
    private void OnSetLeftTagShow(bool mFlag)
    {
        // Shows or hides the logo and the tag column together.
        logoImg.SetActive(mFlag);
        Togg1Obj.SetActive(mFlag);
    }

}
