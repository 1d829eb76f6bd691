using UnityEngine;

/*单体柜*/
public class UnitCabinetBoard
{
    /*地板*/
    public GameObject diban;
    /*底板前门板*/
    public GameObject diban_qian;
    /*背板*/
    public GameObject beiban;
    /*顶板*/
    public GameObject dingban;
    /*左侧板*/
    public GameObject zuoceban;
    /*右侧板*/
    public GameObject youceban;
}
