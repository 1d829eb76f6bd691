/*
 * Carries a wall's length, hegiht and depht as integers, plus an EnumList.IsWall value and the
 * DHEdge e, each stored exactly as given.
 */
using UnityEngine;

//UI墙的数据格式
public class UIWallData : UIData
{
    public int length;
    public int hegiht;
    public int depht;
    public EnumList.IsWall isWall;
    public DHEdge e;

    public UIWallData(int m_length, int m_hegiht, int m_depht, EnumList.IsWall m_isWall,DHEdge e)
    {
        length = m_length;
        hegiht = m_hegiht;
        depht = m_depht;
        isWall = m_isWall;
        this.e = e;
    }
}
