/*
 * Static store of the position, rotation and scale of a model being replaced.
 */
using UnityEngine;

public struct ReplaceModel
{
    public static Vector3 storagePosition = Vector3.zero;
    public static Vector3 storageRotate = Vector3.zero;
    public static Vector3 storageScale = Vector3.zero;
}
