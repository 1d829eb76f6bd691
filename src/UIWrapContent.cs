using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A recycling list inside a ScrollRect: this object is the scroll content. It keeps only as many
/// item objects (clones of goItemPrefab) as fit the view plus one line, lays them out in cells of
/// cellWidth x cellHeight with maxPerLine cells a line, and when the view scrolls hands the items
/// that left it to the data indexes that came in, calling onInitializeItem(item, dataIndex) for each.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int dataIndex);

    public enum Arrangement
    {
        Vertical,
        Horizontal
    }

    public OnInitializeItem onInitializeItem;

    /// <summary>
    /// Vertical: lines run down and maxPerLine cells stand side by side; Horizontal: lines run to
    /// the right and maxPerLine cells stand one under the other.
    /// </summary>
    public Arrangement arrangement = Arrangement.Vertical;
    public int maxPerLine = 1;
    public float cellWidth = 100f;
    public float cellHeight = 100f;

    /// <summary>
    /// The most item objects kept; 0 lets the view's size decide.
    /// </summary>
    public int viewCount;
    public GameObject goItemPrefab;
    public ScrollRect scrollRect;

    private RectTransform m_content;
    private int dataCount;
    private int firstLine = -1;
    private readonly List<UIWarpContentItem> items = new List<UIWarpContentItem>();
    private GameObject madeFrom;

    void Awake()
    {
        Setup();
    }

    /// <summary>
    /// The scroll content that holds the items: this object.
    /// </summary>
    public RectTransform content
    {
        get
        {
            if (m_content == null)
            {
                m_content = GetComponent<RectTransform>();
            }
            return m_content;
        }
    }

    private bool setUp;

    private void Setup()
    {
        if (setUp)
        {
            return;
        }
        setUp = true;
        if (scrollRect == null)
        {
            scrollRect = GetComponentInParent<ScrollRect>();
        }
        if (scrollRect != null)
        {
            if (scrollRect.content == null)
            {
                scrollRect.content = content;
            }
            scrollRect.onValueChanged.AddListener(OnScroll);
        }
    }

    /// <summary>
    /// Sets how many data rows the list has and sizes the content to hold them all.
    /// </summary>
    public void setDataCount(int count)
    {
        Setup();
        dataCount = Mathf.Max(0, count);
        int lines = LineCount(dataCount);
        if (content != null)
        {
            Vector2 size = content.sizeDelta;
            if (arrangement == Arrangement.Vertical)
            {
                size.y = lines * cellHeight;
            }
            else
            {
                size.x = lines * cellWidth;
            }
            content.sizeDelta = size;
        }
    }

    /// <summary>
    /// Shows the list from its start with count data rows: makes or drops item objects (clones of
    /// the current goItemPrefab) to the number needed and gives them the first indexes.
    /// </summary>
    public void Init(int count)
    {
        setDataCount(count);
        if (goItemPrefab == null)
        {
            return;
        }
        // Items that others destroyed (a panel clearing the content) are forgotten, and items made
        // from another template (a list that switched its cells) are dropped.
        items.RemoveAll(item => item == null);
        if (madeFrom != goItemPrefab)
        {
            foreach (UIWarpContentItem item in items)
            {
                Destroy(item.gameObject);
            }
            items.Clear();
            madeFrom = goItemPrefab;
        }
        int needed = Mathf.Min(dataCount, ItemsWanted());
        while (items.Count > needed)
        {
            UIWarpContentItem last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            if (last != null)
            {
                Destroy(last.gameObject);
            }
        }
        while (items.Count < needed)
        {
            GameObject go = Instantiate(goItemPrefab, transform);
            go.transform.localScale = Vector3.one;
            UIWarpContentItem item = go.GetComponent<UIWarpContentItem>();
            if (item == null)
            {
                item = go.AddComponent<UIWarpContentItem>();
            }
            items.Add(item);
        }
        // The list starts from its first line: the content's top (or left) edge at the view's.
        if (scrollRect != null)
        {
            if (arrangement == Arrangement.Vertical) scrollRect.verticalNormalizedPosition = 1f; else scrollRect.horizontalNormalizedPosition = 0f;
        }
        firstLine = -1;
        Refresh(0);
    }

    /// <summary>
    /// The local position of the cell of a data index: cells fill a line left to right (or top to
    /// bottom), lines go down (or right) from the content's top left corner.
    /// </summary>
    public Vector3 getLocalPositionByIndex(int index)
    {
        int perLine = Mathf.Max(1, maxPerLine);
        int line = index / perLine;
        int cell = index % perLine;
        Rect corner = content.rect;
        if (arrangement == Arrangement.Vertical)
        {
            return new Vector3(corner.xMin + cellWidth * cell + cellWidth / 2f, corner.yMax - (cellHeight * line + cellHeight / 2f), 0f);
        }
        return new Vector3(corner.xMin + cellWidth * line + cellWidth / 2f, corner.yMax - (cellHeight * cell + cellHeight / 2f), 0f);
    }

    private void OnScroll(Vector2 normalized)
    {
        RectTransform viewport = Viewport;
        if (items.Count == 0 || content == null || viewport == null)
        {
            return;
        }
        // How far the content has moved past the view's top (or left) edge, whatever its pivot.
        float offset = arrangement == Arrangement.Vertical
            ? (1f - normalized.y) * (content.rect.height - viewport.rect.height)
            : normalized.x * (content.rect.width - viewport.rect.width);
        float lineSize = arrangement == Arrangement.Vertical ? cellHeight : cellWidth;
        int line = lineSize > 0 ? Mathf.FloorToInt(offset / lineSize) : 0;
        Refresh(line);
    }

    /// <summary>
    /// Gives the items the data indexes starting at the first cell of the given line; an index
    /// past the data hides its item.
    /// </summary>
    private void Refresh(int line)
    {
        int perLine = Mathf.Max(1, maxPerLine);
        int maxFirstLine = Mathf.Max(0, LineCount(dataCount) - LineCount(items.Count));
        line = Mathf.Clamp(line, 0, maxFirstLine);
        if (line == firstLine)
        {
            return;
        }
        firstLine = line;
        int start = line * perLine;
        for (int i = 0; i < items.Count; i++)
        {
            UIWarpContentItem item = items[i];
            int index = start + i;
            if (index < dataCount)
            {
                item.gameObject.SetActive(true);
                item.WarpContent = this;
                item.Index = index;
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    private int LineCount(int count)
    {
        int perLine = Mathf.Max(1, maxPerLine);
        return (count + perLine - 1) / perLine;
    }

    private RectTransform Viewport
    {
        get { return scrollRect != null ? (scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>()) : null; }
    }

    /// <summary>
    /// The item objects the view needs: the lines that fit it plus one, or viewCount when that
    /// is set and smaller.
    /// </summary>
    private int ItemsWanted()
    {
        int perLine = Mathf.Max(1, maxPerLine);
        int fit = int.MaxValue;
        RectTransform viewport = Viewport;
        if (viewport != null)
        {
            float view = arrangement == Arrangement.Vertical ? viewport.rect.height : viewport.rect.width;
            float lineSize = arrangement == Arrangement.Vertical ? cellHeight : cellWidth;
            if (view > 0 && lineSize > 0)
            {
                fit = (Mathf.CeilToInt(view / lineSize) + 1) * perLine;
            }
        }
        if (viewCount > 0)
        {
            fit = Mathf.Min(fit, viewCount);
        }
        return fit;
    }
}
