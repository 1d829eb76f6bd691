/*
 * Builds a horizontal toolbar from a map of tool types to click actions. Init keeps the
 * UIToolsData and sets the x cursor to 10. Start then adds one button per entry under the child
 * named Bg, and picks a text, image-with-text or image prefab by tool type. The cursor moves on
 * after every button, and its final value becomes the width of Bg. Last, the panel moves to the
 * position carried in the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 描述：模型的工具
/// </summary>
public class UITools : UIBase
{
    private UIToolsData mMyData;
    private Transform m_parentTrans;
    /// <summary>
    /// Running x offset for the next button. It starts at 10 in Init, grows by each button's width
    /// in Start, and ends as the toolbar width.
    /// </summary>
    private int m_poX;

    public UITools()
    {
    }

    public override bool Init(UIData data)
    {
        // The as-cast gives null for any other UIData type, and Start then fails when it reads
        // m_toolsData, so Init must receive a UIToolsData before Start runs.
        mMyData = data as UIToolsData;
        m_poX = 10;
        return true;
    }

    protected override void Start()
    {
        base.Start();
        m_parentTrans = gameObject.transform.Find("Bg");

        // Buttons are placed in the dictionary's enumeration order. Image-with-text buttons take
        // 90 units and the others take 33. For 2D, 3D, MaterialReplace and Rotation in that order,
        // the buttons land at x 10, 43, 76 and 166, and the cursor ends at 199.
        foreach (KeyValuePair<ToolTypes, Action> mPair in mMyData.m_toolsData)
        {
            ToolTypes m_toolType = mPair.Key;
            GameObject m_go;

            if (m_toolType == ToolTypes.m_2d || m_toolType == ToolTypes.m_3d)
            {
                m_go = UIManager.Instance.AddPrefabs(m_parentTrans, "Tools/tools_text", Vector3.one);
                m_go.transform.localPosition = new Vector3(m_poX, 0);
                //文本
                m_go.GetComponent<Text>().text = TypeNames(m_toolType);
                m_poX += 33;
            }
            else if (m_toolType == ToolTypes.MaterialReplace)
            {
                m_go = UIManager.Instance.AddPrefabs(m_parentTrans, "Tools/tools_ImgText", Vector3.one);
                m_go.transform.localPosition = new Vector3(m_poX, 0);
                //文本
                m_go.transform.Find("Text").GetComponent<Text>().text = TypeNames(m_toolType);
                //图片
                m_go.transform.Find("Image").GetComponent<RawImage>().texture = TypeNamesToTexture(m_toolType);
                m_poX += 90;
            }
            else
            {
                m_go = UIManager.Instance.AddPrefabs(m_parentTrans, "Tools/tools_img", Vector3.one);
                m_go.transform.localPosition = new Vector3(m_poX, 0);
                //图片
                m_go.GetComponent<RawImage>().texture = TypeNamesToTexture(m_toolType);
                m_poX += 33;
            }

            // The click runs the Action paired with this tool; a null Action in the map throws
            // only when the button is clicked.
            m_go.GetComponent<Button>().onClick.AddListener(() =>
            {
                mPair.Value();
            });
        }

        // Bg gets the final cursor as its width and a fixed height of 41; the z of the Vector3 is
        // dropped when it converts to the Vector2 sizeDelta.
        m_parentTrans.GetComponent<RectTransform>().sizeDelta = new Vector3(m_poX, 41);
        gameObject.transform.localPosition = mMyData.m_v3;
    }

    /// <summary>
    /// 类型转换
    /// </summary>
    /// <param name="m_type">工具类型</param>
    /// <returns></returns>
    public string TypeNames(ToolTypes m_type)
    {
        // Only 2D, 3D and MaterialReplace get a label; any other type returns an empty string.
        string m_names = string.Empty;

        if (m_type == ToolTypes.m_3d)
        {
            m_names = "3D";
        }
        else if (m_type == ToolTypes.m_2d)
        {
            m_names = "2D";
        }
        else if (m_type == ToolTypes.MaterialReplace)
        {
            m_names = "材质替换";
        }

        return m_names;
    }
    /// <summary>
    /// 类型转换成图片
    /// </summary>
    /// <param name="m_type"></param>
    /// <returns></returns>
    public Texture TypeNamesToTexture(ToolTypes m_type)
    {
        //材质替换
        string m_names = string.Empty;

        if (m_type == ToolTypes.MaterialReplace)
        {
            m_names = "m_material";
        }
        else if (m_type == ToolTypes.Rotation)
        {
            m_names = "m_rotating";
        }
        else if (m_type == ToolTypes.Cleans)
        {
            m_names = "m_cleans";
        }
        else if (m_type == ToolTypes.Tips)
        {
            m_names = "m_tip";
        }
        else if (m_type == ToolTypes.Del)
        {
            m_names = "m_del";
        }
        else if (m_type == ToolTypes.Move)
        {
            m_names = "m_move";
        }
        else if (m_type == ToolTypes.Copy)
        {
            m_names = "m_copy";
        }

        // A type with no icon name in the chain above, such as 2D or 3D, passes an empty name
        // here, but Start calls this only for MaterialReplace and the image-only types.
        return CommonUtils.LoadTexture(CommonUtils.ImageType.ToolsIcon, m_names);
    }
}
