/*
 * Spins its object about local z at rotSpeed degrees per second.
 */
using UnityEngine;

public class SelfRotate : MonoBehaviour
{

    public float rotSpeed;

    void Update()
    {
        transform.Rotate(0, 0, Time.deltaTime * rotSpeed);
    }
}
