/*
 * Unwraps selected polygons by cube projection and packs the resulting islands into a square grid
 * of UV space. When separateAll is set, GetCubeUVIslands takes its islands from GetUVIslands.
 * Otherwise it sorts each polygon to the closest of six object-local axis directions, splits each
 * bucket into connected pieces and records one axis per island. CubeUnwrap projects each island
 * onto a plane through the origin, using that axis or the island's average normal. It fits each
 * island into its grid cell minus padding and registers it. Finally it flips all islands
 * horizontally and recompiles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	// A class that defines the unwrap tool with cube mapping.
	// cpp_modeler : class CCubeUnwrapTool
	[Tool(EToolGroup.Surface, true, "", displayName = "Cube Unwrap", desc = "Unwraps the selected polygons by projecting each onto the side of a cube it faces most, and lays the pieces out in a grid of the UV space.\n\n<b>Steps</b>\n1. Select polygons.\n2. Select Cube Unwrap Tool.\n3. Click on Unwrap button; the UV editor opens on the unwrapped UVs.", priority = 3)]
	public class CubeUnwrapTool : BaseUnwrapTool
	{
		public CubeUnwrapTool() { }

		public void OnEnable()
		{
			SetProperties(typeof(CubeUnwrapToolProperties), null);
		}

		protected override void Unwrap()
		{
			CubeUnwrap(Properties<CubeUnwrapToolProperties>());
		}

		/// <summary>
		/// Gets a list of uv island. 
		/// </summary>
		/// <param name="separateAll">Are they separates from each other?</param>
		/// <param name="outProjectionAxes">Populate a list of projection axis alined with each uv island</param>
		/// <returns></returns>
		protected static List<UVIsland> GetCubeUVIslands(bool separateAll, out List<Vector3> outProjectionAxes)
		{
			EditableMesh selected_polygons = GetSelectedPolygons();
			if (selected_polygons == null)
			{
				// With no selected polygons, both the islands and the axes come back null.
				outProjectionAxes = null;
				return null;
			}

			List<UVIsland> uv_islands = null;
			if (separateAll)
			{
				outProjectionAxes = null;
				uv_islands = GetUVIslands(separateAll);
			}
			else
			{
				Vector3[] world_axes = new Vector3[] { Vector3.up, -Vector3.up, Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };
				Quaternion world_to_local_rot = Quaternion.Inverse(EditPolyEx.Context.editablePoly.transform.rotation);

				// Make it local
				for (int i = 0; i < world_axes.Length; i++)
				{
					// The six world directions are rotated by the inverse of the object's
					// rotation, so they can be compared with polygon normals in local space.
					world_axes[i] = world_to_local_rot * world_axes[i];
				}

				List<SimplePolygon>[] submeshes = new List<SimplePolygon>[world_axes.Length];
				outProjectionAxes = new List<Vector3>();

				for (int i = 0; i < submeshes.Length; i++)
				{
					submeshes[i] = new List<SimplePolygon>();
				}

				for (int i = 0; i < selected_polygons.GetPolygonCount(); i++)
				{
					SimplePolygon polygon = selected_polygons.GetPolygon(i);
					int bestAxisIdx = -1;
					// Any dot product of unit vectors is at least -1, so it beats this start value
					// and every polygon gets an axis. Ties keep the earlier axis in the order up,
					// down, right, left, forward, back.
					float bestDot = -1.1f;
					for (int k = 0; k < world_axes.Length; k++)
					{
						float dot = Vector3.Dot(polygon.Plane.Normal, world_axes[k]);
						if (dot > bestDot)
						{
							bestDot = dot;
							bestAxisIdx = k;
						}
					}

					submeshes[bestAxisIdx].Add(polygon);
				}

				for (int i = 0; i < submeshes.Length; i++)
				{
					List<EditableMesh> mesh_list = EditorUtil.DivideIntoIsolateds(new EditableMesh(submeshes[i]));

					if (mesh_list == null)
						continue;

					for (int j = 0; j < mesh_list.Count; j++)
					{
						UVIsland island = new UVIsland();

						for (int poly_idx = 0; poly_idx < mesh_list[j].GetPolygonCount(); poly_idx++)
						{
							island.AddPolygon(mesh_list[j].GetPolygon(poly_idx));
						}

						if (uv_islands == null)
							uv_islands = new List<UVIsland>();
						// An axis is added each time an island is added, so outProjectionAxes[n]
						// belongs to uv_islands[n].
						outProjectionAxes.Add(world_axes[i]);
						uv_islands.Add(island);
					}
				}
			}
			return uv_islands;
		}

		//
		// Executed when Unwrap button is clicked
		//
		public static void CubeUnwrap(CubeUnwrapToolProperties properties)
		{
			List<Vector3> axes = new List<Vector3>();
			List<UVIsland> uvIslands = GetCubeUVIslands(properties.separateAll, out axes);

			if (uvIslands == null)
				return;

			int horizontalCellCount = CalculateOptimalHorizontalCellCount(uvIslands.Count);
			
			// Cells are 1/horizontalCellCount wide. The outer index sets x and the inner index
			// sets y, so islands fill column by column and stop once all are placed. Example: a
			// count of 3 gives cells about 0.333 wide, and island 4 lands at x 0.333, y 0.333.
			float islandLength = 1.0f / horizontalCellCount;
			// Padding shrinks each cell by paddingSize on every side.
			float padding = properties.padding ? properties.paddingSize : 0.0f;
			int index = 0;
			UVIslandManager UvIslandManager = EditPolyEx.Context.UvIslandManager;

			for (int i = 0; i < horizontalCellCount && index < uvIslands.Count; i++)
			{
				float offsetX = i * islandLength;

				for (int j = 0; j < horizontalCellCount && index < uvIslands.Count; j++)
				{
					float offsetY = j * islandLength;

					UVIsland uvIsland = uvIslands[index];
					// With separateAll there is no axes list, so the island's own average normal
					// is used.
					Vector3 projectionAxis = properties.separateAll ? uvIsland.ComputeAverageNormal() : axes[index];
					index++;

					// Unwrap
					for (int k = 0; k < uvIsland.GetPolygonCount(); k++)
					{
						SimplePolygon polygon = uvIsland.GetPolygon(k);
						UnwrapPolygon(polygon, new PlaneEx(projectionAxis, 0f));
					}

					// Fit UVs into grid's cell
					FitUVsIntoTarget(uvIsland, new AABB() { min = new Vector3(offsetX + padding, offsetY + padding, 0), max = new Vector3(offsetX + islandLength - padding, offsetY + islandLength - padding, 0) });

					// Register to the UVI manager
					UvIslandManager.AddUVIsland(uvIsland);
				}
			}

			FlipIslandsHorizontally(uvIslands);

			EditPolyEx.Context.CompileAll();
			UModelerEditor.SendMessage(UModelerMessage.Unwrapped);
		}
	
	}   // end of class CubeUnwrapTool

    public class CubeUnwrapToolProperties : BaseUnwrapToolProperties
    {
    }   // end of CubeUnwrapToolProperties

}   // end of namespace
