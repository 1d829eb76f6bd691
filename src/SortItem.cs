/*
 * Awake caches this object's RectTransform and the GridLayoutGroup on Obj. It then sets hegith to
 * one cell's height plus the grid's vertical spacing, so a 40 cell with 5 spacing gives 45. Obj
 * must carry a GridLayoutGroup.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 分类="升序", "降序"，可调,(外部要写一个排序方法，来判断此物体是什么类型的，类型不同则对应的排序 ，(如户型单需分为，安装空间，厨房空间，餐厅空间)，可添加)
/// 品牌=可调,(用上面分类写的方法判断类型，此按钮是同类型的不同，点击则更换)
/// </summary>
public class SortItem : MonoBehaviour
{
    public Button btn;      //按钮组件
    public Text tagText;   //分类按钮上的字体
    public GameObject Obj;  //下拉物体
    public float hegith;  //pannelImg的高度,实时计算
    public RectTransform objRectTrans;//(计算使用)
    private GridLayoutGroup grid;//(计算使用)
    void Awake()
    {
        objRectTrans = this.gameObject.GetComponent<RectTransform>();
        grid = Obj.GetComponent<GridLayoutGroup>();

        hegith = grid.cellSize.y + grid.spacing.y;
    }

}
