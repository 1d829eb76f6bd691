/*
 * Rotation gizmo with three axis arcs and two camera-facing wire circles. Update recomputes the
 * arcs from the camera position each frame; until then, hit tests, drawing and starting a drag do
 * nothing. A drag is started by hitting an arc, which selects that axis and initialises a rotation
 * helper. Each Transform call asks the helper for the rotation and hands it to the processor
 * callback.
 */
using UnityEngine;

namespace Zenrovik.EditPloy {
public class Rotate2DGizmo : Gizmo 
{
	ArcShape[] axisArc_;
	
	private RotationHelper rotationManipulator_ = new RotationHelper();

	private float discSize {
		get {
			// Radius of the arcs and base size of the circles; a size of 1 gives 0.75.
			return size * 0.75f;
		}
	}

	public Rotate2DGizmo()
	{
	}
		/// <summary>
	/// Hit Test
	/// </summary>
	/// <param name='ray'></param>
	public override GizmoHitTestResult RayHit(Ray ray)
	{
		if (axisArc_ == null) {
			return null;
		}
		// Start far beyond any hit distance (3e10) so the first hit always wins.
		float t = 3 * (float)10E09;
		int hitAxis = -1;
		for (int i = 0; i < 3; i++) {
			float distance = 0.0f;
			ArcShape forwardArc = axisArc_[i];
			// Each axis is tested as two arcs, one spanning +angle and one -angle, so it covers
			// both sides of its from direction.
			ArcShape negativeArc = axisArc_[i];
			negativeArc.angle = -axisArc_[i].angle;
			
			if ((forwardArc.RayHit(ray.origin, ray.direction, out distance, edgeHitWidth) || 
				 negativeArc.RayHit(ray.origin, ray.direction, out distance, edgeHitWidth)) && 
				distance < t) {
					t = distance;
					hitAxis = i;
			}
		}
		
		if (hitAxis != -1) {
			GizmoHitTestResult result = new GizmoHitTestResult();
			result.t = t;
			result.hitPos = ray.origin + ray.direction * t;
			result.axis = gizmoAxisEnums_[hitAxis];
			return result;
		}
		
		// No hit - return NULL
		return null;
	}
	
	public override void Display()
	{
		if (axisArc_ == null) {
			return;
		}
		for (int i = 0; i < 3; i++) {
			DrawingUtil.SetColor((selectedAxis == gizmoAxisEnums_[i]) ? DrawingUtil.SelectedColor() : axisColors_[i]);
			ArcShape forwardArc = axisArc_[i];
			ArcShape negativeArc = axisArc_[i];
			negativeArc.angle = -axisArc_[i].angle;
			DrawArc(forwardArc);
			DrawArc(negativeArc);
		}
	
		// disc
		DrawingUtil.SetColor(Color.white);
		Vector3 forwardHere = EditPolyEx.Context.WorldToLocalTM.MultiplyVector(
			EditPolyEx.CurrentCamera.transform.forward);
		// Two close circles at 1.1 and 1.15 times the disc size, facing the camera direction in
		// local space; with size 1 they have radii 0.825 and 0.8625.
		DrawingUtil.DrawWireDisc(position, forwardHere, discSize * 1.1f);
		DrawingUtil.DrawWireDisc(position, forwardHere, discSize * 1.15f);
		
		rotationManipulator_.Display();
	}

	public override void Update() 
	{
		ComputeAxisArcs();
	}
	
	void DrawArc(ArcShape arc)
	{
		System.Collections.Generic.List<Vector2> points;
		MathUtil.CreatePointsOnArc(arc, out points);
		PlaneEx plane = arc.plane;

		System.Collections.Generic.List<Vector3> vertices3 = new System.Collections.Generic.List<Vector3>();
		for (int j = 0; j < points.Count; j++) {
			vertices3.Add(arc.rot*plane.FromPlaneCoord(points[j]));
		}
		// Consecutive points are joined, giving an open polyline with one segment fewer than
		// points.
		for (int j = 0; j < vertices3.Count - 1; ++j) {
			DrawingUtil.DrawLine(vertices3[j], vertices3[(j+1)%vertices3.Count]);
		}
	}
	
	public override EGizmoType GetType()
	{
		return EGizmoType.Rotate;
	}
	
	public override bool StartTransform(Ray ray)
	{
		if (axisArc_ == null) {
			return false;
		}
		GizmoHitTestResult hit = RayHit(ray);
		
		// no point intersects the ray
		if (hit == null) {
			return false;
		}
		selectedAxis = hit.axis;
		
		// The helper measures later rotation from the hit arc and hit point.
		rotationManipulator_.Init(axisArc_[(int)selectedAxis], hit.hitPos);
	
		if (gizmoStarter != null) {
			gizmoStarter();
		}
		return true;
	}
	
	public override bool Transform(Ray ray)
	{
		Quaternion rot;
		// figure out the latest change this frame
		if (!rotationManipulator_.CalculateRotation(ray, out rot)) return false;

		if (gizmoProcessor != null) {
			gizmoProcessor(Vector3.zero, rot, Vector3.one);
		}
		
		return true;
	}
	
	public override bool FinishTransform()
	{
		rotationManipulator_.Finish();
		return base.FinishTransform();
	}
	
	void ComputeAxisArcs()
	{
		if (axisArc_ == null) axisArc_ = new ArcShape[3];

		Vector3 cameraLocal = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
		Ray localRay = new Ray(cameraLocal, (cameraLocal - position).normalized);
		
		for (int i = 0; i < 3; i++) {
			// Each arc lies in the plane normal to its axis, at the gizmo, with 16 segments.
			axisArc_[i].normal = GetAxis(i);
			axisArc_[i].center = position;
			axisArc_[i].size = discSize;
			axisArc_[i].segment_count = 16;
			axisArc_[i].rot = Quaternion.identity;
			PlaneEx arcPlane = axisArc_[i].plane;
			
			// try to make from parallel to the camera plane
			float unused = 0f;
			// Both points are taken along the plane normal from points on the gizmo-to-camera ray;
			// from is their normalized difference, and each arc spans 100 either way of it.
			arcPlane.RayHit(localRay.origin, arcPlane.Normal, out unused);
			Vector3 pt0 = localRay.origin + arcPlane.Normal * unused;
			arcPlane.RayHit(localRay.origin + localRay.direction, arcPlane.Normal, out unused);
			Vector3 pt1 = localRay.origin + localRay.direction + arcPlane.Normal * unused;

			axisArc_[i].from = (pt1 - pt0).normalized;
			axisArc_[i].angle = 100f;			
		}
	}
	
	protected override float GetDistanceFromCamera(Vector3 position)
	{
		// Measured in local space, matching the gizmo position.
		return Vector3.Distance(
			EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position), position);
	}
}

}	// namespace
