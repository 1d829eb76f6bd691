using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.PrmitiveShapes, true, "", shortcutKeycode = KeyCode.S, shortcutModifiers = EventModifiers.Shift, desc = "Creates stairs like you creates a box. The stair created with this tool has a uniform rise no matter how high the stair is.\n\n<b>Steps</b>\n1. Select Stair Tool\n2. Draw a rectangle by dragging the mouse.\n3. Release LMB and move the mouse up in a normal direction to raise the height.\n4. Click LMB to stop raising.\n5. If necessary, type the precise sizes in Width, Depth, Height and Rise fields in Properties or turn on or off Wide Steps or Reverse to change the stair’s direction\n6. Press SPACE to complete or Press ESC to cancel.\n\n<b>Interface</b>\n• <b>LMB Drag</b> - Starts and draws a bottom rectangle of a stair\n• <b>SPACE</b> - Completes creating a stair\n• <b>ESC</b> - Cancels creating a stair", priority = 3)]
	public class StairTool : BoxTool
	{
		public StairTool()
		{
		}

		public void OnEnable()
		{
			this.SetProperties(typeof(StairToolProperties), typeof(BoxToolPropertiesNoValidate));
			this.PropertiesNoValidate<BoxToolPropertiesNoValidate>().borderCheck = false;
		}

		protected override SimplePolygon GetTopPolygon()
		{
			return this.top_polygon_;
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Polygon count is read from canvas 1; with no preview built there are no rulers.
			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				if (EditPolyEx.Context.EditableMesh.GetPolygonCount() == 0)
				{
					return null;
				}
			}
			if (this.bottom_polygon_ != null || this.top_polygon_ != null)
			{
				if (this.bottom_polygon_ != null)
				{
					this.bottomVertices_ = this.bottom_polygon_.Segments.GetOutsideLoop().vertices;
				}
				else
				{
					this.bottomVertices_ = this.top_polygon_.Segments.GetOutsideLoop().vertices;
				}
				return base.GetRulerEdges();
			}
			return null;
		}

		protected override void Register3DShape(PlaneEx floor_plane, SimplePolygon floorPolygon = null)
		{
			// Faces lying on a mirror plane were never added to the mesh, so they are also left
			// out of post-processing.
			this.polygonsNeedPostprocess_.Clear();
			SimplePolygon[] array = new SimplePolygon[]
			{
				this.side_polygons_[0],
				this.side_polygons_[1],
				this.back_polygon_,
				this.front_polygon_,
				this.top_polygon_
			};
			for (int i = 0; i < array.Length; i++)
			{
				if (!MirrorHelper.IsOnMirrorPlane(array[i]))
				{
					this.polygonsNeedPostprocess_.Add(array[i]);
				}
			}
			base.Register3DShape(floor_plane, floorPolygon);
		}

		protected override void RefreshEdMesh()
		{
			StairToolProperties stairToolProperties = this.Properties<StairToolProperties>();
			// Whole steps of the given rise; the leftover height num2 becomes a shorter last step.
			// Height 1.0 with rise 0.33 gives 3 steps and a 0.01 remainder.
			int num = (int)(stairToolProperties.height / stairToolProperties.rise);
			float num2 = stairToolProperties.height - stairToolProperties.rise * (float)num;
			// Share of the height taken by the leftover step, used to give its tread a
			// proportional depth.
			float num3 = num2 / stairToolProperties.height;
			PlaneEx planeEx = this.FindBestPlane(this.spot_[0], this.spot_[1]);
			Vector2 vector = planeEx.ToPlaneCoord(this.spot_[0].pos);
			Vector2 vector2 = planeEx.ToPlaneCoord(this.spot_[1].pos);
			if (stairToolProperties.reverse)
			{
				MathUtil.Swap<Vector2>(ref vector, ref vector2);
			}
			float num4 = vector2.x - vector.x;
			float num5 = vector2.y - vector.y;
			// Once properties are being edited the run axis is frozen, so changing typed values
			// does not flip the stair; before that the longer drag axis wins.
			bool flag = (this.stage_ == EShapeStage.AssignProperties) ? this.width_as_principal_ : (Mathf.Abs(num4) > Mathf.Abs(num5));
			if (stairToolProperties.wideStep)
			{
				flag = !flag;
			}
			if (this.stage_ != EShapeStage.AssignProperties)
			{
				this.width_as_principal_ = flag;
			}
			float num6 = flag ? num4 : num5;
			// Tread depth for full steps. With depth 2, 3 steps and fraction 0.01, each tread is
			// 0.99*2/3 = 0.66; num8 is what remains for the last tread.
			float num7 = (num == 0) ? 0f : ((1f - num3) * Mathf.Abs(num6) / (float)num);
			float num8 = Mathf.Abs(num6) - num7 * (float)num;
			// Direction signs of the drag; flag2 picks winding so faces point outward whatever
			// direction was dragged.
			float num9 = (num4 > 0f) ? 1f : -1f;
			float num10 = (num5 > 0f) ? 1f : -1f;
			bool flag2 = flag ? (num9 * num10 == 1f) : (num9 * num10 == -1f);
			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditPolyEx.Context.EditableMesh.Clear(-1);
				List<Vector3>[] array = new List<Vector3>[]
				{
					new List<Vector3>(),
					new List<Vector3>()
				};
				List<Vector3> list = new List<Vector3>();
				List<Vector3> list2 = new List<Vector3>();
				for (int i = 0; i <= num; i++)
				{
					float num11 = vector.x + (float)i * num7 * num9;
					float num12 = (i < num) ? (vector.x + (float)(i + 1) * num7 * num9) : (num11 + num8 * num9);
					float num13 = vector.y + (float)i * num7 * num10;
					float num14 = (i < num) ? (vector.y + (float)(i + 1) * num7 * num10) : (num13 + num8 * num10);
					float num15 = (float)i * stairToolProperties.rise;
					float num16 = (i < num) ? ((float)(i + 1) * stairToolProperties.rise) : (num15 + num2);
					// A zero-height riser, when the height divides evenly by the rise, produces no
					// face.
					List<Vector3> positions = Comparer.IsEquivalent(num16, num15) ? null : new List<Vector3>(4);
					if (positions != null)
					{
						if (flag)
						{
							positions.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector.y)) + planeEx.Normal * num15);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector.y)) + planeEx.Normal * num16);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector2.y)) + planeEx.Normal * num16);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector2.y)) + planeEx.Normal * num15);
						}
						else
						{
							positions.Add(planeEx.FromPlaneCoord(new Vector2(vector.x, num13)) + planeEx.Normal * num15);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(vector.x, num13)) + planeEx.Normal * num16);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(vector2.x, num13)) + planeEx.Normal * num16);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(vector2.x, num13)) + planeEx.Normal * num15);
						}
						SimplePolygon simplePolygon = this.CreatePolygon(positions, flag2, null);
						// The first riser is the stair front.
						if (i == 0)
						{
							this.front_polygon_ = simplePolygon;
						}
						if (!MirrorHelper.IsOnMirrorPlane(simplePolygon))
						{
							simplePolygon.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(simplePolygon);
						}
					}
					List<Vector3> list3 = new List<Vector3>(4);
					Vector3 b = planeEx.Normal * num16;
					bool flag3;
					if (flag)
					{
						list3.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector.y)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(num12, vector.y)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(num12, vector2.y)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(num11, vector2.y)) + b);
						// A tread with no depth produces no face.
						flag3 = !Comparer.IsEquivalent(num11, num12);
					}
					else
					{
						list3.Add(planeEx.FromPlaneCoord(new Vector2(vector.x, num13)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(vector.x, num14)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(vector2.x, num14)) + b);
						list3.Add(planeEx.FromPlaneCoord(new Vector2(vector2.x, num13)) + b);
						flag3 = !Comparer.IsEquivalent(num13, num14);
					}
					if (flag3)
					{
						SimplePolygon simplePolygon2 = this.CreatePolygon(list3, flag2, null);
						// The last tread is treated as the top for GetTopPolygon and ruler edges.
						if (i == num)
						{
							this.top_polygon_ = simplePolygon2;
						}
						if (!MirrorHelper.IsOnMirrorPlane(simplePolygon2))
						{
							simplePolygon2.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(simplePolygon2);
						}
					}
					// Riser corners build each side profile step by step; the first riser's bottom
					// corners also start the bottom face.
					if (positions != null)
					{
						if (i == 0)
						{
							list2.Add(positions[0]);
							list2.Add(positions[3]);
						}
						array[0].Add(positions[0]);
						array[0].Add(positions[1]);
						array[1].Add(positions[3]);
						array[1].Add(positions[2]);
					}
					// After the last step the side profiles are closed down to the base plane and
					// the back and bottom faces are built from their final points.
					if (i == num)
					{
						array[0].Add(list3[1]);
						if (flag)
						{
							array[0].Add(planeEx.FromPlaneCoord(new Vector2(num12, vector.y)));
						}
						else
						{
							array[0].Add(planeEx.FromPlaneCoord(new Vector2(vector.x, num14)));
						}
						// The two sides face opposite ways, so side 0 uses the inverted winding.
						this.side_polygons_[0] = this.CreatePolygon(array[0], !flag2, null);
						if (!MirrorHelper.IsOnMirrorPlane(this.side_polygons_[0]) && this.side_polygons_[0] != null)
						{
							this.side_polygons_[0].AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.side_polygons_[0]);
						}
						array[1].Add(list3[2]);
						if (flag)
						{
							array[1].Add(planeEx.FromPlaneCoord(new Vector2(num12, vector2.y)));
						}
						else
						{
							array[1].Add(planeEx.FromPlaneCoord(new Vector2(vector2.x, num14)));
						}
						this.side_polygons_[1] = this.CreatePolygon(array[1], flag2, null);
						if (!MirrorHelper.IsOnMirrorPlane(this.side_polygons_[1]) && this.side_polygons_[1] != null)
						{
							this.side_polygons_[1].AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.side_polygons_[1]);
						}
						list.Add(array[0][array[0].Count - 1]);
						list.Add(array[1][array[1].Count - 1]);
						list.Add(array[1][array[1].Count - 2]);
						list.Add(array[0][array[0].Count - 2]);
						this.back_polygon_ = this.CreatePolygon(list, flag2, null);
						if (this.back_polygon_ != null && !MirrorHelper.IsOnMirrorPlane(this.back_polygon_))
						{
							this.back_polygon_.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.back_polygon_);
						}
						list2.Add(list[1]);
						list2.Add(list[0]);
						this.bottom_polygon_ = this.CreatePolygon(list2, flag2, null);
						if (this.bottom_polygon_ != null)
						{
							// The bottom must face away from the build plane whatever the drag
							// direction, so it is flipped if needed and given the inverted plane.
							if (this.bottom_polygon_.Plane.IsTowardSameDirection(planeEx))
							{
								this.bottom_polygon_.Invert();
							}
							this.bottom_polygon_.Plane = planeEx.Clone().Invert();
							this.bottom_polygon_.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.bottom_polygon_);
						}
					}
				}
				EditPolyEx.Context.CompileModel(EditPolyEx.Context.EditableMesh.Canvas);
			}
		}

		/// <summary>
		/// Returns null for fewer than 3 points or an invalid polygon, so callers must check before
		/// use.
		/// </summary>
		private SimplePolygon CreatePolygon(List<Vector3> positions, bool flip, PlaneEx plane = null)
		{
			if (positions.Count < 3)
			{
				return null;
			}
			SimplePolygon simplePolygon = new SimplePolygon(positions, plane, false, EPolygonFlag.None);
			if (!simplePolygon.IsValid(false))
			{
				return null;
			}
			if (flip)
			{
				simplePolygon.Invert();
			}
			return simplePolygon;
		}

		private SimplePolygon back_polygon_;

		private SimplePolygon front_polygon_;

		private SimplePolygon top_polygon_;

		private SimplePolygon bottom_polygon_;

		private SimplePolygon[] side_polygons_ = new SimplePolygon[2];

		private bool width_as_principal_;
	}
}
