/*
 * Interactive tool that moves one polygon so that a chosen pivot point on it lands on a vertex of
 * another polygon, turned to match that polygon. Left clicks drive four stages: pick the polygon,
 * pick a pivot, pick an up direction, then hover target vertices to preview and click to place.
 * During placement the polygon sits on canvas 1 and an unrotated clone is kept, and every preview
 * restarts from that clone. Placing, End and Done move canvas 1 back to canvas 0 and recompile,
 * while Cancel puts the clone back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy {

	/// <summary>
	/// Snap tool
	/// The tool that moves a polygon to a position to anchor a polygon.
	/// </summary>
	[Tool(EToolGroup.Transform, true, "", 
		desc = "Moves a polygon to the specific position. This tool can be used to set a profile polygon's position for Follow Tool.",
		priority = 6,
		docwebsite = "https://docs.example/transformtools.html#snap-tool")]
	public class SnapTool : BaseTool {

		/// <summary>
		/// OnLMBDown advances this stage; Cancel, and Done in the last stage, reset it to
		/// SelectPolygon.
		/// </summary>
		ESnapToolStage stage_ = ESnapToolStage.SelectPolygon;
		SimplePolygon selectedPolygon_ = null;
		SimplePolygon originalSelectedPolygon_;
		/// <summary>
		/// Holds the pivot candidates, then the ones left for the direction pick, and from
		/// PutPolygon on the vertices of all other polygons, index-aligned with candidatePolygons_.
		/// </summary>
		List<Vector3> candidates_;
		List<SimplePolygon> candidatePolygons_;

		/// <summary>
		/// posIndex_ is the hovered candidate, or -1 for none, and drives highlighting.
		/// lastValidPosIndex_ is the last target the polygon was actually moved to, which Flip
		/// reuses.
		/// </summary>
		int posIndex_ = -1;
		int lastValidPosIndex_ = -1;

		// Positional infos
		Vector3 pivotPos_ = Vector3.zero;
		Vector3 upDirection_ = Vector3.up;
		
		public override void Start() {
			base.Start();

			List<SimplePolygon> polygonList = EditPolyEx.SelectedElements.GetPolygonList();
			if (polygonList != null) {
				// With an existing selection the tool skips straight to pivot picking, using the
				// last selected polygon mapped to its counterpart in the editable mesh.
				selectedPolygon_ = EditPolyEx.Context.EditableMesh.FindEquivalentPolygon(polygonList[polygonList.Count - 1]);
				EditPolyEx.SelectedElements.SetPolygon(selectedPolygon_);
				originalSelectedPolygon_ = null;
				candidates_ = CalculatePivotCandidates(selectedPolygon_);
				stage_ = ESnapToolStage.SelectPivot;
			} else {
				stage_ = ESnapToolStage.SelectPolygon;
			}
		}

		public override void End() {
			EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
			EditPolyEx.Context.CompileAll();
			base.End();
		}

		public override ToolMode GetToolMode() {
			return ToolMode.ImmediateMode;
		}

		public override bool OnKeyDown(KeyCode keycode) {
			if (keycode == KeyCode.Escape) {
				Cancel();
				return true;
			} else if (keycode == KeyCode.Space) {
				Flip();
				return true;
			}
			return false;
		}

		public override void OnLMBDown() {
			if (stage_ == ESnapToolStage.SelectPolygon) {
				SimplePolygon polygon = SelectPolygon();
				if (polygon != null) {
					selectedPolygon_ = polygon;
					originalSelectedPolygon_ = null;
					candidates_ = CalculatePivotCandidates(selectedPolygon_);
					posIndex_ = lastValidPosIndex_ = -1;

					stage_ = ESnapToolStage.SelectPivot;
				}

			} else if (stage_ == ESnapToolStage.SelectPivot) {
				posIndex_ = lastValidPosIndex_ = EditorUtil.HitPosition(candidates_);

				if (posIndex_ != -1) {
					pivotPos_ = candidates_[posIndex_];
					// The pivot is removed from the list so it cannot also be the direction point,
					// which would give a zero-length up vector.
					candidates_.RemoveAt(posIndex_);

					stage_ = ESnapToolStage.SelectDirection;
					posIndex_ = -1;
				}

			} else if (stage_ == ESnapToolStage.SelectDirection) {
				posIndex_ = EditorUtil.HitPosition(candidates_);
				if (posIndex_ != -1) {
					upDirection_ = (candidates_[posIndex_] - pivotPos_).normalized;
				} else {
					// With no candidate under the cursor, up points from the pivot to where the
					// mouse ray meets the polygon's plane.
					float t;
					selectedPolygon_.Plane.RayHit(EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, out t);
					Vector3 gazingPos = EditPolyEx.LocalRay.origin + EditPolyEx.LocalRay.direction * t;
					upDirection_ = (gazingPos - pivotPos_).normalized;
				}

				// The targets are gathered while the polygon is still on canvas 0, and it is left
				// out by reference.
				CalculateTargetCandidates(out this.candidates_, out this.candidatePolygons_);

				stage_ = ESnapToolStage.PutPolygon;

				// Moves the polygon from canvas 0 to canvas 1, so previews recompile only canvas 1
				// and Cancel can clear that canvas alone.
				using (new CanvasReconstructor(null)) {
					EditPolyEx.Context.EditableMesh.Canvas = 0;
					EditPolyEx.Context.EditableMesh.RemovePolygon(selectedPolygon_);
					EditPolyEx.Context.EditableMesh.Canvas = 1;
					EditPolyEx.Context.EditableMesh.AddPurePolygon(selectedPolygon_);
				}

				// The clone is taken before any rotation, so later previews start from this shape.
				originalSelectedPolygon_ = selectedPolygon_.Clone();

				OrientDirection(Vector3.up, Vector3.forward);
				EditPolyEx.Context.CompileAll();
				EditPolyEx.SelectedElements.SetPolygon(selectedPolygon_);

				posIndex_ = lastValidPosIndex_ = -1;

			} else if (stage_ == ESnapToolStage.PutPolygon) {
				// Placing the polygon returns it to canvas 0 and hands control back to the default
				// tool.
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
				EditPolyEx.Context.CompileAll();
				EditPolyEx.SelectedElements.SetPolygon(selectedPolygon_);

				EditPolyEx.SwitchToolToDefault();
			}
		}

		public override void OnMouseMove() {
			if (stage_ == ESnapToolStage.SelectPolygon) {
				SelectPolygon();
			} else if (stage_ == ESnapToolStage.SelectPivot || stage_ == ESnapToolStage.SelectDirection || stage_ == ESnapToolStage.PutPolygon) {
				posIndex_ = EditorUtil.HitPosition(candidates_);
				// A target at the pivot's own position is skipped.
				if (stage_ == ESnapToolStage.PutPolygon && posIndex_ != -1) {
					if (!Comparer.IsEquivalent(candidates_[posIndex_], pivotPos_)) {
						MoveProfilePolygon(posIndex_);
						lastValidPosIndex_ = posIndex_;
					}
				}
			}
		}

		/// <summary>
		/// Restores the clone, orients it to the target polygon, then translates it so the pivot
		/// lands on the target. OrientDirection keeps the pivot fixed, so a plain offset works:
		/// pivot (0,0,0) and target (2,1,0) give a move of (2,1,0). Forward is the first edge
		/// touching the target, pointing into the target; edges whose p0 is the target are checked
		/// before edges whose p1 is.
		/// </summary>
		void MoveProfilePolygon(int pos_index) {
			// the orientation would have been changed
			// so revert to the original orientation
			selectedPolygon_.ReplaceWith(originalSelectedPolygon_);

			// Find edges to find direction
			List<Edge> edges = candidatePolygons_[pos_index].FindEdgesConnectedToPos(candidates_[pos_index]);
			if (edges == null) {
				// there is no edge
				OrientDirection(Vector3.up, Vector3.forward);

			} else {
				bool foundIt = false;
				for (int i = 0; i < edges.Count; i++) {
					// Use the first found edge that connected with target position
					if (Comparer.IsEquivalent(edges[i].p0, candidates_[pos_index])) {
						OrientDirection(candidatePolygons_[pos_index].Plane.Normal, (edges[i].p0 - edges[i].p1).normalized);
						foundIt = true;
						break;
					}
				}
				if (!foundIt) {
					for (int i = 0; i < edges.Count; i++) {
						if (Comparer.IsEquivalent(edges[i].p1, candidates_[pos_index])) {
							OrientDirection(candidatePolygons_[pos_index].Plane.Normal, (edges[i].p1 - edges[i].p0).normalized);
							break;
						}
					}
				}
			}

			Matrix4x4 moveM = Matrix4x4.TRS(candidates_[pos_index] - pivotPos_, Quaternion.identity, Vector3.one);
			selectedPolygon_.Transform(moveM);

			EditPolyEx.SelectedElements.SetPolygon(selectedPolygon_);

			EditPolyEx.Context.CompileModel(1);
		}

		/// <summary>
		/// Makes two rotations about the pivot: up direction onto up, then the resulting normal
		/// onto forward. Each matrix reads right to left (shift pivot to origin, rotate, shift
		/// back), so a pivot at (1,0,0) stays where it is.
		/// </summary>
		void OrientDirection(Vector3 up, Vector3 forward) {
			Matrix4x4 moveToPivot = Matrix4x4.TRS(-pivotPos_, Quaternion.identity, Vector3.one);
			Matrix4x4 recoverM = Matrix4x4.TRS(pivotPos_, Quaternion.identity, Vector3.one);

			// UpVector
			Matrix4x4 oriM = Matrix4x4.TRS(Vector3.zero, Quaternion.FromToRotation(upDirection_, up), Vector3.one);

			// Move
			selectedPolygon_.Transform(recoverM * oriM * moveToPivot);

			// Positional rotation
			Matrix4x4 calM = Matrix4x4.TRS(Vector3.zero,
				Quaternion.FromToRotation(selectedPolygon_.Plane.Normal, forward), Vector3.one);

			// Move
			selectedPolygon_.Transform(recoverM * calM * moveToPivot);
		}

		/// <summary>
		/// In SelectPolygon, Escape leaves the tool. Later stages return to polygon picking, and if
		/// the polygon was already moved, canvas 1 is cleared and the clone is added back.
		/// </summary>
		protected override void Cancel() {
			if (stage_ == ESnapToolStage.SelectPolygon) {
				EditPolyEx.SwitchToolToDefault();
			} else {
				if (originalSelectedPolygon_ != null) {
					EditPolyEx.Context.EditableMesh.Clear(1);
					EditPolyEx.Context.EditableMesh.AddPolygon(originalSelectedPolygon_);

					EditPolyEx.Context.CompileAll();
					EditPolyEx.SelectedElements.Clear();
				}
			}
			stage_ = ESnapToolStage.SelectPolygon;
		}

		protected override void Done() {
			if (stage_ == ESnapToolStage.PutPolygon) {
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
				EditPolyEx.Context.CompileAll();

				stage_ = ESnapToolStage.SelectPolygon;
			}
		}

		public override void Display() {
			if (stage_ == ESnapToolStage.SelectPivot || stage_ == ESnapToolStage.PutPolygon) {
				DrawingUtil.DrawPositions(candidates_, posIndex_, false);
			} else if (stage_ == ESnapToolStage.SelectDirection) {

				DrawingUtil.DrawPositions(candidates_, posIndex_, false);

				DrawingUtil.SetColor(ColorSet.lightRed);
				// The pivot is drawn slightly larger than the candidate dots.
				DrawingUtil.DrawDotCap(pivotPos_, Quaternion.identity, DrawingUtil.GetAdaptedVertexSize(EditorUtil.GetLocalCameraPos(), pivotPos_) * 1.1f);

				DrawingUtil.SetColor(Color.green);
				if (posIndex_ != -1) {
					DrawingUtil.DrawAALine(4f, pivotPos_, candidates_[posIndex_]);
				} else {
					float t = 0f;
					selectedPolygon_.Plane.RayHit(EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, out t);
					Vector3 gazingPos = EditPolyEx.LocalRay.origin + EditPolyEx.LocalRay.direction * t;
					DrawingUtil.DrawAALine(4f, pivotPos_, gazingPos);
				}
			}
		}

		/// <summary>
		/// The hit polygon, or null, becomes the selection, which highlights it both on hover and
		/// on click.
		/// </summary>
		SimplePolygon SelectPolygon() {
			float dist = 0;
			SimplePolygon polygon = EditorUtil.FindPolygonInEdMesh(-1, EditPolyEx.Context.EditableMesh,
				EditPolyEx.LocalRay, out dist);

			EditPolyEx.SelectedElements.SetPolygon(polygon);
			return polygon;
		}

		/// <summary>
		/// Candidates come in order: the bounding box's major points (taken in plane 2D coordinates
		/// and mapped back), then vertices, then edge centers. Positions already present are
		/// skipped.
		/// </summary>
		List<Vector3> CalculatePivotCandidates(SimplePolygon polygon) {
			List<Vector3> candidates = new List<Vector3>();

			AABB bounds = new AABB();
			bounds.Reset();

			for (int i = 0; i < polygon.GetVertexCount(); i++) {
				bounds.Add(polygon.Plane.ToPlaneCoord(polygon.GetVertex(i).pos));
			}

			List<Vector3> majorPoints = bounds.GetMajorPoints();

			for (int i = 0; i < majorPoints.Count; i++) {
				Vector3 pos = polygon.Plane.FromPlaneCoord(majorPoints[i]);
				if (!EditorUtil.ContainsPos(pos, candidates)) {
					candidates.Add(pos);
				}
			}

			for (int i = 0; i < polygon.GetVertexCount(); i++) {
				Vector3 pos = polygon.GetVertex(i).pos;
				if (!EditorUtil.ContainsPos(pos, candidates)) {
					candidates.Add(pos);
				}
			}

			for (int i = 0; i < polygon.GetEdgeCount(); i++) {
				Vector3 pos = polygon.GetPureEdge(i).GetCenter();
				if (!EditorUtil.ContainsPos(pos, candidates)) {
					candidates.Add(pos);
				}
			}

			return candidates;
		}

		/// <summary>
		/// The two lists run in parallel: entry i is a loop vertex of another polygon and
		/// candidate_polygons[i] is its owner. A shared vertex appears once per polygon.
		/// </summary>
		void CalculateTargetCandidates(out List<Vector3> candidates, out List<SimplePolygon> candidate_polygons) {
			candidates = new List<Vector3>();
			candidate_polygons = new List<SimplePolygon>();

			for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++) {
				SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
				if (polygon != selectedPolygon_) {
					for (int j = 0; j < polygon.Segments.GetLoopCount(); j++) {
						Segment loop = polygon.Segments.GetLoop(j);
						for (int k = 0; k < loop.vertices.Count; k++) {
							candidates.Add(loop.vertices[k].pos);
							candidate_polygons.Add(polygon);
						}
					}
				}
			}
		}

		public override bool OnInspectorGUI(bool display = true) {
			if (!display) {
				return true;
			}
			if (GUILayout.Button(EditorUtil.MakeTooltipGUIContent("Flip", "Flips the polygon against the pivot.\nPressing SPACE works same."))) {
				Flip();
			}
			return true;
		}

		/// <summary>
		/// Mirrors the clone across the plane through the pivot that contains the up direction and
		/// the clone's normal, then places it again. Does nothing until a target has been used.
		/// </summary>
		void Flip() {
			if (stage_ == ESnapToolStage.PutPolygon && selectedPolygon_ != null && lastValidPosIndex_ != -1) {
				PlaneEx plane = new PlaneEx(pivotPos_, pivotPos_ + upDirection_ * 1, pivotPos_ + originalSelectedPolygon_.Plane.Normal * 1);
				originalSelectedPolygon_.Mirror(plane);

				MoveProfilePolygon(lastValidPosIndex_);
			}
		}
	}
}
