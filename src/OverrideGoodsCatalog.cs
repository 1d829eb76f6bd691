using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the category trees of the model library, the combination library and the plumbing and
/// lighting module from the server's catalogue: each first-level category is a row (item
/// "fenLeiChild", named after its id) in its library's grid, and clicking it opens its own panel
/// beside it, where each second-level category is a titled block (item "NewSortItem") holding one
/// button per third-level category (item "fenLeiChild" with EnterAndExitFontColor, named after the
/// id, which lists that category's goods).
/// </summary>
public class OverrideGoodsCatalog
{
    public static GameObject modelObj;
    public static GameObject combinationObj;
    public static GameObject hyGridObj;
    public static GameObject hyParentObj;

    /// <summary>
    /// Third-level buttons a line in a second-level block.
    /// </summary>
    private const int PerLine = 4;

    private class FirstLevel
    {
        public string id;
        public CommIngType type;
        public GameObject item;
        public RectTransform panel;
    }

    private class SecondLevel
    {
        public SortItem item;
        public FirstLevel first;
        public CommIngType type;
    }

    private static readonly List<FirstLevel> firstLevels = new List<FirstLevel>();
    private static readonly Dictionary<string, SecondLevel> secondLevels = new Dictionary<string, SecondLevel>();

    /// <summary>
    /// The grid that a library's first-level rows go in.
    /// </summary>
    private static GameObject ParentOf(CommIngType type)
    {
        switch (type)
        {
            case CommIngType.modelLibrary:
                return modelObj;
            case CommIngType.CombinatorialLibrary:
                return combinationObj;
            case CommIngType.hy_Lamps:
                return hyGridObj;
        }
        return null;
    }

    /// <summary>
    /// The first-level row of an id, preferring the one of the given library; rows whose object
    /// is gone are forgotten.
    /// </summary>
    private static FirstLevel FindFirst(string id, GameObject parent)
    {
        firstLevels.RemoveAll(f => f.item == null);
        FirstLevel found = null;
        foreach (FirstLevel f in firstLevels)
        {
            if (f.id != id)
            {
                continue;
            }
            if (parent != null && ParentOf(f.type) == parent)
            {
                return f;
            }
            if (found == null)
            {
                found = f;
            }
        }
        return found;
    }

    /// <summary>
    /// 一级分类: makes the row of a first-level category and its (closed) panel.
    /// </summary>
    public static IEnumerator TypeCatelog(string name, string id, CommIngType type)
    {
        GameObject parent = ParentOf(type);
        FirstLevel old = FindFirst(id, parent);
        if (old != null && old.type == type)
        {
            Object.Destroy(old.item);
            firstLevels.Remove(old);
        }
        GameObject item = Singleton<UIManager>.Instance.AddPrefabs(parent != null ? parent.transform : null, "fenLeiChild", Vector3.one);
        item.name = id;
        Transform label = item.transform.Find("Text");
        if (label != null)
        {
            label.GetComponent<Text>().text = name;
        }
        // A row made before its library's grid exists waits hidden until SetParent places it.
        item.SetActive(parent != null);

        GameObject panelObj = new GameObject("panel", typeof(RectTransform));
        RectTransform panel = panelObj.GetComponent<RectTransform>();
        panel.SetParent(item.transform, false);
        // The panel opens to the right of the row, its top level with the row's top.
        panel.anchorMin = new Vector2(1f, 1f);
        panel.anchorMax = new Vector2(1f, 1f);
        panel.pivot = new Vector2(0f, 1f);
        panel.anchoredPosition = Vector2.zero;
        panelObj.SetActive(false);

        FirstLevel first = new FirstLevel { id = id, type = type, item = item, panel = panel };
        firstLevels.Add(first);
        UIEventTriggerListener.Get(item).onClick = (GameObject go) => { OnFirstClick(first); };
        yield return null;
    }

    /// <summary>
    /// Opens the clicked row's panel and closes the other panels of its library.
    /// </summary>
    private static void OnFirstClick(FirstLevel first)
    {
        bool open = !first.panel.gameObject.activeSelf;
        // Placed again against the row as its grid has sized it since TypeCatelog.
        first.panel.anchoredPosition = Vector2.zero;
        foreach (FirstLevel f in firstLevels)
        {
            if (f.item != null && f.type == first.type)
            {
                f.panel.gameObject.SetActive(false);
            }
        }
        first.panel.gameObject.SetActive(open);
    }

    /// <summary>
    /// 二级分类: makes the titled block of a second-level category in the panel of its first-level
    /// category (or, without one, straight in the library's grid).
    /// </summary>
    public static IEnumerator CreateLabel(string name, string id, string parentId, int index, GameObject parent, CommIngType type)
    {
        FirstLevel first = FindFirst(parentId, parent);
        Transform container = first != null ? first.panel : (parent != null ? parent.transform : null);
        GameObject block = Singleton<UIManager>.Instance.AddPrefabs(container, "NewSortItem", Vector3.one);
        block.name = id;
        // Its left edge on the panel's left edge (the view hangs it from the middle of its top); SortUI puts its top
        // under the blocks above it.
        block.transform.localPosition = new Vector3(block.GetComponent<RectTransform>().rect.width / 2f, 0f, 0f);
        SortItem sortItem = block.GetComponent<SortItem>();
        if (sortItem != null && sortItem.tagText != null)
        {
            sortItem.tagText.text = name;
        }
        secondLevels[parentId + "/" + id] = new SecondLevel { item = sortItem, first = first, type = type };
        if (first != null)
        {
            CommonUtils.SortUI(first.panel, 0);
            CommonUtils.SizeDataUI(first.panel);
        }
        yield return null;
    }

    /// <summary>
    /// Moves the row of a first-level category into the given grid (a row made before the grid was
    /// known is shown now).
    /// </summary>
    public static void SetParent(string id, GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        FirstLevel first = FindFirst(id, parent);
        if (first == null)
        {
            return;
        }
        if (first.item.transform.parent != parent.transform)
        {
            first.item.transform.SetParent(parent.transform, false);
            first.item.transform.localScale = Vector3.one;
        }
        first.item.SetActive(true);
    }

    /// <summary>
    /// 三级分类: adds the button of a third-level category to its second-level block; after the
    /// block's last button, the block is sized to its lines and the panel restacked.
    /// </summary>
    public static IEnumerator CreateSanJiBtn(string id, string name, string parentId, string id2, bool isLast)
    {
        SecondLevel second;
        if (!secondLevels.TryGetValue(parentId + "/" + id2, out second) || second.item == null)
        {
            yield break;
        }
        Transform grid = second.item.Obj != null ? second.item.Obj.transform : second.item.transform;
        GameObject btn = Singleton<UIManager>.Instance.AddPrefabs(grid, "fenLeiChild", Vector3.one);
        btn.name = id;
        Transform label = btn.transform.Find("Text");
        if (label != null)
        {
            label.GetComponent<Text>().text = name;
        }
        if (btn.GetComponent<Button>() == null)
        {
            btn.AddComponent<Button>();
        }
        EnterAndExitFontColor font = btn.GetComponent<EnterAndExitFontColor>();
        if (font == null)
        {
            font = btn.AddComponent<EnterAndExitFontColor>();
        }
        font.m_type = second.type;

        if (isLast)
        {
            int lines = (grid.childCount + PerLine - 1) / PerLine;
            RectTransform blockRect = second.item.GetComponent<RectTransform>();
            if (blockRect != null)
            {
                blockRect.sizeDelta = new Vector2(blockRect.sizeDelta.x, second.item.hegith * lines + 40);
            }
            if (second.first != null)
            {
                CommonUtils.SortUI(second.first.panel, 0);
                CommonUtils.SizeDataUI(second.first.panel);
            }
        }
        yield return null;
    }
}
