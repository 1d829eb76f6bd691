/*
 * Lets the user draw a rectangle on a plane picked under the cursor. The rectangle is aligned with
 * that plane's own 2D axes and is kept as a live preview polygon on canvas 1 of the editable mesh
 * until it is committed as a 2D shape. The stage_ field drives every handler. The first click puts
 * both corners at the cursor, mouse moves update the second corner and rebuild the preview, and a
 * second click either finishes the shape or restarts if it is too thin. After finishing, width and
 * depth edits resize the rectangle from a snapshot of the two corners; Done, a further click or
 * ending the tool registers it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
[System.Serializable]
public class RectangleToolProperties : BaseToolProperties {
	[Tooltip("The width of the rectangle.")]
	public float width = 0;
	[Tooltip("The depth of the rectangle.")]
	public float depth = 0;
	public override void OnValidate()
	{
		// Both sizes are forced into 0..1000 on every validation, e.g. a typed width of -2 becomes
		// 0 and 1500 becomes 1000.
		width = Mathf.Clamp(width, 0, 1000f);
		depth = Mathf.Clamp(depth, 0, 1000f);
		base.OnValidate();
	}	
}

public class RectangleTool : ShapeTool 
{
	protected EShapeStage stage_ = EShapeStage.Start;
	/// <summary>
	/// Two opposite corners: [0] is fixed by the first click and [1] follows the cursor while the
	/// base is drawn.
	/// </summary>
	protected SSpot[] spot_ = new SSpot[2];
	/// <summary>
	/// Snapshot of spot_ taken when property editing begins, so each width/depth change is applied
	/// to the same starting corners instead of compounding.
	/// </summary>
	protected SSpot[] initSpot_ = new SSpot[2];
	/// <summary>
	/// Plane the cursor is projected onto when it is not over a polygon coplanar with the first
	/// corner.
	/// </summary>
	protected PlaneEx lastPickedPlane_;
	protected HeightHelper heightHelper = new HeightHelper();
	/// <summary>
	/// Four corners built by the last RefreshEdMesh; null until a preview exists and after Init or
	/// undo.
	/// </summary>
	protected List<Vertex> bottomVertices_;
	public RectangleTool()
	{
	}
	public void OnEnable()
	{
		// MUST BE called. Fill in 'properties_' and 'properties3_'
		SetProperties(typeof(RectangleToolProperties));
	}
	public override List<RulerEdge> GetRulerEdges()
	{
		// Only drawing and finished stages get rulers; an empty list is returned there before any
		// preview is built, null in other stages.
		if (stage_ == EShapeStage.DrawBase ||
			stage_ == EShapeStage.RaiseHeight ||
			stage_ == EShapeStage.Done ||
			stage_ == EShapeStage.AssignProperties)
		{
			List<RulerEdge> edges = new List<RulerEdge>();
			if (bottomVertices_ != null)
			{
				// Corners 1 and 3 are both neighbours of corner 0, so the two rulers run along two
				// perpendicular sides.
				edges.Add(new RulerEdge(bottomVertices_[0].pos, bottomVertices_[1].pos));
				if (bottomVertices_.Count > 2)
				{
					edges.Add(new RulerEdge(bottomVertices_[0].pos, bottomVertices_[3].pos));
				}
			}
			return edges;
		}
		return null;
	}
	public override void JobsAfterUndo()
	{
		base.JobsAfterUndo();
		// While properties are being adjusted the preview is kept; otherwise the tool goes back to
		// waiting for a first corner and clears canvas 1. Both corner sets are invalidated either
		// way.
		if (stage_ != EShapeStage.AssignProperties)
		{
			stage_ = EShapeStage.PutFirstSpot;
			EditPolyEx.Context.EditableMesh.Clear(1);
			bottomVertices_ = null;
		}
		for (int i = 0; i < 2; ++i)
		{
			spot_[i].Invalidate();
			initSpot_[i].Invalidate();
		}
	}
	protected void CalculateRectangle(float width, float depth)
	{
		PlaneEx plane = FindBestPlane(initSpot_[0], initSpot_[1]);
		
		Vector2 pt1 = plane.ToPlaneCoord(initSpot_[0].pos);
		Vector2 pt2 = plane.ToPlaneCoord(initSpot_[1].pos);
		// The first corner stays put and the second is placed exactly width/depth away, keeping
		// the original direction; e.g. pt1=(0,0), pt2=(-3,2), width 1, depth 1 gives pt2=(-1,1).
		pt2.x = pt1.x + ((pt1.x > pt2.x) ? -width : width);
		pt2.y = pt1.y + ((pt1.y > pt2.y) ? -depth : depth);

		spot_[0].pos = plane.FromPlaneCoord(pt1);
		spot_[1].pos = plane.FromPlaneCoord(pt2);
	}
	protected void AssignProperties()
	{
		// Nothing is resized until both corners have a plane, i.e. after a first click.
		if (spot_[0].plane == null || spot_[1].plane == null) return;
		// First property edit after finishing: snapshot the corners and switch to resize mode.
		if (stage_ == EShapeStage.Done)
		{
			initSpot_[0] = spot_[0];
			initSpot_[1] = spot_[1];
			stage_ = EShapeStage.AssignProperties;
		}

		if (stage_ == EShapeStage.AssignProperties)
		{
			RectangleToolProperties prop = this.Properties<RectangleToolProperties>();
			CalculateRectangle(prop.width, prop.depth);
		}
	}
	public override void OnPropertiesChanged()
	{
		AssignProperties();
		// The preview is rebuilt only in resize mode; in other stages a property change leaves the
		// mesh alone.
		if (stage_ == EShapeStage.AssignProperties)
		{
			RefreshEdMesh();
		}
	}
	public override void Start()
	{
		base.Start();
		Init(); 

		CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0f, 22f);
	}
	public override void End()
	{
		// Registers any finished shape before base.End runs and restores the default cursor.
		RegisterOngoingShape();
		base.End();
		CursorCtr.Apply((Texture2D)null, 0f, 0f);
	}

	public void Init() {
		spot_[0].plane = null;
		spot_[1].plane = null;
		stage_ = EShapeStage.PutFirstSpot;

		bottomVertices_ = null;

		heightHelper.Init();
	}
	protected virtual void RegisterOngoingShape()
	{
		// Finished shapes are committed (with a scene undo record only for resized ones); anything
		// half drawn is discarded by clearing and recompiling canvas 1.
		if (stage_ == EShapeStage.AssignProperties ||
			stage_ == EShapeStage.Done)
		{
			if (stage_ == EShapeStage.AssignProperties) EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");

			Register2DShape();
		}
		else
		{
			EditPolyEx.Context.EditableMesh.Clear(1);
			EditPolyEx.Context.CompileModel(1);
		}
	}
	protected override void Cancel()
	{
		// With stage_ at zero, cancelling leaves the tool altogether.
		if (stage_ == 0)
		{
			EditPolyEx.SwitchToolToDefault();
			return;
		}

		// DrawBase is not listed, so cancelling mid-drag changes nothing; later stages wipe the
		// preview, clear the selection and reset via Init.
		if (stage_ == EShapeStage.AssignProperties ||
			stage_ == EShapeStage.RaiseHeight ||
			stage_ == EShapeStage.Done)
		{
			using (new CanvasReconstructor())
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditPolyEx.Context.EditableMesh.Clear(-1);
				EditPolyEx.Context.CompileAll();
			}
			EditPolyEx.SelectedElements.Clear();

			Init();
		}
	}
	protected override void Done()
	{
		// Undo is recorded here only for the resize stage, then the shape is registered, the tool
		// reset and all input fields deactivated.
		if (stage_ == EShapeStage.AssignProperties || stage_ == EShapeStage.Done)
		{
			if (stage_ == EShapeStage.AssignProperties) EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");

			Register2DShape();

			Init();
			UInput.SetActiveAll(false);
		}
	}
	public override void OnLMBDown()
	{
		// A click on a finished rectangle commits it first; the same click is then handled by
		// OnLMBDownForRectangle with the stage Init set.
		if (stage_ == EShapeStage.AssignProperties || stage_ == EShapeStage.Done)
		{
			Done();
		}
		OnLMBDownForRectangle();
	}
	public override void OnLMBUp()
	{
	}
	public override void OnMouseDrag()
	{
	}
	public override void OnMouseMove()
	{
		if (stage_ == EShapeStage.Start)
		{
			base.OnMouseMove();
		}
		else if (stage_ == EShapeStage.DrawBase)
		{
			bool overlap = false;
			// When the first corner lies on an edge, try the polygon under the cursor; it is used
			// only if its plane passes within 0.0001 of the first corner.
			if (spot_[0].IsOnEdge())
			{
				UpdateCursor(ECursorUpdate.OnPolygon, 0);
				if (cursor_.Polygon != null && Mathf.Abs(cursor_.plane.GetDistanceToPoint(spot_[0].pos)) < 0.0001f)
				{
					lastPickedPlane_ = cursor_.plane;
					spot_[1] = cursor_.Clone();
					overlap = true;
					RefreshEdMesh();
				}
			}
			
			// Otherwise project the cursor onto the last picked plane and accept it only if it
			// sits at the same distance as the first corner from the best plane of the two points.
			if (!overlap) 
			{
				cursor_.plane = lastPickedPlane_;
				UpdateCursor(ECursorUpdate.OnPlane, 0);
				
				PlaneEx plane = FindBestPlane(spot_[0], cursor_);
				if (plane != null)
				{	
					float dist1 = plane.GetDistanceToPoint(spot_[0].pos);
					float dist2 = plane.GetDistanceToPoint(cursor_.pos);
					
					if (Comparer.IsEquivalent(dist1, dist2))
					{
						spot_[1] = cursor_.Clone();
						RefreshEdMesh();
					}
				}
			}
		}
		OnMouseMoveForRectangle();
	}
	public override void Display()
	{
		DrawCursor();
	}
	#region Internal methods

	protected List<Vertex> CalculateBottomVertices(PlaneEx floorPlane)
	{
		List<Vertex> vertices = new List<Vertex>();

		Vector2 pt0 = floorPlane.ToPlaneCoord(spot_[0].pos);
		Vector2 pt1 = floorPlane.ToPlaneCoord(spot_[1].pos);
		
		// The other two corners mix coordinates of the clicked ones; e.g. pt0=(0,0), pt1=(2,1)
		// yields (0,1) and (2,0), ordered (0,0),(0,1),(2,1),(2,0).
		Vector3 vert0_pos = floorPlane.FromPlaneCoord(new Vector2(pt0.x, pt1.y)); 
		Vector3 vert1_pos = floorPlane.FromPlaneCoord(new Vector2(pt1.x, pt0.y)); 
		
		Vector2 sym_uv = spot_[0].uv;
		Vector2 diag_uv = spot_[1].uv;
		
		// New corners take UVs interpolated from the polygon under the first click, or zero when
		// there was none.
		Vector2 vert0_uv = (spot_[0].Polygon != null) ? spot_[0].Polygon.FindInterpolatedUV(vert0_pos) : Vector2.zero;
		Vector2 vert1_uv = (spot_[0].Polygon != null) ? spot_[0].Polygon.FindInterpolatedUV(vert1_pos) : Vector2.zero;

		vertices = new List<Vertex>()
		{
			new Vertex(spot_[0].pos, sym_uv),
			new Vertex(vert0_pos, vert0_uv),
			new Vertex(spot_[1].pos, diag_uv),
			new Vertex(vert1_pos, vert1_uv),
		};

		// Make sure that vertices are clockwise.
		PlaneEx plane = new PlaneEx(vertices[0].pos, vertices[1].pos, vertices[2].pos);
		// If the first three corners face away from (or across) the floor normal, corners 1 and 3
		// are swapped to reverse the winding.
		if (Vector3.Dot(plane.Normal, floorPlane.Normal) < 0.0001f)
		{
			Vertex t = vertices[1].Clone();
			vertices[1] = vertices[3];
			vertices[3] = t;
		}
		return vertices;
	}
	protected virtual void RefreshEdMesh()
	{
		RectangleToolProperties prop = this.Properties<RectangleToolProperties>();

		using (new CanvasReconstructor())
		{
			EditPolyEx.Context.EditableMesh.Canvas = 1;
			// Canvas 1 holds only this preview, so it is wiped and rebuilt from the current
			// corners on every refresh.
			EditPolyEx.Context.EditableMesh.Clear(1);

			PlaneEx floorPlane = FindBestPlane(spot_[0], spot_[1]);

			if (floorPlane != null) 
			{
				Vector2 pt0 = floorPlane.ToPlaneCoord(spot_[0].pos);
				Vector2 pt1 = floorPlane.ToPlaneCoord(spot_[1].pos);
				// Width and depth are written back into the properties, so the panel always shows
				// the dragged size.
				prop.width = Mathf.Abs(pt0.x - pt1.x);
				prop.depth = Mathf.Abs(pt0.y - pt1.y);

				// Fields show sizes times 1000, rounded; a width of 0.25 appears as 250.
				string widthStr = Math.Round(1000.0f * prop.width).ToString();
				string depthStr = Math.Round(1000.0f * prop.depth).ToString();
				
				UInput.SetText(new InputPair("长", widthStr), new InputPair("宽", depthStr));

				bottomVertices_ = CalculateBottomVertices(floorPlane);

				// The corners pass through AddRoundedCorners and keep the flags of the polygon
				// under the first click.
				SimplePolygon poly = new SimplePolygon(AddRoundedCorners(bottomVertices_), floorPlane, false,
					(spot_[0].Polygon != null) ? spot_[0].Polygon.Flags : 0);
				// Every vertex, including any added by AddRoundedCorners, gets its UV
				// re-interpolated from the source polygon.
				if (spot_[0].Polygon != null) {
					for (int k = 0; k < poly.GetVertexCount(); k++) {
						poly.GetVertex(k).uv = spot_[0].Polygon.FindInterpolatedUV(poly.GetVertex(k).pos);
					}
				}
				poly.AssignMatUVInfo(spot_[0].Polygon);
				EditPolyEx.Context.EditableMesh.AddPolygon(poly);

				EditPolyEx.Context.CompileModel(EditPolyEx.Context.EditableMesh.Canvas);
			}
		}
	}
	/// <summary>
	/// Hook for derived tools to replace the four corners; here the list is returned unchanged.
	/// </summary>
	protected virtual List<Vertex> AddRoundedCorners(List<Vertex> shape_vertices)
	{
		return shape_vertices;
	}
	#endregion
	protected bool OnLMBDownForRectangle()
	{
		// With stage_ at zero, the click records a compact undo point and starts the base with
		// both corners at the cursor; true means the click was used.
		if (stage_ == 0)
		{
			EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");

			stage_ = EShapeStage.DrawBase;

			UpdateCursor(ECursorUpdate.OnPolygon, 0);
			spot_[0] = spot_[1] = cursor_.Clone();
			lastPickedPlane_ = spot_[0].plane;

			return true;
		}
		else if (stage_ == EShapeStage.DrawBase)
		{
			RectangleToolProperties prop = this.Properties<RectangleToolProperties>();

			// The second click finishes only if both sides exceed 0.0001; a zero-area rectangle
			// restarts and clears the shelf.
			if (Mathf.Abs(prop.width) > 0.0001f && Mathf.Abs(prop.depth) > 0.0001f)
			{
				stage_ = EShapeStage.Done;
				return true;

			}
			else
			{
				stage_ = EShapeStage.PutFirstSpot;
				ClearShelf();
			}
		}
		return false;
	}
	protected bool OnMouseMoveForRectangle()
	{
		// In idle and finished stages the cursor keeps tracking polygons under the mouse.
		if (stage_ == EShapeStage.Start ||
			stage_ == EShapeStage.AssignProperties ||
			stage_ == EShapeStage.Done)
		{
			UpdateCursor(ECursorUpdate.OnPolygon, -1);
			return true;
		}
		return false;
	}
}	// end of class RectangleTool

}	// end of namespace
