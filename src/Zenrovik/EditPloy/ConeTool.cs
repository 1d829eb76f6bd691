/*
 * Builds a cone preview by reusing the cylinder tool's workflow with different geometry. The base
 * is the outline in segments_, and the sides are triangles meeting at one apex. RefreshEdMesh
 * clears canvas 1, rebuilds it from scratch on each call and compiles it. GetTopPolygon returns a
 * tiny inverted copy of the cylinder's top, lifted by the height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	//
	// A class that defines the cone tool.
	// cpp_modeler : class CConeTool
	//
	[Tool(EToolGroup.PrmitiveShapes, true, "",
		desc =  "Creates a cone.\n\n" +
				"<b>Steps</b>\n" +
				"1. Select Cone Tool.\n" +
				"2. Drag the mouse to draw a disk.\n" +
				"3. Release LMB and move the mouse cursor in a normal direction to raise the height.\n" +
				"4. Click LMB to stop raising.\n" +
				"5. Type the count of edges in Segment field, radius in Radius field " +
				"and height in Height field if necessary.\n" +
				"6. Press SPACE to complete or Press ESC to cancel." +
				"\n\n<b>Interface</b>\n" +
				"• <b>LMB Drag</b> - Draws a disk.\n" +
				"• <b>SPACE</b> - Completes creating a cone.\n" +
				"• <b>ESC</b> - Cancels creating a cone.",
		priority = 7
	)]
	public class ConeTool : CylinderTool
	{
		public ConeTool() {}

		protected override SimplePolygon GetTopPolygon()
		{
			CylinderToolProperties properties = Properties<CylinderToolProperties>();
			// The top polygon is cloned, flipped and shrunk to 1% of its size about its own
			// center, then moved along the base normal by height. Example: a top of radius 2
			// becomes radius 0.02.
			SimplePolygon polygon = base.GetTopPolygon().Clone() as SimplePolygon;
			polygon.Invert();
			PlaneEx plane = polygon.Plane.Clone();
			Vector3 center = polygon.GetCenter();
			// Translating to the origin before scaling, and back afterwards, keeps the center
			// fixed while the polygon shrinks.
			polygon.Transform(Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one));
			polygon.Transform(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * 0.01f));
			polygon.Transform(Matrix4x4.TRS(center, Quaternion.identity, Vector3.one));
			polygon.Transform(Matrix4x4.TRS(center_.plane.Normal * properties.height, Quaternion.identity, Vector3.one));
			// The plane saved before the transforms is restored, and its distance is then
			// increased by height.
			polygon.Plane = plane;
			polygon.Plane.Distance += properties.height;
			return polygon;
		}

		protected override void RefreshEdMesh()
		{
			CylinderToolProperties properties = Properties<CylinderToolProperties>();

			using (new CanvasReconstructor(null))
			{
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				EditPolyEx.Context.EditableMesh.Clear(EditPolyEx.Context.EditableMesh.Canvas);

				AABB bound = new AABB();
				bound.Reset();
				for (int i = 0; i < segments_.Count; i++)
				{
					bound.Add(segments_[i]);
				}
				// The apex sits above the center of the outline's bounding box, offset by height
				// along the drawing plane's normal.
				Vertex top_pole = new Vertex(bound.GetCenter() + center_.plane.Normal * properties.height);
				List<Vertex> bottom_verts = new List<Vertex>();
				for (int i = 0; i < segments_.Count; i++)
				{
					// Side triangles are skipped when the height's magnitude is below 0.0001,
					// leaving only the base; negative heights still build sides.
					if (Mathf.Abs(properties.height) >= 0.0001f)
					{
						SimplePolygon side_polygon = new SimplePolygon(new List<Vertex>(){
							new Vertex(segments_[(i + 1) % segments_.Count]),
							new Vertex(segments_[i]),
							top_pole});
						side_polygon.AssignMatUVInfo(center_.Polygon);
						EditPolyEx.Context.EditableMesh.AddPolygon(side_polygon);
					}

					bottom_verts.Add(new Vertex(segments_[i]));
				}

				// The base uses the inverted drawing plane, so its normal points opposite the
				// normal the apex was raised along.
				SimplePolygon bottom_polygon = new SimplePolygon(
					bottom_verts,
					center_.plane.Clone().Invert(),
					false,
					EPolygonFlag.None
				);
				bottom_polygon.AssignMatUVInfo(center_.Polygon);
				EditPolyEx.Context.EditableMesh.AddPolygon(bottom_polygon);

				EditPolyEx.Context.CompileModel(EditPolyEx.Context.EditableMesh.Canvas);
			}
		}
	}
}
