/*
 * Holds a box object, six raycast hits, a minimum-axis value, a ray position and a collider.
 */
using UnityEngine;
public class CheckData
{
    public GameObject box;

    public RaycastHit lHit;
    public RaycastHit rHit;
    public RaycastHit uHit;
    public RaycastHit dHit;
    public RaycastHit fHit;
    public RaycastHit bHit;

    public float minAxis;
    public Vector3 rayPos;
    public Collider bounds;
}
