/*
 * Measures how far a ray's hit on a fixed plane lies from a pivot, snapped by Snapper, for
 * dragging within that plane.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class TranslationHelper
    {
        private PlaneEx plane_ = null;
        private Vector3 pivot_ = Vector3.zero;

        public Vector3 pivot { get { return pivot_; } }

        public TranslationHelper()
        {           
        }

        public void Init(Vector3 pivot)
        {
            // The plane faces the camera: its normal is the camera's reversed forward vector moved
            // into local space.
            Init(-EditPolyEx.Context.WorldToLocalTM.MultiplyVector(EditPolyEx.CurrentCamera.transform.forward), pivot);
        }

        public void Init(Vector3 direction, Vector3 _pivot)
        {
            plane_ = new PlaneEx(direction, _pivot);
            pivot_ = _pivot;
        }

        public Vector3 CalculateDifference(Ray localRay)
        {
            if (plane_ == null)
                return Vector3.zero;

            float dist = 0.0f;
            plane_.RayHit(localRay.origin, localRay.direction, out dist);

            var newPos = localRay.origin + localRay.direction * dist;

            // Example: pivot (1,0,0) and hit (3,0,0) return Snap((2,0,0)).
            return Snapper.Snap(newPos - pivot_);
        }
    }
}
