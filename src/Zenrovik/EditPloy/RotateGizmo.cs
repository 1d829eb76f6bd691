/*
 * Rotation gizmo made of three axis arcs around the gizmo position, one per local axis. Update
 * rebuilds the arcs each frame so they face the camera, and RayHit and Display both read them. A
 * drag runs StartTransform, then Transform, then FinishTransform. The hit arc is handed to
 * RotationHelper, and its snapped angle offset goes to gizmoProcessor as a rotation with zero
 * translation and unit scale. Until Update has run once, axisArc_ is null, so hit tests, drawing
 * and drag start do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	public class RotateGizmo : Gizmo
	{
		/// <summary>
		/// Null until the first ComputeAxisArcs call, which allocates it and refills all three
		/// entries on every Update.
		/// </summary>
		private ArcShape[] axisArc_;	// 0: local x, 1: local y, 2: local z

		private RotationHelper rotationManipulator_ = new RotationHelper();

		public RotateGizmo()
		{
		}

		public override GizmoHitTestResult RayHit(Ray ray)
		{
			if (axisArc_ == null)
				return null;

			// Sentinel far beyond any expected hit distance; the nearest hit across the three axes
			// replaces it.
			float closestT = 3e+10f;
			int axisIdx = -1;

			for (int i = 0; i < 3; i++) {
				float t = 0.0f;
				ArcShape arc = axisArc_[i];
				// Each axis is tested as two arcs: the stored one and a copy with its angle
				// negated, so a click on either side of the from direction hits. Short-circuiting
				// keeps t from the first arc that hits.
				ArcShape arc2 = axisArc_[i];
				arc2.angle = -axisArc_[i].angle;

				if ((arc.RayHit (ray.origin, ray.direction, out t, edgeHitWidth) ||
					arc2.RayHit (ray.origin, ray.direction, out t, edgeHitWidth)) && t < closestT) {
					closestT = t;
					axisIdx = i;
				}
			}

			if (axisIdx != -1) {
				GizmoHitTestResult result = new GizmoHitTestResult();

				result.t = closestT;
				result.hitPos = ray.origin + ray.direction * closestT;
				result.axis = gizmoAxisEnums_[axisIdx];

				return result;
			}

			return null;
		}

		public override void Display()
		{
			if (axisArc_ == null)
				return;

			for (int i = 0; i < 3; i++) {
				if(selectedAxis == gizmoAxisEnums_[i])
					DrawingUtil.SetColor(DrawingUtil.SelectedColor());
				else
					DrawingUtil.SetColor(axisColors_[i]);

				ArcShape arc = axisArc_[i];
				ArcShape arc2 = axisArc_[i];
				arc2.angle = -arc.angle;

				DrawArc(arc);
				DrawArc(arc2);
			}

			// Draw control points.
			DrawingUtil.SetColor (Color.white);

			// Camera forward is taken into local space because the gizmo is drawn in local
			// coordinates. The two discs face the viewer; for example, size 2 gives discSize 1.5
			// and radii 1.65 and 1.725.
			Vector3 dir = EditPolyEx.Context.WorldToLocalTM.MultiplyVector (EditPolyEx.CurrentCamera.transform.forward);
			DrawingUtil.DrawWireDisc (position, dir, discSize * 1.1f);
			DrawingUtil.DrawWireDisc (position, dir, discSize * 1.15f);

			// Draws the swept sector only while a drag is active.
			rotationManipulator_.Display ();
		}

		public override void Update()
		{
			ComputeAxisArcs();
		}

		private void DrawArc(ArcShape arc)
		{
			List<Vector2> points;
			MathUtil.CreatePointsOnArc(arc, out points);

			PlaneEx plane = arc.plane;
			List<Vector3> worldPoints = new List<Vector3>();

			for(int i = 0; i < points.Count; i++) {
				// Arc points come back as 2D plane coordinates; they are lifted onto the arc plane
				// in 3D and then turned by arc.rot, which ComputeAxisArcs sets to identity.
				worldPoints.Add(arc.rot * plane.FromPlaneCoord(points[i]));
			}

			// Consecutive points are joined as an open polyline; the loop stops one short, so the
			// modulo never wraps back to the first point.
			for(int i = 0; i < worldPoints.Count - 1; i++) {
				DrawingUtil.DrawLine(worldPoints[i], worldPoints[(i+1)%worldPoints.Count]);
			}
		}

		public override EGizmoType GetType()
		{
			return EGizmoType.Rotate;
		}

		public override bool StartTransform(Ray ray)
		{
			if (axisArc_ == null)
				return false;

			GizmoHitTestResult result = RayHit (ray);
			if (result == null)
				return false;

			selectedAxis = result.axis;

			// The selected axis's enum value indexes axisArc_. The arc is passed as a copy, so
			// later Updates do not move the arc used for this drag.
			rotationManipulator_.Init (axisArc_[(int)selectedAxis], result.hitPos);

			if (gizmoStarter != null)
				gizmoStarter ();

			return true;
		}

		public override bool Transform(Ray ray)
		{
			Quaternion q;

			// q is the whole rotation since the drag began, not an increment; the helper returns
			// false only when no drag is active.
			if (!rotationManipulator_.CalculateRotation (ray, out q))
				return false;

			if (gizmoProcessor != null)
				gizmoProcessor (Vector3.zero, q, Vector3.one);

			return true;
		}

		public override bool FinishTransform()
		{
			rotationManipulator_.Finish ();

			return base.FinishTransform ();
		}

		private void ComputeAxisArcs()
		{
			if (axisArc_ == null)
				axisArc_ = new ArcShape[3];

			Vector3 localCamPos = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint (EditPolyEx.CurrentCamera.transform.position);
			// Direction from the gizmo toward the camera, both in local space.
			Ray localCamRay = new Ray (localCamPos, (localCamPos - position).normalized);

			for (int i = 0; i < 3; i++) {
				axisArc_ [i].normal = GetAxis (i);
				axisArc_ [i].center = position;
				axisArc_ [i].size = discSize;
				axisArc_ [i].segment_count = 16;
				axisArc_ [i].rot = Quaternion.identity;

				PlaneEx plane = axisArc_ [i].plane;

				float t = 0.0f;

				// Projecting the camera point, and a point one unit further along the ray, onto
				// the plane along its normal and subtracting them gives the view direction
				// flattened into the arc plane. That becomes the arc's starting direction.
				plane.RayHit (localCamRay.origin, plane.Normal, out t);
				Vector3 target1 = localCamRay.origin + plane.Normal * t;

				plane.RayHit (localCamRay.origin + localCamRay.direction, plane.Normal, out t);
				Vector3 target2 = localCamRay.origin + localCamRay.direction + plane.Normal * t;

				axisArc_ [i].from = (target2 - target1).normalized;
				// Together with the negated copy used for drawing and hit testing, each axis
				// covers 100 on either side of the from direction.
				axisArc_ [i].angle = 100;
			}
		}

		protected override float GetDistanceFromCamera(Vector3 position)
		{
			// Camera position is taken into local space to match position, which is local.
			return Vector3.Distance (EditPolyEx.Context.WorldToLocalTM.MultiplyPoint (EditPolyEx.CurrentCamera.transform.position), position);
		}

		private float discSize {
			get { return size * 0.75f; }
		}
	}
}
