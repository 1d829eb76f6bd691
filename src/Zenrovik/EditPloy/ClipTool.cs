/*
 * Cuts the selected polygons by the plane of a polygon the user clicks and keeps only the part on
 * the "above" side. Start keeps the selection in originalPolygons_; OnLMBDown moves those polygons
 * onto canvas 1, clips them there and puts the above part back on that canvas as the new
 * selection. It then moves the result from shelf 1 to shelf 0 and subtracts facet polygons, built
 * from the cut edges, from the clicked polygon. The tool then returns to the default tool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Cuts away the parts of the selected polygons under the Clip polygon, which has to be selected after pressing Clip button.
	/// </summary>
	[Tool(EToolGroup.Remove, true, "", desc = "Cuts away the parts of the selected polygons under the Clip polygon, which has to be selected after pressing Clip button.", docwebsite = "https://docs.example/removetools.html#clip-tool", priority = 1007)]
	public class ClipTool : BaseTool 
	{
		/// <summary>
		/// Selected polygons as they were when the tool started; OnLMBDown moves each one from
		/// canvas 0 to canvas 1 before clipping.
		/// </summary>
		List<SimplePolygon> originalPolygons_;
		/// <summary>
		/// Polygons made from the clip's intersection edges on the cutter plane and later
		/// subtracted from the cutter; stays null unless the clip gives an above part.
		/// </summary>
		List<SimplePolygon> facetPolygons_;

		public ClipTool()
		{
		}
		public override void Start()
		{
			base.Start();

			List<SimplePolygon> polygons = EditPolyEx.SelectedElements.GetPolygonList();
			// Both lists are reset so nothing from an earlier run is carried into this one.
			originalPolygons_ = null;
			facetPolygons_ = null;
			if(polygons != null){
				// The polygons are kept in a list of the tool's own, separate from whatever list
				// the selection returned.
				originalPolygons_ = new List<SimplePolygon>();
				for(int i=0; i<polygons.Count; ++i)
					originalPolygons_.Add(polygons[i]);
				EditPolyEx.SelectedElements.Compile();

			}else{
				// With no selection there is nothing to clip, so the tool warns and leaves at
				// once.
				EditorUtil.WarningDialog(
					"Clip Tool : At least one polygon has to be selected.");
				EditPolyEx.SwitchToolToDefault();
			}
		}
		public override ToolMode GetToolMode()
		{
			return ToolMode.EditMode;
		}
		protected override void Cancel()
		{
			EditPolyEx.SwitchToolToDefault();
		}
		public override void OnLMBDown()
		{
			float dist;
			// The polygon under the mouse ray becomes the cutter, and its plane is the clip plane;
			// a click on empty space does nothing.
			SimplePolygon cutter = EditPolyEx.Context.EditableMesh.FindPolygon(EditPolyEx.LocalRay,
				out dist, EditPolyEx.Context.LocalToWorldMatrix);
			if(cutter == null)
				return;
			
			// Undo is recorded before any change to the mesh.
			EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");

			using(new CanvasReconstructor()){
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditPolyEx.Context.EditableMesh.Clear(-1);
				// Each selected polygon moves from canvas 0 to canvas 1, where the clip below
				// runs.
				for(int i=0; i<originalPolygons_.Count; ++i){
					EditPolyEx.Context.EditableMesh.Canvas = 0;
					EditPolyEx.Context.EditableMesh.RemovePolygon(originalPolygons_[i]);
					EditPolyEx.Context.EditableMesh.Canvas = 1;
					EditPolyEx.Context.EditableMesh.AddPolygon(originalPolygons_[i]);
				}
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditableMesh above, below;
				System.Collections.Generic.List<Edge> intersectionEdges;
				// Splits the canvas content by the cutter plane into above and below meshes, plus
				// the edges along the cut.
				EditPolyEx.Context.EditableMesh.ClipByPlane(cutter.Plane, out above, out below, out intersectionEdges);
				// Only the above part is kept; when it is null canvas 1 keeps the moved polygons
				// and no facets are made.
				if(above != null){
					EditPolyEx.Context.EditableMesh.Clear(-1);
					for(int i=0; i<above.GetPolygonCount(); ++i){
						EditPolyEx.Context.EditableMesh.AddPolygon(above.GetPolygon(i));
						EditPolyEx.SelectedElements.AddPolygon(above.GetPolygon(i));
					}
					
					facetPolygons_ = CutTool.MakeFacetPolygons(intersectionEdges, cutter.Plane);
				}
				// The selection is rebuilt from every polygon now on canvas 1.
				EditPolyEx.SelectedElements.Clear();
				for(int i=0; i<EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i){
					EditPolyEx.SelectedElements.AddPolygon(EditPolyEx.Context.EditableMesh.GetPolygon(i));
				}
				EditPolyEx.SelectedElements.Compile();
			

				// Unwrapped polygons with no UV island yet are registered with the island manager.
				for(int i=0; i<EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i){
					SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
					if(polygon.IsUnwrapped() && EditPolyEx.Context.UvIslandManager.FindUVIsland(polygon) == null){
						EditPolyEx.Context.UvIslandManager.AddPolygon(polygon);
					}
				}
			}
			EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);

			// Subtract facet polygons
			for(int i=0; facetPolygons_ != null && i<facetPolygons_.Count; ++i){
				// When the cutter is unwrapped, each facet vertex takes the UV the cutter
				// interpolates at that position before the facet is subtracted.
				if(cutter.IsUnwrapped()){
					facetPolygons_[i].EnableUnwrapped(true);
					for(int j=0; j<facetPolygons_[i].GetVertexCount(); ++j){
						Vertex v = facetPolygons_[i].GetVertex(j);
						v.uv = cutter.FindInterpolatedUV(v.pos);
					}
				}
				cutter.Subtract(facetPolygons_[i]);
			}
			
			EditPolyEx.Context.CompileAll();
			EditPolyEx.SwitchToolToDefault();
		}
	}
}
