/*
 * Makes the object named by the static target follow the right controller's ray while the pointer
 * hovers and the trigger is held. It keeps the ray distance recorded by VRTK_Ray.
 */
using UnityEngine;
using VRTK;

public class VRMoveModel : MonoBehaviour
{
    public static Transform target;//静态变量相当于全场域
    public static Transform rightControllerTrans;

    private void Start()
    {
        if (rightControllerTrans == null)
        {
            rightControllerTrans = VRTK_SDKManager.instance.scriptAliasRightController.transform;
        }
    }

    void Update()
    {
        // Only the current target moves, and it stays still in replace mode.
        if (target != transform || target == null || VREnum.loadModelState == VREnum.LoadModelState.TiHuan)
        {
            return;
        }

        if (VREnum.rayState == VREnum.RayState.Yes && VREnum.triggerState == VREnum.TriggerState.Yes)
        {
            Ray ray = new Ray(rightControllerTrans.position, rightControllerTrans.forward);
            transform.position = ray.GetPoint(VRTK_Ray.rayPointDis);
        }
        else
        {
            // Once the trigger is released, target is cleared, so this object stops following even
            // if the trigger is pressed again.
            target = null;
        }

        // The texture preview cube also turns to point along the line from the controller to the
        // cube.
        if (gameObject.name.Contains("pBarCubeGo"))
        {
            Vector3 dir = this.transform.position - rightControllerTrans.position;
            Quaternion rotation = Quaternion.LookRotation(dir);
            this.transform.rotation = rotation;
        }
    }
}
