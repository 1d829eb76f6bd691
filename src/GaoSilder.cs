/*
 * Each frame, sets this slider's maximum to DHConfig.WallHeight times 1000 minus the si slider's
 * value.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 底部层高控件
/// </summary>
public class GaoSilder: MonoBehaviour
{
    public Transform si;
    void Start()
    {

    }
    void Update()
    {
        this.GetComponent<Slider>().maxValue = DHConfig.WallHeight*1000 - si.GetComponent<Slider>().value;
    }
}
