/*
 * Runs a pager. Init copies the current and total pages from PageItemData and displays them as
 * "current/total页". The previous, next and jump controls all go through OnJumpPage. It clamps the
 * page to the range 1 to countPage, passes the result to mFunc, and refreshes the label and input
 * field. PageData and PageDataCount let outside code update the display without calling mFunc.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 翻页
/// </summary>
public class PageItem : UIBase
{
    public Text pageLab;
    public Button previousPageBtn;
    public Button nextPageBtn;
    public InputField jumpInput;
    public Button jumpBtn;

    private PageItemData _mMyData;
    private int currPage;
    private int countPage;
    public override bool Init(UIData data)
    {
        // The next lines dereference the result, so data must be a PageItemData.
        _mMyData = data as PageItemData;
        currPage = _mMyData.currPage;
        countPage = _mMyData.countPage;
        PageData(currPage, countPage);
        return true;
    }
    protected override void Start()
    {
        base.Start();
        previousPageBtn.onClick.AddListener(OnPreviousPage);
        nextPageBtn.onClick.AddListener(OnNextPage);
        jumpBtn.onClick.AddListener(OnJump);

        // Ending an edit in the field jumps as well, so the jump button is not needed after
        // typing.
        jumpInput.onEndEdit.AddListener((string m_str) => { OnJump(); });
    }


    /// <summary>
    /// 跳转页面
    /// </summary>
    private void OnJump()
   {
       string str = jumpInput.text;
       int page;
       // Text that is not a number is ignored. Numbers out of range are clamped later: "0" becomes
       // 1, and "99" with 12 pages becomes 12.
       if(str != string.Empty && int.TryParse(str.ToString(), out page))
        {
            OnJumpPage(page);
        }
    }

    private void OnNextPage()
    {
        if (currPage < countPage)
        {
            currPage += 1;
            OnJumpPage(currPage);
        }
    }

    private void OnPreviousPage()
    {
        if (currPage > 1)
        {
            currPage -= 1;
            OnJumpPage(currPage);
        }
    }

    private void OnJumpPage(int id)
    {
        currPage = id;
        // The lower bound is checked first. With countPage 0, any id above 1 gives currPage 0.
        if (id <= 1)
        {
            currPage = 1;
        }
        else if (id >= countPage)
        {
            currPage = countPage;
        }
        // The callback receives the clamped page before the display is refreshed.
        _mMyData.mFunc(currPage);
        JumpPage();
    }

    /// <summary>
    /// 函数刷新
    /// </summary>
    /// <param name="_countPage"></param>
    public void PageDataCount(int _countPage)
    {
        // A total of zero hides the pager. currPage is kept and is not clamped to the new total.
        if (_countPage == 0)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
        countPage = _countPage;
        pageLab.text = string.Format("{0}/{1}页", currPage, countPage);
        jumpInput.text = currPage.ToString();
    }

    /// <summary>
    /// 页码显示
    /// </summary>
    /// <param name="_currPage"></param>
    public void PageData(int _currPage, int _countPage)
    {
        pageLab.text = string.Format("{0}/{1}页", _currPage, _countPage);
        currPage = _currPage;
        countPage = _countPage;
        jumpInput.text = currPage.ToString();
    }


    /// <summary>
    /// 页面跳转的刷新
    /// </summary>
    /// <param name="_currPage"></param>
    public void PageData(int _currPage)
    {
        pageLab.text = string.Format("{0}/{1}页", _currPage, countPage);
        currPage = _currPage;
        jumpInput.text = currPage.ToString();
    }

    /// <summary>
    /// 跳转页面显示
    /// </summary>
    private void JumpPage()
    {
        pageLab.text = string.Format("{0}/{1}页", currPage, countPage);
        jumpInput.text = currPage.ToString();
    }
}

/// <summary>
/// Carries the starting page, the page count and the callback that OnJumpPage invokes with each new
/// page.
/// </summary>
public class PageItemData : UIData
{

    public delegate void OnJumpBtn(int id);
    public OnJumpBtn mFunc { get; private set; }

    public int currPage;
    public int countPage;

    public PageItemData(int _currPage, int _countPage, OnJumpBtn _mFunc = null)
    {
        currPage = _currPage;
        countPage = _countPage;
        mFunc = _mFunc;
    }
}
