/*
 * A plain holder for one good's position, rotation, scale, size, centre, ID and type.
 */
using UnityEngine;

public class GoodData
{
    public Vector3 position;
    public Vector3 angle;
    public Vector3 scale;
    public Vector3 size;
    public Vector3 center;
    public string goodID;
    public string goodType;
}
