/*
 * Sphere tool built on the disk tool: the user drags out a radius from a base point, and each
 * refresh rebuilds a preview sphere in canvas 1 of the editable mesh. CreateSphere makes the faces
 * as a grid of rings by segments, with triangles in the two bands at the poles and quads between
 * them. The grid is rotated so its pole axis follows the base plane normal. RefreshEdMesh lifts
 * the center one radius above the picked point along the normal, so the sphere rests on the
 * surface.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.PrmitiveShapes, true, "", desc = "Creates a sphere.\n\n<b>Steps</b>\n1. Enter Sphere Tool\n2. Drag the mouse holding LMB to define a radius.The sphere will be created from the center of the bottom. 4.You can type more precise values of Segment and Radius if necessary. 5.Press SPACE to complete or Press ESC to cancel.\n\n<b>Interface</b>\n• <b>LMB Drag</b> - Creates a sphere\n• <b>SPACE</b> - Completes\n• <b>ESC</b> - Cancels", priority = 8)]
	public class SphereTool : DiskTool
	{
		public SphereTool()
		{
		}

		public void OnEnable()
		{
			// Uses sphere properties in place of disk ones, so segments is clamped to 3 through 64
			// on validation.
			this.SetProperties(typeof(SphereToolProperties), typeof(DiskToolPropertiesNoValidate));
		}

		protected override void Register()
		{
			// Prefers the plane of the polygon under the center spot and falls back to the spot's
			// own plane when no polygon is recorded.
			this.Register3DShape((this.center_.Polygon != null) ? this.center_.Polygon.Plane : this.center_.plane, null);
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Rulers appear only while drawing, assigning properties or done, and only once
			// segments exist. One ruler runs from the center to the cursor, the other along the
			// plane normal with length height_.
			if ((this.stage_ == EShapeStage.DrawBase || this.stage_ == EShapeStage.Done || this.stage_ == EShapeStage.AssignProperties) && this.segments_ != null)
			{
				List<RulerEdge> rulerEdges = new List<RulerEdge>();
				rulerEdges.Add(new RulerEdge(this.center_.pos, this.cursor_pos_, ColorSet.orange));
				rulerEdges.Add(new RulerEdge(this.center_.pos, this.center_.pos + this.height_ * this.center_.plane.Normal, ColorSet.orange));
				return rulerEdges;
			}
			return null;
		}

		/// <summary>
		/// Builds slicenum bands of slicenum segments, giving slicenum squared polygons. Points are
		/// computed around +Y, rotated so +Y maps to up, then offset by center. The negated
		/// starting_angle shifts every azimuth. Example: slicenum 4 gives polar angles 45, 90, 135
		/// and 180 degrees and azimuth steps of 90 degrees.
		/// </summary>
		public static List<SimplePolygon> CreateSphere(Vector3 center, float radius, float starting_angle, Vector3 up, int slicenum, out SphereAdditionalInfo info)
		{
			info = default(SphereAdditionalInfo);
			List<SimplePolygon> polygons = new List<SimplePolygon>();
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, up);
			// Ring 0 is the top pole: its height equals the radius and its ring radius is zero.
			float prevRingHeight = radius * Mathf.Cos(0f);
			float prevRingRadius = radius * Mathf.Sin(0f);
			Vector3 topPole = Vector3.zero;
			Vector3 bottomPoint = Vector3.zero;
			starting_angle = -starting_angle;
			// Each pass forms the band between the previous ring and the ring at polar angle
			// PI*i/slicenum.
			for (int i = 1; i <= slicenum; i++)
			{
				float polarAngle = Mathf.PI * i / slicenum;
				float ringHeight = radius * Mathf.Cos(polarAngle);
				float ringRadius = radius * Mathf.Sin(polarAngle);
				// Azimuth restarts at starting_angle for every band, so neighbouring bands share
				// vertex positions.
				float prevAzimuthCos = Mathf.Cos(starting_angle);
				float prevAzimuthSin = Mathf.Sin(starting_angle);
				for (int j = 1; j <= slicenum; j++)
				{
					float azimuthAngle = 2f * Mathf.PI * j / slicenum + starting_angle;
					float azimuthCos = Mathf.Cos(azimuthAngle);
					float azimuthSin = Mathf.Sin(azimuthAngle);
					List<Vector3> edgeoutsidePositions = new List<Vector3>();
					// The first and last bands touch a pole, so they get triangles instead of
					// quads.
					if (i == 1 || i == slicenum)
					{
						Vector3 prevRingPoint = rotation * new Vector3(prevRingRadius * prevAzimuthCos, prevRingHeight, prevRingRadius * prevAzimuthSin) + center;
						edgeoutsidePositions.Add(prevRingPoint);
						if (i == 1)
						{
							// In the first band the previous ring has zero radius, so
							// prevRingPoint is the top pole.
							topPole = prevRingPoint;
							edgeoutsidePositions.Add(rotation * new Vector3(ringRadius * azimuthCos, ringHeight, ringRadius * azimuthSin) + center);
							edgeoutsidePositions.Add(rotation * new Vector3(ringRadius * prevAzimuthCos, ringHeight, ringRadius * prevAzimuthSin) + center);
						}
						else if (i == slicenum)
						{
							// In the last band prevRingPoint lies on the ring just above the
							// bottom, so info.height is the distance from the top pole to that
							// ring point.
							bottomPoint = prevRingPoint;
							edgeoutsidePositions.Add(rotation * new Vector3(prevRingRadius * azimuthCos, prevRingHeight, prevRingRadius * azimuthSin) + center);
							edgeoutsidePositions.Add(rotation * new Vector3(ringRadius * azimuthCos, ringHeight, ringRadius * azimuthSin) + center);
						}
					}
					else
					{
						edgeoutsidePositions.Add(rotation * new Vector3(ringRadius * prevAzimuthCos, ringHeight, ringRadius * prevAzimuthSin) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(prevRingRadius * prevAzimuthCos, prevRingHeight, prevRingRadius * prevAzimuthSin) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(prevRingRadius * azimuthCos, prevRingHeight, prevRingRadius * azimuthSin) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(ringRadius * azimuthCos, ringHeight, ringRadius * azimuthSin) + center);
						// Only for an even slicenum: the ring at i == slicenum/2 sits at polar
						// angle PI/2, on the equator. One point per segment is collected, for
						// example 12 points for slicenum 12.
						if (slicenum % 2 == 0 && i == slicenum / 2)
						{
							if (info.equator_positions == null)
							{
								info.equator_positions = new List<Vector3>();
							}
							info.equator_positions.Add(rotation * new Vector3(ringRadius * prevAzimuthCos, ringHeight, ringRadius * prevAzimuthSin) + center);
						}
					}
					// Faces are appended band by band in azimuth order, so band i, segment j lands
					// at index (i-1)*slicenum + (j-1).
					polygons.Add(new SimplePolygon(edgeoutsidePositions, null, false, EPolygonFlag.None));
					// This azimuth becomes the start edge of the next segment.
					prevAzimuthCos = azimuthCos;
					prevAzimuthSin = azimuthSin;
				}
				prevRingHeight = ringHeight;
				prevRingRadius = ringRadius;
			}
			info.height = Vector3.Distance(topPole, bottomPoint);
			return polygons;
		}

		protected override void RefreshEdMesh()
		{
			EditableMesh editableMesh = EditPolyEx.Context.EditableMesh;
			// Work happens on canvas 1, which is cleared first, so each refresh replaces the
			// previous preview instead of adding to it.
			using (new CanvasReconstructor(editableMesh))
			{
				SphereToolProperties sphereToolProperties = this.Properties<SphereToolProperties>();
				editableMesh.Canvas = 1;
				editableMesh.Clear(editableMesh.Canvas);
				SphereAdditionalInfo sphereAdditionalInfo;
				// The center is raised one radius along the normal so the sphere's bottom meets
				// the picked point. The cursor's angle becomes the starting azimuth, and segment
				// sets both the ring and the segment counts.
				List<SimplePolygon> polygons = SphereTool.CreateSphere(this.center_.pos + this.center_.plane.Normal * sphereToolProperties.radius, sphereToolProperties.radius, this.CalculateAngle(this.cursor_.pos), this.center_.plane.Normal, sphereToolProperties.segment, out sphereAdditionalInfo);
				for (int i = 0; i < polygons.Count; i++)
				{
					// Each face takes material and UV info from the polygon under the center spot
					// before it is added.
					polygons[i].AssignMatUVInfo(this.center_.Polygon);
					editableMesh.AddPurePolygon(polygons[i]);
				}
				EditPolyEx.Context.CompileAll();
			}
		}

		private float height_;
	}
}
