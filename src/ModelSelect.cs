/*
 * Shows and drives the editing panel and tool bar for a selected model. PropertyUI measures the
 * model, opens the product window with its size, angle and height ranges, and subscribes
 * OnYZAttributeArg. OnYZAttributeArg then applies the edited values back to the model's transform.
 * That handler relies on initSize and scaleSize from the most recent PropertyUI call. UIToolplane
 * slides the tool bar in or out, and sliding it out unsubscribes the handler again.
 */
using DG.Tweening;
using LitJson;
using MessageDef;
using script;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModelSelect : SelecteUtil
{
    public static DelegateFunc.FllowMouse fllowMouse = DowningMoveCtr.mGetBool;
    private static readonly float delayTime = 0.3f;
    public string m_type = "0";
    private Vector3 initSize = Vector3.one;
    private Vector3 scaleSize = Vector3.one;

    public virtual void Start()
    {
        // Every model gets an outline component at start, but it begins disabled.
        this.gameObject.AddComponent<OpenGLOutLine>().enabled = false;
    }

    protected virtual void PropertyUI(GameObject selectObj)
    {
        // Only objects tagged "model" get the property panel. Anything else returns before a
        // window opens or a handler is subscribed.
        if (!selectObj.CompareTag("model"))
        {
            return;
        }

        if (!selectObj.GetComponent<ComebinMesheDemo>())
        {
            selectObj.AddComponent<ComebinMesheDemo>();
        }

        // 获取当前模型的尺寸 
        initSize = Vector3.Scale(selectObj.GetComponent<MeshCollider>().sharedMesh.bounds.size, selectObj.transform.lossyScale) * 1000;
        scaleSize = selectObj.transform.localScale;

        // Each range allows 0.5× to 2× (width) or 1.5× (depth, height) of the current size,
        // divided by the local scale. With initSize.x 1200 and scaleSize.x 1.5, arg_width is (400,
        // 1600).
        var col = new OnYZAttribute()
        {
            curObj_       = selectObj,
            width         = (int) Mathf.Round(initSize.x),
            depth         = (int) Mathf.Round(initSize.z),
            hight         = (int) Mathf.Round(initSize.y),
            angle         = (int) Mathf.Round(selectObj.transform.eulerAngles.y),
            offground     = (int) Mathf.Round(selectObj.transform.position.y * 1000),
            arg_width     = new Vector2(initSize.x * 0.5f, initSize.x * 2f) / scaleSize.x,
            arg_depth     = new Vector2(initSize.z * 0.5f, initSize.z * 1.5f) / scaleSize.z,
            arg_hight     = new Vector2(initSize.y * 0.5f, initSize.y * 1.5f) / scaleSize.y,
            arg_offground = new Vector2(0, DHConfig.WallHeight * 1000),
        };

        CommInter.OnOpenWindow(PanelName.UIProduct, new UIProductData(selectObj, col));


        // Removing before adding keeps one subscription, so repeated selections do not apply each
        // edit twice.
        MessageInterface<OnYZAttribute>.msgHandler -= OnYZAttributeArg;
        MessageInterface<OnYZAttribute>.msgHandler += OnYZAttributeArg;

        MessageInterface<IsModel>.Dispatch(new IsModel() { arg_obj = selectObj });
    }


    private void OnYZAttributeArg(OnYZAttribute arg)
    {
        var tempOffset = arg.curObj_.transform.position;
        var tempRotate = arg.curObj_.transform.eulerAngles;
        // The new scale is proportional to the requested size against the size measured at
        // selection. With initSize.x 800, scaleSize.x 1 and width 1200, scale.x becomes 1.5.
        arg.curObj_.transform.localScale    = new Vector3(arg.width / initSize.x * scaleSize.x, arg.hight / initSize.y * scaleSize.y, arg.depth / initSize.z * scaleSize.z);
        // The height comes back scaled by 1000, so it is divided back; x and z are kept.
        arg.curObj_.transform.position      = new Vector3(tempOffset.x, arg.offground / 1000f, tempOffset.z);
        arg.curObj_.transform.eulerAngles   = new Vector3(tempRotate.x, arg.angle, tempRotate.z);
    }

    /// <summary>
    /// 获取模型的宽深高
    /// 获取模型上对应的点
    /// </summary>
    /// <param name="trans"></param>
    /// <returns></returns>
    public Vector3 GetSize(Transform trans)
    {
        var meshCol         = trans.GetComponent<MeshCollider>();

        var extents         = meshCol.bounds.size / 2;
        var center          = meshCol.bounds.center;
        var pointA          = new Vector3(center.x - extents.x, center.y, center.z + extents.z);
        var pointB          = new Vector3(center.x + extents.x, center.y, center.z + extents.z);
        var pointC          = new Vector3(center.x - extents.x, center.y, center.z + extents.z);
        var pointD          = new Vector3(center.x - extents.x, center.y, center.z - extents.z);

        var pointDownCenter = new Vector3(center.x, center.y - extents.y, center.z);
        var pointUpCenter   = new Vector3(center.x, center.y + extents.y, center.z);

        var widht           = Vector3.Distance(pointA, pointB);
        var heigt           = Vector3.Distance(pointDownCenter, pointUpCenter);
        var depth           = Vector3.Distance(pointC, pointD);

        return new Vector3(widht, heigt, depth) * 1000;
    }

    /// <summary>
    /// Uses the box collider's local center and size and transforms the corner points to world
    /// space, so width and depth include the object's scale and rotation. Height uses the
    /// world-space bounds.
    /// </summary>
    public Vector3 OGetSize(Transform trans)
    {
        var boxCol = trans.GetComponent<BoxCollider>();
        var extents = boxCol.size / 2;
        var center = boxCol.center;
        var pointA = new Vector3(center.x - extents.x, center.y, center.z + extents.z);
        var pointB = new Vector3(center.x + extents.x, center.y, center.z + extents.z);
        var pointC = new Vector3(center.x - extents.x, center.y, center.z + extents.z);
        var pointD = new Vector3(center.x - extents.x, center.y, center.z - extents.z);

        var widht = Vector3.Distance(trans.TransformPoint(pointA), trans.TransformPoint(pointB));
        var depth = Vector3.Distance(trans.TransformPoint(pointC), trans.TransformPoint(pointD));
        var heigt = trans.GetComponent<BoxCollider>().bounds.size.y;

        return new Vector3(widht, heigt, depth) * 1000;
    }

    // 设置功能栏
    public void UIToolplane(GameObject m_SetleObj = null)
    {
        var tool = CommonUtils.SetProductTool();

        if(tool== null)
        {
            return;
        }

        var toolRect = tool.GetComponent<RectTransform>();

        if (m_SetleObj)
        {
            tool.gameObject.SetActive(true);
            // Slides the bar up to 1/2.5 of the parent's height over delayTime.
            toolRect.DOLocalMoveY(-tool.transform.parent.GetComponent<RectTransform>().rect.height / 2.5f, delayTime);
            MessageInterface<IsModel>.Dispatch(new IsModel() { arg_obj = m_SetleObj });

            // Models whose "layer" is one of these six values cannot be copied, rotated or
            // deleted. Any other layer re-enables every child, which assumes each child of the
            // tool bar has a Button.
            switch (m_SetleObj.GetComponent<ModelInfo>().info.json["layer"].ToString())
            {
                case "41":
                case "42":
                case "43":
                case "51":
                case "52":
                case "53":
                    tool.transform.Find("Copy").GetComponent<Button>().interactable = false;
                    tool.transform.Find("XuanZhuan").GetComponent<Button>().interactable = false;
                    tool.transform.Find("Del").GetComponent<Button>().interactable = false;
                    break;
                default:
                    for (int i = 0; i < tool.transform.childCount; i++)
                    {
                        tool.transform.GetChild(i).GetComponent<Button>().interactable = true;
                    }
                    break;
            }
        }
        else if(tool.gameObject.activeSelf)
        {
            OverrideModelToolPlaneController.SType = OverrideModelToolPlaneController.ToolSelect.None;
            toolRect.DOLocalMoveY(-tool.transform.parent.GetComponent<RectTransform>().rect.height, delayTime);
            SystemEvt.StartCoroutineAction.Invoke(RemoveUI(tool.gameObject));
        }
    }

    IEnumerator RemoveUI(GameObject m_obj)
    {
        // Unsubscribing here stops later attribute messages from resizing the previously selected
        // model; the wait runs after that.
        MessageInterface<OnYZAttribute>.msgHandler -= OnYZAttributeArg;
        yield return new WaitForSeconds(delayTime);
    }

    public static void CloseUI(Transform m_SetleObj = null)
    {
        var tool = CommonUtils.SetProductTool();

        if (tool == null)
        {
            return;
        }

        // The bar is hidden only when no object is passed.
        if (!m_SetleObj)
        {
            tool.gameObject.SetActive(false);
        }
    }

    public override void Delete()
    {
        // The light entry is removed and the selection cleared before the object is destroyed.
        LightingBoxValueManager.DeleteLight(gameObject);
        UnSelecte();
        UnityEngine.Object.Destroy(gameObject);
    }
}
