/*
 * MonoBehaviour whose Start and Update bodies are empty, so attaching it does nothing.
 */
using UnityEngine;


public class VRPublicEvent : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
