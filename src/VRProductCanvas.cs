/*
 * World-space product panel for one selected model. VRTK_Ray calls SetVrCanvasPos with the model,
 * a look-at transform and measured values; this shows the panel and fills five slider and input
 * pairs. While the panel is shown, Update keeps it above the model and turned along the line from
 * the look-at transform. Buttons delete, close, rotate, mirror, copy or prepare replacement of the
 * model held in the static jiaju field. Replacement only stores the transform in ReplaceModel and
 * sets replace mode; VRDownModel then swaps the model on the next load.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

/// <summary>
/// 产品VRUI控制
/// </summary>
public class VRProductCanvas : MonoBehaviour
{

    public static VRProductCanvas instance;

    bool isRotal = false;
    Transform lookAtTargetTrans;

    [SerializeField]//删除
    Button deleBut;
    [SerializeField]//关闭
    Button closeBut;
    [SerializeField]//旋转
    Button rotateBut;
    [SerializeField]//翻转
    Button fanZhuanBut;
    [SerializeField]//替换
    Button tiHuanBut;
    [SerializeField]//复制
    Button copyBut;

    [SerializeField]
    GameObject[] productGoItem;
    Slider[] mSlider;
    InputField[] mInput;

    static GameObject jiaju;
    VRProductValue vRProductValue;

    void Awake()
    {
        // Set in Awake so that VRDownModel and VRTK_Ray can reach the panel even though Start
        // hides it.
        instance = this;
    }

    void Start()
    {
        deleBut.onClick.AddListener(OnDeleButton);

        closeBut.onClick.AddListener(() =>
        {
            VrCanvasHideShow(false);
        });

        rotateBut.onClick.AddListener(() =>
        {
            XuanZhuan();
        });

        fanZhuanBut.onClick.AddListener(() =>
        {
            FanZhuan();
        });

        tiHuanBut.onClick.AddListener(() =>
        {
            TiHuan();
        });

        copyBut.onClick.AddListener(() =>
        {
            Copy();
        });

        // The panel starts hidden, after its listeners are registered.
        this.gameObject.SetActive(false);

        mSlider = new Slider[productGoItem.Length];
        mInput = new InputField[productGoItem.Length];
        for (int i = 0; i < productGoItem.Length; i++)
        {
            // Each productGoItem entry needs child objects named "Slider" and "InputField".
            mSlider[i] = productGoItem[i].transform.Find("Slider").GetComponent<Slider>();
            mInput[i] = productGoItem[i].transform.Find("InputField").GetComponent<InputField>();
            mSlider[i].onValueChanged.AddListener((vlaue) =>
            {

            });
        }
    }

    public void SetVrCanvasPos(GameObject Jiaju, Transform lookAtTarget, VRProductValue vRProduct)
    {
        vRProductValue = vRProduct;
        jiaju = Jiaju;
        // isRotal enables the follow-and-face logic in Update.
        isRotal = true;
        lookAtTargetTrans = lookAtTarget;
        VrCanvasHideShow(true);
        SetAttValue();
    }

    void SetAttValue()
    {
        float range = 0.5f;
        // Items 0–4 map to width, depth, height, angle and offground, all in millimetres except
        // the angle. Entries beyond index 4 get 0.
        for (int i = 0; i < productGoItem.Length; i++)
        {
            float value = 0;
            switch (i)
            {
                case 0:
                    value = vRProductValue.width;
                    break;
                case 1:
                    value = vRProductValue.depth;
                    break;
                case 2:
                    value = vRProductValue.hight;
                    break;
                case 3:
                    value = vRProductValue.angle;
                    break;
                case 4:
                    value = vRProductValue.offground;
                    break;
            }
            mInput[i].text = value.ToString();

            // The default range is ±50% of the value; for example, a width of 1000 gives 500–1500.
            mSlider[i].minValue = value * (1 - range);

            mSlider[i].maxValue = value * (1 + range);

            if (i == 3)
            {
                mSlider[i].minValue = 0;
                mSlider[i].maxValue = 360;
            }

            //离地
            if (i == 4)
            {
                // Offground runs from half the height to |2800 − half the height|; for example, a
                // height of 800 gives 400–2400.
                mSlider[i].minValue = vRProductValue.hight / 2;
                mSlider[i].maxValue = Mathf.Abs(2800f - vRProductValue.hight / 2);
            }

            mSlider[i].value = value;
        }
    }

    void CurPosotion()
    {
        //产品值用于计算坐标
        Vector3 pos = new Vector3(jiaju.transform.position.x, jiaju.transform.position.y + vRProductValue.hight / 1000f + 0.1f, jiaju.transform.position.z);
        this.transform.position = pos;
    }

    /// <summary>
    /// Also called by VRDownModel in replace mode to remove the model being replaced.
    /// </summary>
    public void OnDeleButton()
    {
        if (jiaju != null)
        {
            Destroy(jiaju);
            jiaju = null;
        }
        // Clears the ray selection so that the destroyed object is not referenced.
        VRTK_Ray.target = null;
        isRotal = false;
        VrCanvasHideShow(false);
    }

    //翻转
    void FanZhuan()
    {
        Vector3 vc3 = jiaju.transform.localScale;
        // Negating the z scale mirrors the model; pressing twice restores it.
        jiaju.transform.localScale = new Vector3(vc3.x, vc3.y, -vc3.z);
    }

    //旋转
    void XuanZhuan()
    {
        Vector3 vc3 = jiaju.transform.eulerAngles;
        // Each press adds 45° about y, so eight presses make a full turn.
        jiaju.transform.eulerAngles = new Vector3(vc3.x, vc3.y + 45, vc3.z);
    }

    void TiHuan()
    {
        ReplaceModel.storagePosition = jiaju.transform.localPosition;
        ReplaceModel.storageRotate = jiaju.transform.eulerAngles;
        ReplaceModel.storageScale = jiaju.transform.localScale;
        // Replace mode makes VRDownModel place the next load at the stored transform and delete
        // this model.
        VREnum.loadModelState = VREnum.LoadModelState.TiHuan;
        VrCanvasHideShow(false);
        VRCanvas_Main.instance.MainCanvasHildShow(true);
    }

    void Copy()
    {
        if (!jiaju)
        {
            return;
        }
        GameObject go = Instantiate(jiaju);
        go.transform.SetParent(jiaju.transform.parent);
        go.transform.position = jiaju.transform.position;
        go.transform.localScale = jiaju.transform.localScale;
        go.tag = jiaju.tag;
        go.layer = jiaju.layer;
        go.name = ShareFunction.GetGUID() + "&" + jiaju.GetComponent<ModelInfo>().info.json["id"];
        // The copy's ModelInfo is given the original's info value.
        go.GetComponent<ModelInfo>().info = jiaju.GetComponent<ModelInfo>().info;

        // The copy starts at the original's position, so the distance is 0 and CollisionMove
        // always shifts it aside when both have BoxColliders.
        VRPublicFunc.CollisionMove(go.transform, jiaju.transform);

        DataMgr.AllModelInfoList.Add(go);
    }

    void Update()
    {
        if (isRotal && lookAtTargetTrans != null)
        {
            Vector3 dir = transform.position - lookAtTargetTrans.position;
            Quaternion rotation = Quaternion.LookRotation(dir);
            transform.rotation = rotation;
            CurPosotion();
        }
    }

    public void VrCanvasHideShow(bool bl)
    {
        this.gameObject.SetActive(bl);
        if (!bl)
        {
            // Clearing preTargetName lets the same model reopen the panel, since DoTriggerClicked
            // opens it only when the name differs.
            VRTK_Ray.preTargetName = string.Empty;
        }
    }
}
