/*
 * Static flags shared by the VR scripts: trigger held, pointer hovering, replace mode, and whether
 * a load is a model or a texture.
 */
using UnityEngine;

/// <summary>
/// #4 3DUI 物体数据
/// </summary>
public class VREnum  
{
    public enum TriggerState
    {
        No,Yes
    }
    public static TriggerState triggerState = TriggerState.No;

    public enum RayState
    {
        No,Yes
    }
    public static RayState rayState;

    public enum LoadModelState
    {
        None,TiHuan
    }
    public static LoadModelState loadModelState;

    public enum LoadType
    {
        Model,Texture
    }
    public static LoadType loadType;
}
