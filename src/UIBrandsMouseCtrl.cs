/*
 * Highlights a text label while the pointer is over it and restores its resting colour on exit.
 * Clicking its button loads brand page 1, with this object's name as the second argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// 鼠标在品牌大厅左侧菜单移入移出时,文字颜色随之变化
/// </summary>
public class UIBrandsMouseCtrl : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
	public void OnPointerEnter(PointerEventData eventData)
	{
		GetComponent<Text>().color = new Color32(0x5D, 0x94, 0xF8, 0xFF);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		GetComponent<Text>().color = new Color32(0x42, 0x42, 0x42, 0xFF);
	}
	void Start()
	{
		GetComponent<Button>().onClick.AddListener(() => {

			StartCoroutine(FunctionInterFace.RefreshBrandList(1,name));


		});
	}

}
