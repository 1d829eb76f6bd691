using System.Collections.Generic;
using UnityEngine;

/*盒子属性 内部组装*/
public class BoxData
{
    /// <summary>
    /// Plain data holder; all non-collection fields start at their defaults until assigned.
    /// </summary>
    public string name;
    /*物体本身*/
    public GameObject box;
    /*物体最小轴大小*/
    public float minAxis;
    /*物体编号*/
    public string id;
    /*执行缩放前大小*/
    public Vector3 oriSize;
    /*执行缩放前缩放中心*/
    public Vector3 befScalePos;
    /*盒子类型*/
    public BoxType type;
    /*初始自身位置*/
    public Vector3 oriLocalPos;
    /*判断+轴*/
    public float upLimit;
    /*判断-轴*/
    public float downLimt;
    /*判断+轴*/
    public float leftLimit;
    /*判断-轴*/
    public float rightLimit;
    /*外框已经最大无法继续放大*/
    public bool maxLock;
    /*藏在内部的镜像底板对象*/
    public GameObject hasClone;
    /*是否锁定大小和位置*/
    public bool lockSizePos;


    /*可以快速查找到的底板*/
    public Dictionary<GameObject,BoxData> boards = new Dictionary<GameObject, BoxData>();

    /*自身可移动的方向*/
    public List<string> moveableAxis = new List<string>();
    /*自身可放大的方向*/
    public List<string> sizeAdditionAxis = new List<string>();
    /*自身X轴方向改变范围*/
    public Vector2 resizeableX = new Vector2();
    /*自身Y轴方向改变范围*/
    public Vector2 resizeableY = new Vector2();
    /*自身Z轴方向改变范围*/
    public Vector2 resizeableZ = new Vector2();
}
