/*
 * Scale gizmo with a center cube for uniform scaling and three axis handles. RayHit picks the cube
 * first, and otherwise the nearest axis. StartTransform sets up a HeightHelper along the chosen
 * direction. Each Transform turns the change in height since the previous call into growth of a
 * cumulative scale, which goes to gizmoProcessor with no translation or rotation.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class ScaleGizmo : Gizmo
	{
		private Vector3 scale_;
		private float prevHeight_ = 0.0f;

		private HeightHelper heightHelper = new HeightHelper();

		public ScaleGizmo() {}

		public override GizmoHitTestResult RayHit(Ray ray)
		{
			GizmoHitTestResult result = null;
			float closestT = 3e+10f;

			AABB cubeAABB = new AABB();
			cubeAABB.Reset ();
			// The hit box spans 0.6 cubeSize on either side of the center, and a hit on it returns
			// at once, ahead of any axis.
			cubeAABB.Add (position + rotation * Vector3.one * cubeSize * 0.6f);
			cubeAABB.Add (position - rotation * Vector3.one * cubeSize * 0.6f);
			float t;
			if (cubeAABB.RayHit (ray, out t)) {
				if (result == null)
					result = new GizmoHitTestResult ();

				result.t = t;
				result.hitPos = ray.origin + ray.direction * t;
				result.axis = EGizmoAxis.XYZ;

				return result;
			}

			for(int i = 0; i < 3; i++) {
				// Axis hit segments run 1.15 times size, longer than the drawn lines, and the
				// nearest hit wins.
				if (new Edge (position, position + GetAxis (i) * size * 1.15f).RayHit (ray.origin, ray.direction, out t, edgeHitWidth) &&
					t < closestT) {

					if(result == null)
						result = new GizmoHitTestResult();

					result.t = t;
					result.hitPos = ray.origin + ray.direction * t;
					result.axis = gizmoAxisEnums_[i];
					
					closestT = t;
				}
			}

			return result;
		}

		private float cubeSize {
			get { return size * 0.15f; }
		}

		public override void Display()
		{
			float lineLength = size;

			DrawingUtil.SetColor (selectedAxis == EGizmoAxis.XYZ ? DrawingUtil.SelectedColor () : Color.white);
			DrawingUtil.DrawCube (position, cubeSize);

			for(int i = 0; i < 3; i++) {
				DrawingUtil.SetColor(selectedAxis == gizmoAxisEnums_[i] ? DrawingUtil.SelectedColor() : axisColors_[i]);
				DrawingUtil.DrawLine (position, position + GetAxis (i) * lineLength);
				DrawingUtil.DrawCube (position + GetAxis (i) * lineLength, cubeSize);
			}
		}

		public override EGizmoType GetType()
		{
			return EGizmoType.Scale;
		}

		public override bool StartTransform(Ray ray)
		{
			GizmoHitTestResult result = RayHit (ray);
			if (result == null)
				return false;

			// Calculate height.
			if (selectedAxis == EGizmoAxis.XYZ) {
				heightHelper.Init (EditPolyEx.Context.WorldToLocalTM.MultiplyVector (Vector3.up), result.hitPos);
			}
			else {
				heightHelper.Init (selectedAxisDir, result.hitPos);
			}

			prevHeight_ = 0.0f;
			scale_ = Vector3.one;

			if (gizmoStarter != null)
				gizmoStarter ();

			return true;
		}

		public override bool Transform(Ray ray)
		{
			if (selectedAxis == EGizmoAxis.None)
				return false;

			float height = heightHelper.CalculateHeight (ray);
			// Only the change since the previous call is applied. Moves under 0.0001 are dropped
			// while prevHeight_ still advances, so they do not accumulate.
			float move = height - prevHeight_;

			// Adapt
			if(Mathf.Abs(move) > 0.0001f) {
				if (selectedAxis == EGizmoAxis.X) {
					scale_ += Vector3.right * move;
				}
				else if(selectedAxis == EGizmoAxis.Y) {
					scale_ += Vector3.up * move;
				}
				else if(selectedAxis == EGizmoAxis.Z) {
					scale_ += Vector3.forward * move;
				}
				else if (selectedAxis == EGizmoAxis.XYZ) {
					// The uniform case adds move/√3 to each component: a move of 0.3 from (1,1,1)
					// gives about (1.17,1.17,1.17), whereas the X axis alone gives (1.3,1,1).
					scale_ += Vector3.one.normalized * move;
				}


				// Components never go negative.
				scale_.x = Mathf.Max (scale_.x, 0.0f);
				scale_.y = Mathf.Max (scale_.y, 0.0f);
				scale_.z = Mathf.Max (scale_.z, 0.0f);

				if (gizmoProcessor != null)
					gizmoProcessor (Vector3.zero, Quaternion.identity, scale_);
			}

			prevHeight_ = height;

			return true;
		}
	}
}
