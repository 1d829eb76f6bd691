/*
 * Builds a scrolling picker of tile layout patterns in three sections, each a heading above a grid
 * of toggle items, and announces the chosen pattern. Start first positions every heading and grid
 * from top to bottom using OnPo, then sizes the scroll content to the total height, then fills the
 * grids through LoadItem. LoadItem gives each item a label from the matching name list, a sprite
 * loaded by index and a numeric id. Its toggle listener passes that id to OnTogg, which copies the
 * item's sprite into a new texture and dispatches it with the id cast to a program map type. The
 * fourth heading is hidden and its grid is not filled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class UIProgramme : UIBase
{
    public Transform singGrid;
    public Transform doubleGrid;
    public Transform manyGrid;
    public Transform bodaGrid;

    public Transform m_singTrans;
    public Transform m_doubleTrans;
    public Transform m_manyTrans;
    public Transform m_bodaTrans;
    public RectTransform m_cotent;
    /// <summary>
    /// Item counts per section. Each must not exceed its name list's length, because LoadItem
    /// indexes the list directly. Start resets them to these values.
    /// </summary>
    private int m_sing =  5;
    private int m_double = 24;
    private int m_many = 62;

    private float m_textValuer;
    private float m_gridValue;

    /// <summary>
    /// Vertical step between a heading and what follows it. It is negative so each step moves
    /// further down, and OnPo also adds it after each grid.
    /// </summary>
    private int m_singIndex = -40;
    /// <summary>
    /// Running y cursor used while Start lays out the sections; its final magnitude becomes the
    /// content height.
    /// </summary>
    private int m_PoY;

    List<string> m_itemSingConfig = new List<string>()
    {
        "连续直铺",
        "工字铺",
        "旋风铺",
        "六角铺",
        "三六九铺"
    };
    List<string> m_itemDoubleConfig = new List<string>()
    {
        "风车铺",
        "大砖嵌小砖",
        "编织铺",
        "三角形铺法",
        "间隔铺",
        "交错铺",
        "错位铺",
        "三角形铺法2",
        "风车铺2",
        "大砖嵌小砖2.1",
        "星光璀璨",
        "梯子铺（双）",
        "大砖嵌小砖2.2",
        "平行错位2.1",
        "井字铺法2.1",
        "紧紧相依",
        "平行铺1.1",
        "梯子铺3",
        "人字拼2",
        "人字拼4",
        "横竖拼",
        "双拼工字铺1",
        "双拼工字铺2",
        "星形砖-圆角砖"
    };
    List<string> m_itemMultConfig = new List<string>()
    {
        "大砖嵌小砖3.1 ",
        "大砖嵌小砖3.2",
        "大砖嵌小砖3.3",
        "大砖嵌小砖3.4",
        "立体砖",
        "平行铺3.5.1.1",
        "鱼骨拼",
        "风车铺3.1",
        "风车铺3.2",
        "井字铺3.1",
        "梯子铺2",
        "紧紧相依2",
        "人字拼3",
        "横竖拼2",
        "平行铺7.1",
        "紧紧相依3",
        "人字拼1",
        "横竖铺3",
        "风车铺8",
        "横竖铺4",
        "大砖嵌小三角砖",
        "风车铺3",
        "风车铺4",
        "风车铺7",
        "风车铺嵌小砖3.4.4.8",
        "交错铺2.1.1",
        "交错铺2.2.2",
        "交错铺2.4.2",
        "交错铺2.8.1",
        "交错铺2.8.2",
        "交错铺3.2.2.2",
        "紧紧相依4",
        "星光璀璨2",
        "魔方2.1.1",
        "魔方2.4.1",
        "魔方2.4.6",
        "魔方2.5.3",
        "魔方3.1.1.1",
        "魔方3.1.8.4",
        "魔方3.2.2.1",
        "魔方3.4.1.1",
        "魔方3.8.12.2",
        "魔方3.9.8.4",
        "魔方4.1.1.1.1",
        "魔方-矩形1",
        "魔方-矩形2",
        "平行铺2.2.1",
        "平行铺4.1.1.1.1",
        "三角形铺法3",
        "三角形嵌小砖3.1.2.2",
        "三角形嵌小砖3.2.2.1",
        "三角形嵌小砖3.4.4.2",
        "三位一体",
        "三位一体2",
        "梯子铺4",
        "梯子铺5 ",
        "梯子铺6",
        "梯子铺7",
        "梯子铺8",
        "梯子铺9",
        "梯子铺10",
        "平行铺2.2.3 "
    };

    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();

        m_sing = 5;
        m_double = 24;
        m_many = 62;
        m_textValuer = m_singTrans.localPosition.x;
        m_gridValue = singGrid.localPosition.x;
        m_singIndex = -40;
        m_singTrans.localPosition = new Vector3(m_textValuer, m_singIndex, 0);
        // With the -40 step, the first heading sits at -40 and its grid at -80. OnPo(5) = -430
        // puts the next heading at -510 and its grid at -550. OnPo(24) = -1690 gives -2240 and
        // -2280, and OnPo(62) = -4350 leaves the cursor at -6630.
        m_PoY = 2 * m_singIndex;
        singGrid.localPosition = new Vector3(m_gridValue, m_PoY, 0);
        m_PoY += OnPo(m_sing);
        m_doubleTrans.localPosition = new Vector3(m_textValuer, m_PoY, 0);
        m_PoY += m_singIndex;
        doubleGrid.localPosition = new Vector3(m_gridValue, m_PoY, 0);
        m_PoY += OnPo(m_double);
        m_manyTrans.localPosition = new Vector3(m_textValuer, m_PoY, 0);
        m_PoY += m_singIndex;
        manyGrid.localPosition = new Vector3(m_gridValue, m_PoY, 0);
        m_PoY += OnPo(m_many);
        m_bodaTrans.gameObject.SetActive(false);

        // The content height is the cursor's magnitude, 6630 for the default counts, so the scroll
        // view reaches the bottom of the last grid.
        m_cotent.sizeDelta = new Vector2(m_cotent.sizeDelta.x, Math.Abs(m_PoY));

        for (int i = 0; i < m_sing; i++)
        {
            LoadItem(DrickType.singDrick, i, singGrid.transform);
        }
        for (int i = 0; i < m_double; i++)
        {
            LoadItem(DrickType.doubleDrick, i, doubleGrid.transform);
        }
        for (int i = 0; i < m_many; i++)
        {
            LoadItem(DrickType.manyDrick, i, manyGrid.transform);
        }
    }

    /// <summary>
    /// Returns the height of a two-column grid of m_count items plus the trailing step, as a
    /// negative offset. Rows are m_count/2 rounded up, each 110 tall with 30 between rows. For 5
    /// items: 3 rows, 3*110 + 2*30 = 390, so it returns -390 - 40 = -430. A count of 0 gives
    /// m_value -30 and returns -10.
    /// </summary>
    private int OnPo(int m_count)
    {
        int count = m_count / 2;
        if (m_count % 2 != 0)
        {
            count += 1;
        }
        int m_value = count * 110 + (count - 1) * 30;
        return -m_value + m_singIndex;
    }

    /// <summary>
    /// Ids are offset per section: single 1..5, double 101..124, many 201..262 and bodaDrick from
    /// 301. This lets OnTogg cast each id straight to the program map type.
    /// </summary>
    void LoadItem(DrickType type, int index, Transform trans)
    {
        GameObject go = Singleton<UIManager>.Instance.AddPrefabs(trans, "brickItem", Vector3.one);
        Text text = go.transform.Find("Background/Label").GetComponent<Text>();
        string str = string.Empty;
        go.SetActive(true);

        BrickItem item = go.GetComponent<BrickItem>();
        string str_path = string.Empty;
        int id = 0;
        if (type == DrickType.singDrick)
        {
            id = index + 1;
            str = m_itemSingConfig[index];
            // Sprite names use the zero-based index, while ids count from one within their
            // section.
            str_path = "m_singleBrick_" + index;
        }
        else if (type == DrickType.doubleDrick)
        {
            id = index + 101;
            str = m_itemDoubleConfig[index];
            str_path = "m_brick_" + index;
        }
        else if (type == DrickType.manyDrick)
        {
            id = index + 201;
            str = m_itemMultConfig[index];
            str_path = "m_multiBrick_" + index;
        }
        else if (type == DrickType.bodaDrick)
        {
            id = index + 301;
            str_path = "m_waveLine_" + index;
            if (index == 0)
            {
                str = "无角砖";
            }
            else
            {
                str = "有角砖";
            }
        }
        CommonUtils.LoadSprite(item.Img, CommonUtils.ImageType.brick, str_path);
        // Items in the same grid share that grid's ToggleGroup, so selecting one turns the others
        // in that grid off.
        item.togg.group = trans.GetComponent<ToggleGroup>();
        text.text = str;
        // The lambda captures this item, its section and its id, so each toggle reports its own
        // values.
        item.togg.onValueChanged.AddListener((bool a) =>
        {
            OnTogg(item.togg, type, id);
        });

    }

    private void OnTogg(Toggle togg, DrickType type, int id)
    {
        // Only a toggle turning on dispatches. The off event sent to the previously selected item
        // in the group is ignored.
        if (togg.isOn == true)
        {
            Sprite sp = togg.GetComponent<BrickItem>().Img.sprite;
            Texture2D m_textured = null;
            new Texture2D((int)sp.rect.width, (int)sp.rect.height);
            Texture2D m_read = new Texture2D((int)sp.rect.width, (int)sp.rect.height);
            // Copies just the sprite's region of its source texture into a standalone texture, so
            // receivers get the tile image rather than the whole source texture.
            // Texture2D.GetPixels needs that source texture to be readable.
            Color[] m_color = sp.texture.GetPixels((int)sp.textureRect.x, (int)sp.textureRect.y, (int)sp.textureRect.width, (int)sp.textureRect.height);
            m_read.SetPixels(m_color);
            m_read.Apply();
            m_textured = m_read;
            Enums.ProgramMapType type2 = Enums.ProgramMapType.none;
            type2 = (Enums.ProgramMapType)id;
            // bodaDrick items go out as their own message; all other sections share
            // OnProgrammeType.
            if (type == DrickType.bodaDrick)
            {
                MessageInterface<MessageDef.OnProgrammeBoDaXian>.Dispatch(
                    new MessageDef.OnProgrammeBoDaXian
                    {
                        arg_type = type2,
                        arg_texrure = m_textured
                    });
            }
            else
            {
                MessageInterface<MessageDef.OnProgrammeType>.Dispatch(
                    new MessageDef.OnProgrammeType
                    {
                        arg_type = type2,
                        arg_texrure = m_textured
                    });
            }

        }
    }
}
