/*
 * Copies a slider's value into the alpha of the floor material held by LinMoTuSM, keeping RGB at
 * one.
 */
using UnityEngine.UI;
using UnityEngine;

public class UpdateSlider : MonoBehaviour
{
    [SerializeField]
    public Slider slider;

    Color col;

    /// <summary>
    /// Starts at 0.5; Update writes the material only when the slider differs from this cached
    /// value.
    /// </summary>
    float sliderValue = 0.5f;


    void Start()
    {
        // The serialized slider is replaced by this object's own Slider component.
        this.slider = this.GetComponent<Slider>();
        this.slider.value = sliderValue;
        LinMoTuSM.instance.m0.color = new Color(Color.white.a, Color.white.g, Color.white.b, slider.value);
    }

    void Update()
    {
        if (sliderValue != slider.value)
        {
            col = new Color(Color.white.a, Color.white.g, Color.white.b, slider.value);
            LinMoTuSM.instance.m0.color = col;
            sliderValue = slider.value;
        }
    }
}
