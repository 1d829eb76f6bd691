/*
 * Tracks one rotation drag on an arc. Init records the start point, CalculateRotation measures the
 * angle of later ray hits on the arc plane against that point, and Display draws the swept sector
 * until Finish. Calls outside an Init/Finish pair return false or draw nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	public class RotationHelper
	{
		private bool activated_ = false;
		private ArcShape arc_;
		private Vector3 from_;
		private float init_angle_;
		private float current_angle_;

		public RotationHelper ()
		{
		}

		public void Init(ArcShape arc, Vector3 starting_pos)
		{
			activated_ = true;
			arc_ = arc;
			// Start and later points are both measured against -from_, so only their difference
			// matters.
			from_ = (starting_pos - arc.center).normalized;
			init_angle_ = current_angle_ = arc.CalculateAngle (starting_pos, -from_);
		}

		public bool CalculateRotation(Ray localRay, out Quaternion offset_rot)
		{
			float t = 0.0f;
			offset_rot = Quaternion.identity;

			if (!activated_)
				return false;

			if (arc_.plane.RayHit (localRay.origin, localRay.direction, out t)) {
				current_angle_ = arc_.CalculateAngle (localRay.origin + t * localRay.direction, -from_);

				// Snapping applies to the difference, not the raw angles; a snapped result of zero
				// leaves the identity rotation. If the ray misses the plane, the previous angle
				// stays and true is still returned.
				float final_angle = Snapper.SnapAngle (current_angle_ - init_angle_);
				if (!Comparer.IsEquivalent (final_angle, 0.0f)) {
					offset_rot = Quaternion.AngleAxis (final_angle, arc_.normal);
				}
			}

			return true;
		}

		public void Display()
		{
			if (!activated_)
				return;

			DrawingUtil.SetColor (new Color(0.5f, 0.5f, 0.5f, 0.3f));
			DrawingUtil.DrawSolidArc (arc_.center, arc_.normal, from_, current_angle_ - init_angle_, arc_.size);
		}

		public void Finish()
		{
			activated_ = false;
		}
	}
}
