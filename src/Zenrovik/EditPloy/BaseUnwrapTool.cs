/*
 * Gives polygon-selecting unwrap tools shared UV helpers. Closed selected polygons are copied into
 * a new mesh, then grouped into UV islands, either one per polygon or one per connected group. The
 * inspector button records an undo step, runs the subclass's Unwrap, then opens the UV editor.
 * Other helpers project vertices onto a plane or the camera viewport, mirror islands, fit an
 * island into a target box, and size a grid.
 */
namespace Zenrovik.EditPloy
{
	using System.Collections.Generic;
	using UnityEngine;
	using Zenrovik.EditPloy.UVEditor;

	public abstract class BaseUnwrapTool : SelectTool
	{
		public BaseUnwrapTool() : base(EElementType.Polygon){}

		public override void Start()
		{
			base.Start();
			GizmoHandler.Destroy();
		}

		public override void End()
		{
			UVEditorWindow.Close();
			base.End();
		}

		/// <summary>
		/// The first Escape clears the polygon and edge selection; a second, with nothing selected,
		/// leaves for the polygon tool.
		/// </summary>
		protected override void Cancel()
		{
			if ( EditPolyEx.SelectedElements.Count > 0 )
			{
				EditPolyEx.SelectedElements.Clear();
				SelectExtended.UnselectAllEdges(null);
			}
			else
			{
				EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(PolygonTool)), ESwitchOptions.None);
			}
		}
		public override List<RulerEdge> GetRulerEdges() { return null; }

		protected static EditableMesh GetSelectedPolygons()
		{
			List<SimplePolygon> srcPolys = EditPolyEx.SelectedElements.GetPolygonList();
			// Returns null when there is no selection list. Open polygons are skipped, so the
			// result can hold fewer polygons than were selected.
			if (srcPolys == null)
				return null;	// 未选中面片

			EditableMesh newMesh = new EditableMesh();
			for (int i = 0; i < srcPolys.Count; i++)
			{
				if (srcPolys[i].IsOpen())
					continue;
				newMesh.AddPurePolygon(srcPolys[i]);
			}

			return newMesh;
		}

		protected abstract void Unwrap();

		protected static List<UVIsland> GetUVIslands(bool separate_all)
		{
			EditableMesh meshPolys = GetSelectedPolygons();
			if (meshPolys == null)
				return null;	// No selected polygons

			List<UVIsland> islands = null;
			// One island per polygon; otherwise islands follow connected groups, and a null split
			// result leaves the return value null.
			if (separate_all)
			{
				islands = new List<UVIsland>();
				for (int i = 0; i < meshPolys.GetPolygonCount(); i++)
				{
					UVIsland island = new UVIsland();
					island.AddPolygon(meshPolys.GetPolygon(i));
					islands.Add(island);
				}
			}
			else
			{
				List<EditableMesh> meshIsolatedPolys = EditorUtil.DivideIntoIsolateds(meshPolys);
				if (meshIsolatedPolys != null)
				{
					// make islands
					islands = new List<UVIsland>();
					for (int i = 0; i < meshIsolatedPolys.Count; i++)
					{
						UVIsland island = new UVIsland();
						EditableMesh polyMesh = meshIsolatedPolys[i];
						for (int j = 0; j < polyMesh.GetPolygonCount(); j++)
						{
							SimplePolygon poly = polyMesh.GetPolygon(j);
							island.AddPolygon(poly);
						}
						islands.Add(island);
					}
				}
			}
			return islands;
		}

		public override bool OnInspectorGUI(bool display = true)
		{
			// With display off it reports handling without drawing anything.
			if ( !display )
				return true;

			if ( GUILayout.Button( EditorUtil.MakeTooltipGUIContent("Unwrap", "Unwrap the selected polygon in 3D Scene view."))){
				// The undo record comes before Unwrap so that the UV changes can be undone.
				EditorUndo.RecordScene(UndoFlag.CompactScene);
				Unwrap();
				// The UV editor opens on the unwrapped UVs.
				UVEditorWindow.Open();
			}
			return true;
		}

		public static void UnwrapPolygon(SimplePolygon polygon, PlaneEx projectionPlane)
		{
			for ( int i = 0; i < polygon.GetVertexCount(); ++i )
			{
				Vertex vert = polygon.GetVertex(i);
				// Each UV is the vertex position expressed in the plane's own coordinates.
				vert.uv = projectionPlane.ToPlaneCoord(vert.pos);
			}
			polygon.EnableUnwrapped(true);
			polygon.InvalidateCacheData();
		}

		public static void ProjectPolygon( SimplePolygon polygon)
		{
			for ( int i = 0; i < polygon.GetVertexCount(); ++i ){
				Vertex vert = polygon.GetVertex(i);
				vert.uv = EditPolyEx.CurrentCamera.WorldToViewportPoint(EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(vert.pos));
				polygon.EnableUnwrapped(true);
				polygon.InvalidateCacheData();
			}
		}

		protected static void FlipIslandsHorizontally(List<UVIsland> islands)
		{
			for ( int i = 0; i < islands.Count; ++i )
			{
				Vector2 center = islands[i].aabb.GetCenter();
				// Each island is mirrored across the vertical line through its own bounding-box
				// center, so it stays in place.
				Line2D vertical = new Line2D(center, center + Vector2.up);

				UVDict uvDict = new UVDict();
				uvDict.Init(new List<UVIsland>{islands[i]}, true);
				uvDict.Flip(vertical);
			}
		}

		protected static void FitUVsIntoTarget(UVIsland island, AABB targetBoundary)
		{
			AABB aabb = island.ComputeUVBoundary();

			float width = aabb.max.x - aabb.min.x;
			float height = aabb.max.y - aabb.min.y;
			// rate is the short side over the long side. For width 4 and height 2, rate is 0.5.
			float rate = (width > height) ? height / width : width / height;
			
			float twidth = targetBoundary.max.x - targetBoundary.min.x;
			float theight = targetBoundary.max.y - targetBoundary.min.y;

			for (int i = 0; i < island.GetPolygonCount(); ++i)
			{
				SimplePolygon poly = island.GetPolygon(i);
				for (int j = 0; j < poly.GetVertexCount(); ++j)
				{
					Vertex vert = poly.GetVertex(j);
					// Normalizes the UV into 0..1 within the island bounds.
					Vector2 uv = new Vector2((vert.uv.x - aabb.min.x) / width, (vert.uv.y - aabb.min.y) / height);

					// 长宽比控制
					if ( width > height )
					{
						vert.uv = new Vector2
							(uv.x * twidth + targetBoundary.min.x, (rate * uv.y + 0.5f - 0.5f * rate) * theight + targetBoundary.min.y);
					}
					else
					{
						vert.uv = new Vector2
							((rate * uv.x + 0.5f - 0.5f * rate) * twidth + targetBoundary.min.x, uv.y * theight + targetBoundary.min.y);
					}
				}
				poly.InvalidateCacheData();
			}
			island.Invalidate();
		}

		protected static int CalculateOptimalHorizontalCellCount(int total_cell_count)
		{
			// A negative count gives 1.
			if (total_cell_count < 0)
				return 1;
			// Finds the smallest side whose square holds the count, capped at 256. For 10 this
			// gives 4, since 9 is less than 10 and 16 is enough; a count of 0 gives 1.
			int ret = 0;
			while (ret < 256)
			{
				ret++;
				if (total_cell_count <= ret * ret)
					break;
			}
			return ret;
		}
	}

	public class BaseUnwrapToolProperties : BaseToolProperties
	{
		[Tooltip("If on, each polygon will be a UV island. If not, each connected polygon group will be a UV Island.")]
		public bool separateAll = false;

		[Tooltip("Turn on padding.")]
		public bool padding = false;

		[Tooltip("The space between UV Islands.")]
		public float paddingSize = 0.005f;
	}
}
