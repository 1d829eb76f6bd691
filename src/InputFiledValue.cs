/*
 * Copies an input field's text into one shared static value each time the pointer presses down on
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using MessageDef;
using script.common;

public class InputFiledValue : MonoBehaviour, IPointerDownHandler
{
    public static string currValue;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        currValue = GetComponent<InputField>().text;
    }
}
