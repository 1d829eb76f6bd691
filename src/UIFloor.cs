/*
 * Floor picker that lists every floor from the highest down to the lowest, skipping 0. The bounds
 * are kept in Message_Deal.floorMinID and floorMaxID, so opening the panel without UIFloorData
 * reuses them. Adding, deleting or clicking a floor changes those bounds as needed and dispatches
 * an OnChangeFloor message with a label and an index. Adding and deleting then close the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIFloor : UIBase
{
    public Button newFloorBtn;
    public Button newBasementBtn;
    public GameObject m_FloorObj;
    public GameObject go;
    RectTransform m_floorBg;
    RectTransform m_ContentRect;

    public GameObject m_content;
    UIFloorData mMyData;

    int minID,maxID;
    public GameObject m_bg;
    /// <summary>
    /// Data with bounds overwrites the shared values; missing data, or data of another type, falls
    /// back to them.
    /// </summary>
    public override bool Init(UIData data)
    {
        mMyData = data as UIFloorData;
        if (mMyData != null)
        {
            minID = mMyData.m_MinID;
            maxID = mMyData.m_MaxID;
            Message_Deal.floorMaxID = maxID;
            Message_Deal.floorMinID = minID;
        }
        else {
            minID = Message_Deal.floorMinID;
            maxID = Message_Deal.floorMaxID;
        }
        return true;
    }
    protected override void Start()
    {
        base.Start();

        m_floorBg = m_FloorObj.GetComponent<RectTransform>();
        m_ContentRect = m_content.GetComponent<RectTransform>();
        newFloorBtn.onClick.AddListener(OnNewFloor);
        newBasementBtn.onClick.AddListener(OnNewBaseMent);
        UIEventTriggerListener.Get(m_bg).onClick = OnClose;
        OnFloor(minID, maxID);
    }
    void OnClose(GameObject go=null)
    {
        CommInter.OnCloseWindow(PanelName.UIFloor);
    }
    void OnNewBaseMent()
    {
        // Moves the lowest floor one step down and selects it; for example, -2 becomes -3.
        Message_Deal.floorMinID--;
        OnFlooeID(Message_Deal.floorMinID);
        OnClose();
    }
    void OnNewFloor()
    {
        Message_Deal.floorMaxID++;
        OnFlooeID(Message_Deal.floorMaxID);
        OnClose();
    }
    void OnFloor(int m_minIndex, int m_maxIndex,int m_currIndex =1)
    {
        // Row count, since floor 0 is never listed: min -2 and max 3 give 5 rows, a background
        // height of (5+2)*30+6 = 216 and a content height of 150.
        int count = Math.Abs(m_minIndex) + m_maxIndex;
        m_floorBg.sizeDelta = new Vector2(m_floorBg.sizeDelta.x, (count + 2) * 30 + 6);
        m_ContentRect.sizeDelta = new Vector2(m_ContentRect.sizeDelta.x, count * 30);
        
        for (int i = m_maxIndex; i >= m_minIndex; i--)
        {
            if (i != 0)
            {
                GameObject m_FloorItemObj = Instantiate(go, m_content.transform);
                m_FloorItemObj.SetActive(true);
                m_FloorItemObj.name = i.ToString();
                Text m_FloorText = m_FloorItemObj.transform.Find("Label").GetComponent<Text>();
                Button del = m_FloorItemObj.transform.Find("del").GetComponent<Button>();
                // Negative floors get the negative prefix, so -2 shows as 负2层.
                if (i > 0)
                {
                    m_FloorText.text = i + "层";
                }
                else if (i < 0)
                {
                    m_FloorText.text = "负" + Mathf.Abs(i) + "层";
                }
                m_FloorItemObj.name = i.ToString();
                // Floor 1 has no delete button, so it can never be removed from this list.
                if (i == 1)
                {
                    del.gameObject.SetActive(false);
                }
                else
                {
                    UIEventTriggerListener.Get(del.gameObject).onClick = OnDel;
                }
                UIEventTriggerListener.Get(m_FloorItemObj).onClick = OnFloorClicked;
            }
        }
        // Selects floor 1 by default once the list is built.
        OnFlooeID(m_currIndex);
    }
    void OnDel(GameObject go)
    {
       // The delete button's parent is the floor row, which is named after its floor number.
       int id = int.Parse(go.transform.parent.name);
        int index = id;
        // Only the lowest or highest floor changes the bounds, compared against the values from
        // Init. Deleting a lowest floor of -1 raises the minimum to 0 and selects floor 1 instead
        // of 0.
        if(id == minID)
        {
            Message_Deal.floorMinID++;
            id += 1;
            if (id == 0) id = 1;
        }else if(id == maxID)
        {
            Message_Deal.floorMaxID--;
            id -= 1;
        }
        // For a middle floor the id is unchanged, so nothing is dispatched and the panel just
        // closes.
        if(index != id)
        {
            OnFlooeID(id);
        }
        OnClose();
    }
    void OnFloorClicked(GameObject go)
    {
        // Clicks are ignored while OrderMgr.floorID is "1".
        if (OrderMgr.floorID == "1") return;
        OnFlooeID(int.Parse(go.name));
    }
    void OnFlooeID(int m_id)
    {
        // Floor 0 gets an empty label, but its index is still dispatched.
        string str = string.Empty;
        if (m_id > 0)
        {
            str = m_id + "层";
        }
        else if (m_id < 0)
        {
            str = "负" + Mathf.Abs(m_id) + "层";
        }
        MessageInterface<MessageDef.OnChangeFloor>.Dispatch(new MessageDef.OnChangeFloor() { arg_str = str, arg_index = m_id });
    }
}
