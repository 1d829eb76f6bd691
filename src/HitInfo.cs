using UnityEngine;

/// <summary>
/// Where a downloaded model is to go: the model once it is made, and the point the ray hit
/// (Vector3.zero when nothing was hit).
/// </summary>
public class HitInfo
{
    public GameObject model;
    public Vector3 hitPosition;
}
