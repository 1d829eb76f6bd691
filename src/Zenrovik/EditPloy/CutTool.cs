/*
 * Cuts the edited mesh with a plane swept out by a mouse drag. OnLMBDown snapshots the current
 * mesh and records undo. Each OnMouseDrag calls CutEdMesh, and so does SPACE in Single mode;
 * CutEdMesh clips the snapshot, can cap the opening with MakeFacetPolygons, and writes the result
 * into the live mesh. Every cut starts again from the snapshot, so dragging back and forth never
 * compounds cuts. OnLMBUp compiles the result, gives unwrapped polygons UV islands and can select
 * the upper part, while Display draws the cut line in screen space.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Cuts a mesh into two along a line drawn by dragging a mouse. Pressing SPACE while dragging will change the direction of cutting.
	/// 
	/// <b>Interface</b>
	/// • <b>LMB Drag</b> - Rotates the custom plane.
	/// </summary>	
	[Tool(EToolGroup.Remove, desc = "Cuts a mesh into two along a line drawn by dragging a mouse. Pressing SPACE while dragging will change the direction of cutting.\n\n" +
		"<b>Interface</b>\n" +
		"• <b>LMB Drag</b> - Rotates the custom plane.",
	priority = 1004,
	docwebsite = "https://docs.example/removetools.html#cut-tool")]
	public class CutTool : BaseTool
	{	
		private PlaneEx    pickingPlane_;
		private PlaneEx    clippingPlane_;		// For preview on the mesh.		
		
		/// <summary>
		/// Upper half from the latest cut. OnLMBUp selects its polygons when selectAbove is set,
		/// then clears it.
		/// </summary>
		private EditableMesh above_;
		/// <summary>
		/// Copy of the mesh taken at button press. CutEdMesh always clips this copy, never the live
		/// mesh.
		/// </summary>
		private EditableMesh originalEdMesh_;
		/// <summary>
		/// Toggled by SPACE in Single mode. It inverts the clipping plane so that the other side is
		/// kept.
		/// </summary>
		private bool       takeOpposite_;

		/// <summary>
		/// Drag start and current mouse positions, with y counted from the bottom of the camera
		/// view (see GetMousePos).
		/// </summary>
		Vector2 mousePos0_ = Vector2.zero;
		Vector2 mousePos1_ = Vector2.zero;

		public CutTool() {}
		
		public void OnEnable() 
		{
			// Only the unvalidated property set is used; no validated properties are registered.
			SetProperties(null, typeof(CutToolNoValidateProperties));
		}

		public override void Start()
		{
			base.Start();
			// Clearing the plane stops Display from drawing a leftover cut line from an earlier
			// drag.
			EditPolyEx.SelectedElements.Clear();
			clippingPlane_ = null;
		}
				                          
		public override void OnLMBDown()
		{
			originalEdMesh_ = new EditableMesh();
			// ReplaceWith fills a separate mesh, so later edits to the live mesh leave the
			// snapshot as it was at the press.
			originalEdMesh_.ReplaceWith(EditPolyEx.Context.EditableMesh);

			pickingPlane_ = new PlaneEx(-EditorUtil.nearClipPlane.Normal, EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(EditPolyEx.Context.EditableMesh.Aabb.GetCenter()));
			float t;
			Ray ray = EditorUtil.WorldRay();
			pickingPlane_.RayHit(ray.origin, ray.direction, out t);

			mousePos0_ = mousePos1_ = GetMousePos();

			clippingPlane_ = null;
			takeOpposite_ = false;

			// Undo is recorded before CutEdMesh first replaces the live mesh, so one undo restores
			// the uncut mesh.
			EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
		}

		public override bool OnKeyDown(KeyCode keycode)
		{
			// SPACE is consumed whether or not it toggles, so the base handler never sees it. It
			// re-cuts only once a plane exists and only in Single mode, where the kept side
			// matters.
			if(keycode == KeyCode.Space) {
				if(clippingPlane_ != null && PropertiesNoValidate<CutToolNoValidateProperties>().type == ECutType.Single) {
					takeOpposite_ = !takeOpposite_;
					CutEdMesh();
				}
				return true;
			}
			return base.OnKeyDown(keycode);
		}

		public override void OnMouseDrag()
		{
			float t;
			Ray ray = EditorUtil.WorldRay();
			pickingPlane_.RayHit(ray.origin, ray.direction, out t);
			CutEdMesh();
		}

		public override void OnLMBUp()
		{
			// With selectAbove on, the upper half's polygons become the selection and the tool
			// switches to PolygonTool.
			if(PropertiesNoValidate<CutToolNoValidateProperties>().selectAbove && above_ != null) {
				EditPolyEx.SelectedElements.SetPolygons(above_.GetAllPolygons());
				EditPolyEx.SelectedElements.copied = true;			
				EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(PolygonTool)));
			}

			EditPolyEx.Context.CompileAll();			
			// Polygons that are unwrapped but belong to no UV island are registered with the UV
			// island manager.
			for(int i=0; i<EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++) {
				SimplePolygon poly = EditPolyEx.Context.EditableMesh.GetPolygon(i);
				if(poly.IsUnwrapped() && EditPolyEx.Context.UvIslandManager.FindUVIsland(poly) == null) {
					EditPolyEx.Context.UvIslandManager.AddPolygon(poly);
				}
			}

			// Resetting both fields stops the preview line in Display and keeps the next press
			// from reusing this drag's half.
			clippingPlane_ = null;
			above_ = null;
		}

		public override void Display()
		{
			if(clippingPlane_ != null) {
				DrawingUtil.SetColor(ColorSet.orange);
				// Extends the drawn segment 1300 pixels past both ends so it reads as a line
				// across the view.
				Vector2 ext = (mousePos1_ - mousePos0_).normalized * 1300;
				DrawingUtil.DrawLine2D(mousePos0_ - ext, mousePos1_ + ext);

				// Crossing the drag direction with the forward axis gives its screen
				// perpendicular. For a drag along (1,0) the cross product is (0,-1), so the
				// 15-pixel tick runs from the midpoint to 15 pixels above it.
				Vector2 dir = (Vector2)Vector3.Cross(new Vector3(mousePos1_.x - mousePos0_.x, mousePos1_.y - mousePos0_.y, 0).normalized, Vector3.forward);
				Vector2 center = (mousePos0_ + mousePos1_) * 0.5f;
				DrawingUtil.DrawLine2D(center, center - dir * 15);
			}
		}

		private Vector3 CalculateCenterOnScreen()
		{
			return Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(EditPolyEx.Context.EditableMesh.Aabb.GetCenter()));
		}

		private Vector2 GetMousePos()
		{
			Vector2 v = Event.current.mousePosition;
			// Event coordinates count y down from the top. Flipping against pixelHeight gives the
			// bottom-up coordinates that ScreenToWorldPoint uses; for example, y 100 in a
			// 600-pixel view becomes 500.
			v.y = EditPolyEx.CurrentCamera.pixelHeight - v.y;
			return v;
		}

		protected override void Cancel() 
		{
			EditPolyEx.SwitchToolToDefault();
		}

		private void CutEdMesh()
		{
			mousePos1_ = GetMousePos();
			
			// The plane passes through both mouse positions projected 0.1 units in front of the
			// camera and through the camera itself, so it contains the view rays under the drawn
			// line. All three points are converted to mesh-local space to match originalEdMesh_.
			clippingPlane_ = new PlaneEx(EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.ScreenToWorldPoint(new Vector3(mousePos0_.x, mousePos0_.y, 0.1f))), 
										 EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.ScreenToWorldPoint(new Vector3(mousePos1_.x, mousePos1_.y, 0.1f))), 
										 EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position)); 

			if(clippingPlane_ == null) {
				return;
			}
			if(takeOpposite_) clippingPlane_.Invert();

			EditableMesh above, below;
			List<Edge> facet_edges;
			// Clipping the snapshot rather than the live mesh makes each drag step replace the
			// previous preview instead of cutting it again.
			originalEdMesh_.ClipByPlane(clippingPlane_, out above, out below, out facet_edges);
			
			if(above != null) { 
				var properties = PropertiesNoValidate<CutToolNoValidateProperties>();
				if(properties.fillFacet && facet_edges != null) {
					// Caps use the inverted clipping plane. In Both mode the lower half gets an
					// inverted clone, so the two caps face opposite ways and share no polygon
					// instance.
					var polygons = MakeFacetPolygons(facet_edges, clippingPlane_.Clone().Invert());
					for (int i = 0; polygons != null && i < polygons.Count; i++) {
						var polygon = polygons[i];
						if(!polygon.IsOpen() && polygon.IsValid(false)) {
							polygon.ResetUVs();
							above.AddSplitPolygon(polygon);
							if(properties.type == ECutType.Both) {
								below.AddSplitPolygon(polygon.Clone().Invert());
							}
						}
					}
				}
				above_ = above;
				// Single mode keeps only the upper half. Both mode joins the lower half back,
				// leaving the whole mesh split along the cut.
				EditPolyEx.Context.EditableMesh.ReplaceWith(above);
				if(properties.type == ECutType.Both && below != null) {
					EditPolyEx.Context.EditableMesh.Join(below);
				}
			} else { 
				// Nothing lies above the plane; Both mode keeps the lower half, otherwise the whole mesh is cleared.
				if(PropertiesNoValidate<CutToolNoValidateProperties>().type == ECutType.Both && below != null) {
					EditPolyEx.Context.EditableMesh.ReplaceWith(below);
				} else {
					EditPolyEx.Context.EditableMesh.Clear(-1);
				}
			}
			EditPolyEx.Context.CompileModel(-1);
		}
	
		/// <summary>
		/// Links cut edges into loops by matching one edge's end point to another edge's start
		/// point, collecting the start point of each visited edge. A loop ends when no edge
		/// continues it or the continuation is already visited. A new loop then starts at the first
		/// unvisited edge, until every edge is visited. Example: edges a→b, b→c, c→a give points a,
		/// b, c, and the step back to a finds edge 0 visited, which closes the triangle. Returns
		/// null when no loop forms a closed, valid polygon.
		/// </summary>
		public static List<SimplePolygon> MakeFacetPolygons(List<Edge> facet_edges, PlaneEx facet_plane)
		{
			List<SimplePolygon> facet_polygons = null;

			bool[] visits = new bool[facet_edges.Count];
			for (int k = 0; k < visits.Length; k++) visits[k] = false;

			List<Vector3> point_list = new List<Vector3>();
			int head = 0;
			while (head != -1) {
				Edge head_edge = facet_edges[head];
				visits[head] = true;
				point_list.Add(facet_edges[head].p0);

				int next = -1;
				// Takes the first matching edge even if it is visited, so a match found earlier in
				// the list ends the chain.
				for (int k = 0; k < facet_edges.Count; k++) {
					Edge edge_k = facet_edges[k];
					if (Comparer.IsEquivalent(head_edge.p1, edge_k.p0) == true) {
						next = k;
						break;
					}
				}
				if (next != -1 && visits[next] == false) {
					head = next;	// next
				}
				else {
					// create facet here
					if (point_list.Count >= 3) {
						SimplePolygon the_poly = new SimplePolygon(point_list, null);
						if (!the_poly.IsOpen() && the_poly.IsValid(false)) {
							if (facet_polygons == null) {
								facet_polygons = new List<SimplePolygon>();
							}
							// Each loop is flipped where needed to face the same way as
							// facet_plane, then given that plane exactly.
							if (the_poly.GetComputedPlane().IsTowardSameDirection(facet_plane) == false) {
								the_poly.Invert();
							}
							the_poly.Plane = facet_plane;
							facet_polygons.Add(the_poly);
						}
					}
					
					point_list = new List<Vector3>();
					head = -1;		// next head
					for (int k = 0; k < facet_edges.Count; k++) {
						if (visits[k] == false) {
							head = k;
							break;
						}
					}
				}
			}

			// When one loop includes all the edges of another, the second is combined into the
			// first with Intersect and set to null. RemoveNullPolygons then compacts the list.
			if (facet_polygons != null) {
				for (int k = 0; k < facet_polygons.Count; k++) {
					if (facet_polygons[k] != null) {
						for (int kk = 0; kk < facet_polygons.Count; kk++) {
							if (k == kk) {
								continue;
							}
							if (facet_polygons[kk] != null) {
								if (facet_polygons[k].AllEdgesIncluded(facet_polygons[kk]) == true) {
									facet_polygons[k].Intersect(facet_polygons[kk]);
									facet_polygons[kk] = null;
								}
							}
						}
					}
				}
				EditorUtil.RemoveNullPolygons(facet_polygons);
			}

			return facet_polygons;
		}
	}
}
