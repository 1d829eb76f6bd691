/*
 * Builds a room: the box from the base box tool plus an inner, inward-facing copy offset by a
 * thickness. RefreshEdMesh first builds the box on canvas 1. When the thickness fits, it clones
 * every box polygon, moves each inward, shrinks its outline by the thickness and flips it, then
 * adds it to the same canvas. A ruler from the top face shows the thickness.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenrovik.EditPloy 
{
public class RoomToolProperties : BoxToolProperties {
	[Tooltip("The distance between outer box and inner flipped box.")]
	public float thickness = 0.01f;
	public override void OnValidate()
	{
	 	// Thickness is capped to just under half of each size; e.g. width 1 allows at most 0.49.
	 	thickness = Mathf.Clamp(thickness, 0.01f, width * 0.5f - 0.01f);
	 	thickness = Mathf.Clamp(thickness, 0.01f, depth * 0.5f - 0.01f);
	 	thickness = Mathf.Clamp(thickness, 0.01f, height * 0.5f - 0.01f);
	 	base.OnValidate();
	}
}

[Tool(EToolGroup.PrmitiveShapes, true, "",
desc = "This is nearly same as the box tool except creating a flipped inner box."
+"\n\n<b>Steps</b>\n"
+"1. Select Room tool\n"
+"2. Draw a rectangle on where you want like you use Rectangle Tool by dragging the mouse.\n"
+"3. Release LMB and move the mouse up in a normal direction to raise the height.\n"
+"4. Click LMB to stop raising.\n"
+"5. If necessary, type the precise size in Width, Depth, Height or Thickness fields in Properties.\n"
+"6. Press SPACE to complete or Press ESC to cancel.\n"
+"\n<b>Interface</b>\n"
+"• <b>LMB Drag</b> - Starts and draws a bottom rectangle of a room.\n"
+"• <b>SPACE</b> - Completes creating a room.\n"
+"• <b>ESC</b> - Cancels creating a room.",
priority = 2)]
public class RoomTool : BoxTool 
{
	public RoomTool()
	{
	}
	public void OnEnable()
	{
		// MUST BE called. Fill in 'properties_' and 'properties3_'
		SetProperties(typeof(RoomToolProperties), typeof(BoxToolPropertiesNoValidate));
	}
	public override List<RulerEdge> GetRulerEdges()
	{
		// The thickness ruler is appended only when the base tool returned rulers and the inner
		// box can be made.
		List<RulerEdge> edges = base.GetRulerEdges();
		if (edges != null) {
			if (CanMakeInside()) {
				using (new CanvasReconstructor()) {
					EditPolyEx.Context.EditableMesh.Canvas = 1;
					SimplePolygon top_poly = GetTopPolygon();
					if (top_poly != null) {
						RoomToolProperties prop = this.Properties<RoomToolProperties>();
						// Orange ruler from the top face centre, thickness long, pointing against
						// its normal into the room.
						edges.Add(new RulerEdge(top_poly.GetCenter(), top_poly.GetCenter() - top_poly.Plane.Normal * prop.thickness, ColorSet.orange));
					}
				}
			}
			return edges;
		}
		return null;
	}

	protected override void RefreshEdMesh()
	{
		this.polygonsNeedPostprocess_.Clear();
		UpdateBox();
		
 		if (CanMakeInside()) {
 			using (new CanvasReconstructor()) {
				RoomToolProperties prop = this.Properties<RoomToolProperties>();
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				// make a duplicate.
				List<SimplePolygon> duplicated_polygons = new List<SimplePolygon>();
				// All outer polygons are cloned before any are added, so the inner copies are not
				// duplicated again.
				for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++) {
					SimplePolygon duplicated_polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i).Clone() as SimplePolygon;
					duplicated_polygons.Add(duplicated_polygon);
				}
				// extruding all polygons and flip them.
				for (int i = 0; i < duplicated_polygons.Count; i++) {
					SimplePolygon next_polygon = duplicated_polygons[i];
					// Push the copy inward by the thickness along its own normal.
					Matrix4x4 move_matrix = Matrix4x4.TRS(-next_polygon.Plane.Normal * prop.thickness, Quaternion.identity, Vector3.one);
					next_polygon.Transform(move_matrix);
					Vector3[] next_pos = new Vector3[next_polygon.GetVertexCount()];
					for (int j = 0; j < next_polygon.GetVertexCount(); j++) {
						Vector3 pos = next_polygon.GetVertex(j).pos;
						// Only corners with exactly two edges are moved; edges ending at the
						// corner are inverted so both directions point away from it.
						List<Edge> edge_list = next_polygon.FindEdgesSharingPos(pos);
						if (edge_list != null && edge_list.Count == 2) {
							for (int k = 0; k < edge_list.Count; k++) {
								if (Comparer.IsEquivalent(edge_list[k].p1, pos)) {
									edge_list[k].Invert();
								}
							}
							// Adding the two unit side directions times thickness moves a square
							// corner thickness along each side; e.g. (1,0)+(0,1) with 0.1 gives
							// (0.1,0.1).
							next_pos[j] = pos + (edge_list[0].GetDir().normalized + edge_list[1].GetDir().normalized) * prop.thickness;
						}
					}
					for (int j = 0; j < next_polygon.GetVertexCount(); j++) {
						next_polygon.SetPos(j, next_pos[j]);
					}
					// Flip the normal vector.
					next_polygon.Invert();
					EditPolyEx.Context.EditableMesh.AddPolygon(next_polygon);
				}
			}
		}

		EditPolyEx.Context.CompileModel(1);		
 	}
 	private bool CanMakeInside()
	{
		RoomToolProperties prop = this.Properties<RoomToolProperties>();
 		// Each size must exceed twice the thickness; with thickness 0.01 every side must be over
 		// 0.02.
 		return (prop.height > prop.thickness * 2.0f &&
				prop.width > prop.thickness * 2.0f &&
				prop.depth > prop.thickness * 2.0f);
 	}
}
}	// namespace
