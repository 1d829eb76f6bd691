/*
 * Stair tool built on the box tool: the user drags a base rectangle and raises a height, and
 * RefreshEdMesh rebuilds a stepped solid in canvas 1 from the current properties. Steps use a
 * fixed rise, and any leftover height goes to a shorter last step. The run lies along whichever
 * plane axis the drag covered more, swapped by the wide-step option. Risers and treads are built
 * per step, then the two sides, back and bottom are closed at the last step, leaving faces on a
 * mirror plane out of the mesh. The recorded faces feed GetTopPolygon, GetRulerEdges and
 * Register3DShape.
 */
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

		/// <summary>
		/// Returns the last tread built by RefreshEdMesh; it stays null until a tread of nonzero
		/// depth has been built.
		/// </summary>
		protected override SimplePolygon GetTopPolygon()
		{
			return this.top_polygon_;
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Rulers are shown only when canvas 1 holds any polygons.
			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				if (EditPolyEx.Context.EditableMesh.GetPolygonCount() == 0)
				{
					return null;
				}
			}
			// The base ruler code reads bottomVertices_, so it is filled from the bottom face's
			// outer loop, or from the top tread when no bottom exists.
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
			// Rebuilds the post-process list from the five recorded faces, skipping any on the
			// mirror plane, before the box tool registers the shape.
			this.polygonsNeedPostprocess_.Clear();
			SimplePolygon[] shapeFaces = new SimplePolygon[]
			{
				this.side_polygons_[0],
				this.side_polygons_[1],
				this.back_polygon_,
				this.front_polygon_,
				this.top_polygon_
			};
			for (int i = 0; i < shapeFaces.Length; i++)
			{
				if (!MirrorHelper.IsOnMirrorPlane(shapeFaces[i]))
				{
					this.polygonsNeedPostprocess_.Add(shapeFaces[i]);
				}
			}
			base.Register3DShape(floor_plane, floorPolygon);
		}

		protected override void RefreshEdMesh()
		{
			StairToolProperties stairToolProperties = this.Properties<StairToolProperties>();
			// Whole steps of the given rise; the leftover height leftoverHeight becomes a shorter last step.
			// Height 1.0 with rise 0.33 gives 3 steps and a 0.01 remainder.
			int stepCount = (int)(stairToolProperties.height / stairToolProperties.rise);
			float leftoverHeight = stairToolProperties.height - stairToolProperties.rise * (float)stepCount;
			// Share of the total height taken by the short last step: 0.01 of 1.0 gives 0.01.
			float leftoverFraction = leftoverHeight / stairToolProperties.height;
			// Spots 0 and 1 are opposite corners of the base rectangle, mapped into 2D coordinates
			// of the chosen plane.
			PlaneEx planeEx = this.FindBestPlane(this.spot_[0], this.spot_[1]);
			Vector2 startCoord = planeEx.ToPlaneCoord(this.spot_[0].pos);
			Vector2 endCoord = planeEx.ToPlaneCoord(this.spot_[1].pos);
			// Swapping the corners makes the steps climb from the other end.
			if (stairToolProperties.reverse)
			{
				MathUtil.Swap<Vector2>(ref startCoord, ref endCoord);
			}
			float deltaX = endCoord.x - startCoord.x;
			float deltaY = endCoord.y - startCoord.y;
			// During the property stage the run axis comes from the stored choice. Otherwise it
			// follows the larger drag extent, so a 3 by 1 drag runs along x.
			bool widthAsPrincipal = (this.stage_ == EShapeStage.AssignProperties) ? this.width_as_principal_ : (Mathf.Abs(deltaX) > Mathf.Abs(deltaY));
			if (stairToolProperties.wideStep)
			{
				widthAsPrincipal = !widthAsPrincipal;
			}
			// The choice is saved only outside the property stage, and it is saved after the
			// wide-step toggle.
			if (this.stage_ != EShapeStage.AssignProperties)
			{
				this.width_as_principal_ = widthAsPrincipal;
			}
			// runLength keeps the drag's sign along the run axis. Tread sizes use its absolute
			// value, and signX and signY restore the direction.
			float runLength = widthAsPrincipal ? deltaX : deltaY;
			// Tread depth for full steps. With depth 2, 3 steps and fraction 0.01, each tread is
			// 0.99*2/3 = 0.66; lastTreadDepth is what remains for the last tread.
			float treadDepth = (stepCount == 0) ? 0f : ((1f - leftoverFraction) * Mathf.Abs(runLength) / (float)stepCount);
			float lastTreadDepth = Mathf.Abs(runLength) - treadDepth * (float)stepCount;
			// Direction signs of the drag; flipWinding picks winding so faces point outward whatever
			// direction was dragged.
			float signX = (deltaX > 0f) ? 1f : -1f;
			float signY = (deltaY > 0f) ? 1f : -1f;
			bool flipWinding = widthAsPrincipal ? (signX * signY == 1f) : (signX * signY == -1f);
			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				// The mesh is cleared before rebuilding, so steps from a previous refresh do not
				// remain.
				EditPolyEx.Context.EditableMesh.Clear(-1);
				// sideProfiles[0] collects the zigzag outline on the start side and
				// sideProfiles[1] the one on the end side. bottomPositions gets the front bottom
				// edge at step 0 and the back bottom edge at the last step.
				List<Vector3>[] sideProfiles = new List<Vector3>[]
				{
					new List<Vector3>(),
					new List<Vector3>()
				};
				List<Vector3> backPositions = new List<Vector3>();
				List<Vector3> bottomPositions = new List<Vector3>();
				// Runs stepCount+1 times: indices below stepCount are full steps, and the final
				// index is the leftover step of lastTreadDepth by leftoverHeight. For example, a
				// height below the rise gives stepCount 0 and a treadDepth of 0, so the single
				// pass builds one block spanning the full run and the full height.
				for (int i = 0; i <= stepCount; i++)
				{
					float stepStartX = startCoord.x + (float)i * treadDepth * signX;
					float stepEndX = (i < stepCount) ? (startCoord.x + (float)(i + 1) * treadDepth * signX) : (stepStartX + lastTreadDepth * signX);
					float stepStartY = startCoord.y + (float)i * treadDepth * signY;
					float stepEndY = (i < stepCount) ? (startCoord.y + (float)(i + 1) * treadDepth * signY) : (stepStartY + lastTreadDepth * signY);
					// Heights are offsets along the plane normal from the base: with rise 0.33,
					// step 2 spans 0.66 to 0.99.
					float stepBottom = (float)i * stairToolProperties.rise;
					float stepTop = (i < stepCount) ? ((float)(i + 1) * stairToolProperties.rise) : (stepBottom + leftoverHeight);
					// A riser of zero height, as in the last step when the height divides evenly,
					// gets no positions and no face.
					List<Vector3> positions = Comparer.IsEquivalent(stepTop, stepBottom) ? null : new List<Vector3>(4);
					if (positions != null)
					{
						// The riser is a quad across the full width at the step's start, with the
						// bottom corners first and the top corners next.
						if (widthAsPrincipal)
						{
							positions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, startCoord.y)) + planeEx.Normal * stepBottom);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, startCoord.y)) + planeEx.Normal * stepTop);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, endCoord.y)) + planeEx.Normal * stepTop);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, endCoord.y)) + planeEx.Normal * stepBottom);
						}
						else
						{
							positions.Add(planeEx.FromPlaneCoord(new Vector2(startCoord.x, stepStartY)) + planeEx.Normal * stepBottom);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(startCoord.x, stepStartY)) + planeEx.Normal * stepTop);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(endCoord.x, stepStartY)) + planeEx.Normal * stepTop);
							positions.Add(planeEx.FromPlaneCoord(new Vector2(endCoord.x, stepStartY)) + planeEx.Normal * stepBottom);
						}
						SimplePolygon riserPolygon = this.CreatePolygon(positions, flipWinding, null);
						// The first riser is recorded as the front face.
						if (i == 0)
						{
							this.front_polygon_ = riserPolygon;
						}
						if (!MirrorHelper.IsOnMirrorPlane(riserPolygon))
						{
							riserPolygon.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(riserPolygon);
						}
					}
					// The tread lies at the step's top, spanning from step start to step end along
					// the run and the full width across.
					List<Vector3> treadPositions = new List<Vector3>(4);
					Vector3 treadOffset = planeEx.Normal * stepTop;
					bool hasTread;
					if (widthAsPrincipal)
					{
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, startCoord.y)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(stepEndX, startCoord.y)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(stepEndX, endCoord.y)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(stepStartX, endCoord.y)) + treadOffset);
						// A tread of zero depth is skipped.
						hasTread = !Comparer.IsEquivalent(stepStartX, stepEndX);
					}
					else
					{
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(startCoord.x, stepStartY)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(startCoord.x, stepEndY)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(endCoord.x, stepEndY)) + treadOffset);
						treadPositions.Add(planeEx.FromPlaneCoord(new Vector2(endCoord.x, stepStartY)) + treadOffset);
						hasTread = !Comparer.IsEquivalent(stepStartY, stepEndY);
					}
					if (hasTread)
					{
						SimplePolygon treadPolygon = this.CreatePolygon(treadPositions, flipWinding, null);
						// Only the final tread becomes the top face. If it is skipped,
						// top_polygon_ keeps the value it had before this refresh.
						if (i == stepCount)
						{
							this.top_polygon_ = treadPolygon;
						}
						if (!MirrorHelper.IsOnMirrorPlane(treadPolygon))
						{
							treadPolygon.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(treadPolygon);
						}
					}
					// Each riser adds its start-side and end-side edges to the two profiles,
					// building the stair outline bottom to top.
					if (positions != null)
					{
						if (i == 0)
						{
							bottomPositions.Add(positions[0]);
							bottomPositions.Add(positions[3]);
						}
						sideProfiles[0].Add(positions[0]);
						sideProfiles[0].Add(positions[1]);
						sideProfiles[1].Add(positions[3]);
						sideProfiles[1].Add(positions[2]);
					}
					if (i == stepCount)
					{
						// Profile 0 ends with the far top corner and then the same spot on the
						// base plane, giving the back top and back bottom points.
						sideProfiles[0].Add(treadPositions[1]);
						if (widthAsPrincipal)
						{
							sideProfiles[0].Add(planeEx.FromPlaneCoord(new Vector2(stepEndX, startCoord.y)));
						}
						else
						{
							sideProfiles[0].Add(planeEx.FromPlaneCoord(new Vector2(startCoord.x, stepEndY)));
						}
						// Both profiles are collected in the same order but face opposite ways, so
						// side 0 takes the opposite winding to point outward.
						this.side_polygons_[0] = this.CreatePolygon(sideProfiles[0], !flipWinding, null);
						if (!MirrorHelper.IsOnMirrorPlane(this.side_polygons_[0]) && this.side_polygons_[0] != null)
						{
							this.side_polygons_[0].AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.side_polygons_[0]);
						}
						sideProfiles[1].Add(treadPositions[2]);
						if (widthAsPrincipal)
						{
							sideProfiles[1].Add(planeEx.FromPlaneCoord(new Vector2(stepEndX, endCoord.y)));
						}
						else
						{
							sideProfiles[1].Add(planeEx.FromPlaneCoord(new Vector2(endCoord.x, stepEndY)));
						}
						this.side_polygons_[1] = this.CreatePolygon(sideProfiles[1], flipWinding, null);
						if (!MirrorHelper.IsOnMirrorPlane(this.side_polygons_[1]) && this.side_polygons_[1] != null)
						{
							this.side_polygons_[1].AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.side_polygons_[1]);
						}
						// The back face is built from the last two points of each profile, the top
						// and bottom at the far end.
						backPositions.Add(sideProfiles[0][sideProfiles[0].Count - 1]);
						backPositions.Add(sideProfiles[1][sideProfiles[1].Count - 1]);
						backPositions.Add(sideProfiles[1][sideProfiles[1].Count - 2]);
						backPositions.Add(sideProfiles[0][sideProfiles[0].Count - 2]);
						this.back_polygon_ = this.CreatePolygon(backPositions, flipWinding, null);
						if (this.back_polygon_ != null && !MirrorHelper.IsOnMirrorPlane(this.back_polygon_))
						{
							this.back_polygon_.AssignMatUVInfo(this.spot_[0].Polygon);
							EditPolyEx.Context.EditableMesh.AddPolygon(this.back_polygon_);
						}
						// The back bottom edge closes the bottom quad opened by the front bottom
						// edge at step 0.
						bottomPositions.Add(backPositions[1]);
						bottomPositions.Add(backPositions[0]);
						this.bottom_polygon_ = this.CreatePolygon(bottomPositions, flipWinding, null);
						if (this.bottom_polygon_ != null)
						{
							// The bottom must face away from the base plane: it is inverted if it
							// faces the same way, then given the inverted plane. Unlike the other
							// faces, it is added without a mirror-plane check.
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
				// Compiles only the working canvas, after all faces are added.
				EditPolyEx.Context.CompileModel(EditPolyEx.Context.EditableMesh.Canvas);
			}
		}

		/// <summary>
		/// Returns null for fewer than three points or when the polygon fails IsValid, so callers
		/// must check for null. flip inverts the winding.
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

		/// <summary>
		/// Faces from the last RefreshEdMesh, read by Register3DShape, GetTopPolygon and the ruler
		/// code.
		/// </summary>
		private SimplePolygon back_polygon_;

		private SimplePolygon front_polygon_;

		private SimplePolygon top_polygon_;

		private SimplePolygon bottom_polygon_;

		private SimplePolygon[] side_polygons_ = new SimplePolygon[2];

		/// <summary>
		/// Run-axis choice saved while drawing and reused during the property stage.
		/// </summary>
		private bool width_as_principal_;
	}
}
