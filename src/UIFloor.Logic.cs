/*
 * Carries the lowest and highest floor numbers into the floor list panel.
 */
using UnityEngine;

public class UIFloorData : UIData
{
    public int m_MinID;
    public int m_MaxID;

    public UIFloorData(int minId,int maxId)
    {
        m_MinID = minId;
        m_MaxID = maxId;
    }
}
