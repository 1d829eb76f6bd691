/*
 * Draws UV-space shapes with immediate-mode GL after mapping points through
 * UVEditor.ToScreenCoord, clipping wherever screen y is below 1 by sliding points along their edge
 * to screen y 0. DrawRectangle and DrawWireRectangle reduce to DrawTriangle and DrawLine, so
 * callers must already be inside a GL.Begin batch of the matching primitive. The shared-edge
 * helpers look up the reversed edge through UVEditor.uvIslandManager and keep its IndexPair flag
 * in step with the shared list of UVEditor.selectedElements.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{

public class UVEditorUtil
{
	public UVEditorUtil()
	{
	}

	public static void DrawLine(Vector3 v0, Vector3 v1)
	{
		Vector3 screenStart = UVEditor.ToScreenCoord(v0);
		Vector3 screenEnd = UVEditor.ToScreenCoord(v1);
		// A point below screen y 1 slides along the segment to where y is 0. Example: start y -10
		// and end y 30 give a factor of -10/-40 = 0.25, so the start moves a quarter of the way
		// toward the end and lands on y 0.
		if (screenStart.y < 1f)
		{
			screenStart += (screenEnd - screenStart) * (screenStart.y / (screenStart.y - screenEnd.y));
		}
		if (screenEnd.y < 1f)
		{
			screenEnd += (screenStart - screenEnd) * (screenEnd.y / (screenEnd.y - screenStart.y));
		}
		GL.Vertex(screenStart);
		GL.Vertex(screenEnd);
	}

	public static void DrawArrowHead(Vector3 v0, Vector3 v1, float extra_arrow_width = 0, float extra_arrow_length = 0)
	{
		// Crossing with forward gives (dy, -dx, 0), a perpendicular as long as the shaft. With
		// DrawAxes' values (-0.9, -0.4) on (0,0)->(1,0), the half-width is 0.15*0.1 = 0.015 and
		// the base sits at 0.675*1.4 = 0.945. The tip is then (1,0) and the base corners are
		// (0.945, -0.015) and (0.945, 0.015).
		Vector3 halfWidth = Vector3.Cross(v1 - v0, Vector3.forward) * 0.15f * (1 + extra_arrow_width);
		DrawTriangle(v1, v0 + (v1 - v0) * 0.675f * (1 - extra_arrow_length) + halfWidth, v0 + (v1 - v0) * 0.675f * (1 - extra_arrow_length) - halfWidth);
	}

	public static void DrawTriangle(Vector3 v0, Vector3 v1, Vector3 v2)
	{
		Vector3[] array = new Vector3[]
		{
			UVEditor.ToScreenCoord(v0),
			UVEditor.ToScreenCoord(v1),
			UVEditor.ToScreenCoord(v2)
		};
		// Clips the triangle to the kept side. Edges wholly below are dropped, kept start points
		// and clip points are collected in order, and the result is fanned from its first point.
		// One vertex below yields four points and two triangles, two below yield three points and
		// one triangle, and all three below yield nothing.
		if (array[0].y < 1f || array[1].y < 1f || array[2].y < 1f)
		{
			List<Vector3> list = new List<Vector3>();
			for (int i = 0; i < array.Length; i++)
			{
				Vector3 edgeStart = array[i];
				Vector3 edgeEnd = array[(i + 1) % array.Length];
				if (edgeStart.y >= 1f || edgeEnd.y >= 1f)
				{
					if (edgeEnd.y < 1f)
					{
						edgeEnd += (edgeStart - edgeEnd) * (edgeEnd.y / (edgeEnd.y - edgeStart.y));
						list.Add(edgeStart);
						list.Add(edgeEnd);
					}
					else
					{
						if (edgeStart.y < 1f)
						{
							edgeStart += (edgeEnd - edgeStart) * (edgeStart.y / (edgeStart.y - edgeEnd.y));
						}
						list.Add(edgeStart);
					}
				}
			}
			for (int j = 0; j < list.Count - 2; j++)
			{
				GL.Vertex(list[0]);
				GL.Vertex(list[j + 1]);
				GL.Vertex(list[j + 2]);
			}
		}
		else
		{
			GL.Vertex(array[0]);
			GL.Vertex(array[1]);
			GL.Vertex(array[2]);
		}
	}

	public static void DrawRectangle(Vector3 v0, Vector3 v1)
	{
		// Corners run v0, (v0.x, v1.y), v1, (v1.x, v0.y), and the built corners have z 0. The two
		// triangles share the v0-v1 diagonal.
		Vector3[] array = new Vector3[]
		{
			v0,
			new Vector3(v0.x, v1.y, 0f),
			v1,
			new Vector3(v1.x, v0.y, 0f)
		};
		UVEditorUtil.DrawTriangle(array[0], array[1], array[2]);
		UVEditorUtil.DrawTriangle(array[0], array[2], array[3]);
	}

	public static void DrawWireRectangle(Vector3 v0, Vector3 v1)
	{
		Vector3[] array = new Vector3[]
		{
			v0,
			new Vector3(v0.x, v1.y, 0f),
			v1,
			new Vector3(v1.x, v0.y, 0f)
		};
		for (int i = 0; i < array.Length; i++)
		{
			UVEditorUtil.DrawLine(array[i], array[(i + 1) % array.Length]);
		}
	}

	public static void EnableSharedEdge(Vertex v0, Vertex v1)
	{
		UVIsland uvisland = null;
		// The edge is built from v1 to v0, so the lookup finds the polygon holding this edge in
		// the opposite direction.
		Edge edge = new Edge(v1.pos, v0.pos);
		SimplePolygon simplePolygon = UVEditor.uvIslandManager.FindPolygon(edge, out uvisland);
		if (simplePolygon != null)
		{
			IndexPair indexPair = simplePolygon.FindEdgeIndexPair(edge);
			if (indexPair != null && indexPair.selection == SelectionType.UnSelected)
			{
				indexPair.selection = SelectionType.SharedSelected;
				UVEditor.selectedElements.AddSharedEdge(simplePolygon.GetVertex(indexPair.I0), simplePolygon.GetVertex(indexPair.I1));
			}
		}
	}

	public static void DisableSharedEdge(Vertex v0, Vertex v1)
	{
		UVIsland uvisland = null;
		Edge edge = new Edge(v1.pos, v0.pos);
		SimplePolygon simplePolygon = UVEditor.uvIslandManager.FindPolygon(edge, out uvisland);
		if (simplePolygon != null)
		{
			IndexPair indexPair = simplePolygon.FindEdgeIndexPair(edge);
			if (indexPair != null && indexPair.selection == SelectionType.SharedSelected)
			{
				UVEditor.selectedElements.RemoveSharedEdge(v1.uv, v0.uv);
				indexPair.selection = SelectionType.UnSelected;
			}
		}
	}

	public static void UpdateSharedSelectedEdges()
	{
		// Rebuilds the shared list from scratch from every selected Edge element.
		UVEditor.selectedElements.RemoveAllSharedEdge();
		for (int i = 0; i < UVEditor.selectedElements.GetElementCount(); i++)
		{
			UVElement element = UVEditor.selectedElements.GetElement(i);
			if (element.type == UVElementType.Edge)
			{
				EnableSharedEdge(element.uvs[0], element.uvs[1]);
			}
		}
	}

	/// <summary>
	/// UpdatePreview uses this to size the material snapshot.
	/// </summary>
	public static Texture FindValidTexture(Material material)
	{
		if (material.HasProperty("_MainTex"))
		{
			Texture texture = material.GetTexture("_MainTex");
			if (texture != null)
			{
				return texture;
			}
		}
		if (material.HasProperty("_NormalMap"))
		{
			Texture normalMap = material.GetTexture("_NormalMap");
			if (normalMap != null)
			{
				return normalMap;
			}
		}
		return null;
	}
}
}
