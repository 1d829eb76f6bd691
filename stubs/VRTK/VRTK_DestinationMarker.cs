// Stand-in for VRTK's destination marker (VRTK 3.x), written for this project: the pointer's enter, exit, hover and set events with what they hit.
using UnityEngine;

namespace VRTK
{
    /// <summary>Where the pointer landed: the object hit, the point and the distance along the pointer.</summary>
    public struct DestinationMarkerEventArgs
    {
        public float distance;
        public Transform target;
        public Vector3 destinationPosition;
    }

    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    public class VRTK_DestinationMarker : MonoBehaviour
    {
        public event DestinationMarkerEventHandler DestinationMarkerEnter;
        public event DestinationMarkerEventHandler DestinationMarkerExit;
        public event DestinationMarkerEventHandler DestinationMarkerHover;
        public event DestinationMarkerEventHandler DestinationMarkerSet;

        public virtual void OnDestinationMarkerEnter(DestinationMarkerEventArgs e)
        {
            DestinationMarkerEnter?.Invoke(this, e);
        }

        public virtual void OnDestinationMarkerExit(DestinationMarkerEventArgs e)
        {
            DestinationMarkerExit?.Invoke(this, e);
        }

        public virtual void OnDestinationMarkerHover(DestinationMarkerEventArgs e)
        {
            DestinationMarkerHover?.Invoke(this, e);
        }

        public virtual void OnDestinationMarkerSet(DestinationMarkerEventArgs e)
        {
            DestinationMarkerSet?.Invoke(this, e);
        }
    }
}
