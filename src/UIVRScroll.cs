/*
 * Shows the goods of one VR category in a recycled list. Awake makes a hidden 300 by 300 item
 * template and hands it, with OnInitItem, to the UIWrapContent. Each time the panel is enabled it
 * downloads the goods for CommData.m_vrCurrID, keeps the data array and sizes the list from it.
 * The list then calls OnInitItem to fill each item. Closing reactivates m_parentObj and hides this
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using script.common;

public class UIVRScroll : MonoBehaviour {
    public UIWrapContent m_content;
    public Button m_closeBtn;
    GameObject m_go;

    public GameObject m_parentObj;

    /// <summary>
    /// Holds the data array of the last successful response; OnInitItem indexes it by dataIndex, so
    /// it must be set before the list fills any items.
    /// </summary>
    private JsonData jsonData;

    private void Awake() {
        m_closeBtn.onClick.AddListener(OnClose);
        m_go = UIManager.Instance.AddPrefabs(gameObject.transform,"VR_Items",Vector3.one);
        m_go.GetComponent<RectTransform>().sizeDelta = new Vector2(300,300);
        m_go.SetActive(false);
        m_content.goItemPrefab = m_go;
        m_content.onInitializeItem = OnInitItem;

    }

    private void OnEnable() {
        OnInit();
    }

    private void OnClose() {
        m_parentObj.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void OnInit() {
        
        string m_url = script.common.IUrl.goods_by_cate+CommData.m_vrCurrID;
        StartCoroutine(LoadModelFun(m_url));
    }

    /// <summary>
    /// 下载Model
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    IEnumerator LoadModelFun(string src) {
        WWW www = new WWW(src);
        yield return www;
        if (www.isDone && www.error == null)
        {
            Debug.Log(www.text);
            JsonData m_wwwData = JsonMapper.ToObject(www.text);
            // Appending an empty string turns the JSON value into text, so the check matches
            // whether the server sends 200 as a number or as a string. Any other code, or a failed
            // request, leaves the list as it was.
            if (m_wwwData["code"] + "" == "200") {

                jsonData= m_wwwData["data"];
                m_content.Init(m_wwwData["data"].Count-1);
            }
        }
    }
 
    //Item的显示
    private void OnInitItem(GameObject go, int dataIndex) {
        // 数据
        int m_index = dataIndex;

        //加载图片
        RawImage m_img = go.transform.Find("Screens").GetComponent<RawImage>();
        StartCoroutine(FunctionInterFace.LoadTexture(jsonData[m_index]["img"] + "", m_img));

        //图片标题
        go.transform.Find("Image/Text").GetComponent<Text>().text = jsonData[m_index]["name"] + "";
        go.name = jsonData[m_index]["goods_id"] +"";

        go.SetActive(true);
        // An item is filled again each time the list shows: it loads only the good it now shows, once.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            VRUiModelBridge.LoadModelOrTexture(int.Parse(go.name));
        });
    }
}
