/*
 * Loads a goods item by id in a coroutine. When the load is a model and not a replacement, it
 * gives currTarget a VRMoveModel component and makes it the move target.
 */
using System.Collections;
using UnityEngine;
public class VRUiModelBridge
{
    public static GameObject currTarget;
    public static void LoadModelOrTexture(int id)
    {
        SystemEvt.StartCoroutineAction(YieldLoadModel(id));
    }
    #region 加载模型
    static IEnumerator YieldLoadModel(int id)
    {
        yield return VRDownModel.GoodInfo(id);
        if (VREnum.loadModelState != VREnum.LoadModelState.TiHuan && VREnum.loadType == VREnum.LoadType.Model)
        {
            // The component is added only once; an existing VRMoveModel leaves VRMoveModel.target
            // unchanged.
            if (!currTarget.GetComponent<VRMoveModel>())
            {
                currTarget.AddComponent<VRMoveModel>();
                VRMoveModel.target = currTarget.transform;
            }
        }
        // The state resets whichever branch was taken.
        VREnum.loadModelState = VREnum.LoadModelState.None;
    }
    #endregion

}
