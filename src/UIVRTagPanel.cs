/*
 * Builds the VR category tree for EnumList.Classification each time the panel is enabled, and
 * clears it when disabled. LoadModelFun reads the second level of the first returned entry. For
 * each group it adds a title label and a scroll plane named erjiPlane plus the group id, then adds
 * third-level buttons into that plane's Viewport/Content. SetHeight and SortUI resize and restack
 * the layout as buttons arrive. A button click stores its id in CommData.m_vrCurrID and swaps to
 * the child panel.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using script.common;
/// <summary>
/// 功能描述:VR控制模型切换第一层界面
/// </summary>
public class UIVRTagPanel : MonoBehaviour {
    //存储VR
    public UIWrapContent m_cotent;
    GameObject m_go;

    public GameObject m_childPanel;

    public GameObject m_parentPanel;

    public Button m_closeBtn;
    // Use this for initialization
    void Awake() {
        //初始化所有分类信息
        //初始化数据
        m_go = UIManager.Instance.AddPrefabs(gameObject.transform, "VrnewItems", Vector3.one);
        // This instance serves only as the UIWrapContent item template, so it stays inactive.
        m_go.SetActive(false);
        m_cotent.goItemPrefab = m_go;
        m_closeBtn.onClick.AddListener(OnClose);
    }

    private void OnEnable() {
        string m_url = string.Format(script.common.IUrl.goodscategory, (int)EnumList.Classification);
        StartCoroutine(LoadModelFun(m_url));
    }

    private void OnDisable() {
        // Destroys every built label, plane and button, so the next OnEnable, which downloads
        // again, starts from an empty content.
        for (var i = m_cotent.content.transform.childCount - 1; i >= 0; i--) {
            Destroy(m_cotent.content.transform.GetChild(i).gameObject);
        }
    }

    private void OnClose() {
        m_parentPanel.SetActive(true);
        this.gameObject.gameObject.SetActive(false);
    }

    IEnumerator LoadModelFun(string src) {
        WWW www = new WWW(src);

        yield return www;
        if (www.isDone && www.error == null) {
            JsonData m_wwwData = JsonMapper.ToObject(www.text);
            if (m_wwwData["code"] + "" == "200") {

                // Only data[0] is read, and its second array supplies the groups; a JSON null
                // there skips building entirely.
                JsonData m = m_wwwData["data"][0]["second"];
                if (m != null) {
                    //大分类循环
                    for (int i = 0; i < m.Count; i++) {
                        //制作标题
                        StartCoroutine(CreateLabel(m[i]["name"] + "", m[i]["id"] + ""));
                        JsonData m2 = m[i]["third"];
                        if (m2 != null) {

                            for (int j = 0; j < m2.Count; j++) {

                                string m_id = m2[j]["id"] + "";
                                string m_name = m2[j]["name"] + "";

                                // Each button goes under the plane named after its parent_id, so
                                // the plane for that group must already exist when this runs.
                                StartCoroutine(CreateSanJiBtn(m_id, m_name, m2[j]["parent_id"] + "", j == m2.Count - 1));
                            }
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// 创建标签
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="ID">ID</param>
    public IEnumerator CreateLabel(string name, string ID) {
        GameObject _parent = m_cotent.content.gameObject;
        //生成UI
        GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Item/VrnewItems"));
        //设置模型父节点
        obj.transform.SetParent(_parent.transform);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localScale = new Vector3(1, 1, 1);
        //修改名称以及名称文本
        obj.GetComponent<Text>().text = name;
        obj.name = ID;
        Resources.UnloadUnusedAssets();
        // Restacks the content after adding the label; the plane added next is placed later, when
        // SetHeight calls SortUI on this same content.
        SortUI(_parent);
        yield return CreateSanJiPlane(_parent, ID);
    }

    /// <summary>
    /// 创建平面
    /// </summary>
    /// <param name="_parent"></param>
    /// <param name="ID"></param>
    public IEnumerator CreateSanJiPlane(GameObject _parent, string ID) {


        //加载预设
        GameObject obj = Instantiate(Resources.Load<GameObject>("m_Main/Main_Buzhi/erjiPlane_vr"));
        // It is named erjiPlane plus the group id so that CreateSanJiBtn can find it by path.
        obj.transform.SetParent(m_cotent.content.transform);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localScale = new Vector3(1, 1, 1);

        //设置父节点角度
        obj.transform.localEulerAngles = Vector3.zero;
        //修改名称以及名称文本
        obj.name = "erjiPlane" + ID;

        Resources.UnloadUnusedAssets();


        yield return true;

    }

    /// <summary>
    /// 创建二级Btn
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="name"></param>
    /// <param name="parent_id"></param>
    /// <param name="m_countFlag"></param>
    public IEnumerator CreateSanJiBtn(string ID, string name, string parent_id, bool m_countFlag) {
        //父节点
        GameObject _parent = m_cotent.content.transform.Find("erjiPlane" + parent_id + "/Viewport/Content").gameObject;
        //生成
        GameObject obj = Instantiate(Resources.Load<GameObject>("m_Main/Main_Buzhi/erjiBtn_vr"));
        obj.transform.SetParent(_parent.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.name = ID;
        obj.transform.Find("Text").GetComponent<Text>().text = name;

        //自适应高度
        SetHeight(_parent, m_countFlag);

        //按钮事件监听
        obj.GetComponent<Button>().onClick.AddListener(() => {
            // Reads the id back from the object's name at click time. Hiding this panel runs
            // OnDisable, which destroys this button along with the rest of the tree.
            CommData.m_vrCurrID = int.Parse(obj.name);
            m_childPanel.SetActive(true);
            this.gameObject.SetActive(false);
        });
        Resources.UnloadUnusedAssets();
        yield return true;
    }
    /// <summary>
    /// //固定高度
    /// </summary>
    /// 
    private void SetHeight(GameObject _parent, bool m_flag = false) {
        //获取单元格大小
        Vector2 _cellSize = _parent.GetComponent<GridLayoutGroup>().cellSize;
        //获取单元格间距离
        Vector2 _spacing = _parent.GetComponent<GridLayoutGroup>().spacing;
        //列数
        int _constraintCount = _parent.GetComponent<GridLayoutGroup>().constraintCount;
        //格子子物体数量
        int count = _parent.transform.childCount;
        // The row count is the child count divided by the column count, rounded up, and each row
        // takes the cell height plus spacing. With 40 cell height, 10 spacing and 3 columns, 7
        // buttons give 7 % 3 = 1, so (2 + 1) * 50 = 150, while 6 buttons give 100. The plane two
        // levels up then takes the same size, and the content three levels up is restacked.
        if (count % _constraintCount == 0) {
            _parent.GetComponent<RectTransform>().sizeDelta = new Vector2(280, count / _constraintCount * (_cellSize.y + _spacing.y));
        }
        else {
            _parent.GetComponent<RectTransform>().sizeDelta = new Vector2(280, (count / _constraintCount + 1) * (_cellSize.y + _spacing.y));
        }
        //遮罩控件大小改变
        _parent.transform.parent.parent.GetComponent<RectTransform>().sizeDelta = _parent.GetComponent<RectTransform>().sizeDelta;
        //遮罩控件的父节点
        GameObject mPlane = _parent.transform.parent.parent.parent.gameObject;
        //自适应高度
        SortUI(mPlane);
    }
    /// <summary>
    /// 排序大分类的UI
    /// </summary>
    /// <param name="obj"></param>
    public void SortUI(GameObject obj) {
        // Stacks children from y = 0 downward, each one 5 units below the previous child's bottom,
        // and sets the container height to the running total. Heights 30 and 150 place the
        // children at 0 and -35 and leave the container 190 tall; with no children the size stays
        // as it was.
        float y = 0;
        for (var i = 0; i < obj.transform.childCount; i++) {
            //获取差一个物体的位置信息
            Vector3 index = obj.transform.GetChild(i).localPosition;
            //获取物体的大小信息
            Vector2 index1 = obj.transform.GetChild(i).GetComponent<RectTransform>().sizeDelta;
            obj.transform.GetChild(i).localPosition = new Vector3(index.x, y, index.z);
            y -= (index1.y + 5);
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -y);
        }
    }
}
