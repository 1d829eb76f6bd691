using UnityEngine;
/// <summary>
/// Field holder only; any piece stays null until assigned.
/// </summary>
public class FrameBoard 
{
    /*左侧板*/
    public GameObject zuoceban;
    /*左侧顶盖*/
    public GameObject zuoceban_ding;
    /*右侧板*/
    public GameObject youceban;
    /*右侧顶盖*/
    public GameObject youceban_ding;
    /*底封板*/
    public GameObject difengban;
    /*底封前门板*/
    public GameObject difengban_qian;
    /*底封后门板*/
    public GameObject difengban_hou;
    /*顶封板*/
    public GameObject dingfengban;
    /*顶封前门板*/
    public GameObject dingfengban_qian;
}
