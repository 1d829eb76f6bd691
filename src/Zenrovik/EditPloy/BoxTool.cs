/*
 * Builds a box interactively: a rectangle dragged on a plane becomes the base, mouse movement
 * raises it along the plane normal, and a click fixes the height. Preview polygons live on the
 * shelf canvas of the context mesh. RefreshEdMesh rebuilds them from the two spots and the height
 * property after each change. Releasing the drag moves from DrawBase to RaiseHeight, a click moves
 * to Done, and the next click registers the shape into the model through Done and resets to
 * PutFirstSpot. An optional border check caps the height where the box would pass opposite
 * geometry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.PrmitiveShapes, docwebsite = "https://docs.example/addtools.html#box-tool", desc = "You can create a box with this tool on a plane.\n\n<b>Steps</b>\n1. Select Box Tool\n2. Draw a rectangle on a plane by dragging the mouse.\n3. Release LMB and move the mouse up in a normal to raise the height.\n4. Click LMB to stop raising.\n5. If necessary, type the precise size in Width, Depth and Height fields in Properties.\n6. Press SPACE to complete or Press ESC to cancel.\n\n<b>Interface</b>\n• <b>LMB Drag</b> - Starts and draws a bottom rectangle of a box.\n• <b>SPACE</b> - Completes creating a box.\n• <b>ESC</b> - Cancels creating a box", priority = 1, shortcutKeycode = KeyCode.B, shortcutModifiers = EventModifiers.Shift)]
	public class BoxTool : RectangleTool
	{
		/// <summary>
		/// Height before the latest update. ApplyBoundaryCheck runs its ray test only when the
		/// height has grown past this value.
		/// </summary>
		[SerializeField]
		protected float prevHeight_ = 0.0f;

		/// <summary>
		/// Top and side polygons from the last UpdateBox, cleared on each refresh. The glue path
		/// hands them to EditorUtil.AddGluePolygons.
		/// </summary>
		protected List<SimplePolygon> polygonsNeedPostprocess_ = new List<SimplePolygon>();

		public void OnEnable()
		{
			SetProperties(typeof(BoxToolProperties), typeof(BoxToolPropertiesNoValidate));
		}

		public override void Start()
		{
			base.Start();
			// A new session starts flat, so the first preview has no height until RaiseHeight sets
			// one.
			Properties<BoxToolProperties>().height = 0;
		}

		protected override void RegisterOngoingShape()
		{
			// Only a finished shape, or one whose properties are being edited, is registered. In
			// any earlier stage the shelf preview is cleared and recompiled empty.
			if (stage_ == EShapeStage.AssignProperties || stage_ == EShapeStage.Done)
			{
				if (stage_ == EShapeStage.AssignProperties)
				{
					// In order to guarantee Canvas can be recovered whenever clicking undo button.
					EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
				}

				// Register the created shape appropriately to EditablePolygon.
				Register3DShape(FindBestPlane(spot_[0], spot_[1]), spot_[0].Polygon);
			}
			else
			{
				EditPolyEx.Context.EditableMesh.Clear((int)EditableMeshCanvasSelect.Shelf);
				EditPolyEx.Context.CompileModel((int)EditableMeshCanvasSelect.Shelf);
			}
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// Reuses the rectangle's ruler edges and adds one more, from the start of the first
			// edge offset by the plane normal times the current height.
			if (stage_ == EShapeStage.DrawBase || stage_ == EShapeStage.RaiseHeight || stage_ == EShapeStage.Done || stage_ == EShapeStage.AssignProperties)
			{
				BoxToolProperties properties = Properties<BoxToolProperties>();

				List<RulerEdge> rulerEdges = base.GetRulerEdges();
				PlaneEx plane = FindBestPlane(spot_[0], spot_[1]);
				if (null != rulerEdges && 0 < rulerEdges.Count && null != plane)
					rulerEdges.Add(new RulerEdge(rulerEdges[0].edge.p0, rulerEdges[0].edge.p0 + plane.Normal * properties.height));
				return rulerEdges;
			}
			return null;
		}

		public override void OnPropertiesChanged()
		{
			AssignProperties();
			// A property change rebuilds the preview only while properties are being edited. In
			// that case the border check runs before the rebuild.
			if (stage_ == EShapeStage.AssignProperties)
			{
				ApplyBoundaryCheck();
				RefreshEdMesh();
			}
		}

		// Methods
		protected override void Register3DShape(PlaneEx floorPlane, SimplePolygon floorPolygon = null)
		{
			// With glue on, the collected top and side polygons go to EditorUtil.AddGluePolygons
			// before the base registration. Without glue, the shelf polygons move to the model
			// canvas as they are.
			if (PropertiesNoValidate<BoxToolPropertiesNoValidate>().glue)
			{
				// Find duplicated edge in a plane from polygons which had been enrolled in Synthesize.
				EditorUtil.AddGluePolygons(EditPolyEx.Context.EditableMesh, polygonsNeedPostprocess_);

				// Create polygons from floor plane as the bases which have been excluded in EditableMesh.
				base.Register3DShape(floorPlane, floorPolygon);
			}
			else
			{
				// MovePolygonsBetweenShelves is responsible for registering polygons created as shelf to model.
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves((int)EditableMeshCanvasSelect.Shelf, (int)EditableMeshCanvasSelect.Model);
				EditPolyEx.Context.CompileAll();
			}
		}

		protected override void Done()
		{
			// Registering the shape and resetting to PutFirstSpot lets the same click also start
			// the next rectangle in OnLMBDown.
			if (stage_ == EShapeStage.AssignProperties)
			{
				// In order to guarantee Canvas can be recovered whenever clicking undo button.
				EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
			}

			// Register a box and create the base polygon of the box to model exclusive of shelf.
			Register3DShape(FindBestPlane(spot_[0], spot_[1]), spot_[0].Polygon);

			// Get ready to restart
			stage_ = EShapeStage.PutFirstSpot;

			Debug.Log("Done");
		}

		public override void OnLMBDown()
		{
			// A click on a finished or editable box commits it first, then the same click is
			// offered to the rectangle logic.
			if (stage_ == EShapeStage.AssignProperties || stage_ == EShapeStage.Done)
			{
				Done();
			}

			if (OnLMBDownForRectangle())
			{
				// A new base was started, so both the current and the previous height reset to 0,
				// which keeps the growth test in ApplyBoundaryCheck consistent.
				Properties<BoxToolProperties>().height = prevHeight_ = 0;
			}
			else
			{
				// A click while raising freezes the height. The following click then commits the
				// box through Done.
				if (stage_ == EShapeStage.RaiseHeight)
				{
					stage_ = EShapeStage.Done;
				}
			}
		}

		public override void OnLMBUp()
		{
			if (stage_ == EShapeStage.DrawBase)
			{
				PlaneEx worldPlane = FindBestPlane(spot_[0], spot_[1]);
				Vector2 p0 = worldPlane.ToPlaneCoord(spot_[0].pos);
				Vector2 p1 = worldPlane.ToPlaneCoord(spot_[1].pos);
				// A base narrower than 0.0001 along either plane axis is degenerate, so the drag
				// is discarded and the tool waits for a new first spot.
				if (Mathf.Abs(p0.x - p1.x) < 0.0001f || Mathf.Abs(p0.y - p1.y) < 0.0001f)
				{
					stage_ = EShapeStage.PutFirstSpot;
					ClearShelf();
					return;
				}

				stage_ = EShapeStage.RaiseHeight;
				// heightHelper is anchored at the second spot along the plane normal. OnMouseMove
				// measures the height from it.
				heightHelper.Init(worldPlane.Normal, spot_[1].pos);

				// Restore the original Canvas
				using (new CanvasReconstructor(null))
				{
					RefreshEdMesh();

					// Switches to the shelf to check that a preview exists, then to the model
					// canvas so the border checker looks for opposite polygons in the real
					// geometry.
					EditPolyEx.Context.EditableMesh.Canvas = (int)EditableMeshCanvasSelect.Shelf;
					if (0 < EditPolyEx.Context.EditableMesh.GetPolygonCount())
					{
						SimplePolygon topPolygon = GetTopPolygon();
						if (null != topPolygon && PropertiesNoValidate<BoxToolPropertiesNoValidate>().borderCheck)
						{
							EditPolyEx.Context.EditableMesh.Canvas = (int)EditableMeshCanvasSelect.Model;
							PushPullBorderChecker.Instance.FindOppositePolygon(EditPolyEx.Context.EditableMesh, topPolygon);
						}
					}
				}
			}
		}

		public override void OnMouseMove()
		{
			base.OnMouseMove();

			if (stage_ == EShapeStage.RaiseHeight)
			{
				EditPolyEx.SelectedElements.Clear();

				BoxToolProperties properties = Properties<BoxToolProperties>();

				PlaneEx plane = FindBestPlane(spot_[0], spot_[1]);
				// Keeping the last height lets ApplyBoundaryCheck tell growth from shrinking.
				prevHeight_ = properties.height;
				properties.height = heightHelper.CalculateHeight(EditPolyEx.LocalRay);

				if (EditorUtil.EnabledHeightAlignment())
					properties.height = ElevationHelper.AlignHeight(EditPolyEx.LocalRay, plane, properties.height);

				// The raw or aligned height is clamped to 0..1000, the same range as
				// BoxToolProperties.OnValidate. For example, a ray giving -3 yields 0.
				properties.height = Mathf.Clamp(properties.height, 0.0f, 1000.0f);

				RefreshEdMesh();
				// RefreshEdMesh runs first so the top polygon at shelf index 1 already has the new
				// height when the border check tests it. The cursor is then placed on the top
				// face.
				ApplyBoundaryCheck();
				cursor_.pos = heightHelper.pivot + plane.Normal * properties.height;
			}
		}

		public override void OnMouseDrag()
		{
			base.OnMouseDrag();
			if (stage_ == EShapeStage.DrawBase)
			{
				CalculateWidthDepth();
			}
		}
		//-----------------------------------------------------------------------------------------
		// Other methods.

		// Limit the max height by raycast formed from the current head toward the top dir of box
		// if there are any crossed polygons in the given box.
		private void ApplyBoundaryCheck()
		{
			// Restore the original Canvas
			using (new CanvasReconstructor(null))
			{
				BoxToolProperties properties = Properties<BoxToolProperties>();

				EditPolyEx.Context.EditableMesh.Canvas = (int)EditableMeshCanvasSelect.Shelf;
				// Only a growing height on a shelf holding more than one polygon is tested. For
				// example, shrinking from 3 to 2 skips the ray test.
				if (properties.height > prevHeight_ && EditPolyEx.Context.EditableMesh.GetPolygonCount() > 1)
				{
					SimplePolygon boxPolygon = GetTopPolygon();
					if (null != boxPolygon && PropertiesNoValidate<BoxToolPropertiesNoValidate>().borderCheck)
					{
						float pushAmount = 0.0f;
						if (PushPullBorderChecker.Instance.IsPolygonPushPullBeyondOpposite(boxPolygon, EPushPullType.Pull, out pushAmount))
						{
							// The height is cut to the amount at which the top would pass the
							// opposite polygon, and the preview is rebuilt at that height.
							properties.height = pushAmount;
							RefreshEdMesh();
						}
					}
				}
			}
		}

		protected override void RefreshEdMesh()
		{
			// Cleared first because UpdateBox appends to it.
			polygonsNeedPostprocess_.Clear();
			UpdateBox();
			EditPolyEx.Context.CompileModel((int)EditableMeshCanvasSelect.Shelf);
		}

		protected void UpdateBox()
		{
			// update box
			PlaneEx worldPlane = FindBestPlane(spot_[0], spot_[1]);

			if (worldPlane == null)
				return;

			BoxToolProperties properties = Properties<BoxToolProperties>();

			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = (int)EditableMeshCanvasSelect.Shelf;
				// The whole shelf is emptied, so each update regenerates the box from scratch
				// rather than editing it.
				EditPolyEx.Context.EditableMesh.Clear(EditPolyEx.Context.EditableMesh.Canvas);

				Vector2 p0 = worldPlane.ToPlaneCoord(spot_[0].pos);
				Vector2 p1 = worldPlane.ToPlaneCoord(spot_[1].pos);
				// Width and depth come from the spots' plane coordinates. Spots at (1,2) and (4,0)
				// give width 3 and depth 2.
				properties.width = Mathf.Abs(p0.x - p1.x);
				properties.depth = Mathf.Abs(p0.y - p1.y);

				bottomVertices_ = CalculateBottomVertices(worldPlane);

				Vector3 height = worldPlane.Normal * properties.height;
				Vertex[] topVertices = new Vertex[] { new Vertex(bottomVertices_[0].pos + height), new Vertex(bottomVertices_[1].pos + height),
											  new Vertex(bottomVertices_[2].pos + height), new Vertex(bottomVertices_[3].pos + height) };

				{
					// The bottom uses the base corners in reverse order with an inverted copy of
					// the plane, so it faces away from the box. Because it is added first, the top
					// lands at index 1 when both are valid, which is where GetTopPolygon looks.
					SimplePolygon bottomPolygon = new SimplePolygon(new List<Vertex>() { bottomVertices_[0], bottomVertices_[3], bottomVertices_[2], bottomVertices_[1] },
						worldPlane.Clone().Invert());
					// Polygons whose plane comes back null are left out of the mesh.
					if (null != bottomPolygon.Plane)
					{
						bottomPolygon.AssignMatUVInfo(spot_[0].Polygon);
						EditPolyEx.Context.EditableMesh.AddPolygon(bottomPolygon);
					}
				}

				{
					SimplePolygon topPolygon = new SimplePolygon(new List<Vertex>() { topVertices[0], topVertices[1], topVertices[2], topVertices[3] }, null);
					if (null != topPolygon.Plane)
					{
						// The bottom is not collected, so only the top and sides go through
						// gluing.
						polygonsNeedPostprocess_.Add(topPolygon);
						topPolygon.AssignMatUVInfo(spot_[0].Polygon);
						EditPolyEx.Context.EditableMesh.AddPolygon(topPolygon);
					}
				}

				// Below a height of 0.0001 no sides are built, only the top and bottom.
				if (0.0001f <= Mathf.Abs(properties.height))
				{
					for (int i = 0; i < 4; i++)
					{
						// Side i joins bottom edge i to i+1 with the matching top edge; (i + 1) %
						// 4 wraps side 3 back to corner 0.
						SimplePolygon polygon = new SimplePolygon(new List<Vertex>() { bottomVertices_[i], bottomVertices_[(i + 1) % 4], topVertices[(i + 1) % 4], topVertices[i] }, null);

						if (null != polygon.Plane)
						{
							// Sides lying on the mirror plane are dropped.
							if (!MirrorHelper.IsOnMirrorPlane(polygon))
							{
								polygonsNeedPostprocess_.Add(polygon);
								polygon.AssignMatUVInfo(spot_[0].Polygon);
								EditPolyEx.Context.EditableMesh.AddPolygon(polygon);
							}
						}
					}
				}
			}
		}

		protected virtual SimplePolygon GetTopPolygon()
		{
			// Relies on UpdateBox's order, with index 0 the bottom and index 1 the top. With one
			// polygon or none, it returns null.
			return (1 < EditPolyEx.Context.EditableMesh.GetPolygonCount()) ? EditPolyEx.Context.EditableMesh.GetPolygon(1) : null;
		}

		/// <summary>
		/// Computes the same width and depth as UpdateBox, but without rebuilding, while the base
		/// is still being dragged.
		/// </summary>
		private void CalculateWidthDepth()
		{
			BoxToolProperties properties = Properties<BoxToolProperties>();

			PlaneEx worldPlane = FindBestPlane(spot_[0], spot_[1]);
			Vector2 p0 = worldPlane.ToPlaneCoord(spot_[0].pos);
			Vector2 p1 = worldPlane.ToPlaneCoord(spot_[1].pos);
			properties.width = Mathf.Abs(p0.x - p1.x);
			properties.depth = Mathf.Abs(p0.y - p1.y);
		}
	}
}
