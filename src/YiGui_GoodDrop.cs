/*
 * Configures a goods button: a click shows sprite sp and this object's name on img and txt,
 * renames obj to id, and opens DingZhi_UIControl's info window for it with goodno.
 */
using Alchemy;
using LitJson;
using script;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class YiGui_GoodDrop : MonoBehaviour
{

    public string m_name;
    public string id;
    public Sprite sp;
    public Image img;
    public GameObject obj;
    public Text txt;
    public string goodno;
    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            img.sprite = sp;
            txt.text = this.name;
            obj.name = id;

            DingZhi_UIControl.PopWindInfo(obj, this.name, this.goodno, Vector3.zero);
        });
    }
}
