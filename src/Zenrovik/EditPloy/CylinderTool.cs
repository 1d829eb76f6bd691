/*
 * Builds a cylinder in stages. A press picks the base center on a polygon, a drag sets the disk
 * radius, release starts raising, mouse movement sets the height and a click fixes it. The preview
 * lives on canvas 1, and RefreshEdMesh rebuilds it from segments_ and the current height.
 * Register3DShape commits it, either through the base gluing path or by moving the preview
 * polygons to shelf 0. End commits a cylinder that reached the height stages and otherwise clears
 * canvas 1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy {
	/// <summary>
	/// Creates a cylinder
	/// 
	/// <b>Steps</b>
	/// 1. Select Cylinder Tool.
	/// 2. Drag the mouse to draw a disk.
	/// 3. Release LMB and move the mouse cursor in a normal direction to raise the height.
	/// 4. Click LMB to stop raising.
	/// 5. Type the count of edges in Segment field, radius in Radius field and height in Height field if necessary.
	/// 6. Press SPACE to complete or Press ESC to cancel.
	/// 
	/// <b>Interface</b>
	/// • <b>LMB Drag</b> - Draws a disk.
	/// • <b>SPACE</b> - Completes creating a cylinder
	/// • <b>ESC</b> - Cancels creating a cylinder.
	/// </summary>
	[Tool(EToolGroup.PrmitiveShapes, desc = "Creates a cylinder\n\n" +
		"<b>Steps</b>\n" +
		"1. Select Cylinder Tool.\n" +
		"2. Drag the mouse to draw a disk.\n" +
		"3. Release LMB and move the mouse cursor in a normal direction to raise the height.\n" +
		"4. Click LMB to stop raising.\n" +
		"5. Type the count of edges in Segment field, radius in Radius field and height in Height field if necessary.\n" +
		"6. Press SPACE to complete or Press ESC to cancel.\n\n" +
		"<b>Interface</b>\n" +
		"• <b>LMB Drag</b> - Draws a disk.\n" +
		"• <b>SPACE</b> - Completes creating a cylinder\n" +
		"• <b>ESC</b> - Cancels creating a cylinder.",
	priority = 6,
	shortcutKeycode = KeyCode.Q, shortcutModifiers = EventModifiers.Shift)]		
	public class CylinderTool : DiskTool 
	{
		/// <summary>
		/// Height before the latest mouse move. CheckExcludeBoundary caps the height only while it
		/// grows past this value.
		/// </summary>
		private float prevHeight_;
		/// <summary>
		/// Holds the raising plane and pivot, set when the base is finished, and maps the mouse ray
		/// to a height.
		/// </summary>
		private HeightHelper heightHelper = new HeightHelper();
		
		public CylinderTool() {}
		
		public void OnEnable() 
		{
			SetProperties(typeof(CylinderToolProperties), typeof(CylinderToolPropertiesNoValidate));
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			// No ruler is shown in PutFirstSpot or in any stage outside these four.
			if(stage_ != EShapeStage.DrawBase && stage_ != EShapeStage.Done 
					&& stage_ != EShapeStage.AssignProperties && stage_ != EShapeStage.RaiseHeight)
			{
				return null;
			}

			List<RulerEdge> edges = base.GetRulerEdges();
			if(edges == null)  return null;
			
			// Once raising has begun, a vertical ruler edge of the current height is added from
			// the cursor position.
			if(stage_ != EShapeStage.DrawBase)
			{
				var cylinderProperties = Properties<CylinderToolProperties>();
				edges.Add(new RulerEdge(cursor_pos_, cursor_pos_ + heightHelper.plane.Normal * cylinderProperties.height));
			}
			return edges;
		}

		public override void End()
		{
			if(stage_ == EShapeStage.AssignProperties ||
			   stage_ == EShapeStage.RaiseHeight ||
			   stage_ == EShapeStage.Done)
			{
				// Undo is recorded here only in AssignProperties, before the final geometry is
				// written.
				if (stage_ == EShapeStage.AssignProperties) {
					EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
				}
				Register3DShape(center_.plane, center_.Polygon);
			}
			else
			{
				// A cylinder that never reached raising is discarded by clearing the preview
				// canvas.
				EditPolyEx.Context.EditableMesh.Clear(1);
				EditPolyEx.Context.CompileModel(1);
			}
			base.End();
		}

		protected override void Register3DShape(PlaneEx floor_plane, SimplePolygon floorPolygon = null)
		{
			// With glue off, the preview polygons move from shelf 1 to shelf 0 unchanged, and the
			// model is recompiled.
			if(PropertiesNoValidate<CylinderToolPropertiesNoValidate>().glue)
			{
				base.Register3DShape(floor_plane, floorPolygon);
				return;
			}

			EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
			EditPolyEx.Context.CompileAll();
		}

		protected override void Done() 
		{
			if(stage_ == EShapeStage.AssignProperties) {
				EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
			}
			Register3DShape(center_.plane, center_.Polygon);
			// Returns to the first stage so the next press starts a new cylinder.
			stage_ = EShapeStage.PutFirstSpot;
		}
		
		public override void OnLMBDown()
		{
			var properties = Properties<CylinderToolProperties>();

			if(stage_ == EShapeStage.AssignProperties || 
			   stage_ == EShapeStage.Done)
			{
				// Done resets the stage to PutFirstSpot, so this same press falls through and
				// starts the next cylinder.
				Done();
			}

			if(stage_ == EShapeStage.PutFirstSpot)
			{
				EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");

				UpdateCursor(ECursorUpdate.OnPolygon); 
				
				center_ = cursor_.Clone();
				cursor_pos_ = center_.pos;
				// Radius stays 0 unless a drag follows, which OnLMBUp uses to tell a plain click
				// from a drag.
				properties.height = prevHeight_ = 0f;
				properties.radius = 0;

				segments_.Clear();
				stage_ = EShapeStage.DrawBase;
			}
			else if(stage_ == EShapeStage.RaiseHeight)
			{
				// A click fixes the height only above 0.0001, so a flat cylinder cannot be
				// finished by clicking.
				if(properties.height > 0.0001f) {
					stage_ = EShapeStage.Done;
				}
			}
		}
		
		public override void OnLMBUp()
		{
			if(stage_ == EShapeStage.DrawBase)
			{
				var properties = Properties<CylinderToolProperties>();
				var propertiesNoValidate = PropertiesNoValidate<CylinderToolPropertiesNoValidate>();
				// OnMouseDrag never sets a radius below 0.01, so this test fails only when no drag
				// happened and radius is still the 0 set at the press. The tool then waits for a
				// new first spot.
				if(properties.radius > 0.001f) {

					stage_ = EShapeStage.RaiseHeight;
					snapped_angle_ = false;

					properties.height = 0; 
		
					// Rebuilt at height 0, so the canvas holds only the two caps before raising
					// starts.
					RefreshEdMesh();

					heightHelper.Init(cursor_.plane.Normal, cursor_.pos);

					SimplePolygon topPolygon = GetTopPolygon();
					// The search for the polygon opposite the top cap runs once here, before any
					// raising.
					if(propertiesNoValidate.borderCheck && topPolygon != null) {
						PushPullBorderChecker.Instance.FindOppositePolygon(EditPolyEx.Context.EditableMesh, topPolygon);
					}
				}
				else 
				{
					stage_ = EShapeStage.PutFirstSpot;
				}
			}
			
		}
		
		public override void OnMouseDrag()
		{
			if(stage_ == EShapeStage.DrawBase)
			{
				CylinderToolProperties properties = Properties<CylinderToolProperties>();

				UpdateCursor(ECursorUpdate.OnPlane);

				// Radius is the distance on the base plane from the center to the cursor, with
				// 0.01 as the floor.
				properties.radius = Mathf.Max(Vector3.Distance(center_.pos, cursor_.pos), 0.01f);
				cursor_pos_ = cursor_.pos;
				
				CreateDisk(properties.radius, properties.segment, cursor_pos_);
				RefreshEdMesh();
			}
		}
		
		public override void OnMouseMove()
		{
			base.OnMouseMove();
			if(stage_ == EShapeStage.RaiseHeight)
			{
				EditPolyEx.SelectedElements.Clear(); 

				CylinderToolProperties properties = Properties<CylinderToolProperties>();

				// Saved before recomputing so that CheckExcludeBoundary can tell whether the
				// height grew.
				prevHeight_ = properties.height;

				properties.height = heightHelper.CalculateHeight(EditPolyEx.LocalRay);
				if(EditorUtil.EnabledHeightAlignment()) {
					properties.height = ElevationHelper.AlignHeight(EditPolyEx.LocalRay, center_.plane, properties.height);
				}

				// Same 0–1000 range as CylinderToolProperties.OnValidate.
				properties.height = Mathf.Clamp(properties.height, 0f, 1000f);

				RefreshEdMesh();
				CheckExcludeBoundary();
				// Moves the cursor to the top of the cylinder along the base normal.
				cursor_.pos = heightHelper.pivot + cursor_.plane.Normal * properties.height;
			}
		}
		
		public override void Display()
		{
			DrawCursor();
			if(stage_ == EShapeStage.DrawBase)
			{
				DrawingUtil.SetColor (Color.black);
				for( int k = 0; k < segments_.Count; k++ )
				{
					Vector3 p0 = segments_[k];
					// The modulo joins the last point back to the first, which closes the outline.
					Vector3 p1 = segments_[(k+1) % segments_.Count];					
					DrawingUtil.DrawLine(p0, p1);
				}
			}

		}

		/// <summary>
		/// Works on canvas 1 inside a CanvasReconstructor scope. It returns that canvas's last
		/// polygon, which RefreshEdMesh adds last as the top cap, or null when the canvas is empty.
		/// </summary>
		protected virtual SimplePolygon GetTopPolygon()
		{
			SimplePolygon topPolygon = null;

			using(new CanvasReconstructor()) {
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				if(EditPolyEx.Context.EditableMesh.GetPolygonCount() > 0) {
					topPolygon = EditPolyEx.Context.EditableMesh.GetPolygon(EditPolyEx.Context.EditableMesh.GetPolygonCount()-1);
				}
			}

			return topPolygon;
		}

		protected void CheckExcludeBoundary()
		{
			CylinderToolProperties properties = Properties<CylinderToolProperties>();

			if(!PropertiesNoValidate<CylinderToolPropertiesNoValidate>().borderCheck) return;

			using(new CanvasReconstructor()) {
				EditPolyEx.Context.EditableMesh.Canvas = 1;

				// Acts only while the height grows, so lowering the top is never capped.
				if(properties.height > prevHeight_ && EditPolyEx.Context.EditableMesh.GetPolygonCount() > 1)
				{
					SimplePolygon poly = GetTopPolygon();

					if(poly != null)
					{
						float pullAmount = 0.0f;
						if(PushPullBorderChecker.Instance.IsPolygonPushPullBeyondOpposite(poly, EPushPullType.Pull, out pullAmount))
						{					
							// If pulling would pass the opposite polygon, the height becomes the
							// reported limit and the preview is rebuilt.
							properties.height = pullAmount;
							RefreshEdMesh();
						}
					}
				}
			}
		}

		protected override void RefreshEdMesh()
		{
			CylinderToolProperties properties = Properties<CylinderToolProperties>();

			using(new CanvasReconstructor()) {
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				// The preview is rebuilt from scratch on each call, and only canvas 1 is cleared.
				EditPolyEx.Context.EditableMesh.Clear(EditPolyEx.Context.EditableMesh.Canvas);

				List<Vector3> topPointList = new List<Vector3>();
				for(int i=0; i<segments_.Count; i++) {
					topPointList.Add(segments_[i] + center_.plane.Normal * properties.height);
				}
				List<Vertex> bottomVertices = new List<Vertex>();
				List<Vertex> topVertices    = new List<Vertex>();
				for( int k = 0; k < segments_.Count; k++ )
				{
					SimplePolygon sideFaceMesh;

					// Below 0.0001 no side quads are made, so a flat disk has just its two caps.
					// Each quad runs next bottom, this bottom, this top, next top.
					if(Mathf.Abs(properties.height) >= 0.0001f){
						List<Vertex> vertices = new List<Vertex>();
						vertices.Add(new Vertex(segments_[(k+1) % segments_.Count]));
						vertices.Add(new Vertex(segments_[k]));
						vertices.Add(new Vertex(topPointList[k]));
						vertices.Add(new Vertex(topPointList[(k+1) % topPointList.Count]));

						sideFaceMesh = new SimplePolygon(vertices);
						// Every face copies material and UV info from the polygon the cylinder
						// started on.
						sideFaceMesh.AssignMatUVInfo(center_.Polygon);
						EditPolyEx.Context.EditableMesh.AddPolygon(sideFaceMesh);
					}

					bottomVertices.Add(new Vertex(segments_[k]));
					// Top vertices are taken in reverse order; with three segments they are top 2,
					// 1, 0. This gives the top cap the opposite winding to the bottom.
					topVertices.Add(new Vertex(topPointList[topPointList.Count - k-1]));
				}

				// The bottom cap takes the inverted base plane, so it faces against the raising
				// direction.
				SimplePolygon bottomFaceMesh = new SimplePolygon(bottomVertices, center_.plane.Clone().Invert());
				bottomFaceMesh.AssignMatUVInfo(center_.Polygon);
				EditPolyEx.Context.EditableMesh.AddPolygon(bottomFaceMesh);

				SimplePolygon topFaceMesh = new SimplePolygon(topVertices);
				topFaceMesh.AssignMatUVInfo(center_.Polygon);
				EditPolyEx.Context.EditableMesh.AddPolygon(topFaceMesh);

				EditPolyEx.Context.CompileModel(EditPolyEx.Context.EditableMesh.Canvas);
			}
		}

		public override bool ShouldUpdatePivot()
		{
			// Pivot updates are allowed only while no cylinder is in progress.
			return base.ShouldUpdatePivot() && stage_ == EShapeStage.PutFirstSpot;
		}
	}
}
