using System.Collections.Generic;
using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Creates a capsule.Steps1. Select Capsule Tool.2. Drag the mouse to draw a disk.3. Release LMB and move the mouse in a normal direction to raise up a capsule.4. Click LMB to stop.5. Type the count of edges in Segment field, radius in Radius field and height in Height field if necessary.6. Press SPACE to complete or Press ESC to cancel.Interface• <b>LMB Drag</b> - Draws a disk.• <b>SPACE</b> - Completes creating a capsule.• <b>ESC</b> - Cancels creating a capsule.
	/// </summary>
	[Tool(EToolGroup.PrmitiveShapes, true, "", desc = "Creates a capsule.\n\n<b>Steps</b>\n1. Select Capsule Tool.\n2. Drag the mouse to draw a disk.\n3. Release LMB and move the mouse in a normal direction to raise up a capsule.\n4. Click LMB to stop.\n5. Type the count of edges in Segment field, radius in Radius field and height in Height field if necessary.\n6. Press SPACE to complete or Press ESC to cancel.\n\n<b>Interface</b>\n• <b>LMB Drag</b> - Draws a disk.\n• <b>SPACE</b> - Completes creating a capsule.\n• <b>ESC</b> - Cancels creating a capsule.", priority = 9)]
	public class CapsuleTool : CylinderTool 
	{
		/// <summary>
		/// Returned through GetTopPolygon; rebuilt on every RefreshEdMesh, so it stays null until
		/// the first refresh.
		/// </summary>
		SimplePolygon top_polygon_;

		public CapsuleTool()
		{
		}
		protected override SimplePolygon GetTopPolygon()
		{
			return top_polygon_;
		}
		public override void OnMouseDrag()
		{
			base.OnMouseDrag();
			if(stage_ == EShapeStage.DrawBase){
				// Drag radius is scaled by 4 only while the base disk is being drawn, so the
				// capsule grows faster than the mouse moves.
				Properties<CylinderToolProperties>().radius *= 4f;
			}
		}
		protected override void RefreshEdMesh()
		{
			CylinderToolProperties properties = Properties<CylinderToolProperties>();
			SphereAdditionalInfo info;
			// The sphere center sits one radius above the base, so the bottom of the sphere
			// touches the base plane.
			List<SimplePolygon> polygons = SphereTool.CreateSphere(center_.pos+center_.plane.Normal*properties.radius, 
				properties.radius, CalculateAngle(cursor_pos_), center_.plane.Normal, properties.segment, out info);
			// A null result leaves the preview canvas untouched and top_polygon_ at its previous
			// value.
			if(polygons == null)
				return;
			// Splitting plane at half the sphere height; vertices above it make up the upper
			// hemisphere.
			PlaneEx plane = new PlaneEx(center_.plane.Normal,center_.pos+info.height*0.5f*center_.plane.Normal);
			using(new CanvasReconstructor()){
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditPolyEx.Context.EditableMesh.Clear(1);

				// Length of the straight middle section. Example: height 5, radius 1 gives space
				// 3. At or below 0.0001 the result stays a plain sphere.
				float space = properties.height-2f*properties.radius;
				if(space >= 0.0001f){
					// An odd segment count puts no ring of vertices on the equator, so polygons
					// cross the split plane and their upper vertices are moved one by one,
					// stretching them into the side wall.
					if(properties.segment%2 == 1){
						for(int i=0; i<polygons.Count; ++i){
							SimplePolygon cpolygon = polygons[i];
							for(int j=0; j<cpolygon.GetVertexCount(); ++j){
								Vertex vertex = cpolygon.GetVertex(j);
								if(plane.GetDistanceToPoint(vertex.pos) > 0)
									vertex.pos += plane.Normal*space;
							}
							// Moving vertices directly makes cached data, UVs and the plane stale,
							// so all three are rebuilt here.
							cpolygon.InvalidateCacheData();
							cpolygon.ResetUVs();
							cpolygon.Plane = cpolygon.GetComputedPlane();
						}
					}else{
						// moves upper half polygons
						for(int i=0; i<polygons.Count; ++i){
							SimplePolygon cpolygon = polygons[i];
							// Needs more than two vertices above the plane, so polygons that only
							// touch the equator with an edge stay in place.
							if(Util.CountVertexAbove(cpolygon.GetVertexList(), plane) > 2)
								cpolygon.Transform(Matrix4x4.TRS(plane.Normal*space, Quaternion.identity, Vector3.one));
						}

						// make side faces
						for(int i=0; info.equator_positions != null && i<info.equator_positions.Count; ++i){

							// Wraps the last equator point back to the first, closing the side
							// band.
							Vector3 v1 = info.equator_positions[i%info.equator_positions.Count];
							Vector3 v2 = info.equator_positions[(i+1)%info.equator_positions.Count];
							// Winding v2, v1 keeps the side quad facing outward, like the sphere
							// faces.
							polygons.Add(new SimplePolygon(new List<Vector3>{v2, v1, v1+plane.Normal*space, v2+plane.Normal*space}));
						}
					}
				}//if space

				for(int i=0; i<polygons.Count; ++i){
					// Every new polygon takes its material and UV settings from the polygon the
					// base was drawn on.
					polygons[i].AssignMatUVInfo(center_.Polygon);
					EditPolyEx.Context.EditableMesh.AddPurePolygon(polygons[i]);
				}
				// top polygon
				PlaneEx cplane = new PlaneEx(center_.plane.Normal, center_.plane.Distance-properties.height);
				List<Vector3> tri_verts = new List<Vector3>();
				Vector2 pcoord = cplane.ToPlaneCoord(center_.pos+center_.plane.Normal*info.height);
				tri_verts.Add(cplane.FromPlaneCoord(pcoord-Vector2.right*0.01f-Vector2.up*0.01f));
				tri_verts.Add(cplane.FromPlaneCoord(pcoord+Vector2.right*0.01f-Vector2.up*0.01f));
				tri_verts.Add(cplane.FromPlaneCoord(pcoord+Vector2.right*0.01f+Vector2.up*0.01f));
				tri_verts.Add(cplane.FromPlaneCoord(pcoord-Vector2.right*0.01f+Vector2.up*0.01f));
				top_polygon_ = new SimplePolygon(tri_verts);
				// The marker must face the same way as the base plane; if it does not, it is
				// flipped and its plane set to match.
				if(!top_polygon_.Plane.IsTowardSameDirection(center_.plane)){
					top_polygon_.Invert();
					top_polygon_.Plane = center_.plane;
				}

				EditPolyEx.Context.CompileModel(1);
			}
		}
	}
}
