/*
 * Each frame sets this slider's maximum to DHConfig.WallHeight × 1000 minus the value of si's
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;
public class AtrSilderControl : MonoBehaviour
{
    public Transform si;
	// Use this for initialization
	void Start ()
	{
	}

    void Update()
    {
        GetComponent<Slider>().maxValue = DHConfig.WallHeight * 1000f - si.GetComponent<Slider>().value;
    }
}
