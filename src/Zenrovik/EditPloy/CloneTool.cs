/*
 * Clones the source polygons along a dragged line, driven by stage_. Start picks ReadyForClone
 * when polygons are selected, or Select, where a click on a polygon clones that polygon as the
 * source. LMB down enters Clone, dragging moves endSpot_ and rebuilds the preview clones, and LMB
 * up goes to Done only if clones exist. A property edit then moves to AssignProperties and
 * rebuilds endSpot_ from the saved direction. Done adds the previews to the mesh on the next click
 * or when the tool ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Clones the selected polygons along the line drawn by dragging a mouse.Pressing SPACE confirms the clone action and ESC cancels it.Steps1. Enter Clone tool.2. Point a polygon you want to clone by putting the mouse over it if polygons are not selected when this tool is activated.3. Drag the mouse to draw a line.You can make sure that the cloned polygons will be aligned with the line.4. Adjust Number, Distance and Arrangement in Properties if necessary.Interface<b>LMB Drag</b> - Draws an edge where the clones will be placed.
	/// </summary>
	[Tool(EToolGroup.Add, true, "", desc = "Clones the selected polygons along the line drawn by dragging a mouse. Pressing SPACE confirms the clone action and ESC cancels it.\n\n<b>Steps</b>\n1. Enter Clone tool.\n2. Point a polygon you want to clone by putting the mouse over it if polygons are not selected when this tool is activated.\n3. Drag the mouse to draw a line.You can make sure that the cloned polygons will be aligned with the line.\n4. Adjust Number, Distance and Arrangement in Properties if necessary.\n\n<b>Interface</b>\n<b>LMB Drag</b> - Draws an edge where the clones will be placed.", docwebsite = "https://docs.example/addtools.html#clone-tool", priority = 10101)]
	public class CloneTool : ShapeTool 
	{
		ECloneStage stage_;
		SSpot startingSpot_;
		SSpot endSpot_;

		/// <summary>
		/// Unit vector from start to end, kept so OnPropertiesChanged can place endSpot_ from an
		/// edited distance; zero until the first drag.
		/// </summary>
		Vector3 dirFromStartToEnd_;

		/// <summary>
		/// Source polygons: the selection at Start, or a copy of the clicked polygon in the Select
		/// stage.
		/// </summary>
		List<SimplePolygon> originalPolygons_;
		/// <summary>
		/// Preview clones, rebuilt from scratch by each UpdateClone and added to the mesh only by
		/// Done.
		/// </summary>
		List<SimplePolygon> clonedPolygons_;

		public CloneTool()
		{
		}
		public void OnEnable()
		{
			SetProperties(typeof(CloneToolProperties),null);
		}
		public override void Start()
		{
			base.Start();
			// The selection is compiled before its polygon list is read.
			EditPolyEx.SelectedElements.Compile();
			List<SimplePolygon> polygons = EditPolyEx.SelectedElements.GetPolygonList();
			if(polygons != null){
				originalPolygons_ = new List<SimplePolygon>();
				for(int i=0; i<polygons.Count; ++i)
					originalPolygons_.Add(polygons[i]);
				stage_ = ECloneStage.ReadyForClone;
			}else{
				originalPolygons_ = null;
				stage_ = ECloneStage.Select;
			}
			clonedPolygons_ = new List<SimplePolygon>();
		}
		public override void End()
		{
			// A pending result is added to the mesh when the tool ends; in AssignProperties an
			// undo record is taken first.
			if(stage_ == ECloneStage.Done || stage_ == ECloneStage.AssignProperties){
				if(stage_ == ECloneStage.AssignProperties) 
					EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
				Done();
			}
			base.End();
		}
		public override List<RulerEdge> GetRulerEdges()
		{
			List<RulerEdge> list = new List<RulerEdge>();
			if(stage_ == ECloneStage.Clone || stage_ == ECloneStage.Done || stage_ == ECloneStage.AssignProperties)
				list.Add(new RulerEdge(new Edge(startingSpot_.pos, endSpot_.pos), ColorSet.orange));
			return list;
		}
		public override void OnLMBDown()
		{
			// A click while a result is pending adds it first; Done sets stage_ to Select, so the
			// same click can start a new clone if the cursor is on a polygon.
			if(stage_ == ECloneStage.Done || stage_ == ECloneStage.AssignProperties){
				if(stage_ == ECloneStage.AssignProperties) 
					EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
				Done();
			}
			if((stage_ == ECloneStage.Select && cursor_.Polygon != null) || stage_ == ECloneStage.ReadyForClone){
				EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
				UpdateCursor(ECursorUpdate.OnPolygon);

				// Start and end begin at the same spot, so no clone exists until the mouse is
				// dragged.
				startingSpot_	= endSpot_ = cursor_.Clone();

				dirFromStartToEnd_ = Vector3.zero;
				clonedPolygons_.Clear();

				// Copies a polygon where 'cursor_' is on
				if(stage_ == ECloneStage.Select){
					originalPolygons_ = new List<SimplePolygon>();
					originalPolygons_.Add(startingSpot_.Polygon.Clone());
				}

				stage_			= ECloneStage.Clone;
			}
		}
		public override void OnLMBUp()
		{
			if(stage_ == ECloneStage.Clone){
				// Releasing without any clones, as after a click with no drag, returns to Select.
				if(clonedPolygons_.Count > 0)
					stage_ = ECloneStage.Done;
				else
					stage_ = ECloneStage.Select;
			}
		}
		public override void OnMouseMove()
		{
			if(stage_ == ECloneStage.Select){
				base.OnMouseMove();
				UpdateCursor(ECursorUpdate.OnPolygon);
			}
		}
		public override void OnMouseDrag()
		{
			if(stage_ == ECloneStage.Clone){
				UpdateCursor(ECursorUpdate.OnPolygon);
				// The cursor snaps to a principal axis through the starting spot before it becomes
				// the end.
				Snapper.SnapSpotToPrincipalAxis(ref cursor_, startingSpot_);
				endSpot_ = cursor_.Clone();	

				// For example, start (0,0,0) and end (3,0,4) give direction (0.6,0,0.8) and
				// distance 5.
				dirFromStartToEnd_ = (endSpot_.pos-startingSpot_.pos).normalized;
				Properties<CloneToolProperties>().distance = Vector3.Distance(endSpot_.pos,startingSpot_.pos);

				UpdateClone();
			}
		}
		protected override void Cancel()
		{
			// Cancel steps back to Select, and from ReadyForClone it also clears the selection; in
			// Select it leaves the tool. Previews are dropped in every case.
			if(stage_ == ECloneStage.Done || stage_ == ECloneStage.ReadyForClone 
				|| stage_ == ECloneStage.AssignProperties || stage_ == ECloneStage.Clone){
				if(stage_ == ECloneStage.ReadyForClone) EditPolyEx.SelectedElements.Clear();
				stage_ = ECloneStage.Select;
			}else if(stage_ == ECloneStage.Select){
				EditPolyEx.SwitchToolToDefault();
			}
			clonedPolygons_.Clear();
		}
		protected override void Done()
		{
			if(stage_ == ECloneStage.Done || stage_ == ECloneStage.AssignProperties || stage_ == ECloneStage.Clone){
				for(int i=0; i<clonedPolygons_.Count; ++i){
					// Clones that lie on the end spot's plane go in through AddSplitPolygon, the
					// rest through AddPurePolygon.
					if(endSpot_.plane.IsEquivalent(clonedPolygons_[i].Plane)){
						EditPolyEx.Context.EditableMesh.AddSplitPolygon(clonedPolygons_[i]);
					}else
						EditPolyEx.Context.EditableMesh.AddPurePolygon(clonedPolygons_[i]);
				}
				EditPolyEx.Context.CompileAll();
				stage_ = ECloneStage.Select;
			}
		}
		public override void OnPropertiesChanged()
		{
			if(stage_ == ECloneStage.Done)
				stage_ = ECloneStage.AssignProperties;
			if(stage_ == ECloneStage.AssignProperties){
				// With direction (0.6,0,0.8) and an edited distance of 10, endSpot_ becomes start
				// plus (6,0,8).
				endSpot_.pos = startingSpot_.pos + dirFromStartToEnd_*Properties<CloneToolProperties>().distance;
				UpdateClone();
			}
		}
		public override void Display()
		{
			DrawCursor();
			if(stage_ == ECloneStage.Clone){
				DrawingUtil.DrawLine(startingSpot_.pos, endSpot_.pos);
			}
		}
		public override void DisplayGL()
		{
			base.DisplayGL();
			if(stage_ == ECloneStage.Clone || stage_ == ECloneStage.Done || stage_ == ECloneStage.AssignProperties){
				for(int i=0; i<clonedPolygons_.Count; ++i){
					GLUtil.DrawPolygonEdges(clonedPolygons_[i],0.001f);
				}
			}
		}
		void UpdateClone()
		{
			CloneToolProperties properties = Properties<CloneToolProperties>();
			// Divide splits the line into number steps, so the last clone sits at the end; any
			// other arrangement steps the full line each time. A line of (6,0,0) with number 3
			// gives offsets 2, 4 and 6 under Divide, and 6, 12 and 18 otherwise.
			Vector3 vec_face_to_face = endSpot_.pos-startingSpot_.pos;
			Vector3 dup_interval = properties.arrangement==CloneArrangement.Divide?
				vec_face_to_face/(float)properties.number: vec_face_to_face;

			clonedPolygons_.Clear();
			for(int i=0; i<properties.number; ++i){
				Matrix4x4 trMat = Matrix4x4.TRS(dup_interval*(i+1), 
					Quaternion.identity, Vector3.one);
				// Null sources give no clones.
				for(int j=0; originalPolygons_ != null && j<originalPolygons_.Count; ++j){
					SimplePolygon clone = originalPolygons_[j].Clone();
					clone.Transform(trMat);
					clonedPolygons_.Add(clone);
				}
			}
		}
	}
}
