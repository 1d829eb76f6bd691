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
			this.SetProperties(typeof(SphereToolProperties), typeof(DiskToolPropertiesNoValidate));
		}

		protected override void Register()
		{
			this.Register3DShape((this.center_.Polygon != null) ? this.center_.Polygon.Plane : this.center_.plane, null);
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Two rulers: the drag radius in the base plane and the height along the normal.
			if ((this.stage_ == EShapeStage.DrawBase || this.stage_ == EShapeStage.Done || this.stage_ == EShapeStage.AssignProperties) && this.segments_ != null)
			{
				List<RulerEdge> list = new List<RulerEdge>();
				list.Add(new RulerEdge(this.center_.pos, this.cursor_pos_, ColorSet.orange));
				list.Add(new RulerEdge(this.center_.pos, this.center_.pos + this.height_ * this.center_.plane.Normal, ColorSet.orange));
				return list;
			}
			return null;
		}

		/// <summary>
		/// Builds slicenum rings of slicenum faces each: triangles at the two poles, quads between.
		/// Ring i spans polar angle pi*(i-1)/slicenum to pi*i/slicenum, so slicenum 12 gives
		/// 15-degree bands and 30-degree sectors.
		/// </summary>
		public static List<SimplePolygon> CreateSphere(Vector3 center, float radius, float starting_angle, Vector3 up, int slicenum, out SphereAdditionalInfo info)
		{
			info = default(SphereAdditionalInfo);
			List<SimplePolygon> list = new List<SimplePolygon>();
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, up);
			// Start values describe the pole at polar angle 0: height radius, ring radius 0.
			float num = radius * Mathf.Cos(0f);
			float num2 = radius * Mathf.Sin(0f);
			Vector3 vector = Vector3.zero;
			Vector3 vector2 = Vector3.zero;
			// Negated so the azimuth turns the same way as the angle measured from the cursor.
			starting_angle = -starting_angle;
			for (int i = 1; i <= slicenum; i++)
			{
				float num3 = 3.1415927f * (float)i / (float)slicenum;
				float num4 = radius * Mathf.Cos(num3);
				float num5 = radius * Mathf.Sin(num3);
				// Reset per ring to the starting azimuth; the inner loop then carries the previous
				// column's cos and sin forward.
				float num6 = Mathf.Cos(starting_angle);
				float num7 = Mathf.Sin(starting_angle);
				for (int j = 1; j <= slicenum; j++)
				{
					float num8 = 6.2831855f * (float)j / (float)slicenum + starting_angle;
					float num9 = Mathf.Cos(num8);
					float num10 = Mathf.Sin(num8);
					List<Vector3> edgeoutsidePositions = new List<Vector3>();
					// Pole rings collapse one edge to a single point, so these faces are
					// triangles.
					if (i == 1 || i == slicenum)
					{
						Vector3 vector3 = rotation * new Vector3(num2 * num6, num, num2 * num7) + center;
						edgeoutsidePositions.Add(vector3);
						if (i == 1)
						{
							// Remembered as the top pole; together with the bottom pole it gives
							// info.height.
							vector = vector3;
							edgeoutsidePositions.Add(rotation * new Vector3(num5 * num9, num4, num5 * num10) + center);
							edgeoutsidePositions.Add(rotation * new Vector3(num5 * num6, num4, num5 * num7) + center);
						}
						else if (i == slicenum)
						{
							vector2 = vector3;
							edgeoutsidePositions.Add(rotation * new Vector3(num2 * num9, num, num2 * num10) + center);
							edgeoutsidePositions.Add(rotation * new Vector3(num5 * num9, num4, num5 * num10) + center);
						}
					}
					else
					{
						edgeoutsidePositions.Add(rotation * new Vector3(num5 * num6, num4, num5 * num7) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(num2 * num6, num, num2 * num7) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(num2 * num9, num, num2 * num10) + center);
						edgeoutsidePositions.Add(rotation * new Vector3(num5 * num9, num4, num5 * num10) + center);
						// With an even slicenum the lower edge of ring slicenum/2 lies at polar
						// angle pi/2, so its corners are the equator points. Odd counts leave
						// equator_positions null.
						if (slicenum % 2 == 0 && i == slicenum / 2)
						{
							if (info.equator_positions == null)
							{
								info.equator_positions = new List<Vector3>();
							}
							info.equator_positions.Add(rotation * new Vector3(num5 * num6, num4, num5 * num7) + center);
						}
					}
					list.Add(new SimplePolygon(edgeoutsidePositions, null, false, EPolygonFlag.None));
					num6 = num9;
					num7 = num10;
				}
				num = num4;
				num2 = num5;
			}
			// Distance between the two poles, about 2 * radius since the poles sit at angle 0 and
			// pi.
			info.height = Vector3.Distance(vector, vector2);
			return list;
		}

		protected override void RefreshEdMesh()
		{
			EditableMesh editableMesh = EditPolyEx.Context.EditableMesh;
			using (new CanvasReconstructor(editableMesh))
			{
				SphereToolProperties sphereToolProperties = this.Properties<SphereToolProperties>();
				// Preview geometry goes to canvas 1, which is cleared every refresh so edits
				// rebuild rather than accumulate.
				editableMesh.Canvas = 1;
				editableMesh.Clear(editableMesh.Canvas);
				SphereAdditionalInfo sphereAdditionalInfo;
				// The center is lifted by one radius along the base normal so the sphere rests on
				// the clicked point instead of being cut by the base plane.
				List<SimplePolygon> list = SphereTool.CreateSphere(this.center_.pos + this.center_.plane.Normal * sphereToolProperties.radius, sphereToolProperties.radius, this.CalculateAngle(this.cursor_.pos), this.center_.plane.Normal, sphereToolProperties.segment, out sphereAdditionalInfo);
				for (int i = 0; i < list.Count; i++)
				{
					list[i].AssignMatUVInfo(this.center_.Polygon);
					editableMesh.AddPurePolygon(list[i]);
				}
				EditPolyEx.Context.CompileAll();
			}
		}

		private float height_;
	}
}
