/*
 * Shows a single shared tooltip. The first Show creates it from the UITip prefab under the UI root
 * and caches its Bg transform, and later calls reactivate it. The background is sized from the
 * character count, tip.Length * 20 + 10 wide by 32 high. A five-character tip therefore gets a
 * 110-wide background and a 100-wide text box, offset 5 from the left edge.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITip : MonoBehaviour
{
    public static UITip Instance { get; set; }

    public Text text;
    private Transform m_parentTrans;


    public static void Show(string tip, Vector3 pos)
    {
        if (Instance == null)
        {
            GameObject go2 = (GameObject)(Object.Instantiate(Resources.Load("Prefabs/UI/UITip"), UIManager.Instance.GetUITrans));
            if (go2 == null)
            {
                Debug.LogError(string.Format("Don't have Prefab：UITip"));
                return;
            }
            else
            {
                Instance = go2.GetComponent<UITip>();
                Transform haveTran = go2.transform.Find("Bg");
                Instance.m_parentTrans = haveTran;
            }


        }
        else
        {
            Instance.gameObject.SetActive(true);
        }

        Instance.text.text = tip;

        Instance.m_parentTrans.transform.localPosition = pos;
        Instance.m_parentTrans.GetComponent<RectTransform>().sizeDelta = new Vector3(tip.Length * 20 + 10, 32);
        Instance.text.GetComponent<RectTransform>().sizeDelta = new Vector3(tip.Length * 20, 32);

        Instance.text.GetComponent<RectTransform>().localPosition = new Vector3(5, -15, 0);

    }


}
