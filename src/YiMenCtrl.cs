/*
 * Static hooks shared across the program: action fields that other code assigns and invokes, plus
 * a static int selection that starts at 6296.
 */
using script.common;
using System;
using UnityEngine;

public class WaterTankMgr
{
    public static Action<int> DownloadWaterTank;
}

public class YiMenMgr
{
    public static int currentSelect = 6296;

    /// <summary>
    /// 下载衣柜门
    /// </summary>
    public static Action<int,EnumList.Shannumber> DownYiMen;

    /// <summary>
    /// 启用或者关闭衣柜门
    /// </summary>
    public static Action<bool> UImgr;
}
