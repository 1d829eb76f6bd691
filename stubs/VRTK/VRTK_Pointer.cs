// Stand-in for VRTK's pointer with a straight pointer renderer (VRTK 3.x), written for this project: each frame the
// controller's ray is cast along its forward axis, and the destination marker events tell what it enters, hovers and leaves.
using UnityEngine;

namespace VRTK
{
    public class VRTK_Pointer : VRTK_DestinationMarker
    {
        /// <summary>How far the ray reaches.</summary>
        public float maximumLength = 100f;

        Collider hovered;

        protected virtual void Update()
        {
            RaycastHit hit;
            bool hits = Physics.Raycast(new Ray(transform.position, transform.forward), out hit, maximumLength);
            if (hovered != null && (!hits || hit.collider != hovered))
            {
                Collider left = hovered;
                hovered = null;
                OnDestinationMarkerExit(new DestinationMarkerEventArgs { target = left.transform, distance = 0f, destinationPosition = left.transform.position });
            }
            if (!hits)
            {
                return;
            }
            var args = new DestinationMarkerEventArgs { target = hit.transform, distance = hit.distance, destinationPosition = hit.point };
            if (hovered == null)
            {
                hovered = hit.collider;
                OnDestinationMarkerEnter(args);
            }
            else
            {
                OnDestinationMarkerHover(args);
            }
        }
    }
}
