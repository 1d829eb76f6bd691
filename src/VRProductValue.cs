/*
 * Holder of a selected model's millimetre sizes, yaw and offground height.
 */
using UnityEngine;

public class VRProductValue
{
    public float width;
    public float depth;
    public float hight;
    public float angle;
    public float offground;
}
